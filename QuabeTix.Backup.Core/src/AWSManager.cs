/*
 * Builds folder trees for backed-up files and runs scheduled uploads of local files and folders,
 * checking the account's storage quota along the way. PrepareStructOtherFiles turns a flat list of
 * remote file paths into parent-linked folder and file rows, and GetDataOtherFiles returns that
 * tree after fetching the list. GetDataOtherFilesLegacy instead posts to a configured endpoint and
 * deserializes the tree it sends back. UploadOtherFileAsyncAll loads credentials and current usage
 * once, then handles each scheduled entry in turn: it prunes old versions, estimates the added
 * size, reserves the remote path as a running action, uploads, refreshes usage, and writes a log
 * row and a tracking event.
 */
using Amazon.S3;
using Amazon.S3.Model;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using QuabeTix.Backup.Core.Utils;
using QuabeTix.Backup.Core.Models;
using QuabeTix.Backup.Schema;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml;

namespace QuabeTix.Backup.Core
{

    public partial class AWSManager : IAWSManager
    {
        /// <summary>
        /// Supplies the access token, identity ID and user name used for requests and tracking.
        /// </summary>
        private IToken _token;
        private ITrackingUtil _trackingUtil;
        private IRepository _repository;
        /// <summary>
        /// Guards against two backups of the same remote path running at once; StartAction must
        /// succeed before an upload and FinishAction releases it.
        /// </summary>
        private IRunningActionsValidationsManager _runningActionsValidationsManager;
        private List<OtherFilesWrite> _otherFilesToWrite;
        private int _otherFilesToWriteWait;
        /// <summary>
        /// Starts as an empty list; the per-category CloudBackupCompany fields below are each
        /// created by the constructor with their category label.
        /// </summary>
        private List<CloudBackupCompany> lstCloudBackupCompanyglobal;
        private CloudBackupCompany cloudBackupCompanyContabilidad;
        private CloudBackupCompany cloudBackupCompanyComercial;
        private CloudBackupCompany cloudBackupCompanyNominas;
        private CloudBackupCompany cloudBackupCompanyFactura;
        private CloudBackupCompany cloudBackupCompanyAdminPAQ;
        private CloudBackupCompany cloudBackupCompanyotherfiles;
        private CloudBackupCompany cloudBackupCompanygenerales;
        
        /// <summary>
        /// Static, so one client is shared by every AWSManager instance.
        /// </summary>
        public static IAmazonS3 s3Client;

        /// <summary>
        /// Stores the injected services and creates each category object with empty CompanyName and
        /// GUIDDSL rather than null. It also starts the pending other-files list empty and its wait
        /// counter at zero.
        /// </summary>
        public AWSManager(IToken token, ITrackingUtil trackingUtil, IRepository repository, IRunningActionsValidationsManager runningActionsValidationsManager)
        {
            _token = token;
            _trackingUtil = trackingUtil;
            _repository = repository;
            _runningActionsValidationsManager = runningActionsValidationsManager;
            lstCloudBackupCompanyglobal = new List<CloudBackupCompany>();
            cloudBackupCompanyContabilidad = new CloudBackupCompany("Contabilidad")
            {
                CompanyName = "",
                GUIDDSL = ""
            };
            cloudBackupCompanyComercial = new CloudBackupCompany("Comercial")
            {
                CompanyName = "",
                GUIDDSL = ""
            };
            cloudBackupCompanyNominas = new CloudBackupCompany("Nominas")
            {
                CompanyName = "",
                GUIDDSL = ""
            };
            cloudBackupCompanyFactura = new CloudBackupCompany("Factura")
            {
                CompanyName = "",
                GUIDDSL = ""
            };
            cloudBackupCompanyAdminPAQ = new CloudBackupCompany("AdminPAQ")
            {
                CompanyName = "",
                GUIDDSL = ""
            };
            cloudBackupCompanyotherfiles = new CloudBackupCompany("theotherfile")
            {
                CompanyName = "",
                GUIDDSL = ""
            };
            cloudBackupCompanygenerales = new CloudBackupCompany("generales")
            {
                CompanyName = "",
                GUIDDSL = ""
            };

            _otherFilesToWrite = new List<OtherFilesWrite>();
            _otherFilesToWriteWait = 0;
        }

        /// <summary>
        /// Builds the tree with one shared counter, so IDs are unique and increase across folders
        /// and files in creation order. For items "a/b/c.txt" then "a/d.txt", the rows are folder a
        /// (ID 1, parent 0), folder b (ID 2, parent 1), file c.txt (ID 3, parent 2) and file d.txt
        /// (ID 4, parent 1). The dictionary maps each backslash folder path, such as "a\b", to its
        /// row ID.
        /// </summary>
        public StructOtherFiles PrepareStructOtherFiles(OtherFilesListResponse fileList)
        {
            StructOtherFiles structOtherFiles = new StructOtherFiles();

            structOtherFiles.data = new List<ArrayArchivos>();

            Dictionary<string, int> paths = new Dictionary<string, int>();

            int countId = 1;

            foreach(OtherFilesListResponseData item in fileList.Items)
            {
                // Works on backslash form from here on; dictionary keys use backslashes.
                string path = item.filePath.Replace("/", "\\");

                // Swaps to forward slashes before GetDirectoryName so the folder part is found
                // whether the runtime separator is '/' or '\', then swaps back to match the
                // dictionary keys.
                string pathWithoutFileName = System.IO.Path.GetDirectoryName(path.Replace('\\', '/')).Replace('/', '\\');

                // Each match is one folder name between backslashes, so "a\b" yields "a" and "b".
                string pattern = @"[^\\]+";

                var matches = Regex.Matches(pathWithoutFileName, pattern);

                // Walks the segments only the first time a folder is met; ancestors that already
                // have rows are skipped by the inner check.
                if (!paths.ContainsKey(pathWithoutFileName))
                {
                    string newPath = string.Empty;

                    foreach (Match m in matches)
                    {
                        // newPath grows one segment at a time, giving "a", then "a\b", with the
                        // backslash added after each segment.
                        newPath += m.Value;

                        if (!paths.ContainsKey(newPath))
                        {
                            paths.Add(newPath, countId);


                            // A top-level folder has an empty parent path, which is never a key,
                            // so its ParentID stays 0.
                            string pathParent = System.IO.Path.GetDirectoryName(newPath.Replace('\\', '/')).Replace('/', '\\');

                            int parent = 0;

                            if (paths.ContainsKey(pathParent))
                            {
                                parent = paths[pathParent];
                            }

                            // Date is the greatest datefile string among items whose forward-slash
                            // path contains this folder path as a substring. Because datefile is a
                            // string, the ordering is textual.
                            string date = fileList.Items.Where(item => item.filePath.Contains(newPath.Replace("\\", "/"))).OrderByDescending(item => item.datefile).Select(item => item.datefile).FirstOrDefault();

                            // Folder size is the sum of the sizes of the same matching items,
                            // later written with two decimals.
                            float size = fileList.Items.Where(item => item.filePath.Contains(newPath.Replace("\\", "/"))).Sum(item => item.size);

                            structOtherFiles.data.Add(new ArrayArchivos()
                            {
                                ID = countId,
                                ParentID = parent,
                                Name = m.Value,
                                Date = date,
                                IsFile = "0",
                                size = size.ToString("0.00")
                            });

                            countId++;
                        }

                        newPath += "\\";
                    }
                }

                // The file row always comes after its folder rows, and paths[pathWithoutFileName]
                // links it to the deepest folder.
                structOtherFiles.data.Add(new ArrayArchivos()
                {
                    ID = countId,
                    ParentID = paths[pathWithoutFileName],
                    Name = Path.GetFileName(path.Replace('\\', '/')),
                    Date = item.datefile,
                    IsFile = "1",
                    size = item.size.ToString("0.00")
                });

                countId++;
            }

            return structOtherFiles;
        }

        /// <summary>
        /// Requests the Filesystem listing with an empty first argument and wraps the single
        /// resulting tree in a list.
        /// </summary>
        public async Task<List<StructOtherFiles>> GetDataOtherFiles(Guid identityID)
        {
            OtherFilesListResponse items = await GetOtherFilesList("", OtherFilesTypeResponse.Filesystem);

            StructOtherFiles structOtherFiles = PrepareStructOtherFiles(items);

            return new List<StructOtherFiles>() { structOtherFiles };
        }


        /// <summary>
        /// Posts the account ID and authorization header to a configured endpoint and deserializes
        /// the returned tree. Errors are logged and rethrown, and the request timing is recorded in
        /// every case.
        /// </summary>
        public async Task<List<StructOtherFiles>> GetDataOtherFilesLegacy(Guid identityID)
        {
            bool success = false;
            DateTime startTime = DateTime.UtcNow;
            var timer = Stopwatch.StartNew();

            // Uses AWS:GetTree from the main configuration when it is non-empty, otherwise the
            // install configuration. The stored value is decrypted with the class key to get the
            // URL.
            string endpoint = !string.IsNullOrEmpty(SettingsUtil.Configuration["AWS:GetTree"]) ? SettingsUtil.Configuration["AWS:GetTree"].Trim() : SettingsUtil.ConfigurationInstall["AWS:GetTree"].Trim();
            string actionUrl = CryptoUtility.DecryptRijndael(endpoint, __key);

            #region add data in bd legacy cloud

            HttpClient _apiClient = new HttpClient();
            var contents = string.Empty;
            try
            {
                #region Api gateway

                var requestContent = new StringContent(JsonConvert.SerializeObject(new
                {
                    accountId = $"{identityID}",
                    token = _token.AccessToken.AuthorizationHeader
                }), System.Text.Encoding.UTF8, "application/json");

                Console.WriteLine(actionUrl);
                Console.WriteLine(requestContent);
                var response = await _apiClient.PostAsync(actionUrl, requestContent).ConfigureAwait(false);
                Console.WriteLine(response);
                contents = await response.Content.ReadAsStringAsync();
                Console.WriteLine(contents);
                string strFile = contents.ToString();
                // A body containing "message" is rejected unless it has "message" followed within
                // ten non-dot characters by a dot and one to ten non-quote characters, or it has
                // at least one {"ID": number entry.
                if (strFile.Contains("message"))
                {
                    if (
                        !Regex.IsMatch(strFile, "message[^\\.]{0,10}\\.[^\\\"]{1,10}", RegexOptions.IgnoreCase)
                        &&
                        Regex.Matches(strFile, "\\{\\\"ID\\\": [0-9]+[^\\}]", RegexOptions.IgnoreCase).Count == 0
                    )
                    {
                        throw new Exception("Configuración de repositorio inválida.");
                    }
                }

                // The same test is applied to "errorMessage", with a different exception text.
                if (strFile.Contains("errorMessage"))
                {
                    if (
                        !Regex.IsMatch(strFile, "errorMessage[^\\.]{0,10}\\.[^\\\"]{ 1,10}", RegexOptions.IgnoreCase)
                        &&
                        Regex.Matches(strFile, "\\{\\\"ID\\\": [0-9]+[^\\}]", RegexOptions.IgnoreCase).Count == 0
                    )
                    {
                        throw new Exception("Ocurrió un error en la comunicación de los servicios " + Environment.NewLine + "intenta más tarde, o contáctanos.");
                    }
                }
                #endregion

                // Written only when both checks pass without throwing.
                await _trackingUtil.WriteAsync(new Tracking(TrackingType.Trace, "AWS Enpoint consumed: " + identityID.ToString(), "consumingEndpoint"));
            }
            catch (Exception ex)
            {

                // Logs the error, reports the exception to tracking, then rethrows so the caller
                // sees the failure.
                await _trackingUtil.WriteAsync(new Tracking(TrackingType.Error, ex.Message, ex.ToString()));
                _trackingUtil.TrackException(ex);
                throw ex;
            }
            finally
            {
                // Runs after success and failure alike, so every call leaves one request record
                // with its elapsed time.
                _trackingUtil.TrackRequest(timer, success, startTime, actionUrl, ExtensionClass.GetMethodName("GetDataOtherFilesLegacy"), null);
            }
            #endregion
            // Removes every backslash, so escaped quotes in the body become plain quotes before it
            // is deserialized into StructOtherFiles.
            string contentsresult = contents.ToString().Replace("\\", "");
         
            List<StructOtherFiles> otherFiles = new List<StructOtherFiles>();
            var result = JsonConvert.DeserializeObject<StructOtherFiles>(contentsresult);

            otherFiles.Add(result);
            return otherFiles;
        }

        #region UploadOtherFilesAll
        /// <summary>
        /// Each scheduled entry is handled in its own try block, so one failed file or folder does
        /// not stop the rest. Failures before the loop, such as fetching credentials or listing
        /// usage, are logged by the outer catch and end the method without rethrowing.
        /// </summary>
        public async Task UploadOtherFileAsyncAll(List<MyFilesScheduler> myFiles)
        {
            try
            {
                #region Initialization

                #region Get Total Storage Size
                string namemachine = Environment.MachineName;
                // The endpoint returns the credentials JSON; the same string is passed on to
                // listing and uploading below.
                string objectapigateway = await consumingEndpoint(_token.AccessToken.IdentityID);
                Credentials content = JsonConvert.DeserializeObject<Credentials>(objectapigateway.ToString());
                // XmlConvert parses storageLimit with invariant formatting, so a dot decimal
                // separator works whatever the machine culture.
                float storagelimit = (float)XmlConvert.ToDouble(content.storageLimit);
                float totalconsumed = 0;
                List<CloudBackupCompany> cloudBackupCompanies = await ListObjectsAsync(objectapigateway, true, "some");
                foreach (CloudBackupCompany item in cloudBackupCompanies)
                {
                    float totalTemp =  (float)Convert.ToDouble(item.TotalStorageSize);

                    totalconsumed += totalTemp;
                }                    
                #endregion

                #endregion

                string message = "Se respaldó el archivo correctamente.";
                foreach (MyFilesScheduler uploadfile in myFiles)
                {

                    #region Instance

                    bool success = true;
                    BitacoraSchedulerOtherFiles bitacora = new BitacoraSchedulerOtherFiles();
                    List<BitacoraSchedulerOtherFiles> bitacoras = new List<BitacoraSchedulerOtherFiles>();
                    Stopwatch stopWatchFile = Stopwatch.StartNew();
                    TrackingAction trackingAction = new TrackingAction()
                    {
                        Action = "Save Backup File",
                        User = _token.GetUsername(),
                        UserNameId = _token.GetUserNameId()
                    };
                    TrackingActionMeasurements trackingActionMeasurements = new TrackingActionMeasurements();
                    List<MyFilesToRemove> myFilesSchedulersToRemove = new List<MyFilesToRemove>();
                    string runningAction = string.Empty;
                    #endregion

                    try
                    {

                        #region  Validations
                        // For multi-version entries, GetFilesExceedsLimitNumber lists old versions
                        // to prune, and all but the last are deleted now. With three listed, two
                        // go before the upload; the third is deleted only after a successful
                        // upload, or its size is added back on failure.
                        if (uploadfile.MultipleFiles == true)
                        {
                            myFilesSchedulersToRemove = await GetFilesExceedsLimitNumber(uploadfile, true);

                            await DeleteMultipleOtherFiles(myFilesSchedulersToRemove.Take(myFilesSchedulersToRemove.Count() - 1).ToList());
                        }
                        #endregion

                        if (File.Exists(uploadfile.PathFile))
                        {

                            #region Preparar file and Directory and validate Space

                            string path = string.Empty;
                            string fileName = Path.GetFileName(uploadfile.PathFile);
                            // The remote key is the machine name plus the local path without
                            // colons, using forward slashes: machine PC1 and C:\Docs\a.txt give
                            // "PC1/C/Docs/a.txt".
                            path = namemachine + "\\" + uploadfile.PathFile.Replace(":", string.Empty);
                            path = path.Replace('\\', '/');

                            // Multi-version uploads get "-mf0" plus a yyyyMMddTHHmmss timestamp
                            // before the extension, so "a.txt" becomes "a-mf0<timestamp>.txt" and
                            // each run makes a new object.
                            if (uploadfile.MultipleFiles == true)
                            {
                                string prefix = "-mf0";
                                string separator = DateTime.Now.ToString("yyyyMMddTHHmmss");
                                string datetime = prefix + separator;

                                int lastIndexOFPoint = fileName.LastIndexOf(".");

                                // Requiring the dot past index 0 means a name like ".env" or one
                                // with no dot gets the suffix appended at the end instead.
                                if (lastIndexOFPoint > 0)
                                {
                                    fileName = fileName.Substring(0, lastIndexOFPoint) + datetime + fileName.Substring(lastIndexOFPoint);
                                    

                                    lastIndexOFPoint = path.LastIndexOf(".");

                                    if (lastIndexOFPoint > 0)
                                    {
                                        path = path.Substring(0, lastIndexOFPoint) + datetime + path.Substring(lastIndexOFPoint);

                                    }
                                }
                                else
                                {
                                    fileName += datetime;
                                    path += datetime;
                                }                          
                            }

                            FileInfo file = new FileInfo(uploadfile.PathFile);

                            // Size in MB, rounded to two decimals and floored at 0.01. For
                            // example, 5,242,880 bytes gives 5.00, while 1,000 bytes rounds to
                            // 0.00 and becomes 0.01.
                            float totalfile = (float)System.Math.Round(file.Length / 1024.0f / 1024.0f, 2, MidpointRounding.AwayFromZero);
                            float minimumspace = 0.01f;
                            totalfile = totalfile < minimumspace ? minimumspace : totalfile;

                            if (uploadfile.MultipleFiles != true)
                            {
                                // For a single-version entry, the size already stored at the same
                                // remote path is subtracted, since the upload replaces it. The
                                // subtraction is capped at the file size, so a 3 MB file replacing
                                // 5 MB counts as 0, not -2.
                                float replacedsize = await ObtainDataToReplaceSpace(uploadfile.PathFile, path);
                                totalfile -= replacedsize > totalfile ? totalfile : replacedsize;
                            }


                            // Sizes of all listed old versions are subtracted from usage,
                            // including the last one, which is not deleted until after the upload.
                            if (myFilesSchedulersToRemove.Count > 0)
                            {
                                float s = 0;

                                foreach (MyFilesToRemove mybitacora in myFilesSchedulersToRemove)
                                {
                                    float size = 0;
                                    float.TryParse(mybitacora.size, out size);
                                    s += size;

                                }

                                totalconsumed -= s;
                            }

                            // Strictly greater: with a limit of 10 and usage plus file of exactly
                            // 10, havespace is false. The flag is passed to the upload call rather
                            // than checked here.
                            bool havespace = storagelimit > totalconsumed + totalfile;
                         
                            runningAction = path;

                            // When another backup holds this path, runningAction is cleared first
                            // so that FinishAction in the finally block does not release the other
                            // run's action.
                            if (!await _runningActionsValidationsManager.StartAction(runningAction, RunningActionsCategories.SaveFile))
                            {
                                runningAction = string.Empty;

                                throw new Exception($"No es posible realizar el respaldo {Path.GetFileName(uploadfile.PathFile)} debido a que actualmente se encuentra en proceso de respaldo.");
                            }

                            await UploadOtherFileAsyncAllsecundary(uploadfile, objectapigateway, content, path, havespace,uploadfile.PathFile.Length);

                            #endregion

                            bitacora = new BitacoraSchedulerOtherFiles();
                            bitacora.ID = Guid.NewGuid();
                            bitacora.PathFile = uploadfile.PathFile;
                            bitacora.Date = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
                            bitacora.Comment = message;

                            bitacoras.Add(bitacora);

                            // Usage is re-listed after the upload and listing errors are ignored.
                            // A zero total, whether from an error or an empty listing, falls back
                            // to the previous usage plus this file's size.
                            float originalTotalConsumed = totalconsumed;

                            totalconsumed = 0;
                            try
                            {
                                cloudBackupCompanies = await ListObjectsAsync(objectapigateway, true, "some");                                    

                                foreach (CloudBackupCompany item in cloudBackupCompanies)
                                {
                                    float totalTemp = (float)Convert.ToDouble(item.TotalStorageSize);

                                    totalconsumed += totalTemp;
                                }
                            }
                            catch { }

                            if (totalconsumed == 0)
                                totalconsumed = originalTotalConsumed + totalfile;

                            // Marks the first scheduler record with the same local path as backed
                            // up, storing the remote key and the time.
                            List<MyFilesScheduler> lstmyFilesScheduler = (await _repository.GetAllAsync<MyFilesScheduler>()).Where(x => x.PathFile == uploadfile.PathFile).ToList();

                            lstmyFilesScheduler[0].Respaldo = "Si";
                            lstmyFilesScheduler[0].pathnube = path;
                            lstmyFilesScheduler[0].Date = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");

                            _repository.UpdateAsync<MyFilesScheduler>(lstmyFilesScheduler);

                            // Success and the measured size go into the tracking event sent after
                            // the finally block.
                            try
                            {
                                trackingAction.Success = true;
                                trackingActionMeasurements.FileSize = (decimal)totalfile;
                                trackingAction.Detail = $"{fileName} ({uploadfile.CountFilesInside} files)";
                            }
                            catch
                            {

                            }

                        }
                        else if (Directory.Exists(uploadfile.PathFile))
                        {


                            #region Calculate Space and Directory

                            // This name is used only in the tracking detail; the remote key gets
                            // its own suffix below.
                            string fileName = Path.GetFileName(uploadfile.PathFile);

                            if (uploadfile.MultipleFiles == true)
                            {
                                string prefix = "-mf0";
                                string separator = DateTime.Now.ToString("yyyyMMddTHHmmss");

                                fileName += prefix + separator;
                            }

                            float originalTotalConsumed = 0;
                            // Covers the root and every subdirectory, and counts each file at its
                            // byte length. A file that rounds to 0.00 MB counts as 0.01 MB
                            // (10,485.76 bytes), so 100 files of 1 KB total 1,048,576 bytes, or
                            // 1.00 MB.
                            var directories = Directory.GetDirectories(uploadfile.PathFile, "*", SearchOption.AllDirectories).ToList();
                            directories.Add(uploadfile.PathFile);
                            double dblTotalSPace = 0;

                            foreach (string item in directories)
                            {
                                DirectoryInfo dir = new DirectoryInfo(item);
                                foreach (FileInfo file in dir.GetFiles())
                                {
                                    if (Math.Round(file.Length / 1024.0f / 1024.0f, 2, MidpointRounding.AwayFromZero) > 0)
                                    {
                                        dblTotalSPace += file.Length;
                                    }
                                    else
                                    {
                                        dblTotalSPace += 0.01f * 1024.0f * 1024.0f;
                                    }
                                }
                            }


                            originalTotalConsumed += (float)System.Math.Round((float)dblTotalSPace / 1024.0f / 1024.0f, 2, MidpointRounding.AwayFromZero);


                            float minimumspace = 0.01f;
                            originalTotalConsumed = originalTotalConsumed < minimumspace ? minimumspace : originalTotalConsumed;
                            string path = uploadfile.PathFile;
                            path = namemachine + "\\" + path.Replace(":", string.Empty);
                            path = path.Replace('\\', '/');

                            #region lootingForSomeSpecificExtension

                            // Folders have no extension handling; the "-mf0" timestamp suffix goes
                            // on the end of the remote path.
                            if (uploadfile.MultipleFiles == true)
                            {
                                string prefix = "-mf0";
                                string separator = DateTime.Now.ToString("yyyyMMddTHHmmss");

                                path += prefix + separator;
                            }
                            else
                            {
                                // Same capped subtraction as for single files, applied to the
                                // folder's total.
                                float replacedSize = await ObtainDataToReplaceSpace(uploadfile.PathFile, path);

                                originalTotalConsumed -= replacedSize > originalTotalConsumed ? originalTotalConsumed : replacedSize;
                            }
                            #endregion

                            if (myFilesSchedulersToRemove.Count > 0)
                            {
                                float s = 0;

                                foreach (MyFilesToRemove mybitacora in myFilesSchedulersToRemove)
                                {
                                    float size = 0;
                                    float.TryParse(mybitacora.size, out size);
                                    s += size;

                                }

                                totalconsumed -= s;
                            }

                            runningAction = path;

                            // Same reservation rule as the file branch; the finally block always
                            // calls FinishAction.
                            if(!await _runningActionsValidationsManager.StartAction(runningAction, RunningActionsCategories.SaveFile))
                            {
                                runningAction = string.Empty;

                                throw new Exception($"No es posible realizar el respaldo {Path.GetFileName(uploadfile.PathFile)} debido a que actualmente se encuentra en proceso de respaldo.");
                            }
                            
                            // Uploads the folder tree under the remote key. It receives the
                            // estimated added size and the current usage with pruned versions
                            // already subtracted.
                            await UpdateAllDirectories(uploadfile.PathFile, path, originalTotalConsumed, objectapigateway, content, totalconsumed);

                            // After refreshing usage, a zero total falls back to the folder's
                            // estimated size alone, not to the previous usage plus that size.
                            totalconsumed = 0;

                            try
                            {
                                cloudBackupCompanies = await ListObjectsAsync(objectapigateway, true, "some");

                                foreach (CloudBackupCompany item in cloudBackupCompanies)
                                {
                                    float totalTemp = (float)Convert.ToDouble(item.TotalStorageSize);

                                    totalconsumed += totalTemp;
                                } 
                            }
                            catch { }

                            if (totalconsumed == 0)
                                totalconsumed += originalTotalConsumed;
                            #endregion

                            bitacora = new BitacoraSchedulerOtherFiles();
                            bitacora.ID = Guid.NewGuid();
                            bitacora.PathFile = uploadfile.PathFile;
                            bitacora.Date = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
                            bitacora.Comment = message;

                            bitacoras.Add(bitacora);

                            try
                            {
                                trackingAction.Success = true;
                                trackingActionMeasurements.FileSize = (decimal)originalTotalConsumed;
                                trackingAction.Detail = $"{fileName} ({uploadfile.CountFilesInside} files)";
                            }
                            catch
                            {

                            }

                        }
                        else
                        {
                            // Neither a file nor a folder exists at the path: a log row is written
                            // and the first matching scheduler record is marked Respaldo "No".
                            // success stays true, so the pending pruned version is still deleted
                            // below.
                            bitacora = new BitacoraSchedulerOtherFiles();
                            bitacora.ID = Guid.NewGuid();
                            bitacora.PathFile = uploadfile.PathFile;
                            bitacora.Date = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
                            bitacora.Comment = "No existe el archivo ó directorio.";

                            bitacoras.Add(bitacora);

                            List<MyFilesScheduler> lstmyFilesScheduler = (await _repository.GetAllAsync<MyFilesScheduler>()).Where(x => x.PathFile == uploadfile.PathFile).ToList();

                            lstmyFilesScheduler[0].Respaldo = "No";
                            lstmyFilesScheduler[0].Date = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");

                            _repository.UpdateAsync<MyFilesScheduler>(lstmyFilesScheduler);

                            try
                            {
                                trackingAction.Success = false;
                                trackingAction.Comments = bitacora.Comment;
                                var file = Path.GetFileName(uploadfile.PathFile);
                                trackingAction.Detail = $"{file} ({uploadfile.CountFilesInside} files)";
                            }
                            catch
                            {

                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure in the entry is recorded as a log row with the exception
                        // text. The inner try keeps a failure while building that row from hiding
                        // the original error, which is then written to tracking.
                        success = false;
                        try
                        {
                            bitacora = new BitacoraSchedulerOtherFiles();
                            bitacora.ID = Guid.NewGuid();
                            bitacora.PathFile = uploadfile.PathFile;
                            bitacora.Date = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
                            bitacora.Comment = ex.Message;

                            bitacoras.Add(bitacora);

                            trackingAction.Success = false;
                            trackingAction.Comments = ex.Message;
                            var file = Path.GetFileName(uploadfile.PathFile);
                            trackingAction.Detail = $"{file} ({uploadfile.CountFilesInside} files)";
                        }
                        catch
                        { }

                        await _trackingUtil.WriteAsync(new Tracking(TrackingType.Error, ex.Message, ex.ToString()));
                    }
                    finally
                    {
                        // Always releases the reservation; when nothing was reserved,
                        // runningAction is the empty string.
                        await _runningActionsValidationsManager.FinishAction(runningAction, RunningActionsCategories.SaveFile);
                    }

                    if (success)
                    {
                        try
                        {
                            // After success, the one pruned version that was kept back is now
                            // deleted. Errors here are ignored.
                            MyFilesToRemove bitacoraToRemove = myFilesSchedulersToRemove.LastOrDefault();

                            if (bitacoraToRemove != null)
                            {
                                myFilesSchedulersToRemove = new List<MyFilesToRemove>() { bitacoraToRemove };
                                await DeleteMultipleOtherFiles(myFilesSchedulersToRemove);
                            }
                        }
                        catch { }
                    }
                    else
                    {
                        // On failure that last old version stays in storage, so its size,
                        // subtracted earlier, is added back to usage.
                        if (myFilesSchedulersToRemove.Count > 0)
                        {
                            MyFilesToRemove toset = myFilesSchedulersToRemove.Last();

                            float size = 0;
                            float.TryParse(toset.size, out size);
                            totalconsumed += size;
                        }
                    }

                    try
                    {
                        // Saves this entry's log rows and sends its tracking event with the
                        // elapsed time. Errors here are swallowed so the loop goes on to the next
                        // entry.
                        await _repository.AddAsync<BitacoraSchedulerOtherFiles>(bitacoras);

                        stopWatchFile.Stop();
                        trackingActionMeasurements.EllapsedTime = stopWatchFile.ElapsedMilliseconds;


                        trackingAction.Timestamp = DateTime.Now;
                        _trackingUtil.TrackEvent(trackingAction, trackingActionMeasurements, false);
                    }
                    catch { }

                }
            }
            catch (Exception ex)
            {
                await _trackingUtil.WriteAsync(new Tracking(TrackingType.Error, ex.Message, ex.ToString()));
            }
        }
        #endregion
    }
}
