using System;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace LanvoDor.Common.Library.Public
{
    public static class HashUtils
    {
        /// <summary>
        /// Error code of a method: the hex SHA-256 of its declaring type and signature, cut to 16
        /// characters, so the same method always gives the same code.
        /// </summary>
        public static string getHash(MethodBase methodBase)
        {
            if (methodBase == null)
                return string.Empty;
            var signature = $"{methodBase.DeclaringType?.FullName}.{methodBase}";
            var hash = SHA256.HashData(Encoding.UTF8.GetBytes(signature));
            return Convert.ToHexString(hash, 0, 8);
        }
    }
}
