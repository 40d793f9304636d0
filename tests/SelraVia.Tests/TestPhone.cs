using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Android.Emulator;
using SelraVia.Droid;
using Xunit;

// The app's static state (Xamarin.Forms, the signed-in user) is one per process, like a phone's.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SelraVia.Tests
{
    /// <summary>
    /// Starts the app through MainActivity on the phone stand-in, against the sign-in service
    /// stand-in, which runs in this process on a free port.
    /// </summary>
    internal static class TestPhone
    {
        private static readonly StringWriter ServerLog = new StringWriter();
        private static readonly SignInServer.SignInServer Service = StartServer();

        /// <summary>
        /// The service's base address, which SELRAVIA_SERVER points the app at.
        /// </summary>
        public static string Server => Service.BaseAddress;

        public static Phone Start(string folder = null)
        {
            var phone = new Phone(folder ?? NewFolder(), TextWriter.Null);
            phone.Launch(typeof(MainActivity).Assembly);
            return phone;
        }

        /// <summary>
        /// Runs the steps while the app is pointed at a port where nothing listens.
        /// </summary>
        public static void WhileTheServiceIsUnreachable(Action steps)
        {
            Environment.SetEnvironmentVariable("SELRAVIA_SERVER", "http://127.0.0.1:1/");
            try
            {
                steps();
            }
            finally
            {
                Environment.SetEnvironmentVariable("SELRAVIA_SERVER", Server);
            }
        }

        public static string NewFolder()
        {
            return Directory.CreateTempSubdirectory("selravia-device-").FullName;
        }

        public static void AddAccount(string username, string password)
        {
            Service.AddAccount(username, password, username + "@example.com");
        }

        /// <summary>
        /// The code of the last SMS that the service sent to the number.
        /// </summary>
        public static string LastCode(string number)
        {
            MatchCollection sent = Regex.Matches(ServerLog.ToString(), $@"SMS to {number}: .*?(\d{{6}})");
            return sent[sent.Count - 1].Groups[1].Value;
        }

        /// <summary>
        /// On PhoneNumberPage, asks for a code for a UK mobile number and waits for the code page.
        /// </summary>
        public static void AskForCode(Phone phone, string username, string password, string number)
        {
            phone.Type("Username", username);
            phone.Type("Password", password);
            phone.Type("Code", "44");
            phone.Type("Mobile number", number);
            phone.Tap("Verify");
            phone.Expect("== VerifyCodePage ==");
        }

        /// <summary>
        /// A new device where a new user has signed in by code, showing the tabs.
        /// </summary>
        public static Phone SignedIn(string username, string password, string number, string folder = null)
        {
            AddAccount(username, password);
            Phone phone = Start(folder);
            phone.Expect("== PhoneNumberPage ==");
            AskForCode(phone, username, password, number);
            phone.Type("CODE", LastCode("0044" + number));
            phone.Tap("Verify code");
            phone.Expect("== EncryptPage ==");
            return phone;
        }

        /// <summary>
        /// The folder of a device where a new user has verified the number by code, without
        /// Remember me, so that the app starts there on LoginPage.
        /// </summary>
        public static string VerifiedDevice(string username, string password, string number)
        {
            string folder = NewFolder();
            SignedIn(username, password, number, folder).Dispose();
            return folder;
        }

        private static SignInServer.SignInServer StartServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var server = new SignInServer.SignInServer(TextWriter.Synchronized(ServerLog));
            server.Start(port);
            Environment.SetEnvironmentVariable("SELRAVIA_SERVER", server.BaseAddress);
            return server;
        }
    }
}
