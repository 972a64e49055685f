/*
 * Stores an email alert recipient with two weekly-summary switches, one for successes and one for
 * errors.
 */
using System;
using System.Runtime.Serialization;

namespace QuabeTix.Backup.Schema
{
    public class EmailAlert : BaseEntity
    {
        [DataMember]
        public string Email { get; set; }
        [DataMember]
        public DateTime TS { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public bool ResumenSamanalExitos { get; set; }
        [DataMember]
        public bool ResumenSamanalErrores { get; set; }
        /// <summary>
        /// Each new instance is stamped with the local time and a fresh random Guid, so ID is never
        /// left empty.
        /// </summary>
        public EmailAlert()
        {
            this.TS = DateTime.Now;
            this.ID = Guid.NewGuid();
        }
    }
}
