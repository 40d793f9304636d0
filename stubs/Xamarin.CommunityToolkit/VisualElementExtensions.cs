// Stand-in for Xamarin.CommunityToolkit's toast: the message is handed to the platform through
// Xamarin.Forms' MessagingCenter, as Xamarin.Forms hands over its alerts, and the platform shows it.
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Extensions
{
    public static class VisualElementExtensions
    {
        public const string ToastSignalName = "Xamarin.CommunityToolkit.Toast";

        public static Task DisplayToastAsync(this VisualElement visualElement, string message, int durationMilliseconds = 3000)
        {
            MessagingCenter.Send(visualElement, ToastSignalName, message);
            return Task.CompletedTask;
        }
    }
}
