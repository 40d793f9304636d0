using System;
using System.Net.Http;
using System.Threading.Tasks;
using SelraVia.Constants;
using SelraVia.Models;
using Xamarin.Essentials;

namespace SelraVia.Services
{
    /// <summary>
    /// Signs the user in with the sign-in service and keeps the user of this device in
    /// SecureStorage: the username while signed in, the verified mobile number, the device's
    /// serial number and Remember me.
    /// </summary>
    public class LoginService
    {
        private const string Version = "BCA-V.1.1";
        private static readonly HttpClient HttpClient = new HttpClient();

        /// <summary>
        /// The user as last loaded from SecureStorage or changed by a sign-in.
        /// </summary>
        public static User User { get; private set; } = new User();

        /// <summary>
        /// Loads the user from SecureStorage; the serial number is made on the first load.
        /// </summary>
        public async Task InitializeAppUser()
        {
            User = new User
            {
                Username = await SecureStorage.GetAsync(nameof(User.Username)),
                MobileNumber = await SecureStorage.GetAsync(nameof(User.MobileNumber)),
                SerialNumber = await SecureStorage.GetAsync(nameof(User.SerialNumber)),
                IsRemember = await SecureStorage.GetAsync(nameof(User.IsRemember)) == bool.TrueString
            };

            if (string.IsNullOrEmpty(User.SerialNumber))
            {
                User.SerialNumber = Guid.NewGuid().ToString("N").ToUpper();
                await SecureStorage.SetAsync(nameof(User.SerialNumber), User.SerialNumber);
            }
        }

        /// <summary>
        /// True once a mobile number was verified on this device.
        /// </summary>
        public async Task<bool> IsMobileValidatedAsync()
        {
            await InitializeAppUser();
            return !string.IsNullOrEmpty(User.MobileNumber);
        }

        /// <summary>
        /// True while a user is signed in on this device.
        /// </summary>
        public async Task<bool> UserLoggedInAsync()
        {
            await InitializeAppUser();
            return !string.IsNullOrEmpty(User.Username);
        }

        /// <summary>
        /// With an empty code, asks the service to send a code by SMS to the number; with a code,
        /// checks it, and on success registers the number and this device to the user.
        /// </summary>
        public async Task<VerifyMobileResponse> VerifyMobileAsync(string username, string password, string mobileNumber, string code)
        {
            await InitializeAppUser();

            string serverHash = "";
            string R01 = Version;
            string R02 = username.ToUpper();
            string R03 = password;
            string R04 = mobileNumber;
            string R05 = User.SerialNumber;
            string R06 = code;
            if (!PermutationService.ComputeHashFunction(R01 + R02 + R03 + R04 + R05 + R06, ref serverHash))
            {
                return new VerifyMobileResponse { ErrorMessage = "Unexpected error occurred, please try again." };
            }

            R03 = PermutationService.Permutation(R05, R03);
            R06 = PermutationService.Permutation(R05, R06);

            string result = await GetAsync(UrlConstants.VerifyMobile + $"R01={R01}&R02={R02}&R03={R03}&R04={R04}&R05={R05}&R06={R06}&R07={serverHash}");
            var response = new VerifyMobileResponse
            {
                Failure = result == "failure",
                Verified = result == "verified",
                Sucess = result == "success"
            };

            if (response.Sucess)
            {
                User.Username = username;
                User.MobileNumber = mobileNumber;
                User.IsRemember = false;
                await SaveUserAsync();
            }
            else if (!response.Failure && !response.Verified)
            {
                response.ErrorMessage = result;
            }
            return response;
        }

        /// <summary>
        /// Signs the user in on this registered device; on failure User.ErrorMessage holds the
        /// service's answer.
        /// </summary>
        public async Task<bool> ValidateUserAsync(string username, string password, bool isRemember)
        {
            await InitializeAppUser();

            string serverHash = "";
            string R01 = Version;
            string R02 = username.ToUpper();
            string R03 = password;
            string R04 = User.SerialNumber;
            if (!PermutationService.ComputeHashFunction(R01 + R02 + R03 + R04, ref serverHash))
            {
                User.ErrorMessage = "Unexpected error occurred, please try again.";
                return false;
            }

            R03 = PermutationService.Permutation(R04, R03);
            R04 = PermutationService.Permutation(R04, R04);

            string result;
            try
            {
                result = await GetAsync(UrlConstants.Login + $"R01={R01}&R02={R02}&R03={R03}&R04={R04}&R05={serverHash}");
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException)
            {
                result = "The server could not be reached, please contact support.";
            }
            if (result != "success")
            {
                User.ErrorMessage = result;
                return false;
            }

            User.Username = username;
            User.IsRemember = isRemember;
            await SaveUserAsync();
            return true;
        }

        /// <summary>
        /// Keeps the number checked on FirstTimeUserPage as this user's, signed in.
        /// </summary>
        public async Task SetCheckedUserAsync(string mobileNumber, string username)
        {
            await InitializeAppUser();
            User.MobileNumber = mobileNumber;
            User.Username = username;
            await SaveUserAsync();
        }

        /// <summary>
        /// Signs out; the verified number and the serial number stay with the device.
        /// </summary>
        public async Task LogoutAsync()
        {
            await InitializeAppUser();
            User.Username = null;
            User.IsRemember = false;
            SecureStorage.Remove(nameof(User.Username));
            SecureStorage.Remove(nameof(User.IsRemember));
        }

        /// <summary>
        /// The service's page where the signed-in user changes the e-mail address.
        /// </summary>
        public async Task<string> ChangeEmailUrl()
        {
            await InitializeAppUser();

            string serverHash = "";
            string R01 = Version;
            string R02 = User.Username.ToUpper();
            string R03 = User.SerialNumber;
            PermutationService.ComputeHashFunction(R01 + R02 + R03, ref serverHash);
            R03 = PermutationService.Permutation(R03, R03);

            return UrlConstants.ChangeEmail + $"R01={R01}&R02={R02}&R03={R03}&R04={serverHash}";
        }

        private static async Task SaveUserAsync()
        {
            await SecureStorage.SetAsync(nameof(User.Username), User.Username);
            await SecureStorage.SetAsync(nameof(User.MobileNumber), User.MobileNumber);
            await SecureStorage.SetAsync(nameof(User.IsRemember), User.IsRemember.ToString());
        }

        private static async Task<string> GetAsync(string url)
        {
            HttpResponseMessage response = await HttpClient.GetAsync(url);
            return (await response.Content.ReadAsStringAsync()).Trim();
        }
    }
}
