using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using Android.Gms.Auth.Api.Phone;
using SelraVia.Enum;
using SelraVia.Utility;

namespace SelraVia.Droid
{
    /// <summary>
    /// Hands the 6-digit code of the SMS that the SMS retriever caught to the code page.
    /// </summary>
    [BroadcastReceiver(Enabled = true, Exported = true)]
    [IntentFilter(new[] { SmsRetriever.SmsRetrievedAction })]
    public class SmsReceiver : BroadcastReceiver
    {
        private static readonly Regex Code = new Regex("[0-9]{6}");

        public override void OnReceive(Context context, Intent intent)
        {
            Match code = Code.Match(intent.Extras.GetString(SmsRetriever.ExtraSmsMessage) ?? string.Empty);
            if (code.Success)
            {
                OTPUtilities.Notify(Events.SmsRecieved, code.Value);
            }
        }
    }
}
