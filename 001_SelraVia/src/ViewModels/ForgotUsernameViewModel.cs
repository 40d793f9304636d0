/*
 * Handles the forgot-username request: ForgotUsernameAsync hashes the entered password with the
 * stored user's serial number and mobile number, permutes the password and number, and sends them
 * in a GET query. A 2xx reply whose body contains "@" is shown and followed by a return to the
 * login page; other replies are shown as-is. Password is cleared after the request attempt unless
 * an early return is taken.
 */
using SelraVia.Constants;
using SelraVia.Services;
using SelraVia.Services.General;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SelraVia.ViewModels
{
    public class ForgotUsernameViewModel : BaseViewModel
    {
        private static readonly HttpClient HttpClient = new HttpClient();

        public ForgotUsernameViewModel()
        {
            // Writes the field directly, so construction raises no PropertyChanged.
            errorMessage = "";

            if (ForgotUsernameCommand == null)
                ForgotUsernameCommand = new Command(ForgotUsernameAsync);

            if (BackToLoginCommand == null)
                BackToLoginCommand = new Command(async () => await BackToLoginAction());
        }

        private string errorMessage;
        private string password;
        public string ErrorMessage
        {
            get => errorMessage;
            set => SetProperty(ref errorMessage, value);
        }

        public string Password
        {
            get { return password; }
            set { ErrorMessage = ""; SetProperty(ref password, value); }
        }

        public ICommand ForgotUsernameCommand { get; private set; }
        public ICommand BackToLoginCommand { get; private set; }

        private async Task BackToLoginAction()
        {
            await Shell.Current.GoToAsync($"//{nameof(Views.LoginPage)}");
        }

        private async void ForgotUsernameAsync()
        {
            if (string.IsNullOrWhiteSpace(Password))
            {
                ErrorMessage = "Password is required.";
                return;
            }

            if (Connectivity.NetworkAccess == NetworkAccess.None)
            {
                await DialogService.DisplayAlertAsync("No internect connection", "Please make sure you have internet connection and try again.", "OK");
                return;
            }
            try
            {
                string hostHash = "";
                string R01 = "BCA-V.1.1";
                // The upper-cased serial number is sent as R02 and is also the first argument to
                // both permutations.
                string R02 = LoginService.User.SerialNumber.ToUpper();
                string R03 = Password;
                string R04 = LoginService.User.MobileNumber;

                // The password appears three times: as typed, upper-cased and lower-cased. For
                // "Abc12345" that part reads "Abc12345ABC12345abc12345", followed by the mobile
                // number.
                string message = R01 + R02 + R03 + R03.ToUpper() + R03.ToLower() + R04;
                if (!PermutationService.ComputeHashFunction(message, ref hostHash))
                {
                    await DialogService.DisplayAlertAsync("", "Unexpected error occurred, please try again.", "Ok");
                    return;
                }

                // Permutation happens after hashing, so hostHash covers the plain password and
                // number while the query carries the permuted forms.
                R03 = PermutationService.Permutation(R02, R03);
                R04 = PermutationService.Permutation(R02, R04);

                var webAddress = $"R01={R01}&R02={R02}&R03={R03}&R04={R04}&R05={hostHash}";
                HttpResponseMessage response = await HttpClient.GetAsync(UrlConstants.ForgotUsername + webAddress);
                string result = await response.Content.ReadAsStringAsync();

                // An empty body is reported as a server error before the status code is looked at.
                if (string.IsNullOrWhiteSpace(result))
                {
                    await DialogService.DisplayAlertAsync("Server error", $"There was a server error or url could not be reached.", "OK");
                }
                else if (response.IsSuccessStatusCode && result.Contains("@"))
                {
                    await DialogService.DisplayAlertAsync("", result, "OK");
                    await Shell.Current.GoToAsync($"//{nameof(Views.LoginPage)}");
                }
                else
                {
                    await DialogService.DisplayAlertAsync("", result, "OK");
                }

            }
            catch (Exception ex)
            {
                // Catches every exception in the request path, including network failures, and
                // appends the exception message to the alert.
                await DialogService.DisplayAlertAsync("Error", "Unexpected erro occured, please try again. " + ex.Message, "OK");
            }
            // Also runs after a caught exception, and the setter clears ErrorMessage as well.
            Password = "";
        }
    }
}
