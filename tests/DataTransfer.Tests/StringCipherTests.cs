using System;
using DataTransfer;
using Xunit;

namespace DataTransfer.Tests
{
    public class StringCipherTests
    {
        [Theory]
        [InlineData("filetomysql")]
        [InlineData("")]
        public void Decrypt_WithTheSamePassphrase_GivesTheTextBack(string text)
        {
            string cipherText = StringCipher.Encrypt(text, "SESSION_CIPHER_PASSPHRASE");

            Assert.NotEqual(text, cipherText);
            Assert.Equal(text, StringCipher.Decrypt(cipherText, "SESSION_CIPHER_PASSPHRASE"));
        }

        [Fact]
        public void Decrypt_WithAnotherPassphrase_Throws()
        {
            string cipherText = StringCipher.Encrypt("secret", "SESSION_CIPHER_PASSPHRASE");

            Assert.ThrowsAny<Exception>(() => StringCipher.Decrypt(cipherText, "ENCRYPTION_KEY_PLACEHOLDER"));
        }
    }
}
