/*
 * Drives the app on test phones through the account screens and checks what each screen shows or
 * hands on to the platform. Each test gets a phone from TestPhone, either on a device already
 * verified for a user or signed in as one. It then alternates Tap, Type and Answer with Expect on
 * the text the phone prints. Replies of the sign-in service reach the user as alerts, while checks
 * made on the page itself show as labels. The last two tests follow links out to the browser and
 * compare them with TestPhone.Server.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;

namespace SelraVia.Tests
{
    public class AccountTests
    {
        [Fact]
        public void ForgotPasswordSendsItToTheEmailOfAKnownUser()
        {
            string folder = TestPhone.VerifiedDevice("hana", "Hana+&pass12", "7911123470");
            using (var phone = TestPhone.Start(folder))
            {
                phone.Expect("== LoginPage ==");
                phone.Tap("Forgot password?");
                phone.Expect("== ForgotPasswordPage ==");
                phone.Tap("Submit");
                // An empty username is reported on the page as a label, not as an alert.
                phone.Expect("label: Username is required.");
                phone.Type("Username", "nobody");
                phone.Tap("Submit");
                // 'nobody' is not among the service's accounts, so its ForgotPassword answers
                // 'Unknown username.', which is shown as an alert with an OK button.
                phone.Expect("alert: Unknown username. [OK]");
                phone.Answer("OK");
                // The forgot password page stays open after the alert, and its Sign in link leads
                // back to the login page to start again with a known user.
                phone.Tap("Sign in");
                phone.Expect("== LoginPage ==");
                phone.Tap("Forgot password?");
                phone.Type("Username", "hana");
                phone.Tap("Submit");
                // For a known user on a registered device, the service answers with the account's
                // e-mail address, and the app shows that reply as it is.
                phone.Expect("alert: Your password was sent to hana@example.com. [OK]");
                phone.Answer("OK");

                // Confirming the success alert returns to the login page.
                phone.Expect("== LoginPage ==");
            }
        }

        [Fact]
        public void ForgotUsernameSendsItForTheRightPassword()
        {
            string folder = TestPhone.VerifiedDevice("ivan", "Ivan+&pass12", "7911123471");
            using (var phone = TestPhone.Start(folder))
            {
                phone.Expect("== LoginPage ==");
                phone.Tap("Forgot username?");
                phone.Expect("== ForgotUsernamePage ==");
                phone.Tap("Submit");
                // No username is asked for here, because the service finds the account by the
                // device serial, so only the password is required.
                phone.Expect("label: Password is required.");
                phone.Type("Password", "Wrong+&pass1");
                phone.Tap("Submit");
                // The device and number match the account, so the service reaches its password
                // check and answers 'The password is wrong.'
                phone.Expect("alert: The password is wrong. [OK]");
                phone.Answer("OK");
                phone.Type("Password", "Ivan+&pass12");
                phone.Tap("Submit");
                phone.Expect("alert: Your username was sent to ivan@example.com. [OK]");
                phone.Answer("OK");

                phone.Expect("== LoginPage ==");
            }
        }

        [Fact]
        public void ChangePasswordSignsOutAndTheNewPasswordSignsIn()
        {
            using (var phone = TestPhone.SignedIn("jane", "Jane+&pass12", "7911123472"))
            {
                phone.Menu();
                phone.Tap("Change Password");
                phone.Expect("== ChangePasswordPage ==");
                // Close returns to the encrypt page that the signed-in user started on.
                phone.Tap("Close");
                phone.Expect("== EncryptPage ==");
                phone.Menu();
                phone.Tap("Change Password");
                phone.Type("Username", "jane");
                phone.Type("Current Password", "Jane+&pass12");
                phone.Type("New Password", "Jane+&new123");
                phone.Type("Confirm Password", "Jane+&new124");
                phone.Tap("Submit");
                // Confirm differs from New by one character, and the page reports the mismatch
                // itself as a label.
                phone.Expect("label: The new password and confirm password do not match.");
                phone.Type("Confirm Password", "Jane+&new123");
                // While the service cannot be reached, Submit shows a server error alert. The
                // filled-in fields are kept, since the next Submit succeeds without typing them
                // again.
                TestPhone.WhileTheServiceIsUnreachable(() =>
                {
                    phone.Tap("Submit");
                    phone.Expect("alert: Server error: The server could not be reached, please contact support. [OK]");
                    phone.Answer("OK");
                });
                // The service recovers the new password from its permuted form and stores it, so
                // the sign-in below passes with 'Jane+&new123'.
                phone.Tap("Submit");
                phone.Expect("toast: Password changed successfully.");
                // A successful change shows a toast and signs the user out to the login page.
                phone.Expect("== LoginPage ==");
                phone.Type("Username", "jane");
                phone.Type("Password", "Jane+&new123");
                phone.Tap("Sign In");

                phone.Expect("== EncryptPage ==");
            }
        }

        [Fact]
        public async Task ChangeEmailOpensTheServicePageOfThisUser()
        {
            using (var phone = TestPhone.SignedIn("kate", "Kate+&pass12", "7911123473"))
            {
                phone.Menu();
                phone.Tap("Change Email");
                phone.Expect("browser: ");
                // Expect reads on up to the line break after 'browser: '; trimmed, that text is
                // taken as the URL the app opened.
                string url = phone.Expect(Environment.NewLine).Trim();

                using (var client = new HttpClient())
                {
                    // The service page names the account's e-mail address only when the query
                    // carries this user's permuted serial and a valid hash; otherwise it shows the
                    // not-registered message.
                    Assert.Contains("kate@example.com", await client.GetStringAsync(url));
                }
            }
        }

        [Fact]
        public void WebLinksOpenTheirPages()
        {
            using (var phone = TestPhone.SignedIn("liam", "Liam+&pass12", "7911123474"))
            {
                phone.Menu();
                phone.Tap("Visit Website");
                // The line break right after the server address shows that Visit Website opens the
                // bare address, with no path.
                phone.Expect("browser: " + TestPhone.Server + Environment.NewLine);
            }
            // A phone started without a folder opens on the phone number page, whose links are
            // checked next.
            using (var phone = TestPhone.Start())
            {
                phone.Expect("== PhoneNumberPage ==");
                phone.Tap("Subscribe");
                // 'subscribe' and 'help' are paths for which the sign-in service serves pages of
                // their own.
                phone.Expect("browser: " + TestPhone.Server + "subscribe");
                phone.Tap("Visit our website");
                phone.Expect("browser: " + TestPhone.Server + Environment.NewLine);
                phone.Tap("Quick help?");
                phone.Expect("browser: " + TestPhone.Server + "help");
            }
        }
    }
}
