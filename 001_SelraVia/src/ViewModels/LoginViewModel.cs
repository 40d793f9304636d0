/*
 * Backs the sign-in page: LoginAction validates the username and password and passes them, with
 * the remember flag, to LoginService.ValidateUserAsync. On success it opens the main tabs and
 * resets the form. Two more commands navigate to the forgot-password and forgot-username pages.
 */
using SelraVia.Services;
using SelraVia.Services.General;
using SelraVia.Utility;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SelraVia.ViewModels
{
    public class LoginViewModel : BaseViewModel
    {
        private LoginService loginService;

        private string errorMessage;
        private string username;
        private string password;
        private bool isRemember;

        public string ErrorMessage
        {
            get => errorMessage;
            set => SetProperty(ref errorMessage, value);
        }

        public string Username
        {
            get { return username; }
            set { ErrorMessage = ""; SetProperty(ref username, value); }

        }

        public string Password
        {
            get { return password; }
            set { ErrorMessage = ""; SetProperty(ref password, value); }

        }

        public bool IsRemember
        {
            get { return isRemember; }
            set
            {
                SetProperty(ref isRemember, value);
            }

        }
        /// <summary>
        /// A public field rather than a property, so it raises no change notifications.
        /// </summary>
        public string PageTitle = "Sign in";

        public ICommand LoginCommand { get; private set; }
        public ICommand ForgotUsernameCommand { get; private set; }
        public ICommand ForgotPasswordCommand { get; private set; }
        public LoginViewModel()
        {
            // Called before loginService is created; this order works because it only touches
            // bound properties.
            RestLogin();

            loginService = new LoginService();

            if (ForgotPasswordCommand == null)
                ForgotPasswordCommand = new Command(async () => await ForgotPasswordAction());

            if (ForgotUsernameCommand == null)
                ForgotUsernameCommand = new Command(async () => await ForgotUsernameAction());

            if (LoginCommand == null)
                LoginCommand = new Command(LoginAction);
        }

        private async void LoginAction()
        {
            // Cleared first so a stale message from an earlier attempt is not shown.
            ErrorMessage = "";

            if (Connectivity.NetworkAccess == NetworkAccess.None)
            {
                await DialogService.DisplayAlertAsync("No internect connection", "Please make sure you have internet connection and try again.", "OK");
                return;
            }

            if (string.IsNullOrWhiteSpace(Username))
            {
                ErrorMessage = "Username is required.";
                return;
            }

            if (string.IsNullOrWhiteSpace(Password))
            {
                ErrorMessage = "Password is required.";
                return;
            }

            // Length is measured on the password as typed, before RemoveWhitespace processes it.
            if (Password.Length < 8)
            {
                ErrorMessage = $"Minimum expected password length is {8}.";
                return;
            }

            // The by-ref calls update the backing fields without going through the setters, so no
            // PropertyChanged is raised and the view keeps showing the typed text.
            ContactHelper.RemoveWhitespace(ref username);
            ContactHelper.RemoveWhitespace(ref password);

            // The fields, not the properties, are passed, so the processed values are what get
            // validated.
            if (await loginService.ValidateUserAsync(username, password, IsRemember))
            {
                Shell.Current.FlyoutHeader = new Views.MenuHeaderView();
                await Shell.Current.GoToAsync("//SelraViaTabs");
                // Reset after navigation so the form is empty if the page is shown again.
                RestLogin();
            }
            else
            {
                // The alert text is read from LoginService.User.ErrorMessage after
                // ValidateUserAsync returns false.
                await DialogService.DisplayAlertAsync("", LoginService.User.ErrorMessage, "OK");

            }

        }

        /// <summary>
        /// Each setter clears ErrorMessage again, and IsRemember is unchecked.
        /// </summary>
        public void RestLogin()
        {
            ErrorMessage = "";
            Username = "";
            Password = "";
            IsRemember = false;
        }

        private async Task ForgotPasswordAction()
        {
            // A relative route, so Shell pushes the page onto the current navigation stack.
            await Shell.Current.GoToAsync("ForgotPasswordPage");
        }

        private async Task ForgotUsernameAction()
        {
            await Shell.Current.GoToAsync("ForgotUsernamePage");
        }
    }
}
