// The entry point of the phone stand-in (see Phone.cs). It is compiled into the Android head,
// whose csproj names it: the phone launches the head's MainLauncher activity and reads one
// command a line from standard input.
using System;
using System.IO;

namespace Android.Emulator
{
    public static class Program
    {
        public static void Main()
        {
            string folder = Environment.GetEnvironmentVariable("SELRAVIA_DEVICE")
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SelraVia.Device");
            using (var phone = new Phone(folder, Console.Out))
            {
                phone.Launch(typeof(Program).Assembly);
                string line;
                while (phone.IsOn && (line = Console.ReadLine()) != null)
                {
                    phone.Run(line);
                }
            }
        }
    }
}
