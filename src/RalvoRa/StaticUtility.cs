/*
 * Encrypts and decrypts strings with AES under a key and IV derived once from fixed text, passing
 * the result through base64 for storage. The login lookups compare against Encrypt's output. The
 * file also holds the error-type enum.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace RalvoRa
{
    /// <summary>Deterministic password encryption: the same text always gives the same stored value.</summary>
    public static class StaticUtility
    {
        /// <summary>
        /// SHA-256 gives 32 bytes, so AES runs with a 256-bit key.
        /// </summary>
        private static readonly byte[] Key = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("RalvoRa.StaticUtility.Key"));
        /// <summary>
        /// MD5 gives 16 bytes, the AES block size an IV needs.
        /// </summary>
        private static readonly byte[] IV = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes("RalvoRa.StaticUtility.IV"));

        public static string Encrypt(string text)
        {
            // Null and empty both give an empty string without encrypting.
            if (string.IsNullOrEmpty(text)) return string.Empty;
            using (Aes aes = Aes.Create())
            using (ICryptoTransform encryptor = aes.CreateEncryptor(Key, IV))
            {
                byte[] plain = Encoding.UTF8.GetBytes(text);
                // Aes.Create defaults to CBC with PKCS7 padding, so a 5-byte password pads to 16
                // bytes (24 base64 characters), and a 16-byte one pads to 32 bytes (44
                // characters).
                return Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        public static string Decrypt(string text)
        {
            if (string.IsNullOrEmpty(text)) return string.Empty;
            using (Aes aes = Aes.Create())
            using (ICryptoTransform decryptor = aes.CreateDecryptor(Key, IV))
            {
                // Text that is not base64 throws FormatException; text made under another key can
                // throw CryptographicException during unpadding.
                byte[] cipher = Convert.FromBase64String(text);
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipher, 0, cipher.Length));
            }
        }
    }

    public static class Constants
    {
        public enum enErorTypes
        {
            UnauthorizedError,
            InternalServerError,
            InputError
        }
    }
}
