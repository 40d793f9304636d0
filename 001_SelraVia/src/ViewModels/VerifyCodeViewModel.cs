namespace SelraVia.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Web;
    using System.Windows.Input;
    using SelraVia.Enum;
    using SelraVia.IServices;
    using SelraVia.Models;
    using SelraVia.Services;
    using SelraVia.Utility;
    using SelraVia.Views;
    using Xamarin.Essentials;
    using Xamarin.Forms;

    /// <summary>
    /// Takes the credentials from the Shell query, counts down 120 seconds for code entry, listens
    /// for the SMS code and either checks it or asks for a new one.
    /// </summary>
    public class VerifyCodeViewModel : BaseViewModel, IQueryAttributable
    {
        #region Private Variable Declaration
        private string code;
        /// <summary>
        /// A request property to receive user credentials
        /// </summary>
        public LoginRequest loginRequest { get; private set; }
        private bool isResendEnabled;
        private string resendTextColor;
        /// <summary>
        /// The 120 seconds (2 minutes) must match the reset in StartTimer, or the first countdown
        /// will differ from countdowns after a resend.
        /// </summary>
        private TimeSpan _totalSeconds = new TimeSpan(0, 0, 0, 120);
        private Timer _timer;
        #endregion Private Variable Declaration

        #region Property declaration
        /// <summary>
        /// Holds code value to bind with view
        /// </summary>
        public string Code
        {
            get => code;
            set => SetProperty(ref code, value);
        }

        /// <summary>
        /// Decide to enable or disable resend option
        /// </summary>
        public bool IsResendEnabled
        {
            get => isResendEnabled;
            set => SetProperty(ref isResendEnabled, value);
        }

        /// <summary>
        /// Color for resend hyper text
        /// </summary>
        public string ResendTextColor
        {
            get => resendTextColor;
            set => SetProperty(ref resendTextColor, value);
        }

        /// <summary>
        /// Total seconds for countdown
        /// </summary>
        public TimeSpan TotalSeconds
        {
            get => _totalSeconds;
            set => SetProperty(ref _totalSeconds, value);
        }
        #endregion Property declaration

        #region Commands
        public ICommand CancelVerificationCommand { get; private set; }
        public ICommand ResendCodeCommand { get; private set; }
        public ICommand VerifyCodeCommand { get; private set; }
        #endregion Commands

        public VerifyCodeViewModel()
        {
            // The timer starts in the constructor, before ApplyQueryAttributes has set
            // loginRequest. Anything the timer triggers must not use loginRequest before
            // navigation finishes.
            StartTimer();
            OTPService.ListenToSmsRetriever();

            if (VerifyCodeCommand == null)
                VerifyCodeCommand = new Command(async () => await VerifyCodeAsync());
            if (ResendCodeCommand == null)
                ResendCodeCommand = new Command(async () => await ResendCodeAsync());
            if (CancelVerificationCommand == null)
                CancelVerificationCommand = new Command(() => CancelVerification());

            OTPUtilities.Subscribe<string>(this, Events.SmsRecieved, async (code) =>
            {
                // The pattern has no anchors, so a six-digit run inside a longer SMS matches. Only
                // the match is passed on as the code.
                Regex regex = new Regex("[0-9]{6}");
                if (regex.Match(code).Success)
                {
                    await VerifyCodeAsync(regex.Match(code).Value);
                }
            });
        }

        #region Function Declaration
        private void CancelVerification()
        {
            StopTimer();
            // The page is left, so its code SMS must not sign in from it any more.
            MessagingCenter.Unsubscribe<object, string>(this, Events.SmsRecieved.ToString());
            Shell.Current.GoToAsync("..");
        }


        private void RestartTimer()
        {
            StopTimer();
            StartTimer();
        }

        private async System.Threading.Tasks.Task ResendCodeAsync()
        {
            //Pass code as empty string to request verification code via sms
            await VerifyCodeAsync(string.Empty);
        }

        private async System.Threading.Tasks.Task VerifyCodeAsync(string code)
        {
            try
            {
                var loginService = new LoginService();
                var response = await loginService.VerifyMobileAsync(loginRequest.Username, loginRequest.Password, loginRequest.MobileNumber, code);
                if (response == null)
                {
                    await DialogService.DisplayAlertAsync("Error", "Oops something went wrong, please try again later.", "OK");
                    return;
                }
                // The branch order matters. Failure wins over Sucess, and Sucess, meaning the code
                // was accepted, is checked before Verified, meaning a new code was sent.
                if (response.Failure)
                {
                    await DialogService.DisplayAlertAsync(string.Empty, $"Invalid code {code}, check and try again.", "OK");
                }
                else if (response.Sucess)
                {
                    StopTimer();
                    Code = code;
                    // The flyout header is set before going to the tabs, so the menu shows the
                    // signed-in header once they appear.
                    Shell.Current.FlyoutHeader = new MenuHeaderView();
                    //go to home screen
                    await Shell.Current.GoToAsync("//SelraViaTabs");
                }
                else if (response.Verified)
                {
                    RestartTimer();
                    DialogService.ShowToast("New verification code requested");
                }
                else if (!string.IsNullOrWhiteSpace(response.ErrorMessage))
                {
                    await DialogService.DisplayAlertAsync(string.Empty, response.ErrorMessage, "Close");
                }
                else
                {
                    await DialogService.DisplayAlertAsync(string.Empty, "Unable to veryfy phone number, please try again.", "OK");
                }
            }
            catch (Exception ex)
            {
                StopTimer();
                await DialogService.DisplayAlertAsync("Error", $"Unexpected errro occured: VerifyCodeAsync exception: {ex.Message}", "OK");
            }
        }
        #endregion Function Declaration

        /// <summary>
        /// Verify SMS code
        /// </summary>
        public async System.Threading.Tasks.Task VerifyCodeAsync()
        {
            //Check for network connectivity, return if no connectivity
            if (Connectivity.NetworkAccess == NetworkAccess.None)
            {
                await DialogService.DisplayAlertAsync("No internect connection", "Please make sure you have internet connection and try again.", "OK");
                return;
            }

            if (string.IsNullOrWhiteSpace(Code))
            {
                return;
            }

            // Only the length is checked here, so non-digit characters still reach the server.
            // Count() counts UTF-16 chars.
            if (Code.Count() != 6)
            {
                DialogService.ShowToast("Verification code is 6 digits.", TimeSpan.FromSeconds(3));
                return;
            }

            await VerifyCodeAsync(Code);
        }

        public void ApplyQueryAttributes(IDictionary<string, string> query)
        {
            loginRequest = new LoginRequest();
            // The indexer throws if a key is missing, so the page must always be opened with all
            // three of username, password and mobileNumber.
            loginRequest.Username = HttpUtility.UrlDecode(query["username"]);
            loginRequest.Password = HttpUtility.UrlDecode(query["password"]);
            loginRequest.MobileNumber = HttpUtility.UrlDecode(query["mobileNumber"]);
        }

        private void StartTimer()
        {
            TotalSeconds = new TimeSpan(0, 0, 0, 120);
            // The callback fires every second on the UI thread through Device.StartTimer.
            // CountDown lowers TotalSeconds by one until it reaches zero.
            _timer = new Timer(TimeSpan.FromSeconds(1), () => { CountDown(); });
            _timer.Start();
            IsResendEnabled = false;
        }

        private void StopTimer()
        {
            _timer.Stop();
            // Stopping the timer always turns resend back on, including after a successful code or
            // an error.
            ResendTextColor = ColorEnum.Blue.ToString(); ;
            IsResendEnabled = true;
        }

        private async void CountDown()
        {
            // At zero the timer stops before the alert is awaited. Otherwise the next tick would
            // show the alert again.
            if (TotalSeconds.TotalSeconds == 0)
            {
                StopTimer();
                await DialogService.DisplayAlertAsync(string.Empty, "Mobile number was not verified, try again.", "OK");
                return;
            }
            TotalSeconds = TotalSeconds.Subtract(TimeSpan.FromSeconds(1));
        }
    }

    /// <summary>
    /// To maintain timer event
    /// </summary>
    public class Timer
    {
        private readonly TimeSpan _timeSpan;
        private readonly Action _callback;

        /// <summary>
        /// Each Timer has its own token source, so Stop cancels only this timer's countdown.
        /// </summary>
        private System.Threading.CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Timer constructor
        /// </summary>
        /// <param name="timeSpan"></param>
        /// <param name="callback"></param>
        public Timer(TimeSpan timeSpan, Action callback)
        {
            _timeSpan = timeSpan;
            _callback = callback;
            _cancellationTokenSource = new System.Threading.CancellationTokenSource();
        }

        /// <summary>
        /// To start timer
        /// </summary>
        public void Start()
        {
            // store the current token in a local variable
            // because the _cancellationTokenSource may change if we start and stop fast
            var cts = _cancellationTokenSource;

            // Device.StartTimer cannot be stopped from outside. The only way to stop it is for the
            // tick to return false after it sees the token it captured has been cancelled.
            Device.StartTimer(_timeSpan,
                () =>
                {
                    if (cts.IsCancellationRequested)
                        return false;

                    _callback.Invoke();

                    return true; // True = Repeat again, False = Stop the timer
                });
        }

        /// <summary>
        /// Replace the cancellation token and set cancelation
        /// true whenever timer is stopped/cancelled.
        /// </summary>
        public void Stop()
        {
            // The swap and the cancel happen in one step. Start calls made after this capture the
            // new, uncancelled source, while loops already running see their old source cancelled.
            System.Threading.Interlocked.Exchange(ref _cancellationTokenSource,
                new System.Threading.CancellationTokenSource()).Cancel();
        }
    }
}
