using Android.Gms.Auth.Api.Phone;
using SelraVia.Droid;
using SelraVia.IServices;
using Xamarin.Forms;

[assembly: Dependency(typeof(SmsRetrieverService))]

namespace SelraVia.Droid
{
    /// <summary>
    /// Starts Google Play services' SMS retriever, which hands the next SMS to SmsReceiver.
    /// </summary>
    public class SmsRetrieverService : IOTPService
    {
        public void StartSmsRetriever()
        {
            SmsRetriever.GetClient(Android.App.Application.Context).StartSmsRetriever();
        }
    }
}
