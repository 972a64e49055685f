using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace LanvoDor.Common.Library.Public
{
    /// <summary>
    /// AES-256 (CBC) with the key and IV drawn from a password and salt (PBKDF2). Each encryption
    /// puts addedRandomBytesSize random bytes before the text, so the same text never encrypts the
    /// same way twice; decryption drops them again.
    /// </summary>
    public class AES256Utils
    {
        private readonly byte[] _key;
        private readonly byte[] _iv;
        private readonly int _addedRandomBytesSize;

        public AES256Utils(byte[] saltBytes, int addedRandomBytesSize, string password)
        {
            var keyAndIv = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(password), saltBytes, 1000, HashAlgorithmName.SHA256, 48);
            _key = keyAndIv[..32];
            _iv = keyAndIv[32..];
            _addedRandomBytesSize = addedRandomBytesSize;
        }

        public string EncryptText(string text)
        {
            if (text == null)
                return null;
            var textBytes = Encoding.UTF8.GetBytes(text);
            var plain = new byte[_addedRandomBytesSize + textBytes.Length];
            RandomNumberGenerator.Fill(plain.AsSpan(0, _addedRandomBytesSize));
            textBytes.CopyTo(plain, _addedRandomBytesSize);
            using (var aes = Aes.Create())
            {
                aes.Key = _key;
                return Convert.ToBase64String(aes.EncryptCbc(plain, _iv));
            }
        }

        public string DecryptText(string encryptedText)
        {
            if (encryptedText == null)
                return null;
            using (var aes = Aes.Create())
            {
                aes.Key = _key;
                var plain = aes.DecryptCbc(Convert.FromBase64String(encryptedText), _iv);
                return Encoding.UTF8.GetString(plain, _addedRandomBytesSize, plain.Length - _addedRandomBytesSize);
            }
        }
    }
}
