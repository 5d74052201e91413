using System.Security.Cryptography;
using System.Text;

namespace ClassLibrary.Entities.Helper
{
    /// <summary>
    /// Hashing of passwords: they are stored and compared as hashes only.
    /// </summary>
    public static class Security
    {
        /// <summary>
        /// The SHA-256 digest of the UTF-8 text as 64 uppercase hex digits; null gives null.
        /// </summary>
        public static string GetHashString(string inputString)
        {
            if (inputString == null)
            {
                return null;
            }

            byte[] hash;
            using (var sha256 = SHA256.Create())
            {
                hash = sha256.ComputeHash(Encoding.UTF8.GetBytes(inputString));
            }

            var sb = new StringBuilder(hash.Length * 2);
            foreach (byte b in hash)
            {
                sb.Append(b.ToString("X2"));
            }

            return sb.ToString();
        }
    }
}
