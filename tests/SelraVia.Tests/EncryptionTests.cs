/*
 * Checks AESEncryption on its own, without a phone: a message encrypted from one number to another
 * must decrypt only for that pair. Both helpers set the static aesIVByte from the sender and
 * receiver just before the call. They then encrypt or decrypt with the key derived from that same
 * pair, so neither helper runs with an IV set for an earlier pair.
 */
using SelraVia.Services;
using Xunit;

namespace SelraVia.Tests
{
    public class EncryptionTests
    {
        private static string EncryptFor(string sender, string receiver, string message)
        {
            AESEncryption.aesIVByte = AESEncryption.GenerateAESIV(sender, receiver);
            return AESEncryption.Encrypt(message, AESEncryption.GenerateAESKey(sender, receiver));
        }

        private static string DecryptFrom(string sender, string receiver, string text)
        {
            AESEncryption.aesIVByte = AESEncryption.GenerateAESIV(sender, receiver);
            return AESEncryption.Decrypt(text, AESEncryption.GenerateAESKey(sender, receiver));
        }

        [Fact]
        public void MessageForBDecryptsAtBWhateverFormEachHoldsTheNumbersInAndNowhereElse()
        {
            string text = EncryptFor("+44 7700 900123", "0044 7700 900456", "Meet at 6 & bring ü");

            Assert.True(AESEncryption.IsEncrypted(text, "<<#|#|#>>"));
            // Spaces and a '00' or '+' prefix do not change the result. The sender is written '+44
            // 7700 900123' when encrypting and '00447700900123' here, and the receiver the other
            // way round.
            Assert.Equal("Meet at 6 & bring ü", DecryptFrom("00447700900123", "+44 7700 900456", text));
            // A different receiver gives an empty string rather than an exception.
            Assert.Equal("", DecryptFrom("+44 7700 900123", "+44 7700 900789", text));
        }

        [Fact]
        public void BrokenOrUnmarkedTextDoesNotDecrypt()
        {
            string text = EncryptFor("+447700900123", "+447700900456", "hello");

            // Text with its first two characters removed, and plain 'hello' that was never
            // encrypted, both decrypt to an empty string.
            Assert.Equal("", DecryptFrom("+447700900123", "+447700900456", text.Substring(2)));
            Assert.Equal("", DecryptFrom("+447700900123", "+447700900456", "hello"));
            Assert.False(AESEncryption.IsEncrypted("hello", "<<#|#|#>>"));
        }
    }
}
