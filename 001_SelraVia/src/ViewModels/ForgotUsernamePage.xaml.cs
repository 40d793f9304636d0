/*
 * Code-behind for a page that binds a fresh ForgotUsernameViewModel and lets a button toggle
 * whether the password entry's text is masked.
 */
using SelraVia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelraVia.ViewModels
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForgotUsernamePage : ContentPage
    {
        public ForgotUsernamePage()
        {
            InitializeComponent();
            // Set after InitializeComponent, so the loaded XAML bindings resolve against this view
            // model.
            BindingContext = new ForgotUsernameViewModel();
        }

        private void ViewHidePassword_Clicked(object sender, System.EventArgs e)
        {
            var currentButton = sender as ImageButton;
            // Flips the masking and sets the icon to match the new state.
            if (PasswordEntry.IsPassword)
            {
                currentButton.Source = ImageSource.FromFile("eyeon.png");
                PasswordEntry.IsPassword = false;
            }
            else
            {
                currentButton.Source = ImageSource.FromFile("eyeoff.png");
                PasswordEntry.IsPassword = true;
            }
        }
    }
}
