using Xamarin.Forms;

namespace SelraVia.IServices
{
    /// <summary>
    /// The platform's listener for the SMS that carries the verification code; it hands the code
    /// on through OTPUtilities.Notify(Events.SmsRecieved, code).
    /// </summary>
    public interface IOTPService
    {
        void StartSmsRetriever();
    }

    public static class OTPService
    {
        /// <summary>
        /// Asks the platform's IOTPService, registered with DependencyService, to listen.
        /// </summary>
        public static void ListenToSmsRetriever()
        {
            DependencyService.Get<IOTPService>().StartSmsRetriever();
        }
    }
}
