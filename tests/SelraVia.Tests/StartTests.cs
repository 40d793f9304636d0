/*
 * Starts the app in a new, empty device folder and checks its first pages and the first error on
 * PhoneNumberPage.
 */
using Xunit;

namespace SelraVia.Tests
{
    public class StartTests
    {
        [Fact]
        public void FreshDeviceShowsPhoneNumberPageAndItsErrors()
        {
            using (var phone = TestPhone.Start())
            {
                // A fresh device shows LoadingPage before PhoneNumberPage.
                phone.Expect("== LoadingPage ==");
                phone.Expect("== PhoneNumberPage ==");
                phone.Type("Username", "alice");
                phone.Tap("Verify");

                // Since a username was typed, the missing password is the error shown.
                phone.Expect("label: Password is required.");
            }
        }
    }
}
