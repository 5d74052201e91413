/*
 * Converts strings to Base64 ciphertext and back using one built-in password. Each public method
 * turns the text into bytes and hashes the password with SHA-256, then passes both to a private
 * twin. The twin derives a key and IV with PBKDF2 (fixed salt, 1000 iterations) and runs Rijndael
 * in CBC mode through a CryptoStream. Key and IV depend only on password and salt, so equal inputs
 * give equal outputs, and Decrypt reverses Encrypt only while both keep identical settings.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ClassLibrary.Service.ActivationModule.Models
{
    public static class Cipher
    {
        /// <summary>
        /// Salt for key derivation in both private methods; changing it, or the password below,
        /// leaves earlier ciphertext undecryptable.
        /// </summary>
        private static byte[] saltBytes = new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 };
        private static string password = @"CHANGE_ME_PASSWORD";

        /// <summary>
        /// Null passes through as null. With the default padding, an empty string still yields one
        /// 16-byte block, which is 24 Base64 characters, and 20 bytes of UTF-8 become 32.
        /// </summary>
        public static string Encrypt(string plainText)
        {
            if (plainText == null)
            {
                return null;
            }

            var bytesToBeEncrypted = Encoding.UTF8.GetBytes(plainText);
            var passwordBytes = Encoding.UTF8.GetBytes(password);
            passwordBytes = SHA256.Create().ComputeHash(passwordBytes);

            return Convert.ToBase64String(Encrypt(bytesToBeEncrypted, passwordBytes));
        }

        /// <summary>
        /// Invalid Base64 throws FormatException before any decryption; the decrypted bytes are
        /// read back as UTF-8.
        /// </summary>
        public static string Decrypt(string encryptedText)
        {
            if (encryptedText == null)
            {
                return null;
            }

            var bytesToBeDecrypted = Convert.FromBase64String(encryptedText);
            var passwordBytes = Encoding.UTF8.GetBytes(password);
            passwordBytes = SHA256.Create().ComputeHash(passwordBytes);

            var bytes = Decrypt(bytesToBeDecrypted, passwordBytes);
            return Encoding.UTF8.GetString(bytes);
        }

        private static byte[] Encrypt(byte[] bytesToBeEncrypted, byte[] passwordBytes)
        {
            byte[] encryptedBytes = null;

            using (var ms = new MemoryStream())
            {
                using (var rijndaelManaged = new RijndaelManaged())
                {
                    // The key takes the first 32 derived bytes and the IV the next 16, so both
                    // methods must request them in the same order.
                    var key = new Rfc2898DeriveBytes(passwordBytes, saltBytes, 1000);
                    rijndaelManaged.KeySize = 256;
                    rijndaelManaged.BlockSize = 128;
                    rijndaelManaged.Key = key.GetBytes(rijndaelManaged.KeySize / 8);
                    rijndaelManaged.IV = key.GetBytes(rijndaelManaged.BlockSize / 8);
                    rijndaelManaged.Mode = CipherMode.CBC;
                    using (var cs = new CryptoStream(ms, rijndaelManaged.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(bytesToBeEncrypted, 0, bytesToBeEncrypted.Length);
                        // Closing writes the final padded block; calling ToArray before this would
                        // leave that block out.
                        cs.Close();
                    }

                    encryptedBytes = ms.ToArray();
                }
            }

            return encryptedBytes;
        }

        private static byte[] Decrypt(byte[] bytesToBeDecrypted, byte[] passwordBytes)
        {
            byte[] decryptedBytes = null;

            using (var ms = new MemoryStream())
            {
                using (var rijndaelManaged = new RijndaelManaged())
                {
                    var key = new Rfc2898DeriveBytes(passwordBytes, saltBytes, 1000);
                    rijndaelManaged.KeySize = 256;
                    rijndaelManaged.BlockSize = 128;
                    rijndaelManaged.Key = key.GetBytes(rijndaelManaged.KeySize / 8);
                    rijndaelManaged.IV = key.GetBytes(rijndaelManaged.BlockSize / 8);
                    rijndaelManaged.Mode = CipherMode.CBC;
                    using (var cs = new CryptoStream(ms, rijndaelManaged.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(bytesToBeDecrypted, 0, bytesToBeDecrypted.Length);
                        // Closing decrypts the last block and strips its padding, throwing
                        // CryptographicException when the padding is not valid.
                        cs.Close();
                    }

                    decryptedBytes = ms.ToArray();
                }
            }

            return decryptedBytes;
        }
    }
}
