/*
 * Uploads a backup ZIP to S3 as a multipart upload, downloads backups, and reports backups and
 * other files to web endpoints. UploadFileAsync first lists the bucket contents and works out
 * which older backups to remove. It deletes all but one of them before sending the file, and the
 * last one only after the new file is complete. Each web endpoint URL is read from Configuration,
 * falling back to ConfigurationInstall when empty, and then decrypted. File records are buffered
 * in the shared _otherFilesToWrite list and sent in batches of 24. Most operations report duration
 * and outcome through _trackingUtil.TrackRequest.
 */
using Amazon.S3;
using Amazon.S3.Model;
using QuabeTix.Backup.Schema;
using QuabeTix.Backup.Core.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.IO;
using System.Diagnostics;
using System.Net.Http;
using Newtonsoft.Json;
using System.Text;

namespace QuabeTix.Backup.Core
{
    /// <summary>
    /// Clase que lleva a cabo la administración de las operaciones en los servicios de Amazon
    /// </summary>
    public partial class AWSManager : IAWSManager
    {
        #region S3

        #region UploadObject

        /// <summary>
        /// Runs the whole upload of one backup: retention lookup, space check, multipart upload
        /// with a 55-minute hand-off to cotinueupload, deletion of the remaining old backup, and
        /// reporting. objectapigateway must be JSON that deserializes to Credentials. keyName must
        /// match the file name inside zippath's folder for the size to be tracked. Any failure is
        /// rethrown, possibly replaced by a Spanish user message.
        /// </summary>
        private async Task UploadFileAsync(string objectapigateway, string zippath, string keyName, string productname, string padding, string encryptedPWD, string jsonList, string ResourceOrigin)
        {
            // Stays empty unless the inner upload catch fills it; the outer catches then throw its
            // text instead of the original exception.
            string exmsg = "";
            Credentials credentials = JsonConvert.DeserializeObject<Credentials>(objectapigateway.ToString());
            // The same server listing is reused for retention, the space check and both
            // DeleteObject calls, so it reflects the bucket before this upload.
            var listServerObjects = await ListObjectsAsync(objectapigateway, true, ResourceOrigin);
            SchedulerDate SchedulerDate = await UpdateFileGetBackupsLimitNumber(keyName, productname);
            List<CloudBackup> backupsToDelete; 
            try
            {
                // A failure to compute the backups to delete is only logged; the upload then goes
                // on with an empty list, so no old backup is removed.
                backupsToDelete = await UpdateFileGetBackupsToDelete(SchedulerDate, listServerObjects);
            }
            catch (Exception ex)
            {
                TrackingUtil.WriteLog(new Tracking(TrackingType.Error, string.Format("Temporal tracking: {0}", ex.Message), ex.StackTrace));

                backupsToDelete = new List<CloudBackup>();

            }
            // The backups marked for deletion are passed in as well. Its result decides whether
            // any upload happens at all.
            var validateServer = UpdateFileValidateServerSpace(objectapigateway, listServerObjects, zippath, ResourceOrigin, backupsToDelete);
            // Cuts zippath at its last backslash to get the containing folder, e.g.
            // "C:\\Backups\\x.zip" gives "C:\\Backups". A path with no backslash makes Remove get
            // -1 and throw before the try block.
            var folderName = zippath.Remove(zippath.LastIndexOf("\\"), zippath.Length - zippath.LastIndexOf("\\"));

            TrackingUtil.WriteLog(new Tracking(TrackingType.Error, string.Format("Temporal tracking: ZipDir {0}", folderName), string.Empty));

            DirectoryInfo dirInfo = new DirectoryInfo(folderName);
            FileInfo[] files = dirInfo.GetFiles();
            // Int64.MinValue marks "file not found". It is what gets tracked as FileSize when no
            // file in the folder is named exactly keyName, a case-sensitive match.
            var size = Int64.MinValue;

            foreach (FileInfo file in files)
            {
                if (keyName.Equals(file.Name))
                {
                    size = file.Length;
                }


            }
            var success = false;


            TrackingUtil.WriteLog(new Tracking(TrackingType.Error, string.Format("Temporal tracking: size {0}", size), string.Empty));

            DateTime startTime = DateTime.UtcNow;
            var timer = Stopwatch.StartNew();           
            // Accents are removed from the product name before the "Bancos" and "Premium" mappings
            // below compare it.
            productname = ExtensionClass.ReplaceAccents(productname);
            var bucketName = credentials.bucketName;

            var endpoint = string.Empty;


            TrackingUtil.WriteLog(new Tracking(TrackingType.Error, string.Format("Temporal tracking: Name {0}", productname), string.Empty));

            try
            {
                // When the space check fails, nothing is uploaded or deleted and no exception is
                // thrown. success stays false and endpoint stays empty for the tracking in
                // finally.
                if (validateServer == true)
                {
                   
                    await _trackingUtil.WriteAsync(new Tracking(TrackingType.Information, "Init backup process: ", string.Empty));

                    // With N backups to delete, the first N-1 are removed before the upload. The
                    // last one is kept until the new upload succeeds. With one backup, nothing is
                    // deleted here.
                    if (backupsToDelete.Count > 1)
                    {

                        await _trackingUtil.WriteAsync(new Tracking(TrackingType.Information, "Init leftover backup to delete: ", backupsToDelete.Count.ToString()));
                        var backupsOld = backupsToDelete.GetRange(0, backupsToDelete.Count() - 1);
                        await DeleteObject(backupsOld, listServerObjects);
                        await _trackingUtil.WriteAsync(new Tracking(TrackingType.Information, "End leftover backup to delete", ""));
                    }

                    // A new client is built from the temporary credentials (including the session
                    // token) in US East 1 and stored in the s3Client field.
                    s3Client = new AmazonS3Client(credentials.AccessKeyId, credentials.SecretAccessKey, credentials.SessionToken, Amazon.RegionEndpoint.USEast1);

                    endpoint = s3Client.Config.DetermineServiceURL();
                    // Objects are grouped per license: the key is licenseId, a slash, then the ZIP
                    // file name.
                    var pathbucket = credentials.licenseId + "/" + keyName;
                    var users = new List<UploadPartResponse>();


                    // The product name stored in metadata is normalised: "Bancos" is filed as
                    // "Contabilidad", and any name containing "Premium" as "Comercial".
                    if (productname == "Bancos")
                    {
                        productname = "Contabilidad";
                    }
                    if (productname.Contains("Premium"))
                    {
                        productname = "Comercial";
                    }

                    var initRequest = new InitiateMultipartUploadRequest
                    {
                        BucketName = bucketName,
                        Key = pathbucket,

                    };
                    var datesystem = DateTime.Now;
                    var datasystemstring = datesystem.ToString("dd/MM/yyyy HH:mm:ss");
                    // The details list, product name, padding, encrypted password and local upload
                    // time are stored as S3 user metadata on the object, fixed when the upload
                    // starts.
                    initRequest.Metadata.Add("details", jsonList);
                    initRequest.Metadata.Add("productname", productname);
                    initRequest.Metadata.Add("padding", padding);
                    initRequest.Metadata.Add("pwd", encryptedPWD);
                    initRequest.Metadata.Add("datesystem", datasystemstring);


                    var initResponse = await s3Client.InitiateMultipartUploadAsync(initRequest);
                    // The size is read again from zippath itself. It drives the part loop, while
                    // size above only feeds tracking.
                    long contentLength = new FileInfo(zippath).Length;
                    // Every part except the last is 5 MB (5242880 bytes), which is S3's minimum
                    // size for non-final parts.
                    long partSize = 5242880; // 5 MB                    
                    await _trackingUtil.WriteAsync(new Tracking(TrackingType.Information, "file size:" + contentLength.ToString(), ""));
                    await _trackingUtil.WriteAsync(new Tracking(TrackingType.Information, "partSize:" + partSize.ToString(), ""));

                    try
                    {                        
                        // Upload part
                        
                        long filePosition = 0;
                        long acumulado_subido = 0;
                        long partSize2 = 0;
                        datesystem = DateTime.Now;
                        // Sets a deadline 55 minutes after the parts start. Both times are
                        // compared as FILETIME ticks, so the check is a simple number comparison.
                        datesystem = datesystem.AddMinutes(55);
                        long timestampupset = datesystem.ToFileTime();
                        bool uploadcontinue = true;

                        Console.WriteLine("the salon");
                        var UploadId = initResponse.UploadId;
                        // Part numbers start at 1, as S3 requires. The loop runs until
                        // filePosition reaches or passes the file length.
                        for (int i = 1; filePosition < contentLength; i++)
                        {

                            datesystem = System.DateTime.Now;
                            long dateActualtimestamp = datesystem.ToFileTime();


                            // Once the deadline has passed, the remaining parts go to
                            // cotinueupload with the current offsets, part number, upload id and
                            // collected responses. uploadcontinue is cleared so this method does
                            // not complete the upload itself.
                            if (dateActualtimestamp > timestampupset)
                            {
                                await _trackingUtil.WriteAsync(new Tracking(TrackingType.Information, "primer upload continue: " + dateActualtimestamp.ToString() + " " + timestampupset.ToString(), ""));
                                await _trackingUtil.WriteAsync(new Tracking(TrackingType.Information, "info update: " + filePosition.ToString() + " " + contentLength.ToString() + " " + acumulado_subido.ToString() + " " + partSize.ToString() + " " + partSize2.ToString() + " " + i.ToString(), ""));
                                await cotinueupload(zippath, keyName, productname, padding, encryptedPWD,
                                    jsonList, filePosition, contentLength, acumulado_subido, partSize, partSize2, i, UploadId, users);
                                uploadcontinue = false;
                                break;

                            }

                            // acumulado_subido is where this part would end. When it passes the
                            // file length, partSize2 becomes the remainder. E.g. for 12582912
                            // bytes, part 3 ends at 15728640 > 12582912, so partSize2 = 12582912 -
                            // 10485760 = 2097152.
                            acumulado_subido += partSize;
                            if (contentLength < acumulado_subido)
                            {
                                partSize2 = contentLength - filePosition;
                            }

                            await _trackingUtil.WriteAsync(new Tracking(TrackingType.Information, "dt:", "bn:" + bucketName + " pb:" + pathbucket + " uid:" + initResponse.UploadId + " pn:" + i.ToString() + " ps:" + partSize.ToString() + " fp:" + filePosition.ToString() + " zp:" + zippath));
                            // Each part is read straight from zippath at FilePosition, so the file
                            // must not change during the upload. PartSize uses partSize2 only on
                            // the final short part.
                            var uploadRequest = new UploadPartRequest
                            {
                                BucketName = bucketName,
                                
                                Key = pathbucket,
                                
                                
                                UploadId = initResponse.UploadId,
                                
                                PartNumber = i,
                                
                                PartSize = ((partSize2 == 0) ? partSize : partSize2),
                                 
                                FilePosition = filePosition,
                                
                                FilePath = zippath                                
                            };
                            await _trackingUtil.WriteAsync(new Tracking(TrackingType.Information, "Done uploadpartrquest", ""));

                            // Progress for every part is reported through
                            // UploadPartProgressEventCallback.
                            uploadRequest.StreamTransferProgress += UploadPartProgressEventCallback;
                            await _trackingUtil.WriteAsync(new Tracking(TrackingType.Information, "Done StreamTransferProgress", ""));
                            // Part responses are kept in order; their ETags are needed to complete
                            // the upload.
                            users.Add(await s3Client.UploadPartAsync(uploadRequest));
                            await _trackingUtil.WriteAsync(new Tracking(TrackingType.Information, "Done uploadResponses ", ""));
                            // The position always moves by a full 5 MB. After the short last part
                            // it passes contentLength, which ends the loop.
                            filePosition += partSize;

                            await _trackingUtil.WriteAsync(new Tracking(TrackingType.Information, "inside for upload partnumber i: " + i.ToString(), ""));
                            await _trackingUtil.WriteAsync(new Tracking(TrackingType.Information, "inside for upload filePosition: " + filePosition.ToString(), ""));



                        }
                        // The upload is completed here only if the loop ended normally. After a
                        // hand-off, completion is left to cotinueupload.
                        if (uploadcontinue == true)
                        {
                            var completeRequest = new CompleteMultipartUploadRequest
                            {
                                BucketName = bucketName,
                                
                                Key = pathbucket,
                                
                                
                                UploadId = initResponse.UploadId,
                                               
                            };
                            await _trackingUtil.WriteAsync(new Tracking(TrackingType.Information, "CMURequest: " + bucketName + "<>" + pathbucket + "<>" + initResponse.UploadId, ""));
                            // Adds the part numbers and ETags collected from each UploadPartAsync
                            // response, which S3 needs to assemble the object.
                            completeRequest.AddPartETags(users);

                            await _trackingUtil.WriteAsync(new Tracking(TrackingType.Information, "b cur: ", ""));
                            await s3Client.CompleteMultipartUploadAsync(completeRequest);
                            await _trackingUtil.WriteAsync(new Tracking(TrackingType.Information, "a cur ", ""));
                        }
                    }
                    catch (Exception exception)
                    {
                        await _trackingUtil.WriteAsync(new Tracking(TrackingType.Error, "upload error: ", exception.Message));
                        await _trackingUtil.WriteAsync(new Tracking(TrackingType.Error, "upload error: ", exception.ToString()));
                        await _trackingUtil.WriteAsync(new Tracking(TrackingType.Error, bucketName, "inside catch bucketName ....."));
                        await _trackingUtil.WriteAsync(new Tracking(TrackingType.Error, keyName, "inside catch keyName ....."));
                        await _trackingUtil.WriteAsync(new Tracking(TrackingType.Error, initResponse.UploadId, "inside catch  initResponse.UploadId ....."));
                        exmsg = exception.Message;
                        // On any part or complete failure, the multipart upload is aborted so its
                        // parts are dropped. The exception is rethrown, and the outer catch then
                        // throws the bandwidth message set in exmsg.
                        var abort = new Amazon.S3.Model.AbortMultipartUploadRequest
                        {
                            BucketName = bucketName,
                            Key = pathbucket,
                            UploadId = initResponse.UploadId
                        };
                        exmsg = "Falló la carga de los respaldos, por favor valida que la velocidad" + Environment.NewLine + "de subida de tu conexión sea igual o mayor a 3 mbps e" + Environment.NewLine + "inténtalo de nuevo.";
                        await s3Client.AbortMultipartUploadAsync(abort);
                        throw;

                    }
                    // Reached after a normal completion and also after a hand-off to cotinueupload
                    // returns without throwing.
                    success = true;
                    await _trackingUtil.WriteAsync(new Tracking(TrackingType.Information, "File Uploaded", "UploadFileAsync"));

                    if (backupsToDelete.Count > 0)
                    {
                        await _trackingUtil.WriteAsync(new Tracking(TrackingType.Information, "Init leftover backup to delete: ", backupsToDelete.Count.ToString()));
                        // Deletes the one backup kept back before the upload: the last entry of
                        // backupsToDelete.
                        var backupOld = backupsToDelete.GetRange(backupsToDelete.Count() - 1, 1);
                        await DeleteObject(backupOld, listServerObjects);
                        await _trackingUtil.WriteAsync(new Tracking(TrackingType.Information, "End leftover backup to delete", ""));
                    }

                    #region Report to Nube

                    // Failures while reporting are swallowed, so they never undo or fail a
                    // completed upload.
                    try
                    {
                        await ReportToNube(objectapigateway);
                    }
                    catch
                    {
                    }
                    #endregion

                    await _trackingUtil.WriteAsync(new Tracking(TrackingType.Information, "End backup process: ", string.Empty));
                }
            }
            catch (AmazonS3Exception s3Exception)
            {
                await _trackingUtil.WriteAsync(new Tracking(TrackingType.Error, s3Exception.Message, s3Exception.ToString()));
                // Cancellations and malformed-XML responses become a connection/bandwidth message.
                // Other errors are rethrown unless exmsg holds the message set by the inner catch.
                if (s3Exception.Message.Contains("The operation was canceled") || s3Exception.Message.Contains("The XML you provided was not well-formed"))
                {
                    throw new Exception("Ocurrió un problema en la carga del archivo, verifica que la conexión a internet sea estable" + Environment.NewLine + " y cumplas con el ancho de banda recomendado por el sistema.");
                }
                else
                {
                    if (string.IsNullOrEmpty(exmsg))
                    {
                        throw s3Exception;

                    }
                    else
                    {
                        throw new Exception(exmsg);
                    }
                }
            }
            catch (System.Exception exception)
            {
                // Non-S3 failures, including the rethrow from the inner catch, are handled with
                // the same message rules as S3 errors.
                _trackingUtil.TrackException(exception);
                await _trackingUtil.WriteAsync(new Tracking(TrackingType.Error, exception.Message, exception.ToString()));
                if (exception.Message.Contains("The operation was canceled") || exception.Message.Contains("The XML you provided was not well-formed"))
                {
                    throw new Exception("Ocurrió un problema en la carga del archivo, verifica que la conexión a internet sea estable" + Environment.NewLine + " y cumplas con el ancho de banda recomendado por el sistema.");
                }
                else
                {
                    if (string.IsNullOrEmpty(exmsg))
                    {
                        throw exception;

                    }
                    else
                    {
                        throw new Exception(exmsg);
                    }
                }
            }
            finally
            {
                // Runs on every exit, including when the space check fails, and tracks duration,
                // success, endpoint and file size.
                timer.Stop();
                Dictionary<string, string> properties = new Dictionary<string, string> { { "FileSize", size.ToString() } };
                _trackingUtil.TrackRequest(timer, success, startTime, endpoint, ExtensionClass.GetMethodName(), properties);
            }
        }

        #endregion UploadObject

        #region DownloadObject
        /// <summary>
        /// Descarga un archivo del bucket de NodeAuth en AWS
        /// </summary>
        /// <param name="namefiles">Nombre de los archivos que se van a descargar.</param>
        /// <param name="downloadpath">Ruta de la carpeta donde se descargará el archivo.</param>
        /// <returns></returns>
        public async Task DownloadObject(IEnumerable<CloudBackup> namefiles, string downloadPath)
        {
            try {

                // The gateway credentials are fetched once, using the token's identity id, and
                // reused for every file.
                var objectapigateway = await this.consumingEndpoint(this._token.AccessToken.IdentityID);
                foreach (var item in namefiles)
                {
                   

                    // For each backup, the password e-mail is requested before the download. A
                    // failure in either stops the remaining files and is tracked and rethrown.
                    await GetPassEmail(objectapigateway, item.Name);

                    await DownloadObjects(objectapigateway, item.Name, downloadPath);



                }
            
                         
            }
            catch (Exception exception)
            {
                this._trackingUtil.TrackException(exception);
                throw exception;
            }

        }
        #endregion DownloadObject

        #region getPassEmail
        /// <summary>
        /// Solicita al servicio el envío por correo de la contraseña de un respaldo.
        /// </summary>
        /// <param name="objectapigateway">Credenciales en formato JSON.</param>
        /// <param name="file">Nombre del respaldo.</param>
        /// <returns></returns>
        private async Task GetPassEmail(string objectapigateway, string file)
        {
            var success = false;
            DateTime startTime = DateTime.UtcNow;
            var timer = Stopwatch.StartNew();
            string actionUrl;
            // The endpoint setting is taken from Configuration when non-empty, otherwise from
            // ConfigurationInstall, then trimmed and decrypted into the request URL.
            var value = string.IsNullOrEmpty(SettingsUtil.Configuration["AWS:RequestPWDEndpoint"]) ? SettingsUtil.ConfigurationInstall["AWS:RequestPWDEndpoint"].Trim() : SettingsUtil.Configuration["AWS:RequestPWDEndpoint"].Trim();
            actionUrl = CryptoUtility.DecryptRijndael(value, "");
            using (var client = new HttpClient())
            {
                try
                {
                    Credentials credentials = JsonConvert.DeserializeObject<Credentials>(objectapigateway.ToString());

                    var vvv = _token.AccessToken.Claims[5].Value;
                    // Sends the license id (empty string when null) and the backup name as JSON.
                    // The response body is read but not examined, so an HTTP error status does not
                    // throw.
                    var user = new { licenseId = credentials.licenseId == null ? "" : credentials.licenseId, file };
                    var content = new StringContent(JsonConvert.SerializeObject(user), System.Text.Encoding.UTF8, "application/json");
                    var response = await client.PostAsync(actionUrl, content);
                    var responseString = await response.Content.ReadAsStringAsync();

                    success = false;
                }
                catch (Exception ex)
                {
                   
                    this._trackingUtil.TrackException(ex);
                    await _trackingUtil.WriteAsync(new Tracking(TrackingType.Error, ex.Message, ex.ToString()));
                    throw ex;
                }
                finally
                {
                    timer.Stop();
                    // Tracks the request with success still false and the decrypted URL as
                    // endpoint, whether or not the post succeeded.
                    _trackingUtil.TrackRequest(timer, success, startTime, actionUrl, ExtensionClass.GetMethodName());
                }
            }
        }

        #endregion getPassEmail
        #region GetCompanyCompressionPercentage
        /// <summary>
        /// Obtiene el porcentaje de compresión al que se llegará cuando se comprime un archivo dependiendo del tamaño y producto.
        /// </summary>
        /// <param name="fileSize">Tamaño del archivo en MB.</param>
        /// <param name="product">Producto a consultar.</param>
        /// <returns>Retorna la cadena con el porcentaje estimado de compresión.</returns>
        public async Task<decimal> GetCompanyCompressionPercentage(string fileSize, string product)
        {
            var response = new decimal();
            var success = false;
            DateTime startTime = DateTime.UtcNow;
            var timer = Stopwatch.StartNew();
            // The URL comes from the same Configuration-then-ConfigurationInstall lookup and
            // decryption as the other endpoints.
            var value = string.IsNullOrEmpty(SettingsUtil.Configuration["AWS:GetCompressionPercentage"]) ? SettingsUtil.ConfigurationInstall["AWS:GetCompressionPercentage"].Trim() : SettingsUtil.Configuration["AWS:GetCompressionPercentage"].Trim();
            var actionUrl = CryptoUtility.DecryptRijndael(value, ""); 

            using (var client = new HttpClient())
            {
                string result = string.Empty;
                try
                {
                    var vvv = _token.AccessToken.Claims[5].Value;
                    // The body is JSON with fileSize and product exactly as passed in, both as
                    // strings.
                    var body = new { fileSize, product };
                    var content = new StringContent(JsonConvert.SerializeObject(body), System.Text.Encoding.UTF8, "application/json");
                    var httpResponse = await client.PostAsync(actionUrl, content);
                    result = await httpResponse.Content.ReadAsStringAsync();

                    // The whole response body must parse as a decimal under the current culture. A
                    // non-numeric body throws and falls into the catch.
                    response = Decimal.Parse(result);
                    success = true;
                }
                catch (Exception ex)
                {
                    _trackingUtil.TrackException(ex);
                    await _trackingUtil.WriteAsync(new Tracking(TrackingType.Error, ex.Message, ex.ToString()));
                    // Any failure, whether network, HTTP or parse, is only tracked and returns 70
                    // instead of throwing.
                    response = 70; //Por default se espera que el archivo comprima en un 70%
                }
                finally
                {
                    timer.Stop();
                    _trackingUtil.TrackRequest(timer, success, startTime, actionUrl, ExtensionClass.GetMethodName());
                }
            }
            return response;
        }
        #endregion GetCompanyCompressionPercentage
        #region PrivateFunction
        /// <summary>
        /// Send data about de file that you upload
        /// </summary>
        /// <param name="FilePath">File name with extension </param>
        /// <param name="size">File size in megabytes </param>
        /// <returns></returns>
        private async Task InsertRegister(string FilePath, string size)
        {
            // getting the current datetime
            string date = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");

            var timer = Stopwatch.StartNew();
            // Decrypts the endpoint setting with a fixed key, using the same
            // Configuration-then-ConfigurationInstall fallback.
            string actionUrl = CryptoUtility.DecryptRijndael(string.IsNullOrEmpty(SettingsUtil.Configuration["AWS:InserOtherFile"]) ? SettingsUtil.ConfigurationInstall["AWS:InserOtherFile"].Trim() : SettingsUtil.Configuration["AWS:InserOtherFile"].Trim(), "DECRYPTION_KEY_PLACEHOLDER");

            using (var client = new HttpClient())
            {
                // A size of zero is sent as "0.01". This conversion runs outside the try, so a
                // non-numeric size throws without being tracked.
                if (Convert.ToDouble(size) == 0)
                {
                    size = "0.01";
                }
                try
                {
                    // Sends the identity id, file path, authorization header, local time as
                    // dd/MM/yyyy HH:mm:ss and size. The response is read but not checked.
                    var body = new { _token.AccessToken.IdentityID, FilePath, _token.AccessToken.AuthorizationHeader, date, size }; // size in megabytes


                    var content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
                    var response = await client.PostAsync(actionUrl, content);
                    var responseString = await response.Content.ReadAsStringAsync();
                }
                catch (Exception ex)
                {
                    _trackingUtil.TrackException(ex);
                    await _trackingUtil.WriteAsync(new Tracking(TrackingType.Error, ex.Message, ex.ToString()));
                    throw ex;
                }
                finally
                {
                    timer.Stop();
                }
            }
        }


        /// <summary>
        /// Flushes the shared _otherFilesToWrite buffer in batches of 24. Without forceWrite, it
        /// only sends while more than 24 records are waiting, so up to 24 stay buffered. With
        /// forceWrite, it sends until the buffer is empty or it gives up. Returns false after
        /// giving up.
        /// </summary>
        private async Task<bool> InsertMultipleRegisters(bool forceWrite = false)
        {
            var response = true;
            // Counts every batch sent in this call, successful or not. The give-up check below
            // compares against this count, not against failures.
            int numeroIntento = 0;
            int recordsToSend = 24;
            while (this._otherFilesToWrite.Count > recordsToSend || (forceWrite && this._otherFilesToWrite.Count > 0))
            {
                numeroIntento++;
                // _otherFilesToWriteWait is a field, so it keeps counting across calls. Every 18th
                // batch blocks the thread for 2 seconds before sending.
                this._otherFilesToWriteWait++;
                if (this._otherFilesToWriteWait == 18)
                {
                    this._otherFilesToWriteWait = 0;
                    System.Threading.Thread.Sleep(2000); //2 seg
                }

                // Takes the oldest 24 records. They stay in the buffer until the endpoint confirms
                // them, so a failed batch is retried by the next loop pass or the next call.
                var recordsEnlistados = this._otherFilesToWrite.Take(recordsToSend).ToList();
                var success = true;

                var recordsToRemove = new List<string>();
                foreach (OtherFilesWrite record in recordsEnlistados)
                {
                    recordsToRemove.Add(record.FilePath);
                    // Zero sizes are rewritten to "0.01" on the buffered record objects
                    // themselves, so the change also holds for later retries.
                    if (Convert.ToDouble(record.Size) == 0)
                    {
                        record.Size = "0.01";
                    }
                }
                // The batch is serialized to a JSON string and sent as the string field "records"
                // inside the outer JSON body, so it is encoded twice.
                var records = JsonConvert.SerializeObject(recordsEnlistados);

                // getting the current datetime
                string date = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");

                var timer = Stopwatch.StartNew();
                string actionUrl = CryptoUtility.DecryptRijndael(string.IsNullOrEmpty(SettingsUtil.Configuration["AWS:InserMultipleOtherFile"]) ? SettingsUtil.ConfigurationInstall["AWS:InserMultipleOtherFile"].Trim() : SettingsUtil.Configuration["AWS:InserMultipleOtherFile"].Trim(), "DECRYPTION_KEY_PLACEHOLDER");

                using (var client = new HttpClient())
                {
                    try
                    {

                        var body = new { _token.AccessToken.IdentityID, records, _token.AccessToken.AuthorizationHeader, date };
                        var content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
                        var responseString = await (await client.PostAsync(actionUrl, content)).Content.ReadAsStringAsync();

                        // Success means the body is exactly {"statusCode": 200}, including that
                        // spacing. Anything else waits 5 seconds and throws, and the catch waits
                        // another 5.
                        if (responseString != "{\"statusCode\": 200}")
                        {
                            System.Threading.Thread.Sleep(5000);
                            success = false;
                            throw new Exception("Error guardar registros en BD " + responseString);
                        }

                        // Removes confirmed records by FilePath, so any other buffered record with
                        // the same path is dropped too, even outside this batch.
                        this._otherFilesToWrite.RemoveAll(x => recordsToRemove.Contains(x.FilePath));
                    }
                    catch (Exception ex)
                    {
                        success = false;
                        System.Threading.Thread.Sleep(5000);
                        _trackingUtil.TrackException(ex);
                        await _trackingUtil.WriteAsync(new Tracking(TrackingType.Error, ex.Message, ex.ToString()));
                    }
                    finally
                    {
                        timer.Stop();

                    }
                }
                // Stops only when a batch fails and at least three batches have run. E.g. a failed
                // 1st batch is retried, but if batches 1 and 2 succeed and batch 3 fails, the
                // method returns false.
                if (!success && numeroIntento >= 3)
                {
                    response = false;
                    break;
                }
            }
            return response;
        }

        private async Task<bool> InsertMultipleRegisters(string filePath, string size, bool forceWrite = false)
        {
            // Adds the record to the shared buffer first. It is then sent only if the buffer now
            // holds more than 24 records or forceWrite is set.
            this._otherFilesToWrite.Add(new OtherFilesWrite() { FilePath = filePath, Size = size });
            var response = await InsertMultipleRegisters(forceWrite);
            return response;
        }


        #endregion PrivateFunction
        #endregion S3
    }
}
