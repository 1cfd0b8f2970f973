using System;
using System.Security.Cryptography;
using System.Text;

namespace Evviria.Compatibility
{
    /// <summary>
    /// Passwords are written to the settings file only in encrypted form.
    /// </summary>
    public static class Encryption
    {
        /// <summary>
        /// Encrypts the password with AES under a key derived from its slot, and returns the IV
        /// and the cipher text as Base64, which holds no blank or quote.
        /// </summary>
        public static string SetEncryptedPassword(int slot, string password)
        {
            using (var sha = SHA256.Create())
            using (var aes = Aes.Create())
            {
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes("EvviriaPasswordSlot" + slot));
                aes.GenerateIV();
                var plain = Encoding.UTF8.GetBytes(password);
                using (var enc = aes.CreateEncryptor())
                {
                    var cipher = enc.TransformFinalBlock(plain, 0, plain.Length);
                    var all = new byte[aes.IV.Length + cipher.Length];
                    aes.IV.CopyTo(all, 0);
                    cipher.CopyTo(all, aes.IV.Length);
                    return Convert.ToBase64String(all);
                }
            }
        }
    }
}
