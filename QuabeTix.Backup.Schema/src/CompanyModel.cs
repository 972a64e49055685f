/*
 * Serializable wrapper for a list of companies. The constructor leaves Companies null until a
 * caller assigns it.
 */
using System;
using System.Collections.Generic;

namespace QuabeTix.Backup.Schema
{
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public class CompanyModel
    {
        public CompanyModel()
        {
        }

        [System.Runtime.Serialization.DataMember]
        public List<CompanyInfo> Companies { get; set; }

    }
}
