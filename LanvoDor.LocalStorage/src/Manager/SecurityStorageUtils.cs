using LanvoDor.Common.Library.Public;

namespace LanvoDor.LocalStorage.Manager
{
    /// <summary>
    /// Connection strings travel and are stored encrypted the way SuscriptionParams encrypts them
    /// (AES256Utils, same salt, random prefix and passphrase); this reads them back.
    /// </summary>
    public static class SecurityStorageUtils
    {
        private static readonly AES256Utils _aes256Utils = new AES256Utils(new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 }, 4, "PLACEHOLDER_PASSWORD");

        public static string Decrypt(string encryptedText)
        {
            return _aes256Utils.DecryptText(encryptedText);
        }
    }
}
