/*
 * Turns text into a Base64 string by AES encryption with the Key and IV fields, and back again;
 * Aes.Create defaults to CBC mode with PKCS7 padding.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Assets.Scripts.Wind.Utils
{
    public static class ParseUtils
    {
        private static readonly byte[] Key = Encoding.UTF8.GetBytes("7Rk2pQ9vXw4mZt8bNc3hJf6sLd1gYe5a");
        private static readonly byte[] IV = Encoding.UTF8.GetBytes("Hq4nW8cT2vB6xM0k");

        public static string Encrypt(string text)
        {
            using (var aes = Aes.Create())
            using (var encryptor = aes.CreateEncryptor(Key, IV))
            {
                var data = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }

        public static string Decrypt(string text)
        {
            using (var aes = Aes.Create())
            using (var decryptor = aes.CreateDecryptor(Key, IV))
            {
                // Input that is not Base64 throws FormatException, and data not made by Encrypt
                // with the same key usually throws CryptographicException on padding.
                var data = Convert.FromBase64String(text);
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }
    }
}
