/*
 * Bundles the name, company and granted license service for creating an instance; the
 * parameterless constructor leaves Name null and both GUIDs as Guid.Empty until set.
 */
using System;

namespace LanvoDor.Platform.Layer2.Company.Schema
{
    public class CreateInstanceParams
    {
        public string Name { get; set; }

        public Guid CompanyID { get; set; }

        public Guid GrantedLicenseServiceID { get; set; }

        public CreateInstanceParams()
        {
        }

        public CreateInstanceParams(string name, Guid companyID, Guid grantedLicenseServiceID)
        {
            Name = name;
            CompanyID = companyID;
            GrantedLicenseServiceID = grantedLicenseServiceID;
        }
    }
}
