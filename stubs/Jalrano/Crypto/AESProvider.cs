// Stand-in for the Jalrano framework: AES through System.Security.Cryptography.
// A null iv means ECB, any other CBC with that iv; the padding is PKCS7.
using System.Security.Cryptography;

namespace Jalrano.Crypto
{
    public class AESProvider
    {
        public static AESProvider Instance { get; } = new AESProvider();

        public byte[] EncryptBytes(byte[] data, byte[] key, byte[] iv)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                return iv == null ? aes.EncryptEcb(data, PaddingMode.PKCS7) : aes.EncryptCbc(data, iv, PaddingMode.PKCS7);
            }
        }

        public byte[] DecryptBytes(byte[] data, byte[] key, byte[] iv)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                return iv == null ? aes.DecryptEcb(data, PaddingMode.PKCS7) : aes.DecryptCbc(data, iv, PaddingMode.PKCS7);
            }
        }
    }
}
