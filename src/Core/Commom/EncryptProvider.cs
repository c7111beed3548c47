/*
 * Wraps symmetric string and byte encryption. The AES methods call the library's AESProvider
 * singleton with UTF-8 keys and Base64 text, MD5 hashing goes to its MD5Provider singleton, and
 * the DES-named methods run TripleDES in ECB mode with PKCS7 padding. Each string method converts
 * text to UTF-8 and calls its byte-array counterpart, and the encrypt methods return Base64; the
 * decrypt methods reverse these steps. Both TripleDES directions derive the key in the same way,
 * so text round-trips only when the same key string is used on each side.
 */
using Jalrano.Crypto;
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace EvneZa.Core.Commom
{
    public class EncryptProvider
    {
        #region MD5
        public static string MD5Dencry(string input)
        {
            return MD5Provider.Instance.MD5Hash(input, true);
        }
        #endregion

        #region AES
        public static string AESEncrypt(string data, string key)
        {
            var rawData = Encoding.UTF8.GetBytes(data);
            var rawKey = Encoding.UTF8.GetBytes(key);
            return AESEncryptBytes(rawData, rawKey);
        }

        public static string AESDecrypt(string data, string key)
        {
            // Null or empty input returns null before any Base64 parsing; non-empty text that is
            // not valid Base64 makes Convert.FromBase64String throw FormatException.
            if (string.IsNullOrEmpty(data))
            {
                return null;
            }
            var rawData = Convert.FromBase64String(data);
            var rawKey = Encoding.UTF8.GetBytes(key);
            return AESDecryptBytes(rawData, rawKey);
        }

        public static string AESEncryptBytes(byte[] toEncryptArray, byte[] key)
        {
            // The cipher bytes are returned as Base64 so they can be stored as text and later
            // passed back to AESDecrypt.
            byte[] resultArray = AESProvider.Instance.EncryptBytes(toEncryptArray, key, null);
            return Convert.ToBase64String(resultArray, 0, resultArray.Length);
        }

        public static string AESDecryptBytes(byte[] data, byte[] key)
        {
            if (data == null)
            {
                return null;
            }
            byte[] decryptedArray = AESProvider.Instance.DecryptBytes(data, key, null);
            // Plaintext bytes are decoded as UTF-8, the same encoding AESEncrypt uses on the way
            // in.
            return Encoding.UTF8.GetString(decryptedArray);
        }
        #endregion

        #region DES
        /// <summary>
        /// DES加密字符串
        /// </summary>
        /// <param name="data">加密数据</param>
        /// <param name="key">密钥</param>
        /// <returns>加密后Base64编码</returns>
        public static string DESEncrypt(string data, string key)
        {
            //加密
            byte[] bytesencry = DESEncrypt(Encoding.UTF8.GetBytes(data), key);
            // The byte overload returns null when writing or flushing the cipher stream fails, and
            // that null is returned here in place of Base64 text.
            if (bytesencry == null)
            {
                return null;
            }

            //Base64转换
            return Convert.ToBase64String(bytesencry);
        }
        /// <summary>
        /// DES加密字节数组
        /// </summary>
        public static byte[] DESEncrypt(byte[] data, string key)
        {
            using (MemoryStream mStream = new MemoryStream())
            {
                using (TripleDES tdsp = TripleDES.Create())
                {
                    //必须为24个字符
                    byte[] byteTemp = new byte[24];
                    // The key is padded with spaces to 24 characters, and then its first 24 UTF-8
                    // bytes are taken. For example, "abc" becomes abc plus 21 spaces, and a longer
                    // key is cut to its first 24 bytes. Because padding counts characters and
                    // multi-byte characters only add bytes, there are always at least 24 bytes to
                    // copy.
                    Array.Copy(Encoding.UTF8.GetBytes(key.PadRight(byteTemp.Length)), byteTemp, byteTemp.Length);
                    // ECB uses no IV, so the same data and key always give the same ciphertext,
                    // and the decryptor needs only the key.
                    tdsp.Mode = CipherMode.ECB;
                    // PKCS7 pads to the 8-byte TripleDES block: 5 bytes of input become 8 bytes of
                    // ciphertext, and exactly 8 bytes become 16.
                    tdsp.Padding = PaddingMode.PKCS7;
                    tdsp.Key = byteTemp;
                    using (CryptoStream cStream = new CryptoStream(mStream, tdsp.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        // Only failures while writing are turned into null; a null key or an
                        // exception from the key setup above reaches the caller.
                        try
                        {
                            cStream.Write(data, 0, data.Length);
                            // FlushFinalBlock writes the padded last block into mStream; calling
                            // ToArray before it would leave that block out.
                            cStream.FlushFinalBlock();
                            return mStream.ToArray();
                        }
                        catch (Exception)
                        {
                            return null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// DES解密字符串
        /// </summary>
        /// <param name="data">解密数据</param>
        /// <param name="key">密钥</param>
        public static string DESDecrypt(string data, string key)
        {
            //Base64转换
            byte[] byteresult = DESDecrypt(Convert.FromBase64String(data), key);
            //解密
            if (byteresult == null)
            {
                // Null here means the byte overload caught a decryption error, such as a wrong key
                // or damaged padding.
                return null;
            }

            //解密为字符串
            return Encoding.UTF8.GetString(byteresult);
        }
        /// <summary>
        /// DES解密字节数组
        /// </summary>
        public static byte[] DESDecrypt(byte[] data, string key)
        {
            // Key derivation matches DESEncrypt exactly: pad with spaces to 24 characters, then
            // take the first 24 UTF-8 bytes.
            byte[] byteTemp = new byte[24];
            Array.Copy(Encoding.UTF8.GetBytes(key.PadRight(byteTemp.Length)), byteTemp, byteTemp.Length);
            using (MemoryStream msDecrypt = new MemoryStream(data))
            {
                using (TripleDES tdsp = TripleDES.Create())
                {
                    tdsp.Mode = CipherMode.ECB;
                    tdsp.Padding = PaddingMode.PKCS7;
                    tdsp.Key = byteTemp;
                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, tdsp.CreateDecryptor(), CryptoStreamMode.Read))
                    {
                        try
                        {

                            // PKCS7 only adds bytes, so the plaintext is never longer than the
                            // ciphertext and data.Length is a large enough buffer.
                            byte[] fromEncrypt = new byte[data.Length];
                            //Read the data out of the crypto stream.
                            int readLen = 0;
                            int count;
                            // Read may return fewer bytes than requested, so the loop keeps
                            // reading until it returns 0; for 8 bytes of ciphertext holding 5
                            // bytes of data, readLen ends at 5.
                            while ((count = csDecrypt.Read(fromEncrypt, readLen, data.Length - readLen)) > 0)
                            {
                                readLen += count;
                            }
                            // The buffer is trimmed to readLen so the unused tail of the buffer is
                            // not returned.
                            byte[] outData = new byte[readLen];
                            Array.Copy(fromEncrypt, 0, outData, 0, readLen);
                            return outData;
                        }
                        catch
                        {
                            // A wrong key or corrupt padding throws during Read, and the call then
                            // returns null.
                            return null;
                        }
                    }
                }
            }
        }
        #endregion
    }
}
