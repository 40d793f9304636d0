using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using SelraVia.Utility;

namespace SelraVia.Services
{
    /// <summary>
    /// AES-256 in CBC mode with a key and an IV made from the sender's and the receiver's numbers.
    /// </summary>
    public static class AESEncryption
    {
        /// <summary>
        /// Ends every text that Encrypt gives.
        /// </summary>
        private const string Marker = "<<#|#|#>>";

        public static byte[] aesKeyByte;

        /// <summary>
        /// The IV that Encrypt and Decrypt use; set it with GenerateAESIV first.
        /// </summary>
        public static byte[] aesIVByte;

        public static byte[] GenerateAESKey(string senderNumber, string receiverNumber)
        {
            return Digest(InternationalDigits(senderNumber) + ">" + InternationalDigits(receiverNumber), 32);
        }

        public static byte[] GenerateAESIV(string senderNumber, string receiverNumber)
        {
            return Digest(InternationalDigits(receiverNumber) + "<" + InternationalDigits(senderNumber), 16);
        }

        /// <summary>
        /// The cipher text in base 64, followed by the marker.
        /// </summary>
        public static string Encrypt(string plainText, byte[] key)
        {
            using (var aes = Aes.Create())
            using (var encryptor = aes.CreateEncryptor(key, aesIVByte))
            {
                byte[] plain = Encoding.UTF8.GetBytes(plainText);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length)) + Marker;
            }
        }

        /// <summary>
        /// The plain text, or an empty string when the text was not made by Encrypt with this key.
        /// </summary>
        public static string Decrypt(string cipherText, byte[] key)
        {
            if (!IsEncrypted(cipherText, Marker))
            {
                return string.Empty;
            }
            try
            {
                using (var aes = Aes.Create())
                using (var decryptor = aes.CreateDecryptor(key, aesIVByte))
                {
                    byte[] cipher = Convert.FromBase64String(cipherText.Substring(0, cipherText.Length - Marker.Length));
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipher, 0, cipher.Length));
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is CryptographicException)
            {
                return string.Empty;
            }
        }

        public static bool IsEncrypted(string text, string marker)
        {
            return text.Trim().EndsWith(marker);
        }

        /// <summary>
        /// The digits of a number in international form: "+44 7700 900123", "0044 7700 900123" and
        /// "00447700900123" all give "447700900123".
        /// </summary>
        private static string InternationalDigits(string number)
        {
            string digits = ContactHelper.ReplaceInternationalExt(number.Trim());
            ContactHelper.RemoveLetters(ref digits);
            return digits;
        }

        private static byte[] Digest(string text, int length)
        {
            using (var sha256 = SHA256.Create())
            {
                byte[] digest = sha256.ComputeHash(Encoding.UTF8.GetBytes(text));
                Array.Resize(ref digest, length);
                return digest;
            }
        }
    }
}
