/*
 * A page that turns a pasted message back into plain text using a key derived from two phone
 * numbers: the logged-in user's and a picked contact's. A contact is picked through the device
 * contact picker and a popup, and the chosen name and number arrive back through a MessagingCenter
 * subscription. Both decrypt handlers read a three-character version prefix, derive the key and IV
 * into static fields on AESEncryption, and write the plain text into Message. Copy, share and SMS
 * actions all require Message to be non-blank first, and editing the input or the contact clears
 * it so stale output is never acted on.
 */
using SelraVia.Services;
using SelraVia.ViewModels;
using PhoneNumbers;
using Xamarin.CommunityToolkit.Extensions;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Rg.Plugins.Popup.Extensions;
using Acr.UserDialogs.Infrastructure;

namespace SelraVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DecryptPage : ContentPage
    {


        public DecryptPage()
        {
            InitializeComponent();
            // The subscription is tied to this page instance. Clearing Message only when both
            // input and number are present makes an earlier result disappear once the contact
            // changes.
            MessagingCenter.Subscribe<ContactViewModel>(this, Constants.MessagingConstants.DecryptedContactSelected, (arg) =>
            {
                ContactName.Text = arg.DisplayName;
                RecieverNumber.Text = arg.Number;
                if (!string.IsNullOrWhiteSpace(EncryptedMessage.Text) && !string.IsNullOrWhiteSpace(RecieverNumber.Text))
                {
                    Message.Text = "";
                }
                // Showing the clear icon in place of the contact icon lets ClearAll_Clicked undo
                // the selection.
                if (!string.IsNullOrWhiteSpace(RecieverNumber.Text))
                {
                    ClearContactImage.IsVisible = true;
                    ContactImage.IsVisible = false;
                }

            });
        }

        private async void Copy_Clicked(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(Message.Text))
            {
                await this.DisplayToastAsync("Decrypt message before copy.", 2000);
                return;
            }
            // The copied text is trimmed; Message itself is left as it is.
            await Clipboard.SetTextAsync(Message.Text.Trim());
            await this.DisplayToastAsync("Message copied.", 2000);
        }
        private async void SelfDecrypt_Clicked(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(RecieverNumber.Text))
            {
                await this.DisplayToastAsync("Select receiver's contact number.", 2000);
                return;
            }
            if (string.IsNullOrWhiteSpace(EncryptedMessage.Text))
            {
                await this.DisplayToastAsync("Paste message to decrypt. ", 2000);
                return;
            }
            // This guard keeps the Substring(0, 3) calls below from throwing. Input of exactly
            // three characters passes and yields an empty payload, which then fails at the
            // blank-result check.
            if(EncryptedMessage.Text.Trim().Length < 3)
            {
                await this.DisplayToastAsync("Invlaid message length. ", 2000);
                return;
            }
            string originalText = EncryptedMessage.Text.Trim();
            string decryptedText = "";
            // Example: "BC1AbCd==" splits into version "BC1" and payload "AbCd==". Any other
            // prefix skips the try body, leaving decryptedText empty.
            string version = originalText.Substring(0, 3 - 0);
            string messageText = originalText.Substring(3, originalText.Length - 3);
            try
            {
                if (version == "BC1")
                {
                    // Self-decrypt treats the user as sender and the chosen contact as receiver,
                    // so it reads messages the user encrypted for that contact. Only the contact's
                    // number is normalized here.
                    string recieverNumber = PhoneNumberUtil.Normalize(RecieverNumber.Text);
                    string senderNumber = LoginService.User.MobileNumber;
                    // These are static fields, so the key and IV set here stay on AESEncryption
                    // after this call and are overwritten by the next key derivation.
                    AESEncryption.aesKeyByte = AESEncryption.GenerateAESKey(senderNumber, recieverNumber);
                    AESEncryption.aesIVByte = AESEncryption.GenerateAESIV(senderNumber, recieverNumber);
                    decryptedText = AESEncryption.Decrypt(messageText, AESEncryption.aesKeyByte);
                }
            }
            catch(Exception ex)
            {
                // No return follows, so after an exception decryptedText is still empty and the
                // second toast below is shown as well.
                await this.DisplayToastAsync("Self-Decrypt failed, app error. " + ex.Message, 2000);
            }
            if (string.IsNullOrWhiteSpace(decryptedText))
            {
                await this.DisplayToastAsync("Message cannot be decrypted or Invalid contact number.", 2000);
                return;
            }
            Message.Text = decryptedText;

        }

        private async void Decrypt_Clicked(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(RecieverNumber.Text))
            {
                await this.DisplayToastAsync("Select sender's contact number.", 2000);
                return;
            }
            if (string.IsNullOrWhiteSpace(EncryptedMessage.Text))
            {
                await this.DisplayToastAsync("Paste message to decrypt. ", 2000);
                return;
            }
            if (EncryptedMessage.Text.Trim().Length < 3)
            {
                await this.DisplayToastAsync("Invlaid message length. ", 2000);
                return;
            }
            string originalText = EncryptedMessage.Text.Trim();
            string decryptedText = "";
            string version = originalText.Substring(0, 3 - 0);
            string messageText = originalText.Substring(3, originalText.Length - 3);
            try
            {
                if (version == "BC1")
                {
                    // The roles are the reverse of SelfDecrypt_Clicked: the contact is the sender
                    // and the user is the receiver, which matches a message that contact encrypted
                    // for this user.
                    string recieverNumber = LoginService.User.MobileNumber;
                    string senderNumber = PhoneNumberUtil.Normalize(RecieverNumber.Text);
                    AESEncryption.aesKeyByte = AESEncryption.GenerateAESKey(senderNumber, recieverNumber);
                    AESEncryption.aesIVByte = AESEncryption.GenerateAESIV(senderNumber, recieverNumber);
                    decryptedText = AESEncryption.Decrypt(messageText, AESEncryption.aesKeyByte);
                }
            }
            catch (Exception ex)
            {
                await this.DisplayToastAsync("Decrypt failed, app error. " + ex.Message, 2000);
            }
            if (string.IsNullOrWhiteSpace(decryptedText))
            {
                await this.DisplayToastAsync("Message cannot be decrypted or Invalid contact number.", 2000);
                return;
            }
            Message.Text = decryptedText;
        }

        private async void Contacts_Clicked(object sender, EventArgs e)
        {
            try
            {
                // A cancelled pick returns null and opens nothing. The popup gets this page's type
                // name, and any exception during picking is only logged.
                Xamarin.Essentials.Contact selectedContact = await Xamarin.Essentials.Contacts.PickContactAsync();
                if (selectedContact != null)
                {
                    await Navigation.PushPopupAsync(new ContactNumbersPopupPage(selectedContact,typeof(DecryptPage).Name));
                }
            }
            catch (Exception ex)
            {
                Log.Error("Error", ex.StackTrace);
            }
        }
        /// <summary>
        /// Only FeatureNotSupportedException is handled here; other exceptions from the composer
        /// reach the calling handler.
        /// </summary>
        private async Task SendSmsAsync(string messageText, string recipientNumber)
        {
            try
            {
                var message = new SmsMessage(messageText, recipientNumber);
                await Sms.ComposeAsync(message);
            }
            catch (FeatureNotSupportedException fbsEx)
            {
                // Sms is not supported on this device.
                await this.DisplayToastAsync("SMS is not supported on this device. " + fbsEx.Message, 2000);
            }
        }
        private async void Send_Clicked(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(Message.Text))
            {
                await this.DisplayToastAsync("Decrypt message before sending.", 2000);
                return;
            }
             // The number goes to the composer exactly as it was shown, without the normalization
             // used for key derivation.
             await SendSmsAsync(Message.Text.Trim(), RecieverNumber.Text);
        }

        private async void Share_Clicked(object sender, EventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(Message.Text))
                await Share.RequestAsync(new ShareTextRequest
                {
                    Text = Message.Text.Trim()
                });
            else
                await this.DisplayToastAsync("Decrypt message before sharing.", 2000);
        }

        /// <summary>
        /// This also runs when the paste or clear handlers set the text, so their visibility
        /// changes are repeated here.
        /// </summary>
        private void EncryptedMessage_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(EncryptedMessage.Text))
            {
                ClearEncryptedMessage.IsVisible = false;
                PasteEncryptedMessage.IsVisible = true;
            }
            else
            {
                ClearEncryptedMessage.IsVisible = true;
                PasteEncryptedMessage.IsVisible = false;
            }
            // Any edit to the input, including a paste, drops the previous result so it cannot be
            // copied or sent by mistake.
            Message.Text = "";
        }

        private void ClearEncryptedMessage_Clicked(object sender, EventArgs e)
        {
            Message.Text = "";
            // Setting the text to empty fires EncryptedMessage_TextChanged, which applies the same
            // button states.
            EncryptedMessage.Text = "";
            PasteEncryptedMessage.IsVisible = true;
            ClearEncryptedMessage.IsVisible = false;
        }

        private async void PasteEncryptedMessage_Clicked(object sender, EventArgs e)
        {
            // If the clipboard has no text, the handler returns without changing the input.
            if (!Clipboard.HasText)
            {
                return;
            }
            string originalText = await Clipboard.GetTextAsync();
            if (!string.IsNullOrWhiteSpace(originalText))
            {
                // Blank clipboard text is ignored; otherwise the trimmed text replaces the current
                // input.
                EncryptedMessage.Text = originalText.Trim();
                PasteEncryptedMessage.IsVisible = false;
                ClearEncryptedMessage.IsVisible = true;
            }
        }

        /// <summary>
        /// Resets the contact and the result but keeps the pasted input, so another contact can be
        /// tried on the same message.
        /// </summary>
        private void ClearAll_Clicked(object sender, EventArgs e)
        {
            Message.Text = "";
            ContactName.Text = "";
            RecieverNumber.Text = "";
            ClearContactImage.IsVisible = false;
            ContactImage.IsVisible = true;
        }
    }
}
