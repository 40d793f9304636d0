// Stand-in for Acr.UserDialogs' Infrastructure.Log: writes each line to standard error.
using System;

namespace Acr.UserDialogs.Infrastructure
{
    public static class Log
    {
        public static void Error(string tag, string message)
        {
            Console.Error.WriteLine($"[{tag}] {message}");
        }
    }
}
