/*
 * Carries the license service and RFC for creating a company, set through the constructor or the
 * property setters.
 */
using System;

namespace LanvoDor.Platform.Layer2.Company.Schema.Input
{
    public class CreateCompanyParams
    {
        public CreateCompanyParams(Guid identityWorkID, Guid licenseServiceid, string rfc)
        {
            LicenseServiceID = licenseServiceid;
            RFC = rfc;
        }

        public CreateCompanyParams()
        {
        }

        public Guid LicenseServiceID { get; set; }

        public string RFC { get; set; }
    }
}
