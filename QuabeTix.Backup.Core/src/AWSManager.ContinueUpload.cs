/*
 * Uploads backup archives to S3 in multipart chunks, resumes them with fresh credentials, reports
 * storage use to a remote endpoint, reads the owner licence, and resolves backup limit settings
 * for a file. cotinueupload uploads parts from a given file offset and calls itself with the
 * current offset, part number and collected responses when its time window runs out, so only the
 * innermost call completes the upload. ReportToNube sums the sizes returned by ListObjectsAsync
 * and posts the total. UpdateFileGetBackupsLimitNumber matches a key name against stored
 * scheduler, company and product records from _repository.
 */
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;
using QuabeTix.Backup.Core.Utils;
using QuabeTix.Backup.Schema;
using LanvoDor.Layer2.Users.Schema.DTO;
using Microsoft.ApplicationInsights.DataContracts;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace QuabeTix.Backup.Core
{
    public partial class AWSManager : IAWSManager
    {
        /// <summary>
        /// Decrypts the licensing URL from configuration, GETs the licence list with the current
        /// token's authorization header, and returns a single-entry list for the first licence
        /// marked IsOwner. Expiration and licence type are always left as empty strings. Any
        /// exception, including the one raised when no owner licence exists and ownerLicence is
        /// null, goes to TrackException, and an empty list is returned.
        /// </summary>
        public async Task<List<QuabeTix.Backup.Schema.DataUser>> GetDataUser()
        {
            var token = _token;
           
            var listResult = new List<DataUser>();
            try
            {
                var expiration = string.Empty;
                var typeLicense = string.Empty;

                var licenceInfoURLEncrypted = SettingsUtil.Configuration["INUBE:UserLicensing"];
                // The primary configuration is used when it has a value; otherwise the install
                // configuration supplies the same key. Either value is trimmed before decryption.
                var decryptedURL = CryptoUtility.DecryptRijndael(string.IsNullOrEmpty(licenceInfoURLEncrypted) ? SettingsUtil.ConfigurationInstall["INUBE:UserLicensing"].Trim() : SettingsUtil.Configuration["INUBE:UserLicensing"].Trim(), "YOUR-DECRYPTION-KEY");

                string json = ServiceHelper.CallRestService(Format.Json,
                    RestMethod.GET,
                    token.AccessToken.AuthorizationHeader,
                    new Uri(decryptedURL));

                List<LicensesInfoDTO> result = JsonConvert.DeserializeObject<List<LicensesInfoDTO>>(json);

                var ownerLicence = result.FirstOrDefault(s => s.IsOwner == true);

                listResult.Add(new DataUser
                {
                    email = ownerLicence.OwnerEmail.ToString(),
                    liccode = ownerLicence.Code.ToString(),
                    expiration = expiration,
                    typelic = typeLicense
                });
            }
            catch (Exception ex)
            {
                _trackingUtil.TrackException(ex);
            }

            return listResult;
        }

        /// <summary>
        /// objectapigateway is a JSON credentials string. It is passed to ListObjectsAsync and also
        /// deserialized here to read licenseId and storageUsed. Any exception ends the method with
        /// nothing posted or returned.
        /// </summary>
        private async Task ReportToNube(string objectapigateway)
        {
            var start = DateTime.UtcNow;
            var timer = Stopwatch.StartNew();

            // Same fallback as in GetDataUser: the install configuration is read only when the
            // primary value is null or empty.
            var reportSizeEndpoint = string.IsNullOrEmpty(SettingsUtil.Configuration["AWS:ReportSizeEndpoint"]) ? SettingsUtil.ConfigurationInstall["AWS:ReportSizeEndpoint"].Trim() : SettingsUtil.Configuration["AWS:ReportSizeEndpoint"].Trim();
            string actionUrl = CryptoUtility.DecryptRijndael(reportSizeEndpoint, "");

            try
            {
                List<CloudBackupCompany> listados = await ListObjectsAsync(objectapigateway, true, "App");
                float totalconsumed = 0f;

                foreach (CloudBackupCompany item in listados)
                {
                    float size = (float)Convert.ToDouble(item.TotalStorageSize);
                    totalconsumed += size;
                }

                Credentials credential = JsonConvert.DeserializeObject<Credentials>((objectapigateway).ToString());

                float totalStorageSizeCheckAf = 0;
                // The reported figure is the listed total minus storageUsed. For example, items of
                // 1.5 and 2.0 with storageUsed "1.0" give 2.5. When storageUsed does not parse,
                // zero is reported instead of the raw total.
                if (float.TryParse(credential.storageUsed, out totalStorageSizeCheckAf))
                {
                    totalconsumed = totalconsumed - totalStorageSizeCheckAf;
                }
                else
                {
                    totalconsumed = 0f;
                }

                var client = new HttpClient();
                // The body carries the licence code, the computed consumption and the caller's
                // authorization header as anonymous-object JSON.
                var content = new StringContent(JsonConvert.SerializeObject(new { LicenseCode = credential.licenseId, GbConsumed = totalconsumed, Token1 = _token.AccessToken.AuthorizationHeader }), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(actionUrl, content);
                var resultcontent = await response.Content.ReadAsStringAsync();
            }
            catch (Exception)
            {
            }
        }

        public async Task verifyemail(IToken token)
        {
        }

        /// <summary>
        /// Static handler attached to each UploadPartRequest. It writes transferred and total bytes
        /// to the console on every progress event.
        /// </summary>
        public static void UploadPartProgressEventCallback(object sender, StreamTransferProgressArgs e)
        {
            // Process event. 
            Console.WriteLine("{0}/{1}", e.TransferredBytes, e.TotalBytes);
        }

        /// <summary>
        /// Uploads the remaining parts of an existing multipart upload identified by UploadId,
        /// starting at filePosition with part number i, then completes the upload. uploadResponses
        /// must already hold the responses of earlier parts, because the completion call builds its
        /// ETag list from every entry. acumulado_subido must equal the bytes planned before
        /// filePosition so the final part size is computed correctly.
        /// </summary>
        public async Task cotinueupload(
            string zippath,
            string keyName,
            string productname,
            string padding,
            string encryptedPWD,
            string jsonList,
            long filePosition,
            long contentLength,
            long acumulado_subido,
            long partSize,
            long partSize2,
            int i,
            string UploadId,
            List<UploadPartResponse> uploadResponses)
        {
            try
            {
                // New temporary credentials are fetched and a new S3 client replaces s3Client on
                // every call. This is what lets the self-call below continue after the current
                // credentials' window.
                var credentials = await consumingEndpoint(_token.AccessToken.IdentityID);
                Credentials credential = JsonConvert.DeserializeObject<Credentials>((credentials).ToString());
                s3Client = new Amazon.S3.AmazonS3Client(credential.AccessKeyId, credential.SecretAccessKey, credential.SessionToken, Amazon.RegionEndpoint.USEast1);

                await _trackingUtil.WriteAsync(new Tracking(TrackingType.Info, "--- continue upload " + i, "i"));
                var dt = DateTime.Now;
                // Deadline of 55 minutes from the start of this call. ToFileTime gives
                // 100-nanosecond ticks, so the two timestamps are compared directly as longs.
                dt = dt.AddMinutes(55);
                long timestampupset = dt.ToFileTime();
                int ip = i;

                while (filePosition < contentLength)
                {

                    dt = DateTime.Now;
                    long timestamprn = dt.ToFileTime();
                    Console.WriteLine("the salon");
                    // Once the deadline passes, the method calls itself with the current offset,
                    // accumulated total, part number and shared response list, then returns. The
                    // inner call refreshes credentials and carries on with the loop and the
                    // completion.
                    if (timestamprn > timestampupset)
                    {
                        await _trackingUtil.WriteAsync(new Tracking(TrackingType.Info, "inside upload continue: " + timestamprn + " " + timestampupset, ""));
                        await _trackingUtil.WriteAsync(new Tracking(TrackingType.Info, "info update: " + filePosition + " " + contentLength + " " + acumulado_subido + " " + partSize + " " + partSize2 + " " + ip, ""));

                        await cotinueupload(zippath,
                        keyName,
                        productname,
                        padding,
                        encryptedPWD,
                        jsonList,
                        filePosition,
                        contentLength,
                        acumulado_subido,
                        partSize,
                        partSize2,
                        ip,
                        UploadId,
                        uploadResponses);



                        return;
                    }


                    // acumulado_subido counts bytes including the part about to be sent. When it
                    // exceeds contentLength, this is the last part, and partSize2 becomes the
                    // remaining bytes. For example, with contentLength 25 MB and partSize 10 MB,
                    // the third pass gives 30 > 25, so partSize2 = 25 - 20 = 5 MB.
                    acumulado_subido += partSize;
                    if (contentLength < acumulado_subido)
                    {
                        partSize2 = contentLength - filePosition;
                    }
                    await _trackingUtil.WriteAsync(new Tracking(TrackingType.Info, "conup dt:", "bucket:" + credential.bucketName + "keybucket:" + credential.licenseId + "/" + keyName +
                    "idrequest:" + UploadId + "UploadId:"
                            + UploadId + "number part:"
                            + ip + "partSize : "
                            + partSize + "position file:"
                            + filePosition + "zip file path :"
                            + zippath));

                    // The object key is the licence id, a slash and keyName. The SDK reads
                    // PartSize bytes from zippath at FilePosition. partSize2 is used only when it
                    // is non-zero.
                    var uploadRequest = new UploadPartRequest
                    {
                        BucketName = credential.bucketName,
                        Key = credential.licenseId + "/" + keyName,
                        UploadId = UploadId,
                        PartNumber = ip,
                        PartSize = (partSize2 == 0 ? partSize : partSize2),
                        FilePosition = filePosition,
                        FilePath = zippath,
                    };
                    await _trackingUtil.WriteAsync(new Tracking(TrackingType.Info, "Done uploadpartrquest conup", ""));
                    uploadRequest.StreamTransferProgress += new
                        EventHandler<StreamTransferProgressArgs>(UploadPartProgressEventCallback);
                    await _trackingUtil.WriteAsync(new Tracking(TrackingType.Info, "Done StreamTransferProgress conup", ""));
                    // Upload part and add response to our list.
                    uploadResponses.Add(await s3Client.UploadPartAsync(uploadRequest));
                    await _trackingUtil.WriteAsync(new Tracking(TrackingType.Info, "Done uploadResponses conup", ""));
                    // The offset advances by the full partSize even on the last part, which pushes
                    // filePosition to or past contentLength and ends the loop.
                    filePosition += partSize;
                    await _trackingUtil.WriteAsync(new Tracking(TrackingType.Info, "inside for upload partnumber y: conup " + ip, ""));
                    await _trackingUtil.WriteAsync(new Tracking(TrackingType.Info, "inside for upload filePosition: conup " + filePosition, ""));
                    // Part numbers rise by one per uploaded part and are passed on unchanged
                    // through the self-call, so numbering continues across credential refreshes.
                    ip++;

                }

                var completeRequest = new CompleteMultipartUploadRequest
                {
                    BucketName = credential.bucketName,
                    Key = credential.licenseId + "/" + keyName,
                    UploadId = UploadId,
                };
                completeRequest.AddPartETags(uploadResponses);

                await s3Client.CompleteMultipartUploadAsync(completeRequest);

            }
            catch (AmazonS3Exception ex)
            {
                await _trackingUtil.WriteAsync(new Tracking(TrackingType.Error, ex.Message, ex.ToString()));
                // Messages about cancellation or malformed XML are replaced with a fixed
                // user-facing message about connection stability and bandwidth. The original
                // details are already written to tracking on the line above.
                if (ex.Message.Contains("The operation was canceled") || ex.Message.Contains("The XML you provided was not well-formed"))
                {
                    throw new Exception("Ocurrió un problema en la carga del archivo, verifica que la conexión a internet sea estable" + Environment.NewLine + " y cumplas con el ancho de banda recomendado por el sistema.");
                }
                else if (string.IsNullOrEmpty(ex.Message))
                {
                    // With an empty message the original exception object is rethrown. Otherwise a
                    // new Exception carrying only the message text is thrown.
                    throw ex;
                }
                else
                {
                    throw new Exception(ex.Message);
                }

            }
            catch (Exception ex)
            {
                await _trackingUtil.WriteAsync(new Tracking(TrackingType.Error, ex.Message, ex.ToString()));
                // Same mapping as the S3 handler above, applied to every other exception type,
                // including those raised by consumingEndpoint and tracking calls.
                if (ex.Message.Contains("The operation was canceled") || ex.Message.Contains("The XML you provided was not well-formed"))
                {
                    throw new Exception("Ocurrió un problema en la carga del archivo, verifica que la conexión a internet sea estable" + Environment.NewLine + " y cumplas con el ancho de banda recomendado por el sistema.");
                }
                else if (string.IsNullOrEmpty(ex.Message))
                {
                    throw ex;
                }
                else
                {
                    throw new Exception(ex.Message);
                }


            }
        }



        /// <summary>
        /// Finds the scheduler record for a backup file and returns it with its backup limit
        /// settings. When no single match is found, or the match belongs to a company key with
        /// conflicting base directories, it returns a record with
        /// BackupsLimitNumberUseConfiguration "1" and a null BackupsLimitNumber.
        /// </summary>
        private async Task<SchedulerDate> UpdateFileGetBackupsLimitNumber(string keyName, string productname)
        {
            var aliasRfc = "";
            // Matches a timestamp suffix of 8 digits, "T", 6 digits, an underscore and the rest of
            // the name. For example, "Shop_XYZ11111111T222222_f.zip" leaves aliasRfc = "Shop_XYZ".
            var zipregex = new Regex("[0-9]{8}T[0-9]{6}_.+$", RegexOptions.Compiled | RegexOptions.IgnoreCase);


            Match match = zipregex.Match(keyName);
            if (!match.Success)
            {
                // A key name without that suffix cannot be resolved and raises a plain Exception.
                throw new Exception("Pruebas");
            }

            aliasRfc = keyName.Replace(match.Value, "");

            // One specific literal alias is rewritten to a longer form so it can match the stored
            // name used in the substring filter below.
            if (aliasRfc == "BDG_CompacWAdmin")
            {
                aliasRfc = aliasRfc.Replace("CompacWAdmin", "CompacWAdmin RepositorioAdminPAQ");
            }

            var schedulerDataCompleteList = await _repository.GetAllAsync<SchedulerDate>();
            var schedulerDataList = schedulerDataCompleteList;


            // For product names containing either of these two substrings, matching is by
            // substring. When Alias differs from RFC, the special-character-free Name+RFC must
            // contain aliasRfc. When Alias equals RFC, aliasRfc must contain "_" + Alias. The
            // product must also contain productname.
            if (productname.ToLower().Contains("adminpaq") || productname.ToLower().Contains("factura"))
            {
                schedulerDataList = schedulerDataList
                    .Where(x =>
                        ((x.Alias != x.RFC
                        && ExtensionClass.RemoveSpecialCharacters((x.Name + x.RFC)).IndexOf(aliasRfc, StringComparison.OrdinalIgnoreCase) != -1)
                    || (x.Alias == x.RFC
                        && aliasRfc.Contains("_" + x.Alias)))
                        && x.ProductName.IndexOf(productname, StringComparison.OrdinalIgnoreCase) != -1)
                        .ToList();

                var key = string.Format("{0}-{1}-{2}", aliasRfc, keyName, productname);
                if (schedulerDataList.Count > 0)
                {
                    var foundKey = string.Format("{0}-{1}-{2}-{3}"
                        , schedulerDataList[0].Name
                        , schedulerDataList[0].Alias
                        , schedulerDataList[0].RFC
                        , schedulerDataList[0].ProductName);

                    await TrackingUtil.WriteLog(new Tracking(TrackingType.Diagnostic, string.Format("Registro no encontrado por Alias, Se realizó la obtención por Name: {0}-{1}, NoRegistros:{2}"
                        , key
                        , foundKey
                        , schedulerDataList.Count), string.Empty));

                    IDictionary<string, string> properties = new Dictionary<string, string> {
            { "Detail", "Company found as Name"},
            { "Key", key},
            { "SchedulerData", foundKey },
            { "Registers", schedulerDataList.Count.ToString() } };

                    _trackingUtil.TrackTrace(ExtensionClass.GetMethodName(nameof(UpdateFileGetBackupsLimitNumber)), SeverityLevel.Information, properties);
                    // An ambiguous match of more than one record is discarded, so the default
                    // record below is used instead.
                    if (schedulerDataList.Count > 1)
                    {
                        schedulerDataList.Clear();
                    }
                }
            }
            else
            {
                // For all other products, the special-character-free Alias+RFC must equal aliasRfc
                // exactly. This matches on Alias, not Name, with the same RFC-alias case and
                // product condition as above.
                schedulerDataList = schedulerDataList
                   .Where(x =>
                       ((x.Alias != x.RFC
                       && ExtensionClass.RemoveSpecialCharacters((x.Alias + x.RFC)) == aliasRfc)
                   || (x.Alias == x.RFC
                       && aliasRfc.Contains("_" + x.Alias)))
                       && x.ProductName.IndexOf(productname, StringComparison.OrdinalIgnoreCase) != -1)
                       .ToList();

            }

            // No match: a default record with use-configuration "1" and no limit is returned, and
            // the miss is logged with the alias, key name and product.
            if (schedulerDataList.Count == 0)
            {
                schedulerDataList.Add(new SchedulerDate
                {
                    BackupsLimitNumberUseConfiguration = "1",
                    BackupsLimitNumber = null
                });
                var key = string.Format("{0}-{1}-{2}", aliasRfc, keyName, productname);
                await TrackingUtil.WriteLog(new Tracking(TrackingType.Diagnostic, "Registro no encontrado, se omite su configuración de límite de respaldos: " + key, string.Empty));

                IDictionary<string, string> properties = new Dictionary<string, string> {
            { "Detail", "Company not found"},
            { "Key", key} };

                _trackingUtil.TrackTrace(ExtensionClass.GetMethodName(nameof(UpdateFileGetBackupsLimitNumber)), SeverityLevel.Information, properties);
                return schedulerDataList.First();
            }
            else
            {
                var products = await _repository.GetAllAsync<Product>();

                if (schedulerDataList.Count > 0)
                {
                    var duplicatedCompanies = new List<string>();

                    var companies = await _repository.GetAllAsync<Company>();

                    var companiesID = new Dictionary<string, string>();
                    // Builds a key per company from Name (for the two product families or an empty
                    // Alias) or Alias, plus RFC and ProductID. A key seen again with a different
                    // DirectoryBase is recorded as duplicated. The same key with the same
                    // DirectoryBase is ignored.
                    foreach (var oneCompany in companies)
                    {
                        var productName = products
                            .Where(x => x.ID == oneCompany.ProductID)
                            .Select(x => x.Name)
                            .FirstOrDefault();

                        var validProduct = !string.IsNullOrEmpty(productName) && (productName.ToLower().Contains("factura") || productName.ToLower().Contains("adminpaq"));

                        var key = string.Format("{0}-{1}-{2}", (string.IsNullOrEmpty(oneCompany.Alias) || validProduct) ? oneCompany.Name : oneCompany.Alias, oneCompany.RFC, oneCompany.ProductID);
                        if (companiesID.ContainsKey(key) && companiesID[key] != oneCompany.DirectoryBase)
                        {
                            duplicatedCompanies.Add(key);
                        }
                        else if (!companiesID.ContainsKey(key))
                        {
                            companiesID.Add(key, oneCompany.DirectoryBase);
                        }
                    }

                    if (duplicatedCompanies.Count > 0)
                    {
                        // Rebuilds the key for the matched record, looking up the product ID by
                        // exact product name; FirstOrDefault gives the default ID when none
                        // matches. Alias is used unless it is empty.
                        var productId = products.Where(x => x.Name == schedulerDataList[0].ProductName).Select(x => x.ID).FirstOrDefault();

                        var companyKey = string.Format("{0}-{1}-{2}"
                            , string.IsNullOrEmpty(schedulerDataList[0].Alias) ? schedulerDataList[0].Name : schedulerDataList[0].Alias
                            , schedulerDataList[0].RFC, productId);
                        // A duplicated company key resets the matched record to the default limit
                        // settings before it is returned.
                        if (duplicatedCompanies.Contains(companyKey))
                        {
                            schedulerDataList[0].BackupsLimitNumberUseConfiguration = "1";
                            schedulerDataList[0].BackupsLimitNumber = null;
                            await TrackingUtil.WriteLog(new Tracking(TrackingType.Diagnostic, "Registro duplicado, se omite su configuración", string.Empty));

                            IDictionary<string, string> properties = new Dictionary<string, string> { { "Company duplicated", companyKey } };
                            _trackingUtil.TrackTrace(ExtensionClass.GetMethodName(nameof(UpdateFileGetBackupsLimitNumber)), SeverityLevel.Information, properties);
                        }
                    }
                }
            }

            return schedulerDataList.First();
        }



    }
}
