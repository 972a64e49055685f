/*
 * Describes an instance by ID, name and RFC, with the license service, company and license it
 * belongs to.
 */
using System;

namespace LanvoDor.Platform.Layer2.Company.Schema.Results
{
    public class InstanceResult
    {
        public Guid ID { get; set; }

        public string Name { get; set; }

        public string RFC { get; set; }

        public Guid LicenseServiceID { get; set; }

        public Guid CompanyID { get; set; }

        public Guid LicenseID { get; set; }

        public InstanceResult()
        {
        }

        /// <summary>
        /// Arguments run id, name, rfc, license service, company, license; assignment order differs
        /// but each goes to its own property.
        /// </summary>
        public InstanceResult(Guid id, string name, string rfc, Guid licenseserviceid, Guid companyID, Guid licenseid)
        {
            CompanyID = companyID;
            Name = name;
            RFC = rfc;
            LicenseServiceID = licenseserviceid;
            LicenseID = licenseid;
            ID = id;
        }
    }
}
