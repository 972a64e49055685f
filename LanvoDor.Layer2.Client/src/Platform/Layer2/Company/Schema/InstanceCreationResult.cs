/*
 * Holds the four IDs returned by instance creation, set either through the full constructor or
 * through the properties.
 */
using System;

namespace LanvoDor.Platform.Layer2.Company.Schema
{
    public class InstanceCreationResult
    {
        public Guid CompanyID { get; set; }
        public Guid InstanceID { get; set; }
        public Guid LicenseID { get; set; }
        public Guid LicenseServiceID { get; set; }

        public InstanceCreationResult(Guid companyID, Guid instanceID, Guid licenseid, Guid licenseserviceid)
        {
            this.CompanyID = companyID;
            this.InstanceID = instanceID;
            this.LicenseID = licenseid;
            this.LicenseServiceID = licenseserviceid;
        }

        /// <summary>
        /// This constructor lets CreateIfNotExistsResult, which declares none, be built with object
        /// initializers.
        /// </summary>
        public InstanceCreationResult()
        {
        }
    }
}
