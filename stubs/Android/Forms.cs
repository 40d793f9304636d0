// Plain stand-in of Xamarin.Forms' Android platform: Forms.Init and the activity that loads the
// application. The phone does the platform's work (see Phone.cs).
using Android.Content;
using Android.Emulator;
using Android.OS;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static void Init(Context activity, Bundle bundle)
        {
            Phone.Current.InitForms();
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        protected void LoadApplication(Application application)
        {
            Phone.Current.LoadApplication(application);
        }
    }
}
