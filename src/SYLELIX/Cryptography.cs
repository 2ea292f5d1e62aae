using System;
using System.Security.Cryptography;
using System.Text;

namespace SYLELIX
{
    /// <summary>
    /// AES (CBC, PKCS7) text encryption as Base64. The 256-bit key is the SHA-256 of key when
    /// useHashing, else key's UTF-8 bytes padded with zeros or cut to 32; the IV is the MD5 of the key.
    /// </summary>
    public static class Cryptography
    {
        public static string Encrypt(string text, string key, bool useHashing)
        {
            using (Aes aes = Create(key, useHashing))
            {
                return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(text), aes.IV));
            }
        }

        public static string Decrypt(string text, string key, bool useHashing)
        {
            using (Aes aes = Create(key, useHashing))
            {
                return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(text), aes.IV));
            }
        }

        static Aes Create(string key, bool useHashing)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(key);
            if (useHashing)
            {
                bytes = SHA256.HashData(bytes);
            }
            else
            {
                Array.Resize(ref bytes, 32);
            }
            Aes aes = Aes.Create();
            aes.Key = bytes;
            aes.IV = MD5.HashData(bytes);
            return aes;
        }
    }
}
