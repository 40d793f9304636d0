/*
 * Code-behind for a password-change page: the constructor attaches a ChangePasswordViewModel as
 * binding context and builds the XAML controls. Three click handlers each toggle masking on one
 * password entry. Each flips that entry's IsPassword flag and swaps the tapped image button's icon
 * to match.
 */
using System;
using SelraVia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelraVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangePasswordPage : ContentPage
    {
        public ChangePasswordPage()
        {
            // Assigned before InitializeComponent, so the XAML bindings find the view model
            // already in place when the controls are built.
            BindingContext = new ChangePasswordViewModel();
            InitializeComponent();
        }

        private void ViewHidePassword_Clicked(object sender, EventArgs e)
        {
            // The button comes from sender, so this handler must be wired to an ImageButton's
            // Clicked event.
            ImageButton img = sender as ImageButton;
            // A masked entry is unmasked and gets the eyeon icon; an unmasked one is masked again
            // with eyeoff.
            if (CurrentPasswordEntry.IsPassword)
            {
                img.Source = ImageSource.FromFile("eyeon.png");
                CurrentPasswordEntry.IsPassword = false;
            }
            else
            {
                img.Source = ImageSource.FromFile("eyeoff.png");
                CurrentPasswordEntry.IsPassword = true;
            }
        }

        /// <summary>
        /// Same toggle, applied to the new password entry.
        /// </summary>
        private void ViewHideNewPassword_Clicked(object sender, EventArgs e)
        {
            ImageButton img = sender as ImageButton;
            if (NewPasswordEntry.IsPassword)
            {
                img.Source = ImageSource.FromFile("eyeon.png");
                NewPasswordEntry.IsPassword = false;
            }
            else
            {
                img.Source = ImageSource.FromFile("eyeoff.png");
                NewPasswordEntry.IsPassword = true;
            }
        }

        /// <summary>
        /// Same toggle, applied to the confirmation entry.
        /// </summary>
        private void ViewHideConfirmPassword_Clicked(object sender, EventArgs e)
        {
            ImageButton img = sender as ImageButton;
            if (ConfirmPasswordEntry.IsPassword)
            {
                img.Source = ImageSource.FromFile("eyeon.png");
                ConfirmPasswordEntry.IsPassword = false;
            }
            else
            {
                img.Source = ImageSource.FromFile("eyeoff.png");
                ConfirmPasswordEntry.IsPassword = true;
            }
        }

    }
}
