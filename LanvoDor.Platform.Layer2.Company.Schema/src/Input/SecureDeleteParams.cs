/*
 * Carries the instance to delete, whether to keep its data, and the user's password, which is
 * encrypted only while the object is serialized. Callbacks encrypt before writing, restore
 * plaintext afterwards and decrypt after reading, all through one shared AES256Utils instance.
 */
using System;
using System.Runtime.Serialization;
using LanvoDor.Common.Library.Public;

namespace LanvoDor.Platform.Layer2.Company.Schema.Input
{
    public class SecureDeleteParams
    {
        private static byte[] salt = new byte[] {0, 0, 0, 0, 0, 0, 0, 0};
        private static int randomBytes = 4;
        private static string seedPass = "SEED_PASSPHRASE_PLACEHOLDER";
        /// <summary>
        /// Static initializers run in textual order, so the three fields above must stay before
        /// this one or it would be built from null and zero.
        /// </summary>
        private static AES256Utils _utils = new AES256Utils(salt, randomBytes, seedPass);

        public Guid InstanceID { get; set; }

        public bool KeepInfo { get; set; }

        public string UserPassword { get; set; }

        public SecureDeleteParams(Guid instanceid, string userpassword, bool keepinfo = false)
        {
            InstanceID = instanceid;
            UserPassword = userpassword;
            KeepInfo = keepinfo;
        }

        public SecureDeleteParams()
        {
        }

        [OnSerializing]
        internal void OnSerializing(StreamingContext context)
        {
            // Null or empty passwords pass through unchanged; otherwise the property holds
            // ciphertext while the serializer writes it.
            UserPassword = string.IsNullOrEmpty(UserPassword) ? UserPassword : _utils.EncryptText(UserPassword);
        }

        [OnSerialized]
        internal void OnSerialized(StreamingContext context)
        {
            try
            {
                // Decrypting the value set in OnSerializing leaves the caller's object holding
                // plaintext again.
                UserPassword = string.IsNullOrEmpty(UserPassword) ? UserPassword : _utils.DecryptText(UserPassword);
            }
            catch
            {
                throw new ArgumentException("Parameter must be encrypted", "UserPassword");
            }
        }

        [OnDeserialized]
        internal void OnDeserialized(StreamingContext context)
        {
            try
            {
                // Text that fails to decrypt surfaces as an ArgumentException on UserPassword,
                // replacing the original error.
                UserPassword = string.IsNullOrEmpty(UserPassword) ? UserPassword : _utils.DecryptText(UserPassword);
            }
            catch
            {
                throw new ArgumentException("Parameter must be encrypted", "UserPassword");
            }
        }
    }
}
