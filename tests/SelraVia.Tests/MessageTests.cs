using System;
using System.IO;
using Android.Emulator;
using Xunit;

namespace SelraVia.Tests
{
    public class MessageTests
    {
        /// <summary>
        /// A new device with the contacts in its address book, where a new user has signed in.
        /// </summary>
        private static Phone SignedInWithContacts(string username, string number, string contacts)
        {
            string folder = TestPhone.NewFolder();
            File.WriteAllText(Path.Combine(folder, "contacts.txt"), contacts);
            // The password is the username followed by '+&pass12', for example 'olga+&pass12'.
            return TestPhone.SignedIn(username, username + "+&pass12", number, folder);
        }

        [Fact]
        public void EncryptTabEncryptsForThePickedNumberAndHandsItOn()
        {
            // 'Pete: +44 7911 123481, 123' gives one contact with two numbers, and the app rejects
            // the second of them as invalid below.
            using (Phone phone = SignedInWithContacts("olga", "7911123480", "Pete: +44 7911 123481, 123"))
            {
                phone.Tap("Encrypt");
                // Encrypting before a receiver is picked only shows a toast.
                phone.Expect("toast: Select receiver's contact number.");
                phone.Tap("contacts.png");
                phone.Expect("contact picker: Pete");
                phone.Pick("Pete");
                phone.Expect("== ContactNumbersPopupPage ==");
                // '123' is rejected with a toast, and the popup stays open for another choice.
                phone.Tap("123");
                phone.Expect("toast: Invalid phone number.");
                phone.Tap("+44 7911 123481");
                phone.Expect("== EncryptPage ==");
                phone.Expect("label: +44 7911 123481");
                phone.Tap("Encrypt");
                // With a receiver picked but an empty message, Encrypt asks for the message.
                phone.Expect("toast: Enter message to encrypt.");
                phone.Type("Message", "See you at 6 & bring the keys");
                phone.Tap("Encrypt");
                // The encrypted text starts with 'BC1'. The copy, share and SMS buttons below each
                // hand on that same text, which is compared with the clipboard.
                phone.Expect("editor EncryptedMessage: BC1");

                phone.Tap("copy.png");
                phone.Expect("toast: Message copied.");
                Assert.StartsWith("BC1", phone.Clipboard);
                phone.Tap("share.png");
                phone.Expect("share: " + phone.Clipboard);
                phone.Tap("send.png");
                // The SMS goes to the picked number as it is written in the address book.
                phone.Expect("sms app: to +44 7911 123481: " + phone.Clipboard);
                phone.Tap("ClearMessage");
                // Expecting a line break right after 'editor Message: ' checks that the editor is
                // now empty.
                phone.Expect("editor Message: " + Environment.NewLine);
                phone.Tap("paste.png");
                phone.Expect("editor Message: " + phone.Clipboard);
                phone.Tap("ClearContactImage");
                // Clearing the contact puts the contacts button back, and Encrypt asks for a
                // receiver again.
                phone.Expect("image button: contacts.png");
                phone.Tap("Encrypt");
                phone.Expect("toast: Select receiver's contact number.");
            }
        }

        [Fact]
        public void DecryptTabGivesBackTheMessageOnlyForTheRightContact()
        {
            string encrypted;
            // The sender picks Rosa as '0044 7911 123483', a different form from the '7911123483'
            // the receiver signs in with below.
            using (Phone sender = SignedInWithContacts("quinn", "7911123482", "Rosa: 0044 7911 123483\nSam: +44 7911 123484"))
            {
                sender.Tap("contacts.png");
                sender.Pick("Rosa");
                sender.Tap("0044 7911 123483");
                sender.Type("Message", "Meet me at the station");
                sender.Tap("Encrypt");
                sender.Expect("editor EncryptedMessage: BC1");
                sender.Tap("copy.png");
                encrypted = sender.Clipboard;
                sender.Tap("Decrypt");
                sender.Expect("== DecryptPage ==");
                sender.Tap("contacts.png");
                sender.Pick("Rosa");
                sender.Tap("0044 7911 123483");
                sender.Tap("paste.png");
                // Self-Decrypt lets the sender read back its own message for the same contact.
                sender.Tap("Self-Decrypt");
                sender.Expect("editor Message: Meet me at the station");
            }

            using (Phone receiver = SignedInWithContacts("rosa", "7911123483", "Quinn: +447911123482\nSam: +44 7911 123484"))
            {
                // The receiver's address book holds Sam, a wrong contact, and Quinn, the sender,
                // to be tried in turn.
                receiver.Tap("Decrypt");
                receiver.Tap("contacts.png");
                receiver.Pick("Sam");
                receiver.Tap("+44 7911 123484");
                // The encrypted text reaches the receiver by setting its clipboard directly.
                receiver.Clipboard = encrypted;
                receiver.Tap("paste.png");
                receiver.Tap("Decrypt");
                // The wrong contact and, after it, the text cut to its first 20 characters both
                // end in this same toast.
                receiver.Expect("toast: Message cannot be decrypted or Invalid contact number.");
                receiver.Tap("ClearContactImage");
                receiver.Tap("contacts.png");
                receiver.Pick("Quinn");
                receiver.Tap("+447911123482");
                receiver.Type("EncryptedMessage", encrypted.Substring(0, 20));
                receiver.Tap("Decrypt");
                receiver.Expect("toast: Message cannot be decrypted or Invalid contact number.");
                // The cut text is cleared, and the full text is pasted in its place.
                receiver.Tap("ClearEncryptedMessage");
                receiver.Tap("paste.png");
                receiver.Tap("Decrypt");
                // With the right contact and the whole text, the message decrypts. The copy, share
                // and SMS buttons then hand on the plain text, and the SMS goes to Quinn's number.
                receiver.Expect("editor Message: Meet me at the station");

                receiver.Tap("copy.png");
                receiver.Expect("toast: Message copied.");
                Assert.Equal("Meet me at the station", receiver.Clipboard);
                receiver.Tap("share.png");
                receiver.Expect("share: Meet me at the station");
                receiver.Tap("send.png");
                receiver.Expect("sms app: to +447911123482: Meet me at the station");
            }
        }

        [Fact]
        public void EyeButtonsShowAndHideEachPassword()
        {
            // A fresh device opens on the phone number page, which has one Password entry.
            using (Phone phone = TestPhone.Start())
            {
                phone.Expect("== PhoneNumberPage ==");
                ShowAndHide(phone, "Password");
            }
            using (Phone phone = TestPhone.SignedIn("tina", "Tina+&pass12", "7911123485"))
            {
                phone.Menu();
                phone.Tap("Change Password");
                phone.Expect("== ChangePasswordPage ==");
                // The change password page has three password entries, each with its own eye
                // button.
                ShowAndHide(phone, "Current Password", "New Password", "Confirm Password");
                phone.Tap("Close");
                phone.Menu();
                phone.Tap("Sign Out");
                // Signing out asks for confirmation. 'Yes' leads to the login page, which is
                // checked next, followed by the forgot username page reached from it.
                phone.Answer("Yes");
                phone.Expect("== LoginPage ==");
                ShowAndHide(phone, "Password");
                phone.Tap("Forgot username?");
                phone.Expect("== ForgotUsernamePage ==");
                ShowAndHide(phone, "Password");
            }
        }

        /// <summary>
        /// Types into each password entry, then shows them one by one with the first crossed eye,
        /// and hides them again with the first open eye.
        /// </summary>
        private static void ShowAndHide(Phone phone, params string[] fields)
        {
            // Every entry starts masked, so 'visible1' reads as '********'.
            foreach (string field in fields)
            {
                phone.Type(field, "visible1");
                phone.Expect($"entry {field}: ********");
            }
            foreach (string field in fields)
            {
                // The tap goes to the first 'eyeoff.png' on the page. The fields are revealed in
                // order only if a revealed entry's button stops showing that image.
                phone.Tap("eyeoff.png");
                phone.Expect($"entry {field}: visible1");
            }
            foreach (string field in fields)
            {
                // In the same way, each 'eyeon.png' tap hides the first revealed entry, in the
                // same order.
                phone.Tap("eyeon.png");
                phone.Expect($"entry {field}: ********");
            }
        }
    }
}
