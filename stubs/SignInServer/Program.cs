// Starts the sign-in service stand-in:
// dotnet run --project stubs/SignInServer -- --port 5080 --account USER:PASSWORD:EMAIL [--account ...]
using System;
using System.Threading;

namespace SignInServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = 5080;
            using (var server = new SignInServer(Console.Out))
            {
                for (int i = 0; i + 1 < args.Length; i += 2)
                {
                    if (args[i] == "--port")
                    {
                        port = int.Parse(args[i + 1]);
                    }
                    else if (args[i] == "--account")
                    {
                        // USER:PASSWORD:EMAIL, where the password may hold ':'.
                        string account = args[i + 1];
                        int first = account.IndexOf(':'), last = account.LastIndexOf(':');
                        server.AddAccount(account.Substring(0, first), account.Substring(first + 1, last - first - 1), account.Substring(last + 1));
                    }
                }
                server.Start(port);
                Console.WriteLine($"Sign-in service on {server.BaseAddress}; Ctrl+C stops it.");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
