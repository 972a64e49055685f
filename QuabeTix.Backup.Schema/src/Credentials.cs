/*
 * Plain holder for an access key, secret and session token together with the bucket, license and
 * storage figures and any error or message text returned with them. Every field, including limits,
 * usage and expiration, is a string.
 */
using System;

namespace QuabeTix.Backup.Schema
{
    public class Credentials
    {
        public String AccessKeyId { get; set; }
        public String SecretAccessKey { get; set; }
        public String SessionToken { get; set; }
        public String bucketName { get; set; }
        public String licenseId { get; set; }
        public String storageLimit { get; set; }
        public String storageUsed { get; set; }
        public String expirationDate { get; set; }
        public String errorMessage { get; set; }
        public String error { get; set; }
        public String message { get; set; }
    }
}
