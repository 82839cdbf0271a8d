using System;
using System.Security.Cryptography;
using System.Text;

namespace SystemCore.XML.Operation
{
    /// <summary>
    /// The password encryption of info.ini: AES with the key below and a fresh IV on each call.
    /// The IV is put before the cipher text, and the two are written as one Base64 line.
    /// </summary>
    public static class Cryptography
    {
        private static readonly byte[] m_key = Encoding.UTF8.GetBytes("UserAccount info.ini password!!!");

        /// <summary>
        /// A null password is taken as the empty one.
        /// </summary>
        public static string Encrypt(string plainText)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = m_key;
                byte[] iv = aes.IV;
                byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText ?? ""), iv);
                byte[] line = new byte[iv.Length + cipher.Length];
                iv.CopyTo(line, 0);
                cipher.CopyTo(line, iv.Length);
                return Convert.ToBase64String(line);
            }
        }

        /// <summary>
        /// Throws when the text is not what Encrypt writes.
        /// </summary>
        public static string Decrypt(string cipherText)
        {
            byte[] line = Convert.FromBase64String(cipherText);
            using (Aes aes = Aes.Create())
            {
                aes.Key = m_key;
                int ivLength = aes.BlockSize / 8;
                byte[] iv = line[..ivLength];
                return Encoding.UTF8.GetString(aes.DecryptCbc(line[ivLength..], iv));
            }
        }
    }
}
