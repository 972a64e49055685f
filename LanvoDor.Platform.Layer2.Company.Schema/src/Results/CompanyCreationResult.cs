/*
 * Holds the company, granted license service and license IDs from a company creation; each stays
 * Guid.Empty when the parameterless constructor is used.
 */
using System;

namespace LanvoDor.Platform.Layer2.Company.Schema.Results
{
    public class CompanyCreationResult
    {
        public Guid CompanyID { get; set; }

        public Guid GrantedLicenseServiceID { get; set; }

        public Guid LicenseID { get; set; }

        public CompanyCreationResult()
        {
        }

        public CompanyCreationResult(Guid companyID, Guid grantedLicenseServiceID, Guid licenseid)
        {
            CompanyID = companyID;
            GrantedLicenseServiceID = grantedLicenseServiceID;
            LicenseID = licenseid;
        }
    }
}
