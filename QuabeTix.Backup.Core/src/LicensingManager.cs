/*
 * Asks remote services whether the caller's owned license is valid. It decrypts two endpoint
 * addresses from configuration, fetches the caller's licenses with the given authorization header,
 * then queries the validator for that license and a service ID. LicenseID is set as a side effect
 * before the validity call.
 */
using LanvoDor.Layer2.Users.Schema.DTO;
using QuabeTix.Backup.Core.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuabeTix.Backup.Core
{
    public class LicensingManager : ILicensingManager
    {
        public class LicensingDummy {
            public Guid LicenseID { get; set; }
        }

        #region Public properties

        public Guid LicenseID { get; set; }

        #endregion

        public LicensingManager()
        {
        }

        public bool ValidateService(string authorizationHeader)
        {
            try
            {
                // The primary configuration is used unless its entry is null or empty, in which
                // case the install configuration is read instead. The value is trimmed before
                // decryption.
                string url = CryptoUtility.DecryptRijndael((string.IsNullOrEmpty(SettingsUtil.Configuration["INUBE:UserLicensing"]) ? SettingsUtil.ConfigurationInstall["INUBE:UserLicensing"].Trim() : SettingsUtil.Configuration["INUBE:UserLicensing"].Trim()), "YOUR-DECRYPTION-KEY");
                string urlLicensing = CryptoUtility.DecryptRijndael((string.IsNullOrEmpty(SettingsUtil.Configuration["INUBE:LicensingValidator"]) ? SettingsUtil.ConfigurationInstall["INUBE:LicensingValidator"].Trim() : SettingsUtil.Configuration["INUBE:LicensingValidator"].Trim()), "YOUR-DECRYPTION-KEY");

                var restResult = ServiceHelper.CallRestService(Format.Json, RestMethod.Get, authorizationHeader, new Uri(url));
                var licensesInfo = JsonConvert.DeserializeObject<List<LicensesInfoDTO>>(restResult);
                // Only the first license flagged as owned is used.
                var info = licensesInfo.FirstOrDefault(s => s.IsOwner);

                LicenseID = info.LicenseID;
                Guid serviceID = Guid.Parse("00000000-0000-0000-0000-000000000000");
                var featuresResult = info.Apps.Where(p => p.ServiceID == serviceID).Select(p => p.Features);

                //validar que el licenciamiento exista
                var urlValidator = $"{urlLicensing}License/{LicenseID}/Service/{serviceID}/Validity";
                // The validator's JSON body is parsed as a boolean result.
                return JsonConvert.DeserializeObject<bool>(ServiceHelper.CallRestService(Format.Json, RestMethod.Get, authorizationHeader, new Uri(urlValidator)));
            }
            catch (Exception e)
            {
                // Any failure is rethrown wrapped, with the original as inner exception.
                throw new Exception("Ocurrió un error al validar el licenciamiento. ", e);
            }
        }
    }
}
