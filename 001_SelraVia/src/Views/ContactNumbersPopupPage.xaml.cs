using System;
using Xamarin.Essentials;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;
using PhoneNumbers;
using static SelraVia.ViewModels.ContactViewModel;
using SelraVia.Constants;
using SelraVia.ViewModels;
using Rg.Plugins.Popup.Extensions;

namespace SelraVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactNumbersPopupPage : PopupPage
    {
        /// <summary>
        /// Names the page that opened the popup, which picks the message sent.
        /// </summary>
        private String _pageName;

        /// <summary>
        /// Initializes a new instance of the <see cref="ContactNumbersPopupPage"/> class.
        /// </summary>
        /// <param name="conatct">Conatct.</param>
        public ContactNumbersPopupPage(Contact conatct, String pagename)
        {
            InitializeComponent();
            _pageName = pagename;

            DisplayName.Text = conatct.DisplayName;
            ContactNumbers.ItemsSource = conatct.Phones;
        }

        /// <summary>
        /// Numberses the list item tapped.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private async void Numbers_list_ItemTapped(Object sender, ItemTappedEventArgs e)
        {

            var contactNumber = (ContactPhone)e.Item;
            // Normalize drops formatting, so the length test counts digits only: "(555) 123-4567"
            // becomes "5551234567", 10 characters, which passes.
            String contactNo = PhoneNumberUtil.Normalize(contactNumber.PhoneNumber);

            if (contactNumber != null && contactNo.Length >= 8)
            {
                ContactViewModel contact = new ContactViewModel();
                contact.DisplayName = DisplayName.Text;
                // The number as listed is stored, not the normalized form checked above.
                contact.Number = contactNumber.PhoneNumber;

                /* If the popup opens from encrypt page then need to 
                   museage to be sent from here the encrypt page  
                   can recieve that message and set the contact in the 
                   contact instance of the Encrypt_Page.                 */

                if (_pageName == "EncryptPage")
                {
                    // Only the exact names "EncryptPage" and "DecryptPage" send a message; any
                    // other name sends nothing, yet the popup still closes.
                    MessagingCenter.Send(contact, MessagingConstants.EncryptedContactSelected);
                }
                else if (_pageName == "DecryptPage")
                {
                    MessagingCenter.Send(contact, MessagingConstants.DecryptedContactSelected);
                }

                // The message goes out before the popup closes, so the opening page has the
                // contact once the popup is gone.
                await Navigation.PopPopupAsync();
            }
            else
            {
                // The popup stays open after the notice, so another number can be chosen.
                await this.DisplayToastAsync("Invalid phone number.", 2000);
            }

        }

        /// <summary>
        /// Closes the clicked.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private async void CloseClicked(Object sender, EventArgs e)
        {
            await Navigation.PopPopupAsync();
        }
    }
}
