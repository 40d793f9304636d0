/*
 * Normalises and validates phone numbers with libphonenumber. Regex helpers strip whitespace or
 * every non-digit. The validators parse a number for a region and either rewrite it into a
 * "00"-prefixed international form or return its national part. ReplaceInternationalExt turns that
 * "00" prefix back into "+".
 */
namespace SelraVia.Utility
{
    using System;
    using System.Text.RegularExpressions;
    using PhoneNumbers;
using System.Linq;

    public class ContactHelper
    {
        public static string ReplaceInternationalExt(string number)
        {
            // Only a leading "00" is replaced, so "0044123" becomes "+44123" while an inner "00"
            // stays.
            string newNumb = Regex.Replace(number, "^00", "+");
            return newNumb;
        }

        public static void RemoveWhitespace(ref string str)
        {
            str = Regex.Replace(str, @"\s", "");
        }


        public static void RemoveLetters(ref string str)
        {
            // Strips every non-digit, including "+", so "+44 (0)20" becomes "44020".
            str = Regex.Replace(str, @"\D+", "");
        }
        public static bool ValidatePhoneNumber( string number)
        {
            var phoneUtil = PhoneNumberUtil.GetInstance();
            try
            {
                // Region "ZZ" is the unknown region, so the number must carry its own country
                // code, such as a leading "+", or Parse throws.
                var numberProto = phoneUtil.Parse(number, "ZZ");
                return phoneUtil.IsValidNumber(numberProto);

            }
            catch (NumberParseException e)
            {
                throw e;
            }
        }

        public static bool ValidateMobileNumber(ref string number, string region)
        {
            var phoneUtil = PhoneNumberUtil.GetInstance();
            try
            {
                var numberProto = phoneUtil.Parse(number, region.ToUpper());
                if (phoneUtil.IsValidNumber(numberProto))
                {
                    var nationalNumber = numberProto.NationalNumber;
                    var countryCode = numberProto.CountryCode;
                    // Country code 44 with national number 7700900123 gives "00447700900123",
                    // which ReplaceInternationalExt converts back to "+447700900123".
                    number = "00"+ countryCode.ToString() + nationalNumber.ToString();
                    return true;
                }

            }
            catch (NumberParseException e)
            {
                // A parse failure surfaces as a plain Exception carrying only the parser's
                // message, while a number that parses but is invalid returns false below.
                throw new Exception(e.Message);
            }
            return false;
        }

        public static string GetNationalNumber(ref string number, string region)
        {
            var phoneUtil = PhoneNumberUtil.GetInstance();
            try
            {
                var numberProto = phoneUtil.Parse(number, region.ToUpper());
                var nationalNumber = numberProto.NationalNumber;
                var countryCode = numberProto.CountryCode;
                if (phoneUtil.IsValidNumber(numberProto))
                {
                    return nationalNumber.ToString();
                }
            }
            catch (NumberParseException e)
            {
                throw new Exception(e.Message);
            }
            // Reached only when the number parsed but is invalid, and the ref argument is never
            // changed by this method.
            return null;
        }
        public static string ReverseString(string s)
        {
            char[] charArray = s.ToCharArray();
            Array.Reverse(charArray);
            return new string(charArray);
        }
    }
}
