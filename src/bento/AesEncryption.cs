using System;
using System.Security.Cryptography;
using System.Text;

namespace bento
{
    /// <summary>
    /// Encrypts the cached login (token and ids) with AES-256-CBC under the app's own key, so the preferences do not
    /// hold them in clear. The key is fixed: it must stay the same across runs and versions, or cached logins can no
    /// longer be read.
    /// </summary>
    public static class AesEncryption
    {
        private const int IvSize = 16;

        private static readonly byte[] Key = SHA256.HashData(Encoding.UTF8.GetBytes("bento.login-cache.v1"));

        public static byte[] GenerateNewIV()
        {
            return RandomNumberGenerator.GetBytes(IvSize);
        }

        /// <summary>
        /// The text encrypted with this IV, as base64.
        /// </summary>
        public static string Encrypt(string plainText, byte[] iv)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = Key;
                return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText ?? ""), iv, PaddingMode.PKCS7));
            }
        }

        /// <summary>
        /// The text that Encrypt gave as base64 with the same IV.
        /// </summary>
        public static string Decrypt(string cipherText, byte[] iv)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = Key;
                return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(cipherText), iv, PaddingMode.PKCS7));
            }
        }
    }
}
