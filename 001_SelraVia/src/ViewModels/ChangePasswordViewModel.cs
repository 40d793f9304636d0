/*
 * Drives the change-password screen: four bound fields feed ChangePasswordAsync, which validates
 * them, builds a hashed and permuted query and sends it as a GET request. Every field setter
 * clears ErrorMessage, so an inline error disappears as soon as the user edits. The serial number
 * comes from the static LoginService.User. On a "success" reply the user is logged out and sent to
 * the login page, and any other reply is shown in an alert.
 */
using SelraVia.Constants;
using SelraVia.Services;
using SelraVia.Services.General;
using SelraVia.Utility;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;


namespace SelraVia.ViewModels
{
    public class ChangePasswordViewModel : BaseViewModel
    {
        /// <summary>
        /// One HttpClient is shared by all instances of this view model.
        /// </summary>
        private static readonly HttpClient HttpClient = new HttpClient();

        private string errorMessage;
        private string userName;
        private string currentPassword;
        private string newPassword;
        private string confirmPassword;
        public string ErrorMessage
        {
            get => errorMessage;
            set => SetProperty(ref errorMessage, value);
        }

        public string UserName
        {
            get { return userName; }
            set { ErrorMessage = ""; SetProperty(ref userName, value); }
        }

        public string CurrentPassword
        {
            get { return currentPassword; }
            set { ErrorMessage = ""; SetProperty(ref currentPassword, value); }

        }

        public string NewPassword
        {
            get { return newPassword; }
            set { ErrorMessage = ""; SetProperty(ref newPassword, value); }
        }

        public string ConfirmPassword
        {
            get { return confirmPassword; }
            set { ErrorMessage = ""; SetProperty(ref confirmPassword, value); }
        }

        public ICommand ChangePasswordCommand { get; private set; }
        public ICommand BackToLoginCommand { get; private set; }

        public ChangePasswordViewModel()
        {
            ErrorMessage = "";

            if (ChangePasswordCommand == null)
                ChangePasswordCommand = new Command(ChangePasswordAsync);

            if (BackToLoginCommand == null)
                BackToLoginCommand = new Command(async () => await BackToLoginAction());
        }

        private async Task BackToLoginAction()
        {
            Shell.Current.FlyoutIsPresented = false;
            await Shell.Current.GoToAsync("//SelraViaTabs");
        }

        /// <summary>
        /// Checks run in a fixed order, and the first failure sets ErrorMessage and stops, so only
        /// one error shows at a time. Missing connectivity is reported with a dialog instead.
        /// </summary>
        private async void ChangePasswordAsync()
        {
            ErrorMessage = "";

            if (Connectivity.NetworkAccess == NetworkAccess.None)
            {
                await DialogService.DisplayAlertAsync("No internect connection", "Please make sure you have internet connection and try again.", "OK");
                return;
            }

            if (string.IsNullOrWhiteSpace(UserName))
            {
                ErrorMessage = "Username is required.";
                return;
            }

            if (string.IsNullOrWhiteSpace(CurrentPassword))
            {
                ErrorMessage = "Password is required.";
                return;
            }

            // The length is checked on CurrentPassword as typed, before its backing field is
            // processed by RemoveWhitespace further down.
            if (CurrentPassword.Length < 8)
            {
                ErrorMessage = $"Minimum expected password length is {8}.";
                return;
            }

            if (string.IsNullOrWhiteSpace(NewPassword))
            {
                ErrorMessage = "New password is required.";
                return;
            }

            // The backing field is passed by ref, so whatever RemoveWhitespace does lands in
            // newPassword without going through the setter: no PropertyChanged and no ErrorMessage
            // reset. Because this runs before the new-password length check, that check applies to
            // the processed value.
            ContactHelper.RemoveWhitespace(ref newPassword);

            if (NewPassword.Length < 8)
            {
                ErrorMessage = $"Minimum expected new password length is {8}.";
                return;
            }

            if (string.IsNullOrWhiteSpace(ConfirmPassword))
            {
                ErrorMessage = "Confirm password is required.";
                return;
            }

            if (ConfirmPassword.Length < 8)
            {
                ErrorMessage = $"Minimum expected confirm password length is {8}.";
                return;
            }

            // The same by-ref processing is applied to the remaining fields after their checks, so
            // the match test below and the request use the processed values.
            ContactHelper.RemoveWhitespace(ref userName);
            ContactHelper.RemoveWhitespace(ref currentPassword);
            ContactHelper.RemoveWhitespace(ref confirmPassword);

            if (NewPassword != ConfirmPassword)
            {
                ErrorMessage = "The new password and confirm password do not match.";
                return;
            }

            string serverHash = "";
            string R01 = "BCA-V.1.1";
            string R02 = UserName.ToUpper();
            string R03 = CurrentPassword;
            string R04 = NewPassword;
            string R05 = LoginService.User.SerialNumber;
            // Builds the hash input from the fixed prefix, the upper-case user name, the same name
            // lower-cased, the current password, the new password and the serial number, joined
            // without separators. For the user "Ann" the name part reads "ANNann".
            string message = R01 + R02 + R02.ToLower() + R03 + R04 + R05;
            if (!PermutationService.ComputeHashFunction(message, ref serverHash))
            {
                await DialogService.DisplayAlertAsync("", "Unexpected error occurred, please try again.", "Ok");
                return;
            }

            // Permutation happens after hashing, so the hash covers the plain values while the
            // query carries the permuted ones. R05 is the first argument to each call, including
            // its own.
            R03 = PermutationService.Permutation(R05, R03);
            R04 = PermutationService.Permutation(R05, R04);
            R05 = PermutationService.Permutation(R05, R05);

            string webAddress = $"R01={R01}&R02={R02}&R03={R03}&R04={R04}&R05={R05}&R06={serverHash}";

            HttpResponseMessage response;
            // This local shadows the errorMessage field and holds the response body, not the bound
            // error text.
            string errorMessage;
            try
            {
                // Only request failures and timeouts (TaskCanceledException) are caught here, and
                // both show the same support alert.
                response = await HttpClient.GetAsync(UrlConstants.ChangePassword + webAddress);
                errorMessage = await response.Content.ReadAsStringAsync();
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException)
            {
                await DialogService.DisplayAlertAsync("Server error", $"The server could not be reached, please contact support.", "OK");
                return;
            }

            // An empty or whitespace body is treated like an unreachable server, whatever the
            // status code.
            if (string.IsNullOrWhiteSpace(errorMessage))
            {
                await DialogService.DisplayAlertAsync("Server error", $"The server could not be reached, please contact support.", "OK");
                return;
            }

            // Success needs both a trimmed body of exactly "success" (case-sensitive) and a 2xx
            // status. Any other body is shown to the user verbatim.
            if (errorMessage.Trim().Equals("success") && response.IsSuccessStatusCode)
            {
                LoginService loginService = new LoginService();
                // Logout runs before navigating, and the toast appears only after navigation
                // completes.
                await loginService.LogoutAsync();

                await Shell.Current.GoToAsync($"//{nameof(Views.LoginPage)}");
                DialogService.ShowToast("Password changed successfully.", TimeSpan.FromSeconds(4));

            }
            else
            {
                await DialogService.DisplayAlertAsync("", $"{errorMessage}", "OK");
            }
        }
    }
}
