/*
 * Declares validation of an authorization header and a settable license identifier.
 */
using System;


namespace QuabeTix.Backup.Core
{
    public interface ILicensingManager
    {
        bool ValidateService(string authorizationHeader);
        Guid LicenseID { get; set; }
     

    }
}
