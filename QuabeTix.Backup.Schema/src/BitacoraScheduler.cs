/*
 * Serializable scheduler log entry that ties a company alias, RFC and GUIDDSL to a file, a date
 * string and a comment.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;

namespace QuabeTix.Backup.Schema
{
    [Serializable]
    [DataContract]
    public class BitacoraScheduler:BaseEntity
    {
        /// <summary>
        /// Hides the inherited ID with a serialized one, while the base ID remains a separate,
        /// unserialized value.
        /// </summary>
        [DataMember]
        public new Guid ID { get; set; }
        [DataMember]
        public string Alias { get; set; }
        [DataMember]
        public string RFC { get; set; }
        [DataMember]
        public string GUIDDSL { get; set; }
        [DataMember]
        public string File { get; set; }
        [DataMember]
        public string Date { get; set; }
        [DataMember]
        public string Comment { get; set; }
        [IgnoreDataMember]
        [NotMapped]
        public bool ShowaAdGrid { get; set; }
        public string ProductName { get; set; }
    }
}
