/*
 * Shows a login page bound to a view model from the Splat service locator, ignores the back button
 * and lets the user toggle password masking.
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
    public partial class LoginPage : ContentPage
    {
        /// <summary>
        /// Field initializers run before the constructor body, so this view model is already set
        /// when it becomes the binding context.
        /// </summary>
        internal LoginViewModel ViewModel { get; set; } = Splat.Locator.Current.GetService<LoginViewModel>();

        public LoginPage()
        {
            InitializeComponent();
            BindingContext = ViewModel;
        }

        /// <summary>
        /// Returning true marks the back press as handled, so the page stays open.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        private void ViewHidePassword_Clicked(object sender, EventArgs e)
        {
            ImageButton select = sender as ImageButton;

            // Each click flips masking and swaps the icon: eyeon while the text shows, eyeoff
            // while it is masked.
            if (PasswordEntry.IsPassword)
            {
                select.Source = ImageSource.FromFile("eyeon.png");
                PasswordEntry.IsPassword = false;
            }
            else
            {
                select.Source = ImageSource.FromFile("eyeoff.png");
                PasswordEntry.IsPassword = true;
            }
        }
    }
}
