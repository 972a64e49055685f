/*
 * Flattens one user's link to a company instance into a single row: the user instance and its
 * status, the owner's ID and names, the instance and company with RFC, alias and favorite flag, a
 * validity flag, and the license, license code, license service, grant, service and application
 * IDs.
 */
using System;

namespace LanvoDor.Platform.Layer2.Company.Schema.Results
{
    public class UserCompaniesResult
    {
        public Guid UserInstanceID { get; set; }

        public int UserInstanceStatusID { get; set; }

        public Guid OwnerID { get; set; }

        public string OwnerFirstName { get; set; }

        public string OwnerLastName { get; set; }

        public string OwnerSecondLastName { get; set; }

        public Guid InstanceID { get; set; }

        public Guid CompanyID { get; set; }

        public string RFC { get; set; }

        public string InstanceName { get; set; }

        public string Alias { get; set; }

        public bool IsFavorite { get; set; }

        public Guid LicenseID { get; set; }

        public string LicenseCode { get; set; }

        public Guid LicenseServiceID { get; set; }

        public Guid GrantedLicenseServiceID { get; set; }

        public bool IsValid { get; set; }

        public Guid ServiceID { get; set; }

        public Guid AppID { get; set; }
    }
}
