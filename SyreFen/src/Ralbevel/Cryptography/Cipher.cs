using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Ralbevel.Cryptography
{
    /// <summary>
    /// Encrypts text with AES under a key derived from a password. The result is Base64 text
    /// holding the random salt, the random IV and the cipher text.
    /// </summary>
    public static class Cipher
    {
        private const int SaltSize = 16;

        private const int Iterations = 10000;

        public static string Encrypt(string plain, string password)
        {
            byte[] salt = new byte[SaltSize];
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                random.GetBytes(salt);
            }
            using (Aes aes = CreateAes(password, salt))
            using (MemoryStream output = new MemoryStream())
            {
                aes.GenerateIV();
                output.Write(salt, 0, salt.Length);
                output.Write(aes.IV, 0, aes.IV.Length);
                using (CryptoStream crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    byte[] data = Encoding.UTF8.GetBytes(plain);
                    crypto.Write(data, 0, data.Length);
                }
                return Convert.ToBase64String(output.ToArray());
            }
        }

        /// <summary>
        /// Throws FormatException for text that is no Base64, and CryptographicException when the
        /// password or the data is wrong.
        /// </summary>
        public static string Decrypt(string cipher, string password)
        {
            byte[] data = Convert.FromBase64String(cipher);
            byte[] salt = new byte[SaltSize];
            Array.Copy(data, salt, SaltSize);
            using (Aes aes = CreateAes(password, salt))
            {
                byte[] iv = new byte[aes.BlockSize / 8];
                Array.Copy(data, SaltSize, iv, 0, iv.Length);
                aes.IV = iv;
                int start = SaltSize + iv.Length;
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, start, data.Length - start));
                }
            }
        }

        private static Aes CreateAes(string password, byte[] salt)
        {
            Aes aes = Aes.Create();
            using (Rfc2898DeriveBytes key = new Rfc2898DeriveBytes(password, salt, Iterations))
            {
                aes.Key = key.GetBytes(aes.KeySize / 8);
            }
            return aes;
        }
    }
}
