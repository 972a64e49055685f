/*
 * Holds email, liccode, expiration, typelic and ActivationCode values for a user, all kept as
 * strings without any parsing.
 */
using System;
using System.Runtime.Serialization;

namespace QuabeTix.Backup.Schema
{
    [DataContract]
    public class DataUser
    {
        public string email { get; set; }
        public string liccode { get; set; }
        public string expiration { get; set; }
        public string typelic { get; set; }
        public String ActivationCode { get; set; }

    }
}
