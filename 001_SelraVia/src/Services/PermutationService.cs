using System;
using System.Security.Cryptography;
using System.Text;

namespace SelraVia.Services
{
    /// <summary>
    /// The hash and the keyed permutation that the requests to the sign-in service carry.
    /// </summary>
    public static class PermutationService
    {
        /// <summary>
        /// Puts the SHA-256 hash of the message, as upper-case hex, into hash; false on failure.
        /// </summary>
        public static bool ComputeHashFunction(string message, ref string hash)
        {
            try
            {
                using (var sha256 = SHA256.Create())
                {
                    hash = ToHex(sha256.ComputeHash(Encoding.UTF8.GetBytes(message)));
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Each byte of the value XORed with the SHA-256 hash of the key, repeated, as upper-case
        /// hex, so the result is safe in a URL query.
        /// </summary>
        public static string Permutation(string key, string value)
        {
            using (var sha256 = SHA256.Create())
            {
                byte[] pad = sha256.ComputeHash(Encoding.UTF8.GetBytes(key));
                byte[] bytes = Encoding.UTF8.GetBytes(value);
                for (int i = 0; i < bytes.Length; i++)
                {
                    bytes[i] ^= pad[i % pad.Length];
                }
                return ToHex(bytes);
            }
        }

        private static string ToHex(byte[] bytes)
        {
            return BitConverter.ToString(bytes).Replace("-", "");
        }
    }
}
