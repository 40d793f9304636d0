// Plain stand-in of the sign-in service, HTTP on this machine. It keeps the accounts it is given,
// the phone number and device serial registered to each, and "sends" SMS codes by printing them.
// Every request is checked as the client built it: the hash is recomputed from the values the
// service knows, and each permuted value is compared with Permutation(serial, known value). The
// one value it cannot know, a new password, is recovered from its permutation.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using SelraVia.Services;

namespace SignInServer
{
    public sealed class SignInServer : IDisposable
    {
        private const string Version = "BCA-V.1.1";
        private const string NotRegistered = "This device is not registered to the user, verify your mobile number first.";
        private const string WrongCredentials = "Invalid username or password.";

        private readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();
        private readonly HttpListener listener = new HttpListener();
        private readonly TextWriter output;

        public SignInServer(TextWriter output)
        {
            this.output = output;
        }

        public string BaseAddress { get; private set; }

        public void AddAccount(string username, string password, string email)
        {
            lock (accounts)
            {
                accounts[username.ToUpper()] = new Account { Password = password, Email = email };
            }
        }

        public void Start(int port)
        {
            BaseAddress = $"http://127.0.0.1:{port}/";
            listener.Prefixes.Add(BaseAddress);
            listener.Prefixes.Add($"http://localhost:{port}/");
            listener.Start();
            Task.Run(Serve);
        }

        public void Dispose()
        {
            listener.Close();
        }

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception ex) when (ex is HttpListenerException || ex is ObjectDisposedException)
                {
                    return;
                }
                string page;
                lock (accounts)
                {
                    page = Answer(context.Request.Url.AbsolutePath.Trim('/'), context.Request.QueryString);
                }
                byte[] body = Encoding.UTF8.GetBytes(page);
                context.Response.ContentType = page.StartsWith("<html>") ? "text/html; charset=utf-8" : "text/plain; charset=utf-8";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        private string Answer(string endpoint, NameValueCollection query)
        {
            switch (endpoint)
            {
                case "VerifyMobile":
                    return VerifyMobile(query);
                case "Login":
                    return Login(query);
                case "ChangePassword":
                    return ChangePassword(query);
                case "ForgotPassword":
                    return ForgotPassword(query);
                case "ForgotUsername":
                    return ForgotUsername(query);
                case "ChangeEmail":
                    return $"<html><body><h1>Change e-mail</h1><p>{ChangeEmail(query)}</p></body></html>";
                case "help":
                    return "<html><body><h1>Quick help</h1><p>Sign in with the Username and Password you received when you subscribed.</p></body></html>";
                case "subscribe":
                    return "<html><body><h1>Subscribe</h1><p>Subscribe to receive your Username and Password.</p></body></html>";
                case "":
                    return "<html><body><h1>WelsaVo</h1></body></html>";
                default:
                    return "Unknown request.";
            }
        }

        /// <summary>
        /// R02 username, R03 password, R04 number, R05 serial, R06 code (empty: send one), R07 hash.
        /// </summary>
        private string VerifyMobile(NameValueCollection query)
        {
            if (!accounts.TryGetValue(query["R02"] ?? string.Empty, out Account account) || query["R03"] != Permutation(query["R05"], account.Password))
            {
                return "failure";
            }
            if (string.IsNullOrEmpty(query["R06"]))
            {
                if (!HashIs(query["R07"], query["R01"], query["R02"], account.Password, query["R04"], query["R05"]))
                {
                    return "Invalid request.";
                }
                account.Pending = new Account { MobileNumber = query["R04"], Serial = query["R05"], Code = RandomNumberGenerator.GetInt32(1000000).ToString("D6") };
                output.WriteLine($"SMS to {account.Pending.MobileNumber}: Your SelraVia verification code is {account.Pending.Code}");
                return "verified";
            }
            Account pending = account.Pending;
            if (pending == null || pending.MobileNumber != query["R04"] || pending.Serial != query["R05"]
                || query["R06"] != Permutation(pending.Serial, pending.Code)
                || !HashIs(query["R07"], query["R01"], query["R02"], account.Password, pending.MobileNumber, pending.Serial, pending.Code))
            {
                return "failure";
            }
            account.MobileNumber = pending.MobileNumber;
            account.Serial = pending.Serial;
            account.Pending = null;
            return "success";
        }

        /// <summary>
        /// R02 username, R03 password, R04 serial, R05 hash.
        /// </summary>
        private string Login(NameValueCollection query)
        {
            if (!accounts.TryGetValue(query["R02"] ?? string.Empty, out Account account) || account.Serial == null)
            {
                return WrongCredentials;
            }
            if (query["R04"] != Permutation(account.Serial, account.Serial))
            {
                return NotRegistered;
            }
            if (query["R03"] != Permutation(account.Serial, account.Password))
            {
                return WrongCredentials;
            }
            return HashIs(query["R05"], query["R01"], query["R02"], account.Password, account.Serial) ? "success" : "Invalid request.";
        }

        /// <summary>
        /// R02 username, R03 current password, R04 new password, R05 serial, R06 hash.
        /// </summary>
        private string ChangePassword(NameValueCollection query)
        {
            if (!accounts.TryGetValue(query["R02"] ?? string.Empty, out Account account) || account.Serial == null
                || query["R05"] != Permutation(account.Serial, account.Serial))
            {
                return NotRegistered;
            }
            if (query["R03"] != Permutation(account.Serial, account.Password))
            {
                return "The current password is wrong.";
            }
            string newPassword = Unpermute(account.Serial, query["R04"]);
            if (newPassword == null || !HashIs(query["R06"], query["R01"], query["R02"], query["R02"].ToLower(), account.Password, newPassword, account.Serial))
            {
                return "Invalid request.";
            }
            account.Password = newPassword;
            return "success";
        }

        /// <summary>
        /// R02 username, R03 serial, R04 hash.
        /// </summary>
        private string ForgotPassword(NameValueCollection query)
        {
            if (!accounts.TryGetValue(query["R02"] ?? string.Empty, out Account account))
            {
                return "Unknown username.";
            }
            string serial = account.Serial?.ToUpper();
            if (serial == null || query["R03"] != Permutation(serial, serial))
            {
                return NotRegistered;
            }
            if (!HashIs(query["R04"], query["R01"], query["R02"], query["R02"].ToLower(), serial))
            {
                return "Invalid request.";
            }
            output.WriteLine($"E-mail to {account.Email}: your password");
            return $"Your password was sent to {account.Email}.";
        }

        /// <summary>
        /// R02 serial, R03 password, R04 number, R05 hash.
        /// </summary>
        private string ForgotUsername(NameValueCollection query)
        {
            Account account = accounts.Values.FirstOrDefault(known => known.Serial?.ToUpper() == query["R02"]);
            if (account == null || query["R04"] != Permutation(query["R02"], account.MobileNumber))
            {
                return "This device is not registered, verify your mobile number first.";
            }
            if (query["R03"] != Permutation(query["R02"], account.Password))
            {
                return "The password is wrong.";
            }
            string password = account.Password;
            if (!HashIs(query["R05"], query["R01"], query["R02"], password, password.ToUpper(), password.ToLower(), account.MobileNumber))
            {
                return "Invalid request.";
            }
            output.WriteLine($"E-mail to {account.Email}: your username");
            return $"Your username was sent to {account.Email}.";
        }

        /// <summary>
        /// R02 username, R03 serial, R04 hash.
        /// </summary>
        private string ChangeEmail(NameValueCollection query)
        {
            if (!accounts.TryGetValue(query["R02"] ?? string.Empty, out Account account) || account.Serial == null
                || query["R03"] != Permutation(account.Serial, account.Serial)
                || !HashIs(query["R04"], query["R01"], query["R02"], account.Serial))
            {
                return NotRegistered;
            }
            return $"{query["R02"]}, your e-mail address is {account.Email}. Enter the new one to change it.";
        }

        private static bool HashIs(string hash, string version, params string[] values)
        {
            string expected = string.Empty;
            return version == Version && PermutationService.ComputeHashFunction(version + string.Concat(values), ref expected) && hash == expected;
        }

        private static string Permutation(string key, string value)
        {
            return key == null || value == null ? null : PermutationService.Permutation(key, value);
        }

        /// <summary>
        /// The value that PermutationService.Permutation(key, value) turned into the hex text, or
        /// null where the text is not hex.
        /// </summary>
        private static string Unpermute(string key, string hex)
        {
            try
            {
                byte[] pad = SHA256.HashData(Encoding.UTF8.GetBytes(key));
                byte[] bytes = Convert.FromHexString(hex ?? string.Empty);
                for (int i = 0; i < bytes.Length; i++)
                {
                    bytes[i] ^= pad[i % pad.Length];
                }
                return Encoding.UTF8.GetString(bytes);
            }
            catch (FormatException)
            {
                return null;
            }
        }

        private class Account
        {
            public string Password;
            public string Email;
            public string MobileNumber;
            public string Serial;
            public string Code;
            public Account Pending;
        }
    }
}
