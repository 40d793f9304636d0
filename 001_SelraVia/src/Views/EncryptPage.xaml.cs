/*
 * Lets the signed-in user encrypt a typed or pasted message for a chosen contact, then copy, text
 * or share the result. Picking a contact pushes a popup page. A MessagingCenter subscription, set
 * up in the constructor, fills the receiver fields when a ContactViewModel is published under the
 * encrypted-contact key. Encrypt_Clicked builds key material from the user's own number and the
 * normalized receiver number, stores it in static fields of AESEncryption, and shows the
 * ciphertext with a "BC1" prefix. Editing the message or changing the receiver blanks that output,
 * so the shown ciphertext stays tied to the current input.
 */
using Acr.UserDialogs.Infrastructure;
using SelraVia.Constants;
using SelraVia.Services;
using SelraVia.ViewModels;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelraVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EncryptPage : ContentPage
    {
        public EncryptPage()
        {
            InitializeComponent();
            // The handler runs for each ContactViewModel published under EncryptedContactSelected
            // while this page is subscribed, and copies the contact's display name and number into
            // the receiver fields.
            MessagingCenter.Subscribe<ContactViewModel>(this, MessagingConstants.EncryptedContactSelected, (arg) =>
            {
                ContactName.Text = arg.DisplayName;
                RecieverNumber.Text = arg.Number;
                // A new receiver number changes the input to key generation in Encrypt_Clicked, so
                // any ciphertext made for the previous receiver is cleared.
                if (!string.IsNullOrWhiteSpace(EncryptedMessage.Text) &&
                        !string.IsNullOrWhiteSpace(RecieverNumber.Text))
                {
                    EncryptedMessage.Text = "";
                }
                // With a number set, the clear icon replaces the contact icon; ClearAll_Clicked
                // reverses this swap.
                if (!string.IsNullOrWhiteSpace(RecieverNumber.Text))
                {
                    ClearContactImage.IsVisible = true;
                    ContactImage.IsVisible = false;
                }
            });
        }
        private async void Copy_Clicked(object sender, EventArgs e)
        {
            // Copying needs text that AESEncryption.IsEncrypted accepts with the given marker
            // string, not just any non-blank text, and the copied value is trimmed.
            if (!string.IsNullOrWhiteSpace(EncryptedMessage.Text) && AESEncryption.IsEncrypted(EncryptedMessage.Text, "<<#|#|#>>"))
            {
                await Clipboard.SetTextAsync(EncryptedMessage.Text.Trim());
                await this.DisplayToastAsync("Message copied.", 2000);
            }
            else
            {
                await this.DisplayToastAsync("Encrypt message before copy.", 2000);
            }
        }

        private async void Send_Clicked(object sender, EventArgs e)
        {
            // This is the same check as Copy_Clicked, done before the trimmed ciphertext and the
            // raw receiver text go to the SMS composer.
            if (!string.IsNullOrWhiteSpace(EncryptedMessage.Text) && AESEncryption.IsEncrypted(EncryptedMessage.Text, "<<#|#|#>>"))
            {
                await this.SendSmsAsync(EncryptedMessage.Text.Trim(), RecieverNumber.Text);
            }
            else
            {
                await this.DisplayToastAsync("Encrypt message before sending.", 2000);
            }
        }
        /// <summary>
        /// Opens the platform SMS composer with the message prefilled. Where SMS is unsupported,
        /// the exception is caught and shown as a toast instead of escaping the async void caller.
        /// </summary>
        async Task SendSmsAsync(string messageText, string recipientNumber)
        {
            try
            {
                var message = new SmsMessage(messageText, recipientNumber);
                await Sms.ComposeAsync(message);
            }
            catch (FeatureNotSupportedException ex)
            {
                await this.DisplayToastAsync("Sms is not supported on this device. " + ex.Message, 2000);
            }
        }

        private async void Encrypt_Clicked(object sender, EventArgs e)
        {
            // Both a receiver and a message are required. Each missing one gets its own toast and
            // returns before any key work.
            if (string.IsNullOrWhiteSpace(RecieverNumber.Text))
            {
                await this.DisplayToastAsync("Select receiver's contact number.", 2000);
                return;
            }
            if (string.IsNullOrWhiteSpace(Message.Text))
            {
                await this.DisplayToastAsync("Enter message to encrypt. ", 2000);
                return;
            }

            string message = Message.Text.Trim();
            string encryptedText = "";
            // The receiver is normalized before key generation, so the key inputs use the
            // normalized form rather than the displayed text; the sender number comes from
            // LoginService.User.
            string recieverNumber = PhoneNumbers.PhoneNumberUtil.Normalize(RecieverNumber.Text);
            string senderNumber = LoginService.User.MobileNumber;

            try
            {
                // Key and IV are written to static fields of AESEncryption, so any other reader of
                // those fields shares them; Encrypt is passed the key field.
                AESEncryption.aesKeyByte = AESEncryption.GenerateAESKey(senderNumber, recieverNumber);
                AESEncryption.aesIVByte = AESEncryption.GenerateAESIV(senderNumber, recieverNumber);
                encryptedText = AESEncryption.Encrypt(message, AESEncryption.aesKeyByte);
                // The prefix is added after encryption, so the shown value is "BC1" followed by
                // whatever Encrypt returned.
                encryptedText = "BC1" + encryptedText;
            }
            catch (Exception ex)
            {
                await this.DisplayToastAsync("Enrypt failed, app error. " + ex.Message, 2000);
            }

            // After a caught exception encryptedText is still empty, so the user sees the failure
            // toast and then this second toast too.
            if (!string.IsNullOrWhiteSpace(encryptedText))
            {
                EncryptedMessage.Text = encryptedText;
            }
            else
            {
                await this.DisplayToastAsync("Message cannot be encrypted or Invalid contact number.", 2000);
            }
        }

        private async void Contacts_Clicked(object sender, EventArgs e)
        {
            try
            {
                var contact = await Contacts.PickContactAsync();
                if (contact != null)
                {
                    // A cancelled pick returns null and does nothing. Otherwise the contact and
                    // this page's name go to the popup, and the receiver fields are filled later
                    // through the MessagingCenter subscription.
                    await Navigation.PushPopupAsync(new ContactNumbersPopupPage(contact, nameof(EncryptPage)));
                }
            }
            catch (Exception ex)
            {
                // Any error while picking or pushing the popup is logged with its stack trace and
                // is otherwise ignored.
                Log.Error("Error", ex.StackTrace);
            }
        }

        private void Message_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(Message.Text))
            {
                ClearMessage.IsVisible = false;
                PasteMessage.IsVisible = true;
            }
            else
            {
                ClearMessage.IsVisible = true;
                PasteMessage.IsVisible = false;
            }
            // Every edit blanks the encrypted output, so it cannot stay out of step with the
            // message text.
            EncryptedMessage.Text = "";
        }

        private void ClearMessage_Clicked(object sender, EventArgs e)
        {
            Message.Text = "";
            EncryptedMessage.Text = "";
            PasteMessage.IsVisible = true;
            ClearMessage.IsVisible = false;
        }

        private async void PasteMessage_Clicked(object sender, EventArgs e)
        {
            if (Clipboard.HasText)
            {
                string copiedText = await Clipboard.GetTextAsync();
                // Whitespace-only clipboard text is ignored. Otherwise the trimmed text is pasted,
                // which raises Message_TextChanged and blanks any earlier ciphertext.
                if (!string.IsNullOrWhiteSpace(copiedText))
                {
                    Message.Text = copiedText.Trim();
                    PasteMessage.IsVisible = false;
                    ClearMessage.IsVisible = true;
                }
            }
        }

        private async void Share_Clicked(object sender, EventArgs e)
        {
            // Unlike copy and send, sharing only checks that the output is non-blank.
            if (!string.IsNullOrWhiteSpace(EncryptedMessage.Text))
            {
                await Share.RequestAsync(new ShareTextRequest
                {
                    Text = EncryptedMessage.Text.Trim(),
                });
            }
            else
            {
                await this.DisplayToastAsync("Encrypt message before sharing.", 2000);
            }
        }

        private void ClearAll_Clicked(object sender, EventArgs e)
        {
            // Resets the receiver and the output but keeps the typed message.
            EncryptedMessage.Text = "";
            ContactName.Text = "";
            RecieverNumber.Text = "";
            ClearContactImage.IsVisible = false;
            ContactImage.IsVisible = true;
        }
    }
}
