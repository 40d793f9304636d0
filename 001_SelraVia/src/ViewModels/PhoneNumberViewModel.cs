/*
 * Runs a sign-in page that takes a username, password, country code and mobile number. Setting the
 * country code looks it up in StaticDataRepository.Countries and records whether it is valid and
 * which country it is. The verify command checks connectivity and each field in turn, builds the
 * full number, and validates it against the country's region. It then calls
 * LoginService.VerifyMobileAsync and, on a Verified response, navigates to VerifyCodePage with the
 * credentials and number as query parameters. The other commands open fixed URLs in the browser,
 * and ErrorMessage carries all validation feedback.
 */
namespace SelraVia.ViewModels
{
    using System;
    using System.Linq;
    using System.Windows.Input;
    using SelraVia.Constants;
    using SelraVia.Models;
    using SelraVia.Services;
    using SelraVia.Utility;
    using Xamarin.Essentials;
    using Xamarin.Forms;

    public class PhoneNumberViewModel : BaseViewModel
    {
        /// <summary>
        /// Created once in the constructor and reused by every verify attempt.
        /// </summary>
        private LoginService loginService;
        #region Private variable for properties

        /// <summary>
        /// Only changed when a non-blank code is set, so a blank code keeps the previous result;
        /// ValidatePhoneNumber checks for a blank CountryCode before reading this flag.
        /// </summary>
        private bool countryCodeIsValid;

        private string errorMessage;
        private string username;
        private string password;
        private string countryName;
        private string mobileNumber;
        /// <summary>
        /// The last successful or failed lookup result; its Region is read during validation, which
        /// relies on it being non-null whenever countryCodeIsValid is true.
        /// </summary>
        private Country country;
        private bool verifyNumberIsEnabled = true;
        private string countryCode;

        #endregion Private variable for properties
        #region Property Declaration

        /// <summary>
        /// To display error message if any
        /// </summary>
        public string ErrorMessage
        {
            get => errorMessage;
            set => SetProperty(ref errorMessage, value);
        }

        /// <summary>
        /// To display username user entered
        /// </summary>
        public string Username
        {
            get => username;
            set => SetProperty(ref username, value);
        }

        /// <summary>
        /// Bind with password entered
        /// </summary>
        public string Password
        {
            get => password;
            set => SetProperty(ref password, value);
        }

        /// <summary>
        /// To display country name for the country code entered
        /// </summary>
        public string CountryName
        {
            get => countryName;
            set => SetProperty(ref countryName, value);
        }

        /// <summary>
        /// Bind with mobile number entered
        /// </summary>
        public string MobileNumber
        {
            get => mobileNumber;
            set
            {
                // Any edit to the number clears a shown error, so a stale message disappears as
                // soon as the user corrects input.
                if (!string.IsNullOrWhiteSpace(ErrorMessage))
                {
                    ErrorMessage = string.Empty;
                }
                SetProperty(ref mobileNumber, value);
            }
        }

        /// <summary>
        /// Enable/Disable verify button
        /// </summary>
        public bool VerifyNumberIsEnabled
        {
            get => verifyNumberIsEnabled;
            set => SetProperty(ref verifyNumberIsEnabled, value);
        }

        /// <summary>
        /// Maintain country's ISO 3166-1 two-letter territory code.
        /// </summary>
        public string CountryCode
        {
            get => countryCode;
            set
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    // Exact, case-sensitive string match; if several countries share the code, the
                    // first in the list wins.
                    country = Constants.StaticDataRepository.Countries.Where(x => x.CountryCode == value).FirstOrDefault();
                    if (country != null)
                    {
                        //set valid country code and display country name associated
                        countryCodeIsValid = true;
                        CountryName = country.Name;
                        // An error is cleared only when a valid country is found; an unknown code
                        // leaves any existing message in place.
                        ErrorMessage = string.Empty;
                    }
                    else
                    {
                        countryCodeIsValid = false;
                        CountryName = string.Empty;
                    }
                }

                // The lookup runs before the stored value changes, so CountryName is raised before
                // CountryCode.
                SetProperty(ref countryCode, value);
            }
        }

        public ICommand QuickHelpCommand { get; private set; }
        public ICommand VerifyNumberCommand { get; private set; }
        public ICommand PurchaseCommand { get; private set; }
        public ICommand MoreInformationCommand { get; private set; }

        #endregion Property Declaration
        public PhoneNumberViewModel()
        {
            loginService = new LoginService();
            if (QuickHelpCommand == null)
                QuickHelpCommand = new Command(async () => await QuickHelpAsync());

            if (VerifyNumberCommand == null)
                VerifyNumberCommand = new Command(() => ValidatePhoneNumber());

            if (PurchaseCommand == null)
                PurchaseCommand = new Command(() => PurchaseProductWebLinkAsync());

            if (MoreInformationCommand == null)
                MoreInformationCommand = new Command(() => MoreInformationWebLindAsync());

        }

        #region Function Declaration

        private async System.Threading.Tasks.Task QuickHelpAsync()
        {
            try
            {
                await Browser.OpenAsync(UrlConstants.QuickHelp);
            }
            catch (Exception ex)
            {
                // Browser failures are reported in an alert instead of propagating out of the
                // command.
                await DialogService.DisplayAlertAsync(string.Empty, "Unexpected Error", ex.Message, "Close");
            }
        }

        private async void MoreInformationWebLindAsync()
        {
            try
            {
                await Browser.OpenAsync(UrlConstants.WelsaVoHome);
            }
            catch (Exception ex)
            {
                await DialogService.DisplayAlertAsync(string.Empty, "Unexpected Error", ex.Message, "Close");
            }
        }

        private async void PurchaseProductWebLinkAsync()
        {
            try
            {
                await Browser.OpenAsync(UrlConstants.PurchaseLink);
            }
            catch (Exception ex)
            {
                await DialogService.DisplayAlertAsync(string.Empty, "Unexpected Error", ex.Message, "Close");
            }
        }

        /// <summary>
        /// To validate mobile number for country exists
        /// </summary>
        private async void ValidatePhoneNumber()
        {
            //Check for network connectivity, return if no connectivity
            if (Connectivity.NetworkAccess == NetworkAccess.None)
            {
                await DialogService.DisplayAlertAsync("No internect connection", "Please make sure you have internet connection and try again.", "OK");
                return;
            }

            // Validate user name and password
            if (string.IsNullOrWhiteSpace(Username))
            {
                // Checks run in a fixed order and stop at the first failure, so a blank username
                // and a blank password show only the username message.
                ErrorMessage = "Username is required.";
                return;
            }

            if (string.IsNullOrWhiteSpace(Password))
            {
                ErrorMessage = "Password is required.";
                return;
            }

            // Length is measured before RemoveWhitespace runs on the password below.
            if (Password.Length < 8)
            {
                ErrorMessage = "Minimum expected password length is 8.";
                return;
            }

            //Validate mobile number
            if (string.IsNullOrWhiteSpace(MobileNumber))
            {
                ErrorMessage = "Mobile number is required.";
                return;
            }

            //Validate country code
            if (string.IsNullOrWhiteSpace(CountryCode))
            {
                ErrorMessage = "Country code is required.";
                return;
            }

            // Rejects a non-blank code that matched no country in the setter.
            if (!countryCodeIsValid)
            {
                ErrorMessage = "Invalid country code.";
                return;
            }

            // The backing fields are passed by ref, bypassing the property setters, so no change
            // notification is raised for them.
            ContactHelper.RemoveWhitespace(ref username);
            ContactHelper.RemoveWhitespace(ref password);

            ErrorMessage = string.Empty;
            // An empty code asks the service to send an SMS code rather than check one, the same
            // convention ResendCodeAsync uses on the next page.
            var code = string.Empty;

            // For example, CountryCode "44" and MobileNumber "7700900123" give "+447700900123".
            string fullMobileNumber = $"+{CountryCode}{MobileNumber}";

            try
            {
                // Passed by ref, so the value sent to the service and to the next page is whatever
                // ValidateMobileNumber leaves in it.
                if (!ContactHelper.ValidateMobileNumber(ref fullMobileNumber, country.Region))
                {
                    ErrorMessage = "Invalid mobile number";
                    return;
                }

                var response = await loginService.VerifyMobileAsync(username, password, fullMobileNumber, code);

                // Failure is checked before Verified, so a response with both set is treated as a
                // failure.
                if (response.Failure)
                {
                    VerifyNumberIsEnabled = true;
                    await DialogService.DisplayAlertAsync(string.Empty, "Invalid sign-in attempt, check and try again.", "OK");
                    return;
                }
                else if (response.Verified)
                {
                    // Disabled while navigation is in progress and re-enabled once GoToAsync
                    // completes.
                    VerifyNumberIsEnabled = false;
                    // The absolute route places VerifyCodePage on top of PhoneNumberPage. Each
                    // value is escaped so characters such as & or = in the credentials cannot
                    // break the query string, and VerifyCodeViewModel decodes them in
                    // ApplyQueryAttributes.
                    await Shell.Current.GoToAsync($"//PhoneNumberPage/VerifyCodePage?username={Uri.EscapeDataString(username)}&password={Uri.EscapeDataString(password)}&mobileNumber={Uri.EscapeDataString(fullMobileNumber)}");
                    VerifyNumberIsEnabled = true;

                }
                else
                {
                    VerifyNumberIsEnabled = true;
                    await DialogService.DisplayAlertAsync(string.Empty, "Invalid sign-in attempt, check and try again.", "OK");
                    return;
                }
            }
            catch (Exception ex)
            {
                // Catches failures from both number validation and the service call, then
                // re-enables the button so the user can retry.
                await DialogService.DisplayAlertAsync("Error", $"Unexpected errro occured: ValidatePhoneNumber exception: {ex.Message}", "OK");
                VerifyNumberIsEnabled = true;
            }
            // Reached after successful navigation or after an exception, leaving no error message
            // behind.
            ErrorMessage = string.Empty;
        }

        #endregion Function Declaration
    }
}
