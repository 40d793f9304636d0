/*
 * Code-behind for a page that binds to a view model taken from the Splat locator, and lets an
 * image button show or hide the password entry's text.
 */
using SelraVia.ViewModels;
using Splat;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelraVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhoneNumberPage : ContentPage
    {
        internal PhoneNumberViewModel ViewModel { get; set; } = Splat.Locator.Current.GetService<PhoneNumberViewModel>();
        public PhoneNumberPage()
        {
            InitializeComponent();
            BindingContext = ViewModel;
        }

        private void ViewHidePassword_Clicked(object sender, EventArgs e)
        {
            var senderButton = sender as ImageButton;

            // Flips the masking, and the icon shows the new state: eyeon when the text becomes
            // visible, eyeoff when it is masked again.
            if (PasswordEntry.IsPassword)
            {
                senderButton.Source = ImageSource.FromFile("eyeon.png");
                PasswordEntry.IsPassword = false;
            }
            else
            {
                senderButton.Source = ImageSource.FromFile("eyeoff.png");
                PasswordEntry.IsPassword = true;
            }
        }
    }
}
