/*
 * Checks two things: that PhoneNumberViewModel turns a country code into a country name, and that
 * ContactHelper's mobile number check rewrites an accepted number in place through its ref
 * argument.
 */
using System;
using SelraVia.Utility;
using SelraVia.ViewModels;
using Xunit;

namespace SelraVia.Tests
{
    public class PhoneNumberTests
    {
        [Theory]
        [InlineData("44", "United Kingdom")]
        [InlineData("999", "")]
        public void CountryCodeShowsItsCountry(string code, string name)
        {
            var viewModel = new PhoneNumberViewModel { CountryCode = code };

            Assert.Equal(name, viewModel.CountryName);
        }

        [Fact]
        public void ValidMobileNumberIsRewrittenInInternationalForm()
        {
            string number = "+447911123456";

            Assert.True(ContactHelper.ValidateMobileNumber(ref number, "GB"));
            Assert.Equal("00447911123456", number);
        }

        [Fact]
        public void InvalidMobileNumberIsRefusedAndUnparsableOneThrows()
        {
            string tooShort = "+44791";
            string letters = "+abc";

            Assert.False(ContactHelper.ValidateMobileNumber(ref tooShort, "GB"));
            // A refused number is left exactly as it was typed.
            Assert.Equal("+44791", tooShort);
            // Assert.Throws passes only for the exact type Exception, not for a subclass of it.
            Assert.Throws<Exception>(() => ContactHelper.ValidateMobileNumber(ref letters, "GB"));
        }
    }
}
