/*
 * Handles the forgot-password request: ForgotPassworAsync hashes the entered username together
 * with the stored user's serial number, sends them in a GET query and shows the server's reply. A
 * 2xx reply containing "@" counts as accepted and returns the user to the login page. The username
 * is cleared after the request attempt, including after a caught exception, but not after an early
 * return.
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
    public class ForgotPasswordViewModel : BaseViewModel
    {
        private static readonly HttpClient HttpClient = new HttpClient();

        public ForgotPasswordViewModel()
        {
            // Assigns the field directly, so no PropertyChanged is raised during construction.
            errorMessage = "";

            if (ForgotPasswordCommand == null)
                ForgotPasswordCommand = new Command(ForgotPassworAsync);

            if (BackToLoginCommand == null)
                BackToLoginCommand = new Command(async () => await BackToLoginAction());
        }
        private string errorMessage;
        private string username;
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

        public ICommand ForgotPasswordCommand { get; private set; }
        public ICommand BackToLoginCommand { get; private set; }

        private async Task BackToLoginAction()
        {
            await Shell.Current.GoToAsync($"//{nameof(Views.LoginPage)}");
        }

        private async void ForgotPassworAsync()
        {
            // Here the username check comes before the connectivity check, the reverse of the
            // change-password flow.
            if (string.IsNullOrWhiteSpace(Username))
            {
                ErrorMessage = "Username is required.";
                return;
            }

            if (Connectivity.NetworkAccess == NetworkAccess.None)
            {
                await DialogService.DisplayAlertAsync("No internect connection", "Please make sure you have internet connection and try again.", "OK");
                return;
            }

            string serverHash = "";
            string message;
            try
            {
                string R01 = "BCA-V.1.1";
                string R02 = Username.ToUpper();
                // The serial number is upper-cased before it enters both the hash message and the
                // permutation.
                string R03 = LoginService.User.SerialNumber.ToUpper();

                // For username "ann" and serial "x1", the message is the prefix followed by
                // "ANNannX1".
                message = R01 + R02 + R02.ToLower() + R03;

                if (!PermutationService.ComputeHashFunction(message, ref serverHash))
                {
                    await DialogService.DisplayAlertAsync("", "Unexpected error occurred, please try again.", "Ok");
                    return;
                }

                // R03 is passed as both arguments, and the hash stays computed over the unpermuted
                // value.
                R03 = PermutationService.Permutation(R03, R03);

                var webAddress = $"R01={R01}&R02={R02}&R03={R03}&R04={serverHash}";
                HttpResponseMessage response = await HttpClient.GetAsync(UrlConstants.ForgotPassword + webAddress);
                string result = await response.Content.ReadAsStringAsync();

                // Checked first, so an empty body counts as a server error whatever the status
                // code.
                if (string.IsNullOrWhiteSpace(result))
                {
                    await DialogService.DisplayAlertAsync("Server error", $"There was a server error or url could not be reached.", "OK");
                }
                else if (response.IsSuccessStatusCode && result.Contains("@"))
                {
                    // Reached only when the status is 2xx and the body contains "@". The body is
                    // shown, then the login page opens.
                    await DialogService.DisplayAlertAsync("", result, "OK");
                    await Shell.Current.GoToAsync($"//{nameof(Views.LoginPage)}");
                }
                else
                {
                    // Any other reply, including an error status with a body, is shown as-is and
                    // the page stays open.
                    await DialogService.DisplayAlertAsync("", result, "OK");
                }

            }
            catch (Exception ex)
            {
                await DialogService.DisplayAlertAsync("Error", "Unexpected erro occured, please try again. " + ex.Message, "OK");
            }
            // Not reached after the hash-failure return inside try. The setter also clears
            // ErrorMessage.
            Username = "";
        }
    }
}
