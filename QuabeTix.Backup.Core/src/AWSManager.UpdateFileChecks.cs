/*
 * Holds two pre-upload checks on the AWS manager's backup path. One works out which existing cloud
 * backups for a company must be deleted to stay within a retention limit, and the other checks the
 * storage quota before a new zip is uploaded. The retention check reads its limit either from the
 * scheduler entry or from the first global configuration row, then matches backup names against an
 * alias-plus-timestamp pattern. The quota check sums the stored sizes and subtracts any backups
 * about to be discarded. If the new zip would not fit, it removes the local staging folder and
 * throws.
 */
using Amazon;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;
using QuabeTix.Backup.Core.Utils;
using QuabeTix.Backup.Schema;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml;
using System.Security.AccessControl;
using System.Runtime.CompilerServices;
using QuabeTix.DynamicUtils;

namespace QuabeTix.Backup.Core
{
    public partial class AWSManager : IAWSManager
    {
        #region AWSManagerWorkers

        #region updateFile

        /// <summary>
        /// Validate which buckups are needed to delete
        /// </summary>
        /// <param name="schedulerDate"></param>
        /// <param name="backups"></param>
        /// <returns></returns>
        private async Task<List<CloudBackup>> UpdateFileGetBackupsToDelete(SchedulerDate schedulerDate, List<CloudBackupCompany> backups)
        {
            var response = new List<CloudBackup>();


            // Zero stands for "no retention limit"; the early return below treats null and zero
            // the same way.
            int? backuplimitNumber = 0;
            await TrackingUtil.WriteLog(new Tracking(TrackingType.Trace, $"Seguimiento borrar: Registros a eliminar {schedulerDate.BackupsLimitNumberUseConfiguration}"));
            if (schedulerDate.BackupsLimitNumberUseConfiguration == "1")
            {
                // A non-positive limit on the schedule becomes null, so nothing is deleted even if
                // a global limit is set.
                backuplimitNumber = schedulerDate.BackupsLimitNumber <= 0 ? null : schedulerDate.BackupsLimitNumber;
            }
            else
            {
                // Only the first global configuration row is consulted, and only when its active
                // flag is "1" and its limit is positive.
                List<GlobalConfiguration> request = await _repository.GetAllAsync<GlobalConfiguration>();
                if (request != null && request.Count > 0 && request[0].GlobalBackupLimitNumerActive == "1")
                {
                    if (request[0].BackupsLimitNumber > 0)
                    {
                        backuplimitNumber = request[0].BackupsLimitNumber;
                    }
                }
            }
            await TrackingUtil.WriteLog(new Tracking(TrackingType.Trace, $"Seguimiento borrar: Registros a eliminar después de calculos globales {backuplimitNumber}"));
            if (!backuplimitNumber.HasValue || backuplimitNumber <= 0)
            {
                return response;
            }
            Dictionary<string, List<CloudBackup>> dictionary = new Dictionary<string, List<CloudBackup>>();



            // The dictionary is freshly created, so this always adds the product's backups,
            // flattened across companies; Distinct drops repeats as CloudBackup equality defines
            // them.
            if (!dictionary.ContainsKey(schedulerDate.ProductName))
            {
                dictionary.Add(schedulerDate.ProductName, backups
              .Where(x => x.ProductName == schedulerDate.ProductName)
              .SelectMany(x => x.CloudBackups)
              .Distinct()
              .ToList());
            }


            var alias = schedulerDate.Alias.RemoveSpecialCharacters();
            if (schedulerDate.Alias == "ZaltaTraAdmin RepositorioAdminPAQ")
            {
                alias = alias.Replace(" RepositorioAdminPAQ", "");
            }
            // The RFC is appended only when the raw alias differs from it, e.g. alias "Acme" with
            // RFC "XYZ" gives "AcmeXYZ".
            var compareAlias = schedulerDate.Alias != schedulerDate.RFC ? alias + schedulerDate.RFC : alias;
            // Names must contain the compare alias followed by eight digits, "T", six digits and
            // an underscore; the first pattern also requires a leading underscore.
            Regex searchTerm = new Regex("_" + compareAlias + "[0-9]{8}T[0-9]{6}_", RegexOptions.IgnoreCase);
            Regex searchTerm2 = new Regex(compareAlias + "[0-9]{8}T[0-9]{6}_", RegexOptions.IgnoreCase);
            var companyBackups = dictionary[schedulerDate.ProductName]
                 .Where(cloudBackup => cloudBackup.Name.Contains(alias))
                 .Select(cloudBackup => new { cloudBackup = cloudBackup, matches = searchTerm.Matches(cloudBackup.Name) })
                 .Select(a => new { cloudBackup = a.cloudBackup, matches2 = searchTerm2.Matches(a.cloudBackup.Name), matches = a.matches })
                 .Where(a => a.matches.Count > 0 || a.matches2.Count > 0)
                 .OrderBy(a => a.cloudBackup.Name)
                 .Select(a => a.cloudBackup)
                 .ToList();
            //this logic is to find out if the company when was it created a few days after its first backup there is a diferent update on the directoryName a RFC added
            if (companyBackups.Count == 0)
            {
                // The fallback rebuilds the patterns from the scheduler name instead of the alias,
                // and only for these two product names; other products keep an empty list.
                if (schedulerDate.ProductName == "BriteVex® AdminPAQ" || schedulerDate.ProductName == "BriteVex® Factura Electrónica")
                {
                    alias = schedulerDate.Name.RemoveSpecialCharacters();
                    compareAlias = schedulerDate.Alias != schedulerDate.RFC ? alias + schedulerDate.RFC : alias;
                    searchTerm = new Regex("_" + compareAlias + "[0-9]{8}T[0-9]{6}_", RegexOptions.IgnoreCase);
                    searchTerm2 = new Regex(compareAlias + "[0-9]{8}T[0-9]{6}_", RegexOptions.IgnoreCase);
                    companyBackups = dictionary[schedulerDate.ProductName]
                .Where(cloudBackup => cloudBackup.Name.Contains(alias))
                .Select(cloudBackup => new { cloudBackup = cloudBackup, matches = searchTerm.Matches(cloudBackup.Name) })
                .Select(a => new { cloudBackup = a.cloudBackup, matches2 = searchTerm2.Matches(a.cloudBackup.Name), matches = a.matches })
                .Where(a => a.matches.Count > 0 || a.matches2.Count > 0)
                .OrderBy(a => a.cloudBackup.Name)
                .Select(a => a.cloudBackup)
                .ToList();
                }
            }
            foreach (var cloud in companyBackups)
            {
                var j = JsonConvert.SerializeObject(cloud);
                await TrackingUtil.WriteLog(new Tracking(TrackingType.Trace, $"Seguimiento borrar: Registros totales encontrados {j}"));
            }
            await TrackingUtil.WriteLog(new Tracking(TrackingType.Trace, $"Seguimiento borrar: Cantidad de registros {backuplimitNumber - 1} - por borrar {companyBackups.Count()}"));
            // One slot is reserved for the backup about to be uploaded. With a limit of 5 and 7
            // matches, 7 >= 4 gives count 3, and the three oldest by Date are returned, leaving 4.
            // With exactly 4 matches, count is 0 and the list is empty.
            if (companyBackups.Count() >= (backuplimitNumber - 1))
            {
                var count = companyBackups.Count() - (backuplimitNumber.Value - 1);
                response = companyBackups.OrderBy(x => x.Date).Take(count).ToList();
            }

            return response;
        }

        /// <summary>
        /// Validate the space on cloud
        /// </summary>
        /// <param name="objectapigateway"></param>
        /// <param name="listServerObjects"></param>
        /// <param name="zippath"></param>
        /// <returns></returns>
        private bool UpdateFileValidateServerSpace(
                                                    string objectapigateway,
                                                    List<CloudBackupCompany> listServerObjects,
                                                    string zippath,
                                                    string ResourceOrigin,
                                                    List<CloudBackup> listServerDiscardObjects = null)
        {
            // The limit comes from the storageLimit field of the JSON credentials and is parsed
            // with XmlConvert, which does not depend on the current culture.
            var storageLimit = (float)XmlConvert.ToDouble(JsonConvert.DeserializeObject<Credentials>(objectapigateway.ToString()).storageLimit);
            float actualFilesSize = 0;

            if (listServerDiscardObjects != null)
            {

                // Backups scheduled for deletion are subtracted first, so their space counts as
                // free for the new zip.
                foreach (var request in listServerDiscardObjects)
                {
                    actualFilesSize -= (float)Convert.ToDouble(request.StorageSize);
                }

            }

            // Each company's total stored size is added to that running figure.
            foreach (CloudBackupCompany request in listServerObjects)
            {
                var StorageSize = (float)Convert.ToDouble(request.TotalStorageSize);
                actualFilesSize += StorageSize;
            }

            var info = new FileInfo(zippath);
            // The zip length is converted from bytes to megabytes and rounded to two decimals,
            // e.g. 5,242,880 bytes gives 5.00.
            var sizeZip = (float)Math.Round((double)(info.Length / 1048576f), 2, MidpointRounding.AwayFromZero);

            bool response = true;
            // Exceeding the limit throws rather than returning, so callers see either true or the
            // exception.
            if (storageLimit < (actualFilesSize + sizeZip))
            {
                response = false;
                // The local staging folder for this resource origin is deleted recursively before
                // throwing, so the prepared backup files are discarded.
                if (Directory.Exists(Path.Combine(AssemblyHelper.GetSpecifiedDirectory(), $"Backups{ResourceOrigin}")))
                {
                    Directory.Delete(Path.Combine(AssemblyHelper.GetSpecifiedDirectory(), $"Backups{ResourceOrigin}"), true);
                }

                throw new Exception("No tiene espacio disponible para realizar el respaldo.");
            }
            return response;
        }
        #endregion

        #endregion
    }
}
