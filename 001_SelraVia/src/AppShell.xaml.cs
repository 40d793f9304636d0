/*
 * Hosts the app's Shell navigation and handles the flyout menu's clicks. The constructor registers
 * nested routes for secondary pages. The handlers close the flyout, then open external pages in
 * the device browser, sign out after a confirmation prompt, or push the change-password page. One
 * LoginService instance serves both the profile-update and sign-out handlers.
 */
using SelraVia.Constants;
using SelraVia.Services;
using SelraVia.ViewModels;
using SelraVia.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SelraVia
{
    public partial class AppShell : Shell
    {
        /// <summary>
        /// One instance, created with the shell, shared by UpdateProfile_Clicked and
        /// SignOut_Clicked.
        /// </summary>
        private readonly LoginService loginService = new LoginService();
        public AppShell()
        {
            InitializeComponent();
            // Routes are registered under the SelraViaTabs prefix so these pages push onto the tab
            // stack; a relative GoToAsync("ChangePasswordPage") resolves only while SelraViaTabs is
            // current.
            Routing.RegisterRoute($"{nameof(SelraViaTabs)}/{nameof(ChangePasswordPage)}", typeof(ChangePasswordPage));
            // These two routes sit under LoginPage, so they resolve from the login page within the
            // tabs.
            Routing.RegisterRoute($"{nameof(SelraViaTabs)}/{nameof(LoginPage)}/{nameof(ForgotUsernamePage)}", typeof(ForgotUsernamePage));
            Routing.RegisterRoute($"{nameof(SelraViaTabs)}/{nameof(LoginPage)}/{nameof(ForgotPasswordPage)}", typeof(ForgotPasswordPage));
            Routing.RegisterRoute($"{nameof(SelraViaTabs)}/{nameof(PhoneNumberPage)}/{nameof(VerifyCodePage)}", typeof(VerifyCodePage));
            // Bindings in the shell's XAML resolve against the shell's own members.
            BindingContext = this;
        }
        private async void VisitWelsaVo_Clicked(object sender, System.EventArgs e)
        {
            // Closing the flyout first means it is already shut when the user returns from the
            // browser.
            Current.FlyoutIsPresented = false;
            try
            {
                await Browser.OpenAsync(UrlConstants.WelsaVoHome);
            }
            catch (System.Exception ex)
            {
                await DisplayAlert("Unexpected Error", ex.Message, "Cancel");
            }
        }
        private async void UpdateProfile_Clicked(object sender, System.EventArgs e)
        {
            Current.FlyoutIsPresented = false;
            // Either step can fail, fetching the URL or opening the browser, and both failures end
            // in the same alert.
            try
            {
                await Browser.OpenAsync(await loginService.ChangeEmailUrl());
            }
            catch (System.Exception ex)
            {
                await DisplayAlert("Unexpected Error", ex.Message, "Cancel");
            }
        }
        private async void SignOut_Clicked(object sender, System.EventArgs e)
        {

            var answer = await DisplayAlert("Sign out", "Are you sure you want to sign out. ", "Yes", "Close");

            // DisplayAlert yields true only for the "Yes" button; "Close" leaves the user signed
            // in.
            if (answer == true)
            {
                await loginService.LogoutAsync();
                // The leading "//" makes this an absolute route, so the stack is replaced with
                // LoginPage, and false skips the animation.
                await Current.GoToAsync("//LoginPage", false);
            }

        }
        private async void ChangePasswordClicked(object sender, System.EventArgs e)
        {
            Current.FlyoutIsPresented = false;
            await Current.GoToAsync("ChangePasswordPage");
            return;
        }
    }
}
