/*
 * Downloads and deletes backup objects kept in Amazon S3 under the current license, and records
 * timing and size measurements for each operation through _trackingUtil. Downloads first build an
 * S3 client from temporary credentials returned by consumingEndpoint. They then either copy every
 * object under a key prefix into a local folder and zip it (checkifexistfiles), or fetch a single
 * object to a file. Deletions go through HTTP endpoints whose URLs are read from configuration and
 * decrypted before use. DeleteOtherFiles retries and, after a gateway timeout, polls
 * GetOtherFilesList until the remote count reaches zero. Three methods assign the shared s3Client
 * field, so the last assignment is the client later calls see.
 */
using Amazon;
using Amazon.S3;
using Amazon.S3.Model;

using QuabeTix.Backup.Schema;
using QuabeTix.Backup.Core.Utils;
using System;
using System.Text;
using System.IO;
using Newtonsoft.Json;
using System.IO.Compression;
using System.Threading.Tasks;
using System.Collections.Generic;
using QuabeTix.Backup.Core;
using QuabeTix.Backup.Core.Models;
using System.Linq;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using System.Threading;
using System.Diagnostics;

namespace QuabeTix.Backup.Core
{
    public partial class AWSManager : IAWSManager
    {
        //Buscar los archivos almacenados en otros-archivos
        public async Task<bool> checkifexistfiles(IAmazonS3 s3Client, string bucketName, string path, string downloadPath)
        {
            // Treats path as an S3 folder prefix and returns false when no object lies under path
            // + "/". Otherwise it downloads every object under the prefix into a fresh staging
            // folder beside the assembly, zips that folder to downloadPath\<last segment>.zip and
            // returns true. For example, path "L1/docs/2020" gives the folder name "2020" and the
            // archive downloadPath\2020.zip.
            try
            {
                // The trailing slash makes the prefix match only keys inside the folder, so "docs"
                // does not also match keys under "docs2/".
                string pathquery = path + "/";
                Console.WriteLine("stop");
                s3Client.Config.DetermineServiceURL();
                ListObjectsRequest listRequest = new ListObjectsRequest
                {
                    BucketName = bucketName,
                    Prefix = pathquery,
                };
                // This first listing only decides whether the folder exists. The loop below
                // requests the same first page again, because listRequest.Marker is still unset.
                ListObjectsResponse listResponse = await s3Client.ListObjectsAsync(listRequest);
                if (listResponse.S3Objects.Count > 0)
                {
                    Stopwatch stopwatch = Stopwatch.StartNew();
                    int noFiles = 0;
                    long FileSizes = 0;
                    // One tracking event covers the whole folder; its Timestamp and Detail are
                    // overwritten after all downloads finish.
                    TrackingAction trackingAction = new TrackingAction
                    {
                        Timestamp = DateTime.Now,
                        Action = "Download File Backup",
                        User = _token.GetUsername(),
                        UserNameId = _token.GetUserNameId(),
                        Success = true
                    };
                    TrackingActionMeasurements trackingActionMeasurements = new TrackingActionMeasurements();
                    // Drops the trailing slash and keeps the last segment; e.g. "L1/docs/2020/"
                    // becomes "L1/docs/2020", and its last part is "2020".
                    string namefolder = pathquery.Remove(pathquery.Length - 1).Split("/").Last();
                    // The staging folder lives under AssemblyHelper.GetSpecifiedDirectory().
                    // Wiping it first keeps files from an earlier run out of the new archive.
                    string PathInstallWithNameFolder = Path.Combine(AssemblyHelper.GetSpecifiedDirectory() + "\\" + namefolder);
                    var downloadPathWithName = Path.Combine(downloadPath + "\\" + namefolder);
                    if (Directory.Exists(PathInstallWithNameFolder))
                    {
                        Directory.Delete(PathInstallWithNameFolder, true);
                    }
                    Directory.CreateDirectory(PathInstallWithNameFolder);
                    // Pages through the listing by feeding NextMarker back as Marker until
                    // IsTruncated is false.
                    do
                    {
                        listResponse = await s3Client.ListObjectsAsync(listRequest);
                        foreach (S3Object obj in listResponse.S3Objects)
                        {
                            string fullpath = Path.Combine(PathInstallWithNameFolder);
                            if (Directory.Exists(PathInstallWithNameFolder))
                            {
                                // Removes the prefix from the key to get the relative file path;
                                // e.g. key "L1/docs/2020/a.pdf" with prefix "L1/docs/2020/"
                                // becomes <staging>\a.pdf.
                                fullpath = Path.Combine(PathInstallWithNameFolder + "\\", obj.Key.Replace(pathquery, ""));
                                // Skips any key whose relative part resolves outside the staging
                                // folder, such as one containing "..\", so nothing is written
                                // above it.
                                if (!IsInsideFolder(PathInstallWithNameFolder, fullpath))
                                {
                                    continue;
                                }
                            }
                            var getObjectRequest = new GetObjectRequest
                            {
                                BucketName = bucketName,
                                Key = obj.Key,
                            };
                            using (GetObjectResponse response = await s3Client.GetObjectAsync(getObjectRequest))
                            {
                                // The second argument is the SDK's append flag. The staging folder
                                // was recreated empty, so each file starts out empty.
                                await response.WriteResponseStreamToFileAsync(fullpath, true, CancellationToken.None);
                                // Adds up ContentLength in bytes across all objects; the total is
                                // converted to megabytes for the measurement below.
                                FileSizes += response.ContentLength;
                            }
                            noFiles++;
                        }
                        listRequest.Marker = listResponse.NextMarker;
                    } while (listResponse.IsTruncated);

                    // Removes an older archive with the same name, because
                    // ZipFile.CreateFromDirectory throws when the destination file already exists.
                    if (File.Exists(downloadPathWithName + ".zip"))
                    {
                        File.Delete(downloadPathWithName + ".zip");
                    }

                    stopwatch.Stop();

                    trackingAction.Timestamp = DateTime.Now;
                    trackingAction.Detail = string.Format("{0} ({1})", namefolder, noFiles);
                    trackingActionMeasurements.EllapsedTime = stopwatch.ElapsedMilliseconds;
                    // Converts bytes to megabytes rounded to two places; e.g. 5,767,168 /
                    // 1,048,576 = 5.5.
                    trackingActionMeasurements.FileSize = Math.Round((decimal)FileSizes / ((decimal)1024 * (decimal)1024), 2);

                    _trackingUtil.TrackEvent(trackingAction, trackingActionMeasurements, true);
                    // Zipping runs on a thread-pool task. The continuation then logs any zip
                    // failure and removes the staging folder's top-level files and the folder
                    // itself.
                    Task zip = Task.Run(() =>
                    {
                        ZipFile.CreateFromDirectory(
                            PathInstallWithNameFolder, downloadPathWithName + ".zip");
                    });
                    await zip.ContinueWith(async (i) =>
                    {
                        try
                        {
                            // i.Exception is set when CreateFromDirectory threw. It is logged, but
                            // cleanup still goes ahead.
                            if (i.Exception != null)
                            {
                                await _trackingUtil.WriteAsync(new Tracking(TrackingType.Error, i.Exception.Message, i.Exception.ToString()));
                            }

                            var Folder = new DirectoryInfo(PathInstallWithNameFolder);
                            foreach (FileInfo _file in Folder.GetFiles())
                            {
                                _file.Delete();
                            }

                            // Non-recursive DirectoryInfo.Delete throws if subfolders remain,
                            // which lands in the catch below.
                            Folder.Delete();
                        }
                        catch (Exception ex)
                        {
                            string exceptionMessage = $"No se pudo borrar la carpeta temporal del zipeo {PathInstallWithNameFolder}";

                            await _trackingUtil.WriteAsync(new Tracking(TrackingType.Error, exceptionMessage, ex.ToString()));

                            _trackingUtil.TrackException(ex);

                            // Wraps the cleanup error with a message that names the staging folder
                            // path.
                            throw new Exception(exceptionMessage, ex);
                        }
                    });

                    //Borrar donde se decomprimió el file
                    if (Directory.Exists(PathInstallWithNameFolder))
                    {
                        // The recursive delete removes the staging folder and any subfolders that
                        // the continuation left behind.
                        Directory.Delete(PathInstallWithNameFolder, true);
                    }

                    // Awaiting the zip task passes any CreateFromDirectory exception on to the
                    // outer catch, after the continuation has already logged it.
                    await zip;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (AmazonS3Exception amazonS3Exception)
            {
                // S3 errors are only written to the tracking log and rethrown. Other exceptions,
                // in the next catch, also go through TrackException.
                await _trackingUtil.WriteAsync(new Tracking(TrackingType.Error, amazonS3Exception.Message, amazonS3Exception.ToString()));
                throw amazonS3Exception;
            }
            catch (Exception e)
            {
                _trackingUtil.TrackException(e);

                await _trackingUtil.WriteAsync(new Tracking(TrackingType.Error, e.Message, e.ToString()));
                throw e;
            }
        }

        /// <summary>
        /// Compares absolute paths without regard to case. Adding a separator to the root stops
        /// "C:\stage2\x" from matching the root "C:\stage". The folder itself, with no trailing
        /// part, does not count as inside.
        /// </summary>
        private static bool IsInsideFolder(string folder, string path)
        {
            string root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Metódo para descargar cualquier tipo de archivos
        /// </summary>
        /// <param name="namesfiles"></param>
        /// <param name="downloadPath"></param>
        /// <returns></returns>
        public async Task DonwloadOtherFiles(List<MyFiles> namesfiles, string downloadPath)
        {
            // Builds the key licenseId/Respaldado for each entry, with backslashes changed to
            // slashes. If that key is a folder prefix, checkifexistfiles zips it; otherwise the
            // single object is downloaded to downloadPath\Archivo. Events are only collected here
            // and sent in finally, one per single-object download.
            bool success = false;
            DateTime startTime = DateTime.UtcNow;
            Stopwatch timer = Stopwatch.StartNew();
            string endpoint = string.Empty;
            // saveFileTime is restarted for each file, so each measurement covers only that file's
            // download.
            Stopwatch saveFileTime = Stopwatch.StartNew();

            List<TrackingAction> eventsProperties = new List<TrackingAction>();
            List<TrackingActionMeasurements> trackingActionsMeasurements = new List<TrackingActionMeasurements>();
            try
            {
                // consumingEndpoint returns a JSON string holding temporary S3 credentials, the
                // bucket name and the license id, which is deserialized as Credentials.
                var objectapigateway = await consumingEndpoint(_token.AccessToken.IdentityID);

                var content = JsonConvert.DeserializeObject<Credentials>(objectapigateway.ToString());

                var bucketName = content.bucketName;

                // Replaces the shared s3Client field; the same client is passed explicitly to
                // checkifexistfiles.
                s3Client = new AmazonS3Client(content.AccessKeyId, content.SecretAccessKey, content.SessionToken, RegionEndpoint.USEast1);

                if (!Directory.Exists(downloadPath))
                {
                    Directory.CreateDirectory(downloadPath);
                }


                var plan = await _repository.GetAllAsync<MyFilesScheduler>();

                // Captures the endpoint for TrackRequest in finally. It stays empty if the
                // credential call fails first.
                endpoint = s3Client.Config.DetermineServiceURL();

                foreach (var namefile in namesfiles)
                {
                    saveFileTime.Restart();
                    decimal fileSize = 0;
                    // Example: licenseId "L1" and Respaldado "docs\a.pdf" give the key
                    // "L1/docs/a.pdf".
                    var key = content.licenseId + "/" + namefile.Respaldado.Replace("\\", "/");

                    // A folder prefix is downloaded and tracked inside checkifexistfiles. The key
                    // is fetched as one object only when nothing lies under key + "/".
                    var exist = await checkifexistfiles(s3Client, bucketName, key, downloadPath);
                    if (!exist)
                    {
                        var getObjectRequest = new GetObjectRequest
                        {
                            BucketName = bucketName,
                            Key = key
                        };
                        using (GetObjectResponse response = await s3Client.GetObjectAsync(getObjectRequest))
                        {
                           
                            var fullpath = Path.Combine(downloadPath, namefile.Archivo);

                            //si existe el archivo, poner la fecha completa
                            if (File.Exists(fullpath))
                            {
                                // Prefixes the name with ExtensionClass.GetDateTime() so an
                                // existing local file is not overwritten.
                                fullpath = Path.Combine(downloadPath, ExtensionClass.GetDateTime() + namefile.Archivo);
                            }

                            await response.WriteResponseStreamToFileAsync(fullpath, true, System.Threading.CancellationToken.None);

                            // Divides ContentLength in bytes by 1,048,576 in decimal, which keeps
                            // fractions; e.g. 2,621,440 bytes becomes 2.5.
                            fileSize = response.ContentLength / (decimal)(1024 * 1024);
                            fileSize = Math.Round(fileSize, 2);
                            eventsProperties.Add(new TrackingAction()
                            {
                                Timestamp = DateTime.Now,
                                Action = "Download File Backup",
                                User = _token.GetUsername(),
                                UserNameId = _token.GetUserNameId(),
                                Detail = string.Format("{0} ({1})", namefile.Archivo, namefile.CountFilesInside),
                                Success = true,
                            });
                            trackingActionsMeasurements.Add(new TrackingActionMeasurements() { EllapsedTime = saveFileTime.ElapsedMilliseconds, FileSize = fileSize });
                        }
                    }
                }

                success = true;

                // Writes one Info entry after all files are processed, not one per file.
                await _trackingUtil.WriteAsync(new Tracking(TrackingType.Info, "File Downloaded", "DownloadObjects"));
            }
            catch (AmazonS3Exception amazonS3Exception)
            {
                await _trackingUtil.WriteAsync(new Tracking(TrackingType.Error, amazonS3Exception.Message, amazonS3Exception.ToString()));
                throw amazonS3Exception;
            }
            catch (Exception exception)
            {
                _trackingUtil.TrackException(exception);
                await _trackingUtil.WriteAsync(new Tracking(TrackingType.Error, exception.Message, exception.ToString()));
                throw exception;
            }
            finally
            {
                timer.Stop();

                _trackingUtil.TrackRequest(timer, success, startTime, endpoint, ExtensionClass.GetMethodName(nameof(DonwloadOtherFiles)));

                // Events and measurements are added in pairs, so index i matches in both lists.
                // Each TrackEvent call is wrapped so that one failure does not stop the rest. The
                // events are sent even if the loop threw part way, so files downloaded before the
                // error are still recorded.
                int maxRecords = eventsProperties.Count;
                for (int i = 0; i < maxRecords; i++)
                {
                    try
                    {
                        saveFileTime.Stop();
                        _trackingUtil.TrackEvent(eventsProperties[i], trackingActionsMeasurements[i], true);
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Downloads the object licenseId/namefile into downloadPath\namefile, using credentials
        /// parsed from objectapigateway. It records one "Download Company Backup" event in finally
        /// with the elapsed time, and with the size when the download completed.
        /// </summary>
        private async Task DownloadObjects(string objectapigateway, string namefile, string downloadPath)
        {
            bool success = false;
            DateTime startTime = DateTime.UtcNow;
            Stopwatch timer = Stopwatch.StartNew();
            string endpoint = string.Empty;

            //Benchmarking trackeds
            TrackingAction eventProperties = new TrackingAction()
            {
                Timestamp = DateTime.Now,
                Action = "Download Company Backup",
                Detail = namefile,
                User = _token.GetUsername(),
                UserNameId = _token.GetUserNameId(),
                Success = true,
            };
            TrackingActionMeasurements trackingActionMeasurements = new TrackingActionMeasurements();
            try
            {
                var content = JsonConvert.DeserializeObject<Credentials>(objectapigateway.ToString());

                var bucketName = content.bucketName;

                s3Client = new AmazonS3Client(content.AccessKeyId, content.SecretAccessKey, content.SessionToken, RegionEndpoint.USEast1);

                endpoint = s3Client.Config.DetermineServiceURL();

                var getObjectRequest = new GetObjectRequest
                {
                    BucketName = bucketName,
                    Key = content.licenseId + "/" + namefile
                };
                // Creates the target folder so that writing the response stream does not fail on a
                // missing directory.
                if (!Directory.Exists(downloadPath))
                {
                    Directory.CreateDirectory(downloadPath);
                }

                using (GetObjectResponse response = await s3Client.GetObjectAsync(getObjectRequest))
                {
                    var fullpath = Path.Combine(downloadPath, namefile);

                    //si existe el archivo, poner la fecha completa
                    if (File.Exists(fullpath))
                    {
                        // Keeps the existing file and saves the new copy under a name with a
                        // date-time prefix.
                        fullpath = Path.Combine(downloadPath, ExtensionClass.GetDateTime() + namefile);
                    }

                    await response.WriteResponseStreamToFileAsync(fullpath, true, System.Threading.CancellationToken.None);

                    // FileSize keeps its default of 0 in the event when the download failed before
                    // this point.
                    trackingActionMeasurements.FileSize = Math.Round((decimal)response.ContentLength / ((decimal)1024 * (decimal)1024), 2);
                }

                success = true;

                await _trackingUtil.WriteAsync(new Tracking(TrackingType.Info, "File Downloaded", "DownloadObjects"));
            }
            catch (AmazonS3Exception amazonS3Exception)
            {
                await _trackingUtil.WriteAsync(new Tracking(TrackingType.Error, amazonS3Exception.Message, amazonS3Exception.ToString()));
                throw amazonS3Exception;
            }
            catch (Exception exception)
            {
                _trackingUtil.TrackException(exception);

                await _trackingUtil.WriteAsync(new Tracking(TrackingType.Error, exception.Message, exception.ToString()));

                eventProperties.Success = false;

                throw exception;
            }
            finally
            {
                #region Seguimiento
                timer.Stop();
                eventProperties.Timestamp = DateTime.Now;
                // EllapsedTime comes from the method-wide timer, so it includes credential parsing
                // and folder creation as well as the download.
                trackingActionMeasurements.EllapsedTime = timer.ElapsedMilliseconds;
                _trackingUtil.TrackEvent(eventProperties, trackingActionMeasurements, true);

                _trackingUtil.TrackRequest(timer, success, startTime, endpoint, ExtensionClass.GetMethodName("DownloadObjects"));
                #endregion
            }
        }

        /// <summary>
        /// Deletes each backup by name through DeleteObjects. First it maps each name to the
        /// company whose CloudBackups list it, so the tracking event can carry the company name,
        /// product and size. ReportToNube is then called once, and its failures are ignored.
        /// </summary>
        public async Task DeleteObject(IEnumerable<CloudBackup> namefiles, IEnumerable<CloudBackupCompany> aditionalData = null)
        {
            try
            {
                // Dictionary.Add throws ArgumentException when the same name matches twice, for
                // example under two companies. The outer catch then rethrows before any deletion
                // is attempted.
                Dictionary<string, CloudBackupCompany> dAditionalData = new Dictionary<string, CloudBackupCompany>();
                if (aditionalData != null)
                {
                    foreach (CloudBackupCompany cloudBackupCompany in aditionalData)
                    {
                        if (cloudBackupCompany.CloudBackups != null)
                        {
                            foreach (CloudBackup cloudBackup in cloudBackupCompany.CloudBackups)
                            {
                                foreach (CloudBackup cloudBackupFile in namefiles)
                                {
                                    if (cloudBackup.Name == cloudBackupFile.Name)
                                    {
                                        dAditionalData.Add(cloudBackupFile.Name, cloudBackupCompany);
                                    }
                                }
                            }
                        }
                    }
                }

                // One credential response is reused for every deletion in the loop.
                string objectapigateway = await consumingEndpoint(_token.AccessToken.IdentityID);
                foreach (CloudBackup namefile in namefiles)
                {
                    // Names that no company lists are deleted with no extra tracking data.
                    if (dAditionalData.ContainsKey(namefile.Name))
                    {
                        await DeleteObjects(objectapigateway, namefile.Name, dAditionalData[namefile.Name]);
                    }
                    else
                    {
                        await DeleteObjects(objectapigateway, namefile.Name);
                    }
                }

                try
                {
                    // A failure here is swallowed, so deletions that already succeeded are not
                    // reported as an error.
                    await ReportToNube(objectapigateway);
                }
                catch
                {

                }
            }
            catch (Exception exception)
            {
                _trackingUtil.TrackException(exception);
                throw exception;
            }
        }

        /// <summary>
        /// Posts to the GetFilesList endpoint and follows paging by sending LastEvaluatedKey back
        /// as exclusiveStartKey, adding up Items and Count. A failed page is retried. After three
        /// failures in a row it returns Count -1 and stops, which DeleteOtherFiles treats as a cue
        /// to refresh credentials.
        /// </summary>
        private async Task<OtherFilesListResponse> GetOtherFilesList(string filePath, OtherFilesTypeResponse responseType = OtherFilesTypeResponse.data)
        {
            OtherFilesListResponse response = new OtherFilesListResponse();

            // The Configuration value wins; ConfigurationInstall is used when it is null or empty.
            string strActionUrl = string.IsNullOrEmpty(SettingsUtil.Configuration["AWS:GetFilesList"]) ? SettingsUtil.ConfigurationInstall["AWS:GetFilesList"].Trim() : SettingsUtil.Configuration["AWS:GetFilesList"].Trim();

            string actionUrl = CryptoUtility.DecryptRijndael(strActionUrl, "");

            // noError counts failures in a row; each successful page resets it to 0.
            int noError = 0;

            // The loop goes on while a next-page key exists or after one or two failures in a row;
            // e.g. fail, fail, then success with no key ends with that one page's data.
            do
            {
                try
                {
                    HttpClient httpClient = new HttpClient();
                    OtherFilesListResponse oResponse;

                    string bodySerialized = string.Empty;
                    // The first request has no start key; later requests continue after the last
                    // page received.
                    if(response.LastEvaluatedKey == null)
                    {
                        bodySerialized = JsonConvert.SerializeObject(new
                        {
                            identityId = _token.AccessToken.IdentityID,
                            filePath = filePath,
                            responseType = responseType.ToString(),
                            Authorization = _token.AccessToken.AuthorizationHeader
                        });
                    }
                    else
                    {
                        bodySerialized = JsonConvert.SerializeObject(new
                        {
                            identityId = _token.AccessToken.IdentityID,
                            filePath = filePath,
                            exclusiveStartKey = response.LastEvaluatedKey,
                            responseType = responseType.ToString(),
                            Authorization = _token.AccessToken.AuthorizationHeader
                        });
                    }

                    StringContent httpContent = new StringContent(bodySerialized, System.Text.Encoding.UTF8, "application/json");
                    var result = await httpClient.PostAsync(actionUrl, httpContent);
                    var contents = await result.Content.ReadAsStringAsync();

                    // Success is detected by the literal text "status": "200", with exactly that
                    // spacing, inside the body, not by the HTTP status. Only then is the payload
                    // under "data" parsed.
                    if (contents.Contains("\"status\": \"200\""))
                    {
                        oResponse = JsonConvert.DeserializeObject<OtherFilesListResponse>(JObject.Parse(contents).Property("data").Value.ToString());

                        response.Items.AddRange(oResponse.Items);
                        response.Count += oResponse.Count;
                        response.LastEvaluatedKey = oResponse.LastEvaluatedKey;
                        noError = 0;
                    }
                    else
                    {
                        throw new Exception(contents);
                    }
                }
                catch(Exception e)
                {
                    noError++;
                    if (noError >= 3)
                    {
                        _trackingUtil.TrackException(e);
                        // After the third failure in a row, Count -1 and a null key end the loop.
                        // Items from earlier successful pages stay in the response.
                        response.Count = -1;
                        response.LastEvaluatedKey = null;
                    }
                }
            }
            while (response.LastEvaluatedKey != null || (noError > 0 && noError < 3));

            return response;
        }

        /// <summary>
        /// Handles each file by posting its path to the multiple-delete endpoint, and fails the
        /// whole call if a file cannot be confirmed deleted. One TrackingAction and one
        /// measurements object are reused and overwritten for every file. ReportToNube runs in
        /// finally whether or not the deletion succeeded.
        /// </summary>
        public async Task DeleteOtherFiles(List<MyFiles> files, bool omitirEventosGuardado = false)
        {
            bool success = false;
            DateTime startTime = DateTime.UtcNow;
            Stopwatch timer = Stopwatch.StartNew();
            // Same lookup as in GetOtherFilesList: the Configuration value first, then
            // ConfigurationInstall.
            string strActionUrl = string.IsNullOrEmpty(SettingsUtil.Configuration["AWS:DeleteMultipleObjectOtherFileEndpoint"]) ? SettingsUtil.ConfigurationInstall["AWS:DeleteMultipleObjectOtherFileEndpoint"].Trim() : SettingsUtil.Configuration["AWS:DeleteMultipleObjectOtherFileEndpoint"].Trim();
            string actionUrl = CryptoUtility.DecryptRijndael(strActionUrl, "");
            Stopwatch stopWatchFile = Stopwatch.StartNew();

            TrackingAction trackingAction = new TrackingAction
            {
                Action = "Remove Backup File",
                User = _token.GetUsername(),
                UserNameId = _token.GetUserNameId()
            };
            TrackingActionMeasurements trackingActionMeasurements = new TrackingActionMeasurements();
            string objectapigateway = null;
            try
            {
                objectapigateway = await consumingEndpoint(_token.AccessToken.IdentityID);

                var content = JsonConvert.DeserializeObject<Credentials>(objectapigateway.ToString());
                s3Client = new AmazonS3Client(content.AccessKeyId, content.SecretAccessKey, content.SessionToken, RegionEndpoint.USEast1);
                s3Client.Config.DetermineServiceURL();

                foreach (MyFiles items in files)
                {
                    stopWatchFile.Restart();

                    trackingAction.Timestamp = DateTime.Now;
                    trackingAction.Detail = string.Format("{0} ({1} files)", items.Archivo, items.CountFilesInside);

                    decimal fileSize = 0;
                    // TryParse leaves 0 when size is not a decimal number. The parsed value is
                    // stored without any unit conversion.
                    decimal.TryParse(items.size, out fileSize);
                    trackingActionMeasurements.FileSize = fileSize;

                    // Example: licenseId "L1" and Respaldado "docs\2020" give the prefix
                    // "L1/docs/2020/".
                    var pathfolder = content.licenseId + @"\" + items.Respaldado + @"\";

                    // listing objects  
                    ListObjectsRequest listRequest = new ListObjectsRequest
                    {
                        BucketName = content.bucketName,
                        Prefix = pathfolder.Replace(@"\", "/")
                    };

                    int norecords = 0;

                    ListObjectsResponse listResponse;
                    do
                    {
                        listResponse = await s3Client.ListObjectsAsync(listRequest);

                        norecords += listResponse.S3Objects.Count;

                        // Get the next batch of objects in subsequent iterations, if any.
                        listRequest.Marker = listResponse.NextMarker;

                    }
                    while (listResponse.IsTruncated);

                    var pathfile = items.Respaldado.Replace(@"\", "/");

                    HttpClient httpClient = new HttpClient();

                    int tryNumber = 0;
                    string contents = String.Empty;
                    bool endpointTimeout = false;
                    // Allows up to four attempts. Waits follow the first three failures only,
                    // because the loop stops once tryNumber exceeds 3.
                    do
                    {
                        StringContent httpContent = new StringContent(JsonConvert.SerializeObject(new
                        {
                            identityId = content.licenseId,
                            filePath = pathfile,
                            Authorization = _token.AccessToken.AuthorizationHeader
                        }), System.Text.Encoding.UTF8, "application/json");

                        try
                        {
                            tryNumber++;
                            var result = await httpClient.PostAsync(actionUrl, httpContent);

                            contents = await result.Content.ReadAsStringAsync();
                        }
                        catch(Exception ex)
                        {
                            contents = ex.Message;
                        }

                        // Only the exact body {"status": "200"} counts as success; any other body,
                        // or an exception message, is a failed attempt. The wait is 5 s ×
                        // tryNumber²: 5, 20 and 45 s after attempts 1 to 3.
                        if(tryNumber <= 3 && contents != "{\"status\": \"200\"}")
                        {
                            await _trackingUtil.WriteAsync(new Tracking(TrackingType.Warning, $"Intento {tryNumber} fallido de eliminado", contents));

                            var intentos = (tryNumber * tryNumber);
                            Thread.Sleep(5000 * intentos);

                            // After a gateway timeout the deletion may still be running remotely.
                            // From then on each failed attempt polls the remaining count instead
                            // of only retrying, and endpointTimeout keeps this on for later
                            // attempts.
                            if (contents == "{\"message\": \"Endpoint request timed out\"}" || endpointTimeout)
                            {
                                endpointTimeout = true; //el proceso falló con timeout, por lo que se verifica cuantos dependientes tiene
                                int sleepNumber = 0;
                                int cantidadAnterior = 0;
                                // A count of 0 ends polling as a success, and -1 refreshes
                                // credentials and waits 5 s. A first reading or a drop in the
                                // count resets sleepNumber, waiting 30 s under 100 files, 60 s
                                // under 500, 110 s under 1000 and 162 s otherwise; an unchanged
                                // count waits 10 s. Polling ends after three passes in a row
                                // without a drop.
                                do
                                {
                                    // This 60 s default stays in effect when the count rose above
                                    // the previous reading, since no branch below matches that
                                    // case.
                                    var timeIsmillisecond = 60000; //1 minutos

                                    var result = await GetOtherFilesList(pathfile, OtherFilesTypeResponse.count); //cuantos dependientes aun hay
                                    if (result.Count == 0)
                                    {
                                        contents = "{\"status\": \"200\"}";
                                        break; //el proceso borró todos los archivos dependientes, se puede dar por borrado
                                    }
                                    else if(result.Count == -1)
                                    {
                                        timeIsmillisecond = 5000;
                                        objectapigateway = await consumingEndpoint(_token.AccessToken.IdentityID);
                                    }
                                    else if(cantidadAnterior > result.Count || (cantidadAnterior == 0 && result.Count > 0))
                                    {
                                        cantidadAnterior = result.Count;
                                        sleepNumber = 0;

                                        if (cantidadAnterior < 100)
                                        {
                                            timeIsmillisecond = 30000;
                                        }
                                        else if (cantidadAnterior < 500)
                                        {
                                            timeIsmillisecond = 60000;
                                        }
                                        else if (cantidadAnterior < 1000)
                                        {
                                            timeIsmillisecond = 60000 + 50000;
                                        }
                                        else
                                        {
                                            timeIsmillisecond = 60000 + 60000 + 42000;
                                        }
                                    } 
                                    else if(cantidadAnterior == result.Count)
                                    {
                                        timeIsmillisecond = 10000;
                                    }

                                    sleepNumber++;
                                    Thread.Sleep(timeIsmillisecond); //esperar a que termine los dependientes
                                } while (sleepNumber < 3);
                            }

                            // Refreshes objectapigateway before the next attempt; it is the value
                            // later passed to ReportToNube.
                            objectapigateway = await consumingEndpoint(_token.AccessToken.IdentityID);
                        }

                    } while(contents != "{\"status\": \"200\"}" && tryNumber <= 3);

                    // A failure reaches this point only after the fourth attempt, because the loop
                    // ends only on success or when tryNumber reaches 4.
                    if(contents != "{\"status\": \"200\"}" && tryNumber >= 3)
                    {
                        throw new Exception("Error al eliminar " + pathfile + ": " + contents);
                    }

                    stopWatchFile.Stop();
                    trackingActionMeasurements.EllapsedTime = stopWatchFile.ElapsedMilliseconds;

                    trackingAction.Timestamp = DateTime.Now;
                    trackingAction.Success = true;
                    // omitirEventosGuardado suppresses the per-file event on both the success and
                    // the failure path.
                    if (!omitirEventosGuardado)
                    {
                        _trackingUtil.TrackEvent(trackingAction, trackingActionMeasurements, false);
                    }
                }

                success = true;
            }
            catch (Exception exception)
            {
                _trackingUtil.TrackException(exception);

                await _trackingUtil.WriteAsync(new Tracking(TrackingType.Error, exception.Message, exception.ToString()));

                stopWatchFile.Stop();
                trackingActionMeasurements.EllapsedTime = stopWatchFile.ElapsedMilliseconds;

                trackingAction.Timestamp = DateTime.Now;
                trackingAction.Success = false;
                trackingAction.Comments = exception.Message;

                if (!omitirEventosGuardado)
                {
                    _trackingUtil.TrackEvent(trackingAction, trackingActionMeasurements, false);
                }

                // Callers get a fixed message; the original exception goes only to the tracking
                // log above.
                throw new Exception($"Error al intentar borrar {Environment.NewLine}asegurate de tener conexión a internet.");
            }
            finally
            {
                try
                {
                    // Runs even when the deletion failed, and gets null if credentials were never
                    // obtained; any error it raises is ignored.
                    await ReportToNube(objectapigateway);
                }
                catch
                {

                }

                timer.Stop();
                // The request is reported against the decrypted delete endpoint URL.
                _trackingUtil.TrackRequest(timer, success, startTime, actionUrl, ExtensionClass.GetMethodName(nameof(DeleteOtherFiles)));
            }
        }

        /// <summary>
        /// Posts the license id and the name to the DeleteObjectEndpoint and throws on a
        /// non-success HTTP status, unlike DeleteOtherFiles, which matches the response body.
        /// Finally always records a "Remove Backup Company" event, taking the size from the
        /// matching CloudBackup in aditionalData.
        /// </summary>
        private async Task DeleteObjects(string objectapigateway, string namefile, CloudBackupCompany aditionalData = null)
        {
            bool success = false;
            DateTime startTime = DateTime.UtcNow;
            Stopwatch timer = Stopwatch.StartNew();
            string trackingDetail = null;
            string strActionUrl = string.IsNullOrEmpty(SettingsUtil.Configuration["AWS:DeleteObjectEndpoint"]) ? SettingsUtil.ConfigurationInstall["AWS:DeleteObjectEndpoint"].Trim() : SettingsUtil.Configuration["AWS:DeleteObjectEndpoint"].Trim();
            string actionUrl = CryptoUtility.DecryptRijndael(strActionUrl, "");
            try
            {
                // Only licenseId is used from the parsed credentials here.
                var content = JsonConvert.DeserializeObject<Credentials>(objectapigateway.ToString());

                var folderName = namefile.Split("/");

                HttpClient httpClient = new HttpClient();

                StringContent httpContent = new StringContent(JsonConvert.SerializeObject(new
                {
                    identityId = content.licenseId,
                    filePath = namefile,
                    Authorization = _token.AccessToken.AuthorizationHeader
                }), System.Text.Encoding.UTF8, "application/json");

                var result = await httpClient.PostAsync(actionUrl, httpContent);

                var contents = await result.Content.ReadAsStringAsync();
                if (!result.IsSuccessStatusCode)
                {
                    throw new Exception("Error al eliminar " + namefile + ": " + contents);
                }
                success = true;

                await _trackingUtil.WriteAsync(new Tracking(TrackingType.Info, "Object Deleted: " + namefile, "DeleteObjects"));
            }
            catch (Exception exception)
            {
                _trackingUtil.TrackException(exception);

                await _trackingUtil.WriteAsync(new Tracking(TrackingType.Error, exception.Message, exception.ToString()));
                // Keeps the original message so the event in finally shows the real error in
                // Comments, even though the thrown message is generic.
                trackingDetail = exception.Message;
                throw new Exception($"Error al intentar borrar {Environment.NewLine}asegurate de tener conexión a internet.");
            }
            finally
            {
                timer.Stop();
                _trackingUtil.TrackRequest(timer, success, startTime, actionUrl, ExtensionClass.GetMethodName("DeleteObjects"));

                TrackingAction trackingAction = new TrackingAction()
                {
                    Timestamp = DateTime.Now,
                    Action = "Remove Backup Company",
                    Detail = namefile,
                    User = _token.GetUsername(),
                    UserNameId = _token.GetUserNameId(),
                    Success = success,
                    Comments = trackingDetail
                };

                TrackingActionMeasurements trackingActionMeasurements = new TrackingActionMeasurements()
                {
                    FileSize = 0,
                    EllapsedTime = timer.ElapsedMilliseconds
                };

                if (aditionalData != null)
                {
                    // An empty company name is stored as null.
                    trackingAction.CompanyName = string.IsNullOrEmpty(aditionalData.CompanyName) ? null : aditionalData.CompanyName;
                    trackingAction.CompanyProduct = aditionalData.ProductName;

                    // If several backups share the name, the last match sets FileSize; with no
                    // match it stays 0.
                    foreach (CloudBackup cloudBackup in aditionalData.CloudBackups)
                    {
                        if (cloudBackup.Name == namefile)
                        {
                            trackingActionMeasurements.FileSize = cloudBackup.StorageSize;
                        }
                    }
                }
                _trackingUtil.TrackEvent(trackingAction, trackingActionMeasurements, false);
            }
        }
    }
}
