/*
 * Uploads a local file or folder as a cloud backup, and lists backups, using credentials fetched
 * on each call from a configured endpoint. UploadOtherFileAsync checks the storage quota, takes a
 * running-action lock on the target path, uploads through the single-file or folder helper, and
 * records telemetry in its finally block. For rotating (multiple-file) backups, each upload gets a
 * "-mf0" timestamp suffix, and GetFilesExceedsLimitNumber picks the oldest remote copies that go
 * past the schedule's BackupsLimitNumber. DeleteMultipleOtherFiles removes all but the last of
 * those before the upload; the last one's size is taken off the consumed total and it is deleted
 * only after a successful upload. consumingEndpoint posts the identity and OAuth token with
 * retries and returns the raw credentials JSON that the other methods parse.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Amazon.S3;
using Amazon.S3.Transfer;
using QuabeTix.Backup.Core.Utils;
using QuabeTix.Backup.Schema;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using System.Net.Http;
using System.Text;
using System.Net.NetworkInformation;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Collections;
using System.Xml.Schema;
using System.Xml;
using System.Text.RegularExpressions;

namespace QuabeTix.Backup.Core
{
    /// <inheritdoc/>
    public partial class AWSManager : IAWSManager
    {
        /// <summary>
        /// Returns the remote copies of a scheduled path that must be deleted to stay within
        /// BackupsLimitNumber, oldest first. With includeNewUpload the copy about to be uploaded is
        /// counted too, so one extra old copy is returned.
        /// </summary>
        private async Task<List<MyFilesToRemove>> GetFilesExceedsLimitNumber(MyFilesScheduler myFilesScheduler, bool includeNewUpload = false)
        {
            ///EXTRAIGO LOS ARCHIVOS EN FORMA DE LISTA
            List<MyFilesToRemove> myFilesSchedulerResponse = new List<MyFilesToRemove>();
            // Rotation applies only to timestamped multiple-file schedules with a positive limit;
            // any other schedule gets an empty list.
            if (myFilesScheduler.BackupsLimitNumber == null || myFilesScheduler.BackupsLimitNumber <=0 || myFilesScheduler.MultipleFiles == false)
                return myFilesSchedulerResponse;

            string fileName = Path.GetFileName(myFilesScheduler.PathFile);
            string fileExtension = "";

            // The local source must still exist, because File.GetAttributes throws for a missing
            // path; the result decides between file and folder handling below.
            FileAttributes attr = File.GetAttributes(myFilesScheduler.PathFile);
            bool IsFile = (attr & FileAttributes.Directory) != FileAttributes.Directory;

            if (IsFile && fileName.Contains(".")) {
                // The extension is the text after the last dot, so "db.backup.zip" gives extension
                // "zip" and base name "db.backup".
                fileExtension = fileName.Substring(fileName.LastIndexOf(".")+1);
                if (!string.IsNullOrEmpty(fileExtension)){
                    fileName = fileName.Replace("."+fileExtension, "");
                }
            }
            // Each returned listing holds a flat list of entries linked by ID and ParentID; full
            // paths are rebuilt from these links below.
            List<StructOtherFiles> filesList = await GetDataOtherFiles(_token.AccessToken.IdentityID);
            // Example: base "report" with extension "zip" matches "report-mf0" followed by eight
            // digits, "T", six digits and ".zip", which is the suffix form UploadOtherFileAsync
            // adds.
            string pattern = "^" + Regex.Escape(fileName) + "-mf0[0-9]{8}T[0-9]{6}";
            if (!string.IsNullOrEmpty(fileExtension)){
                pattern += "."+fileExtension+"$";
            } else {
                pattern += "$";
            }
            var consolidatedFilesList = new List<ArrayArchivos>();
            foreach (var item in filesList)
            {
                // busco dentro de la subcarpeta
                var matchList = item.data.Where(x => Regex.Match(x.Name, pattern).Success).ToList();
                if (matchList.Count != 0){
                    // Possible ancestors are indexed only among entries whose ID is not above the
                    // largest ParentID of the matches; ToDictionary throws if two of those entries
                    // share an ID.
                    int maxParent = matchList.Max(x => x.ParentID);
                    Dictionary<int, ArrayArchivos> groupedItems = item.data.Where(x => x.ID <= maxParent)
                        .ToDictionary(p => p.ID, q => q);
                    foreach (var oneItemMatch in matchList){
                        int parentID = oneItemMatch.ParentID;
                        // Walks up the parents, prefixing each name. Example: a match under parent
                        // 7 "docs", whose parent is 3 "C" with ParentID 0, becomes
                        // "C/docs/report-mf0…zip". The entry's Name is changed in place.
                        while (groupedItems.ContainsKey(parentID)){
                            oneItemMatch.Name = groupedItems[parentID].Name + "/" + oneItemMatch.Name;
                            parentID = groupedItems[parentID].ParentID;
                            
                            if (parentID == 0) break;
                        }
                        consolidatedFilesList.Add(oneItemMatch);
                    }
                } 
            }
            // No matching remote copy means nothing to remove.
            if (consolidatedFilesList.Count == 0){
                return myFilesSchedulerResponse;
            }else{
                //DATOS PARA BUSCAR LA SUBCARPETA AL FINAL DE LA RUTA
                string carpetaFinal = Regex.Match(consolidatedFilesList[0].Name, "^[^/]+/[^/]+/").Value;
                int startIndex = carpetaFinal.IndexOf("/") + 1; // Primera posicion donde se encuentra
                int lengthToRemove = carpetaFinal.LastIndexOf("/") - startIndex; // Segunda posicion donde se encuentra
                string substringToAddPath = carpetaFinal.Substring(startIndex, lengthToRemove);
                foreach (ArrayArchivos archivo in consolidatedFilesList)
                {
                    //RE-NOMBRO Y CONCATENO LA RUTA COMPLETA 
                    //Variable que almacena la ruta a eliminar 
                    string fileName_path = archivo.Name.Replace(carpetaFinal, substringToAddPath+ ":\\");
                    //Obteniendo nombre del archivo
                    string fileName_name = Path.GetFileName(fileName_path.Replace('/','\\'));
                    //Tomo la ruta sin el timestamp
                    fileName_path = Regex.Replace(fileName_path, "-mf0[0-9]{8}T[0-9]{6}", "", RegexOptions.Compiled);
                    //Invierto los slash
                    fileName_path = fileName_path.Replace('/','\\');
                    // RemoteName keeps the full slash-separated remote path, which is also the
                    // sort key below.
                    myFilesSchedulerResponse.Add(new MyFilesToRemove{
                        Id = archivo.ID, // Aqui se guarda el ID
                        LocalPath = fileName_path,
                        RemoteFileName = fileName_name,
                        RemoteName = archivo.Name,
                        size = archivo.size
                    });
                }

                // Example: 5 copies with limit 3 gives 2 to delete, or 3 when the new upload is
                // counted.
                int FilesToDelete = myFilesSchedulerResponse.Count() - myFilesScheduler.BackupsLimitNumber.Value;
                if (includeNewUpload) {
                    FilesToDelete += 1;
                }

                // Already within the limit, so the list is emptied rather than returned with the
                // candidates.
                if (FilesToDelete <= 0){
                    myFilesSchedulerResponse.Clear();
                    return myFilesSchedulerResponse;
                }
                // Copies that share a folder path differ only in their yyyyMMddTHHmmss suffix, so
                // sorting by full remote path puts the earliest uploads first.
                myFilesSchedulerResponse = myFilesSchedulerResponse.OrderBy(x => x.RemoteName).Take(FilesToDelete).ToList();
                
                // actualizando el tamaño
                if (IsFile){
                    foreach (MyFilesToRemove fileRes in myFilesSchedulerResponse)
                    {
                        fileRes.RemoteName = fileRes.RemoteName.Replace("/", @"\");
                    }
                    return myFilesSchedulerResponse;
                }

                // For folder copies the size is the sum of all descendants. parents maps each
                // entry to the matched root it belongs to, and each child found under a mapped
                // parent is added to that root's total and mapped in turn. A grandchild is
                // therefore reached only if it comes after its parent in the listing order. Sizes
                // that fail to parse count as 0, and parents.Add throws on a repeated ID.
                Dictionary<int, int> parents = consolidatedFilesList.ToDictionary(x => x.ID, y => y.ID);
                Dictionary<int, float> sizeMultipleFiles = consolidatedFilesList.ToDictionary(x => x.ID, x =>0f);
                foreach (StructOtherFiles item in filesList)
                {
                    foreach (ArrayArchivos fileReg in item.data)
                    {
                        if (parents.ContainsKey(fileReg.ParentID)){
                            float size = 0;
                            var cont = parents[fileReg.ParentID];
                            float.TryParse(fileReg.size, out size);
                            if (!sizeMultipleFiles.ContainsKey(cont)) {
                                sizeMultipleFiles.Add(fileReg.ID, 0);
                            }
                            sizeMultipleFiles[cont] += size;
                            parents.Add(fileReg.ID, cont);
                        }
                    }
                }
                // Replaces each candidate's size with the summed folder total, as a string, when
                // one was computed.
                foreach (MyFilesToRemove fileRes in myFilesSchedulerResponse)
                {
                    fileRes.RemoteName = fileRes.RemoteName.Replace("/", @"\");
                    if (sizeMultipleFiles.ContainsKey(fileRes.Id)) {
                        fileRes.size = sizeMultipleFiles[fileRes.Id].ToString();
                    }
                }
                return myFilesSchedulerResponse;
            }
        }

        /// <summary>
        /// Deletes the given copies one at a time through DeleteOtherFiles; a null or empty list
        /// does nothing.
        /// </summary>
        private async Task DeleteMultipleOtherFiles(List<MyFilesToRemove> myFilesToRemove){
            List<MyFilesToRemove> filesRemoved = new List<MyFilesToRemove>();
            string fileToRemote = string.Empty;
            if (myFilesToRemove == null ||  (myFilesToRemove != null && myFilesToRemove.Count() == 0))
                return;
            try
            {
                foreach (var oneFileToRemove in myFilesToRemove)
                {
                    fileToRemote = oneFileToRemove.RemoteFileName;
                    // RemoteName becomes Respaldado and RemoteFileName becomes Archivo, the fields
                    // DeleteOtherFiles receives.
                    MyFiles myFilesToDelete = new MyFiles {
                        size = oneFileToRemove.size,
                        Respaldado = oneFileToRemove.RemoteName,
                        Archivo = fileToRemote
                    };
                    await DeleteOtherFiles(new List<MyFiles> { myFilesToDelete }, false);
                    filesRemoved.Add(oneFileToRemove);
                }
                return;
            }
            catch (Exception ex)
            {
                // The first failure stops the loop; copies deleted before it stay deleted, and the
                // original exception is replaced by a message naming the file that failed.
                throw new Exception("Error, no fue posible eliminar el respaldo " + fileToRemote + " debe intentarlo más tarde o eliminar el archivo manualmente.");
            }
        }

        /// <inheritdoc/>
        public async Task UploadOtherFileAsync(string keyName, string pathfile, string path, bool multipleFiles = false)
        {
            // The credentials JSON is fetched once and reused for the quota, the listing, the
            // upload and the final report.
            var objectapigateway = await consumingEndpoint(_token.AccessToken.IdentityID);
            string exmsg = "";

        
            Credentials credentials = JsonConvert.DeserializeObject<Credentials>(objectapigateway.ToString());
            // XmlConvert parses the limit with invariant number format, whatever the machine
            // culture.
            float storageLimit = (float) XmlConvert.ToDouble(credentials.storageLimit);
            float totalconsumed = 0;

            List<MyFilesToRemove> myFilesSchedulersToRemove = new List<MyFilesToRemove>();
            if (multipleFiles)
            {
                // The schedule is matched by exact PathFile equality with the local source path.
                MyFilesScheduler myFilesScheduler = (await _repository.GetAllAsync<MyFilesScheduler>()).FirstOrDefault(x => x.PathFile == pathfile);
                myFilesSchedulersToRemove = await GetFilesExceedsLimitNumber(myFilesScheduler, true);
                // All candidates but the last are deleted now. The last is held back: its size is
                // subtracted from consumption below, and it is deleted only after the upload
                // succeeds. With an empty list, Take(-1) yields nothing.
                await DeleteMultipleOtherFiles(myFilesSchedulersToRemove.Take(myFilesSchedulersToRemove.Count() - 1).ToList());
            }

            // Consumed storage is the sum of TotalStorageSize over every entry the listing
            // returns.
            var filesresult = await ListObjectsAsync(objectapigateway, true, "some");
            foreach(var oneitem in filesresult) {
                float companySize = (float)Convert.ToDouble(oneitem.TotalStorageSize);
                totalconsumed += companySize;
            }

            //VALIDAR SI ES ARCHIVO O CARPETA
            FileAttributes attr = File.GetAttributes(pathfile);
            bool IsFile = (attr & FileAttributes.Directory) != FileAttributes.Directory;
            string multipleFilesFolderPath = path;


            float totalfile = 0;
            var noFiles = 0;
            if(IsFile) {
                FileInfo OneFile = new FileInfo(pathfile);
                // Size in MB rounded to two decimals, e.g. 5,242,880 bytes gives 5.00.
                totalfile = (float)Math.Round((float)(OneFile.Length / 1048576F),2,MidpointRounding.AwayFromZero); 
                if (multipleFiles) {
                    // Adds a timestamp in the form GetFilesExceedsLimitNumber matches, in local
                    // time, before the last dot. "docs/r.zip" becomes "docs/r-mf0…T….zip". A key
                    // with no dot after its first character gets the suffix at the end of both the
                    // key and the path.
                    string timestamp = "-mf0" + DateTime.Now.ToString("yyyyMMddTHHmmss");
                    int lastIndexFile = keyName.LastIndexOf(".");
                    if (lastIndexFile > 0) {
                        keyName  = keyName.Substring(0, lastIndexFile) + timestamp + keyName.Substring(lastIndexFile);
                        // The path gets the timestamp before its own last dot only when the key
                        // had an extension; if the path has no such dot it stays unchanged.
                        lastIndexFile = path.LastIndexOf(".");
                        if (lastIndexFile > 0) {
                            path = path.Substring(0, lastIndexFile) + timestamp + path.Substring(lastIndexFile);
                        }
                    } else {
                        keyName  = keyName + timestamp;
                        path = path + timestamp;
                    }
                }
            } else {
                // Scans every subfolder plus the root itself. A file that rounds to 0.00 MB (under
                // 5242.88 bytes) is counted as 10485.76 bytes (0.01 MB), so a 100-byte file adds
                // 0.01 MB.
                List<String> folderlist = Directory.GetDirectories(pathfile, "*", SearchOption.AllDirectories).ToList();
                folderlist.Add(pathfile);
                double sizeFile = 0;
                foreach(var folder in folderlist) {
                    //coger lista de archivos
                    DirectoryInfo dir = new DirectoryInfo(folder);
                    foreach(var file in dir.GetFiles()) {
                        if (Math.Round((float)(file.Length / 1048576F),2,MidpointRounding.AwayFromZero) > 0) {
                            sizeFile += file.Length;
                        } else {
                            sizeFile += 10485.76F;
                        }
                        noFiles += 1;
                    }
                }
                totalfile += (float)Math.Round((float)((float)(sizeFile)/ 1048576F),2,MidpointRounding.AwayFromZero); 
                
                // For a rotating folder the timestamp goes on the key and on the upload folder
                // path; path keeps its original value.
                if (multipleFiles) {
                    string timestamp = "-mf0" + DateTime.Now.ToString("yyyyMMddTHHmmss");
                    keyName  = keyName + timestamp; 
                    multipleFilesFolderPath = path + timestamp;
                }
            }

            // Every upload counts as at least 0.01 MB, so an empty file or folder still uses
            // quota.
            var epsilon = 0.010f;

            totalfile = (totalfile< epsilon) ? epsilon : totalfile;
            
            if (!multipleFiles) {
                //restar tamano de espacios del archivo
                var sizeOfSpaces = await ObtainDataToReplaceSpace(pathfile, path);
                // The subtraction is clamped so totalfile never goes below zero: 2.5 MB with 4 MB
                // returned gives 0.
                totalfile -= (sizeOfSpaces > totalfile)? totalfile: (sizeOfSpaces); 
            }
            // The held-back copy will be deleted after the upload, so its size, or 0 if it fails
            // to parse, is already taken off consumption.
            if (myFilesSchedulersToRemove.Count > 0)
            {

                MyFilesToRemove myFilesToRemove = myFilesSchedulersToRemove.Last();
                float sizeFile = 0;
                float.TryParse(myFilesToRemove.size, out sizeFile);
                totalconsumed -= sizeFile;
            }

            bool insufSpace = true;
            // This check runs before the try block, so an over-quota upload takes no running
            // action and records no tracking event. insufSpace is always true once the try block
            // is reached.
            if (storageLimit < totalconsumed + totalfile)
            {
                insufSpace = false;
                throw new Exception("No tiene espacio disponible para realizar el respaldo.");
            }

            // Projected total consumption after the upload, sent as the FileSize property of the
            // request telemetry.
            var size = totalconsumed + totalfile;

            bool success = false;
            DateTime startTime = DateTime.UtcNow;
            Stopwatch timer = Stopwatch.StartNew();
            
            string endpoint = string.Empty;

            var stopWatchFile = Stopwatch.StartNew();
            var trackingAction = new TrackingAction {
                Action = "Save Backup File",
                User = _token.GetUsername(),
                UserNameId = _token.GetUserNameId(),
                Detail = string.Format("{0} ({1} files)", keyName, noFiles)
            };
            TrackingActionMeasurements trackingActionMeasurements = new TrackingActionMeasurements {
                FileSize = (decimal) totalfile
            };

            // The lock key is the target path, which carries the timestamp for rotating backups.
            string runningAction = IsFile ? path : multipleFilesFolderPath;
            try
            {
                if (insufSpace)
                {

                    // If another save on the same key is running, runningAction is cleared before
                    // throwing, so the finally block passes an empty key instead of the one held
                    // by the other run.
                    var started = await _runningActionsValidationsManager.StartAction(runningAction, RunningActionsCategories.SaveFile);
                    if (!started)
                    {
                        runningAction = string.Empty;
                        success = false;
                        exmsg = "No es posible realizar el respaldo " + Path.GetFileName(pathfile) + " debido a que actualmente se encuentra en proceso de respaldo."; 
                        throw new Exception(exmsg);
                    }

                    // Each helper returns success, an error message, and the endpoint used; that
                    // endpoint decides whether request telemetry is sent in the finally block.
                    if(IsFile) {
                        (success, exmsg, endpoint) = await UploadOtherFileSingleFileAsync(objectapigateway, pathfile, path);
                    } else {
                        (success, exmsg, endpoint) = await UploadOtherFileMultipleFileAsync(objectapigateway, pathfile, path, multipleFilesFolderPath);
                    }

                    if (success)
                    {
                        try
                        {
                            // Removes the held-back old copy after a successful upload. Errors are
                            // swallowed so a failed cleanup does not turn a good upload into a
                            // failure.
                            var myFilesToRemove = myFilesSchedulersToRemove.LastOrDefault();
                            if (myFilesToRemove != null)
                            {
                                myFilesSchedulersToRemove = new List<MyFilesToRemove> { myFilesToRemove };
                                await DeleteMultipleOtherFiles(myFilesSchedulersToRemove);
                            }
                        }
                        catch { }
                    }
                    else
                    {
                        // On a failed upload the helper's message is raised and the held-back copy
                        // stays in place.
                        throw new Exception(exmsg);
                    }

                    try
                    {
                        // Errors while reporting the new usage are ignored.
                        await ReportToNube(objectapigateway);
                    } catch
                    {
                        
                    }  
                }
            }
            catch (Amazon.S3.AmazonS3Exception ex)
            {
                // Cancellation and malformed-XML errors become a connectivity message. Otherwise,
                // with no message set, the original exception is rethrown with its stack; exmsg is
                // assigned first so the finally block records it as Comments.
                await _trackingUtil.WriteAsync(new Tracking(TrackingType.Information, ex.Message, ex.ToString()));
                if (ex.Message.Contains("The operation was canceled") || ex.Message.Contains("The XML you provided was not well-formed"))
                {
                    throw new Exception("Ocurrió un problema en la carga del archivo, verifica que la conexión a internet sea estable"+ Environment.NewLine +" y cumplas con el ancho de banda recomendado por el sistema.");
                }
                if (string.IsNullOrEmpty(exmsg))
                {
                    exmsg = ex.Message;
                    throw;
                }
                else
                {
                    throw new Exception(exmsg);
                }

            }
            catch (Exception ex)
            {
                // Same mapping for all other errors, which are also tracked as exceptions. The
                // "already in progress" case reaches this with exmsg set, so it is raised again
                // with that text.
                _trackingUtil.TrackException(ex);
                await _trackingUtil.WriteAsync(new Tracking(TrackingType.Information, ex.Message, ex.ToString()));
                if (ex.Message.Contains("The operation was canceled") || ex.Message.Contains("The XML you provided was not well-formed"))
                {
                    throw new Exception("Ocurrió un problema en la carga del archivo, verifica que la conexión a internet sea estable"+ Environment.NewLine +" y cumplas con el ancho de banda recomendado por el sistema.");
                }
                if (string.IsNullOrEmpty(exmsg))
                {
                    exmsg = ex.Message;
                    throw;
                }
                else
                {
                    throw new Exception(exmsg);
                }

            }
            finally
            {
                // Request telemetry is sent only if a helper returned an endpoint. The action
                // event is always recorded with elapsed milliseconds, success and message, and the
                // running action is then finished.
                timer.Stop();
                if (!string.IsNullOrEmpty(endpoint))
                {
                    var props = new Dictionary<string, string>{
                        { "FileSize", size.ToString() }
                    };
                    _trackingUtil.TrackRequest(timer, success, startTime, endpoint, ExtensionClass.GetMethodName(nameof(UploadOtherFileAsync)), props);
                }

                stopWatchFile.Stop();
                trackingActionMeasurements.EllapsedTime = stopWatchFile.ElapsedMilliseconds;
                trackingAction.Timestamp = DateTime.Now;
                trackingAction.Success = success;
                trackingAction.Comments = string.IsNullOrEmpty(exmsg) ? null : exmsg;
                _trackingUtil.TrackEvent(trackingAction, trackingActionMeasurements);

                await _runningActionsValidationsManager.FinishAction(runningAction, RunningActionsCategories.SaveFile);
            }
        }
        /// <inheritdoc/>
        public async Task UploadFileAsync(string file, string keyName, string productname, string padding, string encryptedPWD, string jsonList, string ResourceOrigin)
        {
            try {
                // Logs the length and full text of jsonList before the upload; any error while
                // logging is ignored.
                try { //temporal
                    IDictionary<string, string> dataToWrite = new Dictionary<string, string>();
                    if (!String.IsNullOrEmpty(jsonList)) {
                       dataToWrite.Add("Validation", "Metadata");
                       dataToWrite.Add("Type", "DataToProcess");
                       dataToWrite.Add("Size", jsonList.Length.ToString());
                       dataToWrite.Add("Full text", jsonList);
                    } else {
                       dataToWrite.Add("Validation", "Metadata");
                       dataToWrite.Add("Type", "DataToProcess");
                       dataToWrite.Add("Size", "0");
                       dataToWrite.Add("Full text", null);
                    }
                    var dataTotrackeando = JsonConvert.SerializeObject(dataToWrite);
                    TrackingUtil.WriteLog(new Tracking(TrackingType.Information, $"Values: {dataTotrackeando}", string.Empty)); 
                } catch {

                }
                var endpoint = await consumingEndpoint(_token.AccessToken.IdentityID);
                // The credentials JSON is passed to the overload that does the actual upload.
                await UploadFileAsync(endpoint, file, keyName, productname, padding, encryptedPWD, jsonList, ResourceOrigin);
            } catch (Exception ex) {
                // DNS lookup failures become an internet-connection error. SSL, JSON-parse and
                // empty-URI failures become a service-connection error. Any other error is tracked
                // and rethrown.
                if (ex.Message.Contains("No such host is known") || ex.Message.Contains("The requested name is valid, but no data of the requested type was found.")) {
                    throw new Exception("Error en conexión a internet.");
                } else if (ex.Message.Contains("The SSL connection could not be established, see inner exception") || ex.Message.Contains("Unexpected character encountered") || 
                    ex.Message.Contains("Invalid URI: The URI is empty")) {
                    throw new Exception("Error en la conexión con los servicios");
                } else {
                    _trackingUtil.TrackException(ex);
                    throw ex;
                }
            }
        }
        
        /// <inheritdoc/>
        public async Task<List<CloudBackupCompany>> ListBackups(bool IsDash, string ResourceOrigin = "App")
        {
            // Fetches fresh credentials, then lists backups; errors are tracked and rethrown.
            try {
                var endpoint = await consumingEndpoint(_token.AccessToken.IdentityID);
                return await ListObjectsAsync(endpoint, IsDash, ResourceOrigin);
            } catch (Exception ex) {
                _trackingUtil.TrackException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Fetches fresh credentials, then returns the storage totals from GetTotal; errors are
        /// tracked and rethrown.
        /// </summary>
        public async Task<List<DataCloud>> ListBackupstotal()
        {
            try {
                var endpoint = await consumingEndpoint(_token.AccessToken.IdentityID);
                return await GetTotal(endpoint);
            } catch (Exception ex) {
                _trackingUtil.TrackException(ex);
                throw ex;
            }
        }


        /// <summary>
        /// Gets short-term storage credentials for the identity and returns the raw response JSON,
        /// after rejecting replies that report an expired license, a bad configuration or a service
        /// error.
        /// </summary>
        private async Task<string> consumingEndpoint(Guid identityID)
        {
            bool success = false;
            DateTime startTime = DateTime.UtcNow;
            Stopwatch timer = Stopwatch.StartNew();
            // Uses the install-time configuration only when the main configuration has no endpoint
            // value; the stored value is encrypted and decrypted into the request URL.
            var encryptedEndpoint = string.IsNullOrEmpty(SettingsUtil.Configuration["AWS:CredentialsEndpoint"]) ? SettingsUtil.ConfigurationInstall["AWS:CredentialsEndpoint"].Trim() : SettingsUtil.Configuration["AWS:CredentialsEndpoint"].Trim();
            string actionUrl = encryptedEndpoint.DecryptRijndael("");

            HttpClient httpClient = new HttpClient();
            string contents = string.Empty;
            try
            {
                // Refreshes the OAuth credentials when they expire within the next 10 minutes, so
                // the token sent below is current.
                if (_token.AccessToken.ExpiresOn < DateTime.Now.AddMinutes(10))
                {
                    await _token.GetPersistedCredentialsOauth2Async();
                }
                int noIntentos = 4;
                string token = _token.AccessToken.Claims[5].Value;
                var settings = JsonConvert.SerializeObject(new { identityID = $"{identityID}", token, authorization = _token.AccessToken.AuthorizationHeader });
                var requestContent = new System.Net.Http.StringContent(settings, Encoding.UTF8, "application/json");

                // Up to 4 attempts. An attempt succeeds when the reply contains "SessionToken".
                // Waits are 800, 1600, 2400 and 3200 ms, including one after the last non-throwing
                // attempt.
                for (int i = 0; i < noIntentos; i++)
                {
                    try
                    {
                        var credentialResult = await httpClient.PostAsync(actionUrl, requestContent);
                        contents = await credentialResult.Content.ReadAsStringAsync();
                        Console.WriteLine(contents);

                        if (contents.Contains("SessionToken"))
                        {
                            break;
                        }
                        else
                        {
                            await _trackingUtil.WriteAsync(new Tracking(TrackingType.Information, "the error request backups : " + i.ToString(), contents.ToString()));
                            System.Threading.Thread.Sleep(800 * (i + 1));
                        }

                    }
                    catch (Exception ex)
                    {
                        await _trackingUtil.WriteAsync(new Tracking(TrackingType.Information, "the error request backups : " + i.ToString() + " - " + ex.Message, ex.ToString()));
                        System.Threading.Thread.Sleep(800 * (i + 1));
                        // Only an exception on the final attempt escapes; earlier ones are logged
                        // and retried.
                        if (i == noIntentos - 1)
                        {
                            throw;
                        }
                    }
                }

                // If no attempt returned a SessionToken and none threw, the last reply is parsed
                // and judged by the checks below.
                Credentials response = JsonConvert.DeserializeObject<Credentials>(contents.ToString());
                // The checks run in this order: an AccessKeyId of "0", then message, then
                // errorMessage, then error. The first one that is set decides the exception.
                if (response.AccessKeyId == "0" )
                {
                    throw new Exception("Licencia vencida o no válida.");
                }

                if (response.message != null && response.message != "")
                {
                    Console.WriteLine("error message is: " + response.message);
                    await _trackingUtil.WriteAsync(new Tracking(TrackingType.Information, "error message is: : " + response.message, string.Empty));
                    throw new Exception("Configuración de repositorio inválida.");
                }

                if (response.errorMessage != "" && response.errorMessage != null)
                {
                    throw new Exception("Ocurrió un error en la comunicación de los servicios " + Environment.NewLine + "intenta más tarde, o contáctanos.");
                }

                if (response.error != "" && response.error != null)
                {
                    throw new Exception(response.error);
                }

                await _trackingUtil.WriteAsync(new Tracking(TrackingType.Debugging, "AWS Enpoint consumed: " + identityID.ToString(), nameof(consumingEndpoint)));
                success = true;
            }
            catch (Exception ex)
            {
                // Every failure, including the checks above, is logged and tracked before it is
                // rethrown.
                await _trackingUtil.WriteAsync(new Tracking(TrackingType.Information, ex.Message, ex.ToString()));
                _trackingUtil.TrackException(ex);
                throw ex;
            }
            finally
            {
                timer.Stop();
                // Request timing is recorded against the decrypted URL whether the call succeeded
                // or failed.
                _trackingUtil.TrackRequest(timer, success, startTime, actionUrl, ExtensionClass.GetMethodName(nameof(consumingEndpoint)));
            }
            // Callers receive the unparsed JSON and deserialize it themselves, as
            // UploadOtherFileAsync does for storageLimit.
            return contents;
        }
    }
}
