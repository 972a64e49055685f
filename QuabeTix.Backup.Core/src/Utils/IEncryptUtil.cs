/*
 * Declares a pair of string operations that encrypt and decrypt text.
 */
using System.Security.Cryptography;

namespace QuabeTix.Backup.Core.Utils
{
    public interface IEncryptUtil
    {
        string Encrypt(string password);

        string Decrypt(string encryptedText);


    }
}
