using System.IO;
using Android.Emulator;
using SelraVia.Droid;
using Xunit;

// The app's static state (Xamarin.Forms, the signed-in user) is one per process, like a phone's.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SelraVia.Tests
{
    /// <summary>
    /// Starts the app through MainActivity on the phone stand-in.
    /// </summary>
    internal static class TestPhone
    {
        public static Phone Start(string folder = null)
        {
            var phone = new Phone(folder ?? NewFolder(), TextWriter.Null);
            phone.Launch(typeof(MainActivity).Assembly);
            return phone;
        }

        public static string NewFolder()
        {
            return Directory.CreateTempSubdirectory("selravia-device-").FullName;
        }
    }
}
