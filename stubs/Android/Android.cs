// Plain stand-in of the Android types that the head uses, with only the members that it calls.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Emulator;
using Android.OS;

namespace Android.App
{
    public class Activity : Context
    {
        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        internal void Create(Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState);
        }
    }

    public static class Application
    {
        /// <summary>
        /// Gives the phone's current activity in this stub, whereas Android gives the application
        /// context.
        /// </summary>
        public static Context Context => Phone.Current.Activity;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
    }
}

namespace Android.Content
{
    public class Context
    {
    }

    public class Intent
    {
        public Intent(string action)
        {
            Action = action;
        }

        public string Action { get; }
        /// <summary>
        /// Never null in this stub, unlike Android, where Extras is null when no extras were put.
        /// </summary>
        public Bundle Extras { get; } = new Bundle();
    }

    public abstract class BroadcastReceiver
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; }
        public bool Exported { get; set; }
    }
}

namespace Android.OS
{
    public class Bundle
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public string GetString(string key)
        {
            return values.TryGetValue(key, out string value) ? value : null;
        }

        public void PutString(string key, string value)
        {
            values[key] = value;
        }
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        /// <summary>
        /// Android updates the generated Resource ids here; the head has no resources.
        /// </summary>
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android.Gms.Auth.Api.Phone
{
    /// <summary>
    /// Google Play services' SMS retriever: once started, the next SMS that arrives is handed to
    /// the receivers that listen for SmsRetrievedAction.
    /// </summary>
    public static class SmsRetriever
    {
        public const string SmsRetrievedAction = "com.google.android.gms.auth.api.phone.SMS_RETRIEVED";
        public const string ExtraSmsMessage = "com.google.android.gms.auth.api.phone.EXTRA_SMS_MESSAGE";

        /// <summary>
        /// The context is ignored in this stub.
        /// </summary>
        public static SmsRetrieverClient GetClient(Context context)
        {
            return new SmsRetrieverClient();
        }
    }

    public class SmsRetrieverClient
    {
        /// <summary>
        /// Returns nothing here, unlike Google Play services, whose StartSmsRetriever returns a
        /// Task.
        /// </summary>
        public void StartSmsRetriever()
        {
            global::Android.Emulator.Phone.Current.StartSmsRetriever();
        }
    }
}
