/*
 * Drives the app's pages through a TestPhone device with Type, Tap, Expect, Answer and Elapse,
 * against the sign-in service that TestPhone runs in this process. Accounts are added to that
 * service before a test uses them. Codes are read back from the service's SMS log with LastCode. A
 * device folder keeps its state across Start calls, so the restart tests reuse one folder to see
 * what the app remembers. Xamarin.Forms and the signed-in user are static, so these tests run one
 * at a time.
 */
using System;
using SelraVia.Services;
using SelraVia.Views;
using Xamarin.Forms;
using Xunit;

namespace SelraVia.Tests
{
    public class SignInTests
    {
        [Fact]
        public void TypedCodeSignsInAndTheMenuHeaderShowsTheUser()
        {
            // SignedIn completes the whole code sign-in with UK code 44, so the number is stored
            // as 00447911123456.
            using (var phone = TestPhone.SignedIn("alice", "Pa+ss&word1", "7911123456"))
            {
                phone.Menu();

                // The menu header shows the username in upper case, so "alice" appears as ALICE.
                phone.Expect("label: ALICE");
                phone.Expect("label: 00447911123456");
            }
        }

        [Fact]
        public void PhoneNumberPageRefusesWhatItCannotVerify()
        {
            // The account must exist on the service, because the last Verify reaches it. The
            // earlier taps stop at the local checks, which are tried in turn: username, password
            // length, country code, then mobile number.
            TestPhone.AddAccount("brian", "Brian+&pass1");
            using (var phone = TestPhone.Start())
            {
                phone.Expect("== PhoneNumberPage ==");
                phone.Tap("Verify");
                phone.Expect("label: Username is required.");
                phone.Type("Username", "brian");
                phone.Type("Password", "short");
                phone.Tap("Verify");
                // "short" has 5 characters, under the minimum of 8.
                phone.Expect("label: Minimum expected password length is 8.");
                phone.Type("Password", "Brian+&pass1");
                phone.Type("Code", "999");
                phone.Type("Mobile number", "7911123457");
                phone.Tap("Verify");
                // Code 999 has no country, so the mobile number is not checked yet.
                phone.Expect("label: Invalid country code.");
                phone.Type("Code", "44");
                phone.Type("Mobile number", "791112");
                phone.Tap("Verify");
                // With a valid code, "791112" is too short to be a mobile number.
                phone.Expect("label: Invalid mobile number");
                phone.Type("Mobile number", "7911123457");
                // Every local check now passes, so the wrong password is refused by the service
                // itself.
                phone.Type("Password", "Wrong+&pass1");
                phone.Tap("Verify");

                phone.Expect("alert: Invalid sign-in attempt, check and try again. [OK]");
            }
        }

        [Fact]
        public void CodeScreenRefusesAWrongCodeCountsDownResendsAndReadsTheSms()
        {
            TestPhone.AddAccount("carol", "Carol+&pass1");
            using (var phone = TestPhone.Start())
            {
                phone.Expect("== PhoneNumberPage ==");
                TestPhone.AskForCode(phone, "carol", "Carol+&pass1", "7911123458");
                // Resend stays disabled while the code's countdown runs.
                phone.Expect("button: Resend code (disabled)");
                phone.Type("CODE", "000000");
                phone.Tap("Verify code");
                phone.Expect("alert: Invalid code 000000, check and try again. [OK]");
                phone.Answer("OK");

                // Elapsing 121 seconds lets the countdown run out, which raises the alert and
                // enables Resend.
                phone.Elapse(TimeSpan.FromSeconds(121));
                phone.Expect("alert: Mobile number was not verified, try again. [OK]");
                phone.Expect("button: Resend code");
                phone.Answer("OK");
                // The earlier code is read before resending, so that the test can show the resent
                // code is a new one.
                string firstCode = TestPhone.LastCode("00447911123458");
                phone.Tap("Resend code");
                phone.Expect("toast: New verification code requested");
                string newCode = TestPhone.LastCode("00447911123458");
                Assert.NotEqual(firstCode, newCode);
                // The page reads the code from the incoming message and signs in without the code
                // being typed.
                phone.Sms("Your SelraVia verification code is " + newCode);

                phone.Expect("== EncryptPage ==");
            }
        }

        [Fact]
        public void CancelOrBackLeavesTheCodeScreenAndTheNextOneCountsDown()
        {
            TestPhone.AddAccount("dave", "Dave+&pass12");
            using (var phone = TestPhone.Start())
            {
                phone.Expect("== PhoneNumberPage ==");
                TestPhone.AskForCode(phone, "dave", "Dave+&pass12", "7911123459");
                phone.Tap("Cancel verfication");
                phone.Expect("== PhoneNumberPage ==");
                TestPhone.AskForCode(phone, "dave", "Dave+&pass12", "7911123459");
                phone.Back();
                phone.Expect("== PhoneNumberPage ==");
                // Sixty seconds pass here, yet the next code screen still needs a full 121 seconds
                // to reach 00:00. This shows that each screen starts its own countdown and does
                // not carry on an earlier one.
                phone.Elapse(TimeSpan.FromSeconds(60));
                TestPhone.AskForCode(phone, "dave", "Dave+&pass12", "7911123459");
                phone.Elapse(TimeSpan.FromSeconds(121));

                phone.Expect("label: 00:00");
                // The newline makes the match end right after the button text, so "Resend code
                // (disabled)" would not satisfy it.
                phone.Expect("button: Resend code" + Environment.NewLine);
            }
        }

        [Fact]
        public void RestartShowsTheTabsOnlyAfterSignInWithRememberMe()
        {
            // VerifiedDevice leaves a folder where the number was verified without Remember me, so
            // the app starts there on LoginPage.
            string folder = TestPhone.VerifiedDevice("erin", "Erin+&pass12", "7911123460");
            using (var phone = TestPhone.Start(folder))
            {
                phone.Expect("== LoginPage ==");
                phone.Type("Username", "erin");
                phone.Type("Password", "Erin+&pass12");
                // With Remember me set, the next start in this folder goes straight to the tabs.
                phone.Tap("Remember me");
                phone.Tap("Sign In");
                phone.Expect("== EncryptPage ==");
            }
            using (var phone = TestPhone.Start(folder))
            {
                phone.Expect("== EncryptPage ==");
                phone.Menu();
                phone.Tap("Sign Out");
                // Signing out drops the remembered sign-in, so the third start is back on
                // LoginPage.
                phone.Answer("Yes");
                phone.Expect("== LoginPage ==");
            }
            using (var phone = TestPhone.Start(folder))
            {
                phone.Expect("== LoginPage ==");
                phone.Type("Username", "erin");
                phone.Type("Password", "Erin+&pass12");
                phone.Tap("Sign In");
                phone.Expect("== EncryptPage ==");
            }
            using (var phone = TestPhone.Start(folder))
            {
                // The sign-in just before was made without Remember me, so it is not kept across a
                // restart.
                phone.Expect("== LoginPage ==");
            }
        }

        [Fact]
        public void LoginPageShowsItsErrorsAndTheServiceAnswer()
        {
            string folder = TestPhone.VerifiedDevice("frank", "Frank+&pass1", "7911123461");
            using (var phone = TestPhone.Start(folder))
            {
                phone.Expect("== LoginPage ==");
                phone.Tap("Sign In");
                phone.Expect("label: Username is required.");
                phone.Type("Username", "frank");
                phone.Tap("Sign In");
                phone.Expect("label: Password is required.");
                phone.Type("Password", "Wrong+&pass1");
                // The helper points SELRAVIA_SERVER at a loopback port where nothing listens, and
                // restores it in a finally block.
                TestPhone.WhileTheServiceIsUnreachable(() =>
                {
                    phone.Tap("Sign In");
                    phone.Expect("alert: The server could not be reached, please contact support. [OK]");
                    phone.Answer("OK");
                });
                // With the service reachable again, the same wrong password gets the service's own
                // answer.
                phone.Tap("Sign In");

                phone.Expect("alert: Invalid username or password. [OK]");
            }
        }

        [Fact]
        public void SignOutAsksFirstAndCloseStaysSignedIn()
        {
            using (var phone = TestPhone.SignedIn("gina", "Gina+&pass12", "7911123462"))
            {
                phone.Menu();
                phone.Tap("Sign Out");
                // Answering Close keeps the user signed in, and Back leaves the menu for the tabs.
                phone.Answer("Close");
                phone.Back();
                phone.Expect("== EncryptPage ==");
                phone.Menu();
                phone.Tap("Sign Out");
                phone.Answer("Yes");

                phone.Expect("== LoginPage ==");
            }
        }

        [Fact]
        public void FirstTimeUserPageKeepsACheckedNumber()
        {
            using (var phone = TestPhone.Start())
            {
                phone.Expect("== PhoneNumberPage ==");
                // The page is pushed directly, on the main thread as Xamarin.Forms navigation
                // requires.
                Device.BeginInvokeOnMainThread(() => Shell.Current.Navigation.PushAsync(new FirstTimeUserPage()));
                phone.Expect("== FirstTimeUserPage ==");
                phone.Type("Code", "999");
                phone.Type("Mobile number", "7911123463");
                phone.Tap("Continue");
                phone.Expect("label: Invalid country code.");
                phone.Type("Code", "44");
                phone.Tap("Continue");

                phone.Expect("== EncryptPage ==");
                // LoginService.User holds the accepted number in its 00-prefixed international
                // form.
                Assert.Equal("00447911123463", LoginService.User.MobileNumber);
            }
        }
    }
}
