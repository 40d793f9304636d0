// The device's side of Xamarin.Essentials on the phone stand-in: what the app hands the browser,
// the share sheet and the SMS app is printed; the clipboard is the phone's; the contact picker
// offers the address book (contacts.txt, lines "Name: number, number") and stored values live in
// securestorage.txt, both in the phone's folder, so they last from one start to the next.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Emulator;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        /// <summary>
        /// Android hands Xamarin.Essentials the activity here; the phone stand-in needs nothing.
        /// </summary>
        public static void Init(Activity activity, Bundle bundle)
        {
        }
    }

    public enum NetworkAccess
    {
        Unknown = 0,
        None = 1,
        Local = 2,
        ConstrainedInternet = 3,
        Internet = 4
    }

    public static class Connectivity
    {
        /// <summary>
        /// Always Internet in this stub, unlike Xamarin.Essentials, which reports the device's
        /// current network state.
        /// </summary>
        public static NetworkAccess NetworkAccess => NetworkAccess.Internet;
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri)
        {
            Phone.Current.Print("browser: " + uri);
            return Task.CompletedTask;
        }
    }

    public static class Clipboard
    {
        public static bool HasText => !string.IsNullOrEmpty(Phone.Current.Clipboard);

        public static Task SetTextAsync(string text)
        {
            Phone.Current.Clipboard = text;
            return Task.CompletedTask;
        }

        public static Task<string> GetTextAsync()
        {
            return Task.FromResult(Phone.Current.Clipboard);
        }
    }

    public class SmsMessage
    {
        public SmsMessage(string body, string recipient)
        {
            Body = body;
            Recipients = new List<string> { recipient };
        }

        public string Body { get; set; }
        public List<string> Recipients { get; set; }
    }

    public static class Sms
    {
        public static Task ComposeAsync(SmsMessage message)
        {
            Phone.Current.Print($"sms app: to {string.Join(", ", message.Recipients)}: {message.Body}");
            return Task.CompletedTask;
        }
    }

    public class ShareTextRequest
    {
        public string Text { get; set; }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareTextRequest request)
        {
            Phone.Current.Print("share: " + request.Text);
            return Task.CompletedTask;
        }
    }

    public class ContactPhone
    {
        public ContactPhone(string phoneNumber)
        {
            PhoneNumber = phoneNumber;
        }

        public string PhoneNumber { get; set; }
    }

    public class Contact
    {
        public string DisplayName { get; set; }
        public List<ContactPhone> Phones { get; set; } = new List<ContactPhone>();
    }

    public static class Contacts
    {
        /// <summary>
        /// The picked contact, or null when the picker is closed with Back.
        /// </summary>
        public static async Task<Contact> PickContactAsync()
        {
            string file = Path.Combine(Phone.Current.Folder, "contacts.txt");
            List<Contact> book = (File.Exists(file) ? File.ReadAllLines(file) : new string[0])
                .Where(line => line.Contains(":"))
                .Select(line => new Contact
                {
                    DisplayName = line.Substring(0, line.IndexOf(':')).Trim(),
                    Phones = line.Substring(line.IndexOf(':') + 1).Split(',').Select(number => new ContactPhone(number.Trim())).ToList()
                })
                .ToList();
            string name = await Phone.Current.PickContactAsync(book.Select(contact => contact.DisplayName).ToList());
            return book.FirstOrDefault(contact => contact.DisplayName == name);
        }
    }

    public static class SecureStorage
    {
        /// <summary>
        /// Values are kept here as escaped plain text, one 'key=value' line each, unlike
        /// Xamarin.Essentials, which encrypts them with the platform's keystore before storing
        /// them.
        /// </summary>
        private static string File => Path.Combine(Phone.Current.Folder, "securestorage.txt");

        public static Task<string> GetAsync(string key)
        {
            return Task.FromResult(Load().TryGetValue(key, out string value) ? value : null);
        }

        public static Task SetAsync(string key, string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }
            Dictionary<string, string> values = Load();
            values[key] = value;
            Save(values);
            return Task.CompletedTask;
        }

        public static bool Remove(string key)
        {
            Dictionary<string, string> values = Load();
            bool removed = values.Remove(key);
            Save(values);
            return removed;
        }

        private static Dictionary<string, string> Load()
        {
            return (System.IO.File.Exists(File) ? System.IO.File.ReadAllLines(File) : new string[0])
                .Select(line => line.Split('='))
                .ToDictionary(pair => Uri.UnescapeDataString(pair[0]), pair => Uri.UnescapeDataString(pair[1]));
        }

        private static void Save(Dictionary<string, string> values)
        {
            System.IO.File.WriteAllLines(File, values.Select(pair => Uri.EscapeDataString(pair.Key) + "=" + Uri.EscapeDataString(pair.Value)));
        }
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
    }
}
