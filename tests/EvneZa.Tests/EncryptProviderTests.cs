/*
 * Round-trip tests of EncryptProvider's MD5, AES and triple-DES helpers, including the null
 * results for empty input or a wrong key.
 */
using EvneZa.Core.Commom;
using Xunit;

namespace EvneZa.Tests
{
    public class EncryptProviderTests
    {
        [Fact]
        public void MD5GivesTheKnownDigest()
        {
            // The well-known MD5 of "abc", expected as 32 lower-case hex digits.
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", EncryptProvider.MD5Dencry("abc"));
        }

        [Fact]
        public void AESRoundTripsAndEmptyDecryptsToNull()
        {
            // A 16-character key; the mixed-script plaintext checks that non-ASCII text survives
            // the round trip.
            string key = "0123456789abcdef";
            string cipher = EncryptProvider.AESEncrypt("管理员 admin", key);
            Assert.NotEqual("管理员 admin", cipher);
            Assert.Equal("管理员 admin", EncryptProvider.AESDecrypt(cipher, key));
            Assert.Null(EncryptProvider.AESDecrypt("", key));
        }

        [Fact]
        public void TripleDESRoundTripsAndWrongKeyGivesNull()
        {
            string cipher = EncryptProvider.DESEncrypt("用户 alice", "abcdefghijklmnopqrstuvwx");
            Assert.Equal("用户 alice", EncryptProvider.DESDecrypt(cipher, "abcdefghijklmnopqrstuvwx"));
            // The same 24 letters in upper case are a wrong key, and decryption must return null
            // rather than throw.
            Assert.Null(EncryptProvider.DESDecrypt(cipher, "ABCDEFGHIJKLMNOPQRSTUVWX"));
        }
    }
}
