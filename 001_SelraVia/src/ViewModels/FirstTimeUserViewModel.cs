/*
 * Collects a country code and mobile number on first launch and, once both pass validation, stores
 * the number through LoginService and opens the main tabs. Setting CountryCode looks the code up
 * in StaticDataRepository.Countries and caches the match in country, along with a validity flag
 * that Continue reads later. Continue checks connectivity and the required fields, then builds an
 * international number and validates it against the matched country's region.
 */
using SelraVia.Constants;
using SelraVia.Models;
using SelraVia.Services;
using SelraVia.Services.Routing;
using SelraVia.Utility;
using System;
using System.Linq;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SelraVia.ViewModels
{
    public class FirstTimeUserViewModel : BaseViewModel
    {
        private readonly IRoutingService _routingService;

        private LoginService loginService;
        private bool continueIsEnabled = true;

        private bool countryCodeIsValid;
        private string errorMessage;
        public string ErrorMessage
        {
            get => errorMessage;
            set => SetProperty(ref errorMessage, value);
        }

        private string countryName;
        public string CountryName
        {
            get => countryName;
            set => SetProperty(ref countryName, value);
        }

        private string mobileNumber;
        public string MobileNumber
        {
            get => mobileNumber;
            set
            {
                // Any edit to the number clears the current error message.
                if (!string.IsNullOrWhiteSpace(ErrorMessage))
                    ErrorMessage = "";

                SetProperty(ref mobileNumber, value);
            }
        }

        public bool ContinueIsEnabled
        {
            get => continueIsEnabled;
            set => SetProperty(ref continueIsEnabled, value);
        }

        private Country country;

        private string countryCode;
        public string CountryCode
        {
            get => countryCode;
            set
            {
                // Empty or whitespace input leaves country, the validity flag and CountryName as
                // they were; only the stored code changes.
                if (!string.IsNullOrWhiteSpace(value))
                {
                    // Uses an exact string match, so a leading "+" or extra spaces make the lookup
                    // fail.
                    country = StaticDataRepository.Countries.Where(x => x.CountryCode == value).FirstOrDefault();
                    if (country != null)
                    {
                        countryCodeIsValid = true;
                        CountryName = country.Name;
                        ErrorMessage = "";
                    }

                    else
                    {
                        countryCodeIsValid = false;
                        CountryName = "";
                    }
                }

                SetProperty(ref countryCode, value);
            }
        }

        public ICommand ContinueCommand { get; private set; }

        public FirstTimeUserViewModel(IRoutingService routingService = null)
        {
            _routingService = routingService;
            loginService = new LoginService();

            if (ContinueCommand == null)
                ContinueCommand = new Command(() => { Continue(); });
        }

        private async void Continue()
        {
            if (Connectivity.NetworkAccess == NetworkAccess.None)
            {
                await DialogService.DisplayAlertAsync("No internect connection", "Please make sure you have internet connection and try again.", "OK");
                return;
            }
            if (string.IsNullOrWhiteSpace(CountryCode))
            {
                ErrorMessage = "Country code is required.";
                return;
            }

            if (string.IsNullOrWhiteSpace(MobileNumber))
            {
                ErrorMessage = "Mobile number is required.";
                return;
            }

            // countryCodeIsValid reflects the last non-blank code that was set, so this check
            // depends on the setter having run.
            if (!countryCodeIsValid)
            {
                ErrorMessage = "Invalid country code.";
                return;
            }

            ErrorMessage = "";
            // For code "1" and number "5550100" this gives "+15550100". ValidateMobileNumber may
            // then rewrite it through ref, using the matched country's Region.
            var phoneNumber = "+" + CountryCode + MobileNumber;

            try
            {

                if (!ContactHelper.ValidateMobileNumber(ref phoneNumber, country.Region))
                {
                    ErrorMessage = "Invalid mobile number";
                    return;
                }

                // Sets the static UrlConstants.DisableFeatures flag, which is shared across the
                // app, before the number is saved.
                UrlConstants.DisableFeatures = true;

                await loginService.SetCheckedUserAsync(phoneNumber, "test");

                await Shell.Current.GoToAsync("///SelraViaTabs");
            }
            catch (Exception ex)
            {
                // Any exception from validation, saving or navigation lands here. Its message is
                // appended to the alert, and ContinueIsEnabled is reset to true.
                await DialogService.DisplayAlertAsync("Error", "Unexpected errro occured: try agian latter:  " + ex.Message, "OK");
                ContinueIsEnabled = true;
            }
            // Runs after success and after a caught error alike, but not after the early returns.
            ErrorMessage = "";
        }
    }
}
