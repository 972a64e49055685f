/*
 * Builds encrypted backup packages for company databases and for a fixed set of general databases,
 * and hands each package to IAWSManager together with compressed company metadata. For every
 * interface, a SQL backup runs for each flagged company, and the application server is asked over
 * HTTP for a component backup. That backup is polled for and copied beside the SQL backup, and the
 * folder is then zipped, encrypted through CryptoUtility and uploaded. Each item ends with a
 * BitacoraScheduler record in IRepository and a tracking event. All steps share one working
 * folder, Backups plus the origin suffix, which the entry points delete between items.
 */
using QuabeTix.Backup.Core.Utils;
using QuabeTix.Backup.Schema;
using Microsoft.ApplicationInsights.DataContracts;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using static QuabeTix.Backup.Core.Utils.ServiceHelper;
using static QuabeTix.Backup.Core.Utils.SQLUtil;
using BaseException = QuabeTix.Backup.Core.Utils.BaseException;

namespace QuabeTix.Backup.Core
{
    /// <summary>
    /// Keeps only the four collaborators passed to the constructor; all other state lives on the
    /// local file system under AssemblyHelper.GetSpecifiedDirectory(). Nothing here serializes
    /// calls, so two entry points running at once on one machine would share the same Backups
    /// folder and delete each other's working files. The public entry points are
    /// BackupV2InterfacesAsync, BackupInterfacesAsync and Backupdatabasegenerals. The remaining
    /// public methods are the steps they chain, in the order generate, zip, encrypt, upload,
    /// record.
    /// </summary>
    public class BackupManager : IBackupManager
    {
        /// <summary>
        /// Target of every upload (UploadFileAsync) and of both e-mail helpers at the end of the
        /// class; assigned once in the constructor.
        /// </summary>
        private IAWSManager _awsManger;
        /// <summary>
        /// Supplies the user name and user id stamped on every TrackingAction and on the wait-trace
        /// properties written while polling for the server backup file.
        /// </summary>
        private IToken _token;
        /// <summary>
        /// Receives file log entries through WriteAsync, plus exceptions, traces, request timings
        /// and the single TrackEvent that closes each backup attempt, successful or not.
        /// </summary>
        private ITrackingUtil _trackingUtil;
        /// <summary>
        /// Stores one BitacoraScheduler record per processed item on both success and failure
        /// paths, and is also read with GetAllAsync&lt;SchedulerDate&gt; after each interface
        /// upload.
        /// </summary>
        private IRepository _repository;

        /// <summary>
        /// Stores the dependencies exactly as given without checking them, so a null argument only
        /// surfaces as a NullReferenceException when the first method that uses it runs.
        /// </summary>
        public BackupManager(IAWSManager awsManager, IToken token, ITrackingUtil trackingUtil, IRepository repository)
        {
            _awsManger = awsManager;
            _token = token;
            _trackingUtil = trackingUtil;
            _repository = repository;
        }

        /// <summary>
        /// Works out the four paths for one company backup and returns them as (per-backup folder,
        /// server source file, local destination file, file name). It creates the base Backups
        /// folder, and the per-backup folder only when the product has an application server
        /// directory. BackupComponentsV2 waits for the second item and copies it to the third.
        /// SetToaFileAsync zips the first item and uses the fourth as the archive name.
        /// </summary>
        private (string, string, string, string) GetSourceDestinationPath(Product product, string databaseName, string dateTime, string alias, string ResourceOrigin)
        {
            try
            {
                var backupDirectoryBase = AssemblyHelper.GetSpecifiedDirectory();
                // ResourceOrigin is appended with no separator, so the value "Service" used by
                // every entry point yields a folder named BackupsService under the directory
                // AssemblyHelper returns.
                var zipDirectory = Path.Combine(backupDirectoryBase, "Backups" + ResourceOrigin);
                if (!Directory.Exists(zipDirectory))
                {
                    Directory.CreateDirectory(zipDirectory);
                }
                // Example: alias "ctl" and dateTime "_7" give file "ctl_7.zip" and per-backup
                // folder <base>\BackupsService\ctl_7. The source becomes
                // <ApplicationServerDirectory>\respaldos\ctl_7.zip and the destination becomes
                // <base>\BackupsService\ctl_7\ctl_7.zip.
                var file = alias + dateTime + ".zip";
                var outPutDirectory = Path.Combine(zipDirectory, alias + dateTime);
                var sourcePath = string.Empty;
                var destinationPath = string.Empty;
                // Without an application server directory, the source and destination stay empty
                // strings and the per-backup folder is not created. The folder path and file name
                // are still returned, so the file name is never null.
                if (product.ApplicationServerDirectory != null)
                {
                    // The server is expected to drop its finished backup in a respaldos folder
                    // under its own directory; BackupComponentsV2 polls exactly this path.
                    sourcePath = Path.Combine(product.ApplicationServerDirectory, "respaldos", file);
                    if (!Directory.Exists(outPutDirectory))
                    {
                        Directory.CreateDirectory(outPutDirectory);
                    }
                    // The destination sits inside the per-backup folder that SetToaFileAsync later
                    // zips and deletes, so a copied component backup becomes part of that
                    // company's archive.
                    destinationPath = Path.Combine(outPutDirectory, file);
                    _trackingUtil.WriteAsync(new Tracking(TrackingType.INFORMATION, "Success" + destinationPath, "GetSourceDestinationPath"));
                }

                return (outPutDirectory, sourcePath, destinationPath, file);
            }
            catch (Exception ex)
            {
                _trackingUtil.WriteAsync(new Tracking(TrackingType.ERROR, ex.Message, ex.ToString()));
                _trackingUtil.TrackException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Same layout as GetSourceDestinationPath, except that the alias goes through
        /// RemoveSpecialCharacters first and the cleaned value names both the file and the
        /// per-backup folder. SetToaFileFEAsync is its only caller; the interface flows pass
        /// company.Name to that method for products whose name contains "factura" or "adminpaq".
        /// </summary>
        private (string, string, string, string) GetSourceDestinationPathFE(Product product, string databaseName, string dateTime, string alias, string ResourceOrigin)
        {
            try
            {
                var backupDirectoryBase = AssemblyHelper.GetSpecifiedDirectory();
                var zipDirectory = Path.Combine(backupDirectoryBase, "Backups" + ResourceOrigin);
                if (!Directory.Exists(zipDirectory))
                {
                    Directory.CreateDirectory(zipDirectory);
                }

                // The cleaned alias is used for both the zip name and the folder name, so the two
                // stay consistent with each other even when the raw alias differs.
                string aliasconchar = alias.RemoveSpecialCharacters();
                var file = aliasconchar + dateTime + ".zip";

                var outPutDirectory = Path.Combine(zipDirectory, aliasconchar + dateTime);
                var sourcePath = string.Empty;
                var destinationPath = string.Empty;
                if (product.ApplicationServerDirectory != null)
                {
                    sourcePath = Path.Combine(product.ApplicationServerDirectory, "respaldos", file);
                    if (!Directory.Exists(outPutDirectory))
                    {
                        Directory.CreateDirectory(outPutDirectory);
                    }
                    destinationPath = Path.Combine(outPutDirectory, file);
                    _trackingUtil.WriteAsync(new Tracking(TrackingType.INFORMATION, "Success" + destinationPath, "GetSourceDestinationPath"));
                }

                return (outPutDirectory, sourcePath, destinationPath, file);
            }
            catch (Exception ex)
            {
                _trackingUtil.WriteAsync(new Tracking(TrackingType.ERROR, ex.Message, ex.ToString()));
                _trackingUtil.TrackException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Behaves like BackupComponentsV2 step for step, but its string parameters run
        /// databaseName before dateTime, while V2 takes dateTime before databaseName. Swapping a
        /// call between the two without reordering the arguments still compiles, yet it builds a
        /// request name and file paths from the wrong value.
        /// </summary>
        private async Task<(string, string)> BackupComponents(Product product, Company company, string applicationName, string databaseName, string dateTime, string ResourceOrigin)
        {
            var success = false;
            var startTime = DateTime.UtcNow;
            var timer = Stopwatch.StartNew();
            // Plain concatenation: ApplicationServerIP must already carry the scheme, host, port
            // and trailing slash. GUIDDSL is appended unescaped as the last path segment.
            var url = product.ApplicationServerIP + "storageRestServices/addapi/servicios/respaldar/" + company.GUIDDSL;
            _trackingUtil.WriteAsync(new Tracking(TrackingType.INFORMATION, url, url.ToString()));
            databaseName = databaseName.ReplaceSpaceToUnderscore();
            // Paths are computed before the try, so a failure here propagates straight from
            // GetSourceDestinationPath and never reaches the TrackRequest call in finally.
            var (pathBackupstemp, sourcePath, destinationPath, fileName) = GetSourceDestinationPath(product, databaseName, dateTime, company.Alias, ResourceOrigin);
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "POST";
                request.Timeout = (int)TimeSpan.FromMinutes(20).TotalMilliseconds;
                request.ContentType = "Application/json";
                request.Headers["ApplicationType"] = applicationName.ReplaceAccents();
                string json = "{\"backupName\": \"" + company.Alias + dateTime + "\", \"backupFSD\": true," +
                              "\"backupFSO\": true}";
                var data = Encoding.UTF8.GetBytes(json);
                request.ContentLength = data.Length;
                using (var streamWriter = await request.GetRequestStreamAsync())
                {
                    await streamWriter.WriteAsync(data, 0, data.Length);
                }

                var response = (HttpWebResponse)await request.GetResponseAsync();
                var stream = new StreamReader(response.GetResponseStream());
                await stream.ReadToEndAsync();
                stream.Close();
                response.Close();

                var expirationTime = TimeSpan.FromHours(2).TotalMilliseconds;
                var startDelay = TimeSpan.FromSeconds(2).TotalMilliseconds;
                var secondValue = TimeSpan.FromSeconds(1).TotalMilliseconds;
                // Same two-hour polling loop as in BackupComponentsV2: one-second sleeps, a wait
                // trace on the first pass and then every 30 passes.
                for (var i = 0; !File.Exists(sourcePath) && startDelay <= expirationTime; i++)
                {
                    await Task.Delay(TimeSpan.FromMilliseconds(secondValue));
                    startDelay = startDelay + secondValue;

                    if (i == 0 || i >= 30)
                    {
                        i = 0;
                        try
                        {
                            string waitMessage = string.Format("En espera de la creación del archivo {0} ({1} segundos).", sourcePath, startDelay / 1000);
                            await _trackingUtil.WriteAsync(new Tracking(TrackingType.STARTING, waitMessage, string.Empty));
                            IDictionary<string, string> props = new Dictionary<string, string>();
                            props.Add("ProcessId", "Wait to File Creation");
                            props.Add("Type", "Wait");
                            props.Add("Message", waitMessage);
                            props.Add("Secconds", string.Format("{0}", startDelay / 1000));
                            props.Add("UserNameId", _token.GetUserNameId());
                            props.Add("User", _token.GetUsername());
                            _trackingUtil.TrackTrace(ExtensionClass.GetMethodName("BackupComponents"), SeverityLevel.Warning, props);
                        }
                        catch { /* Silently fails */ }
                    }
                }

                File.Copy(sourcePath, destinationPath);
                if (File.Exists(sourcePath))
                {
                    File.Delete(Path.Combine(sourcePath));
                }

                success = true;
            }
            catch (Exception webx)
            {                
                _trackingUtil.TrackException(webx);
                String webExceptionMessage = WebExceptionUtil.GetWebExceptionMessage(webx);
                System.Reflection.MethodBase method = System.Reflection.MethodBase.GetCurrentMethod();
                await _trackingUtil.WriteAsync(new Tracking(TrackingType.ERROR, webx.Message, webx.ToString()));
                if (!string.IsNullOrEmpty(webExceptionMessage))
                {
                    try
                    {
                        JsonConvert.DeserializeObject<ServiceHelper.ContentHelper>(webExceptionMessage);
                    }
                    catch (CallRestException ex)
                    {
                        await _trackingUtil.WriteAsync(new Tracking(TrackingType.ERROR, webx.Message, webx.ToString()));
                        throw ex;
                    }
                    catch
                    {
                        throw new CallRestException().getDefault(method, webExceptionMessage);
                    }
                }
                else
                {
                    // Ex is built up front so it is ready for the final throw when the
                    // connection-message check below does not match.
                    BaseException Ex = new CallRestException().getDefault(method, webx.ToString());
                    if (webx.Message.Contains("No se puede establecer una conexión") || webx.Message.Contains("No connection could be made"))
                    {
                        Directory.CreateDirectory(Path.Combine(AssemblyHelper.GetSpecifiedDirectory(), "Backups" + ResourceOrigin, "Zipped"));
                        var rutalog = Path.Combine(AssemblyHelper.GetSpecifiedDirectory(), "Backups" + ResourceOrigin, "Zipped", "Bitácora-ADD.txt");
                        if (!File.Exists(rutalog))
                        {
                            using (StreamWriter sw = File.CreateText(rutalog))
                            {
                                sw.WriteLine("No se realizó el respaldo del ADD, por una de las siguientes razones:");
                                sw.WriteLine("- No se pudo establecer una conexión con SACI.");
                                sw.WriteLine("- SACI estaba en modo exclusivo.");
                                sw.WriteLine("- SACI estaba en modo de restauración.");
                                sw.WriteLine("Revisa la configuración del ADD y revisa que el servicio Servidor de aplicaciones Britevex este iniciado para que se generen los respaldos correctamente.");
                            }
                        }
                        throw new Exception("No se pudo establecer una conexión con SACI" + System.Environment.NewLine + "no se realizó el respaldo del ADD.");
                    }
                    throw Ex;
                }
                
            }
            finally
            {
                timer.Stop();
                _trackingUtil.TrackRequest(timer, success, startTime, url, ExtensionClass.GetMethodName("BackupComponents"));
            }

            return (pathBackupstemp, company.Alias + dateTime);
        }

        /// <summary>
        /// Asks the application server to build a component backup named alias plus dateTime. It
        /// then waits up to about two hours for the resulting zip in the server's respaldos folder,
        /// copies it into the local per-backup folder and deletes the server copy. It returns the
        /// local folder and the backup name, which GenerateInterfaceBackups and
        /// BackupInterfacesAsync pass to ExtensionClass.GetADDVersion. Failures are routed through
        /// the classification in the catch block, and request duration and outcome are reported in
        /// finally.
        /// </summary>
        public async Task<(string, string)> BackupComponentsV2(Product product, Company company, string applicationName, string dateTime, string databaseName, string ResourceOrigin)
        {
            var success = false;
            var startTime = DateTime.UtcNow;
            var timer = Stopwatch.StartNew();
            var url = product.ApplicationServerIP + "storageRestServices/addapi/servicios/respaldar/" + company.GUIDDSL;

            _trackingUtil.WriteAsync(new Tracking(TrackingType.INFORMATION, url, url.ToString()));
            // databaseName is only passed on to GetSourceDestinationPath; it plays no part in the
            // URL or the request body.
            databaseName = databaseName.ReplaceSpaceToUnderscore();
            var (pathBackupstemp, sourcePath, destinationPath, fileName) = GetSourceDestinationPath(product, databaseName, dateTime, company.Alias, ResourceOrigin);
            try
            {
                // HttpWebRequest is driven by hand: ContentLength has to be set before the request
                // stream is opened, and the body is written in a single call.
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "POST";
                // Twenty minutes converts to 1,200,000 ms, which fits comfortably in the int the
                // property takes.
                request.Timeout = (int)TimeSpan.FromMinutes(20).TotalMilliseconds;
                request.ContentType = "Application/json";

                // The header carries the application name after ReplaceAccents, taken from
                // sqlUtil.ProductName in the interface flows.
                request.Headers["ApplicationType"] = applicationName.ReplaceAccents();

                // The backup name sent is alias + dateTime, the same string
                // GetSourceDestinationPath puts before ".zip", so the loop below waits for the
                // file this request names. Both flags are always sent as true.
                string json = "{\"backupName\": \"" + company.Alias + dateTime + "\", \"backupFSD\": true," +
                              "\"backupFSO\": true}";
                var data = Encoding.UTF8.GetBytes(json);

                request.ContentLength = data.Length;
                using (var streamWriter = await request.GetRequestStreamAsync())
                {
                    await streamWriter.WriteAsync(data, 0, data.Length);
                }

                // A non-success HTTP status makes GetResponseAsync throw a WebException, which the
                // catch below handles. On success the body is read to the end and discarded, and
                // closing the reader and the response releases the connection.
                var response = (HttpWebResponse)await request.GetResponseAsync();
                var stream = new StreamReader(response.GetResponseStream());
                await stream.ReadToEndAsync();
                stream.Close();
                response.Close();

                // Worked out: startDelay starts at 2,000 ms and grows by 1,000 ms per pass, and
                // the loop runs while it is at most 7,200,000 ms. That allows 7,199 one-second
                // sleeps, just under two hours, unless the file shows up first.
                var expirationTime = TimeSpan.FromHours(2).TotalMilliseconds;
                var startDelay = TimeSpan.FromSeconds(2).TotalMilliseconds;
                var secondValue = TimeSpan.FromSeconds(1).TotalMilliseconds;
                for (var i = 0; !File.Exists(sourcePath) && startDelay <= expirationTime; i++)
                {
                    await Task.Delay(TimeSpan.FromMilliseconds(secondValue));
                    startDelay = startDelay + secondValue;

                    // i is reset to 0 and then incremented by the for header, so a trace is
                    // written on the first pass and again every 30 passes. With the 1,000 ms step
                    // the reported waits are 3 s, then 33 s, then 63 s, and so on.
                    if (i == 0 || i >= 30)
                    {
                        i = 0;
                        try
                        {
                            // startDelay / 1000 is a double, so 33,000 ms is reported as 33; the
                            // same figure goes to the file log and to the trace properties.
                            string waitMessage = string.Format("En espera de la creación del archivo {0} ({1} segundos).", sourcePath, startDelay / 1000);
                            await _trackingUtil.WriteAsync(new Tracking(TrackingType.STARTING, waitMessage, string.Empty));
                            IDictionary<string, string> props = new Dictionary<string, string>();
                            props.Add("ProcessId", "Wait to File Creation");
                            props.Add("Type", "Wait");
                            props.Add("Message", waitMessage);
                            props.Add("Secconds", string.Format("{0}", startDelay / 1000));
                            props.Add("UserNameId", _token.GetUserNameId());
                            props.Add("User", _token.GetUsername());
                            _trackingUtil.TrackTrace(ExtensionClass.GetMethodName("BackupComponentsV2"), SeverityLevel.Warning, props);
                        }
                        catch
                        {
                            //Backups wont be stopped
                        }
                    }
                }

                // Reached either when the file exists or when the wait has run out. In the second
                // case File.Copy throws FileNotFoundException and the catch treats it like any
                // other failure. Without an overwrite flag, File.Copy also throws IOException when
                // the destination file already exists.
                File.Copy(sourcePath, destinationPath);
                // After a successful copy, only the local copy remains; the server-side file is
                // removed.
                if (File.Exists(sourcePath))
                {
                    File.Delete(Path.Combine(sourcePath));
                }

                // success turns true only after the copy and delete, so TrackRequest reports
                // success only for a file that reached the local folder.
                success = true;
            }
            catch (Exception webx)
            {                
                _trackingUtil.TrackException(webx);
                // WebExceptionUtil decides what message to extract from webx. An empty result
                // sends control to the connection-check branch instead of the JSON probe.
                String webExceptionMessage = WebExceptionUtil.GetWebExceptionMessage(webx);
                // In an async method, GetCurrentMethod reports the compiler-generated
                // state-machine method rather than BackupComponentsV2 itself, and that is the name
                // CallRestException.getDefault receives.
                System.Reflection.MethodBase method = System.Reflection.MethodBase.GetCurrentMethod();
                await _trackingUtil.WriteAsync(new Tracking(TrackingType.ERROR, webx.Message, webx.ToString()));
                // A non-empty message is parsed as ServiceHelper.ContentHelper. A
                // CallRestException from that step is logged again and rethrown, and any other
                // parse failure becomes CallRestException.getDefault carrying the raw message.
                if (!string.IsNullOrEmpty(webExceptionMessage))
                {
                    try
                    {
                        JsonConvert.DeserializeObject<ServiceHelper.ContentHelper>(webExceptionMessage);
                    }
                    catch (CallRestException ex)
                    {
                        await _trackingUtil.WriteAsync(new Tracking(TrackingType.ERROR, webx.Message, webx.ToString()));
                        throw ex;
                    }
                    catch
                    {
                        throw new CallRestException().getDefault(method, webExceptionMessage);
                    }
                }
                else
                {
                    BaseException Ex = new CallRestException().getDefault(method, webx.ToString());
                    // Refused connections are recognised by the Windows socket message text in
                    // Spanish or English. They lead to an explanatory text file in the Zipped
                    // folder and a plain Exception in place of the CallRestException built above.
                    if (webx.Message.Contains("No se puede establecer una conexión") || webx.Message.Contains("No connection could be made"))
                    {
                        // CreateDirectory does nothing when the folder already exists, so no check
                        // is needed. The text file is written only when absent, so repeated
                        // failures keep the first copy.
                        Directory.CreateDirectory(Path.Combine(AssemblyHelper.GetSpecifiedDirectory(), "Backups" + ResourceOrigin, "Zipped"));
                        var rutalog = Path.Combine(AssemblyHelper.GetSpecifiedDirectory(), "Backups" + ResourceOrigin, "Zipped", "Bitácora-ADD.txt");
                        if (!File.Exists(rutalog))
                        {
                            using (StreamWriter sw = File.CreateText(rutalog))
                            {
                                sw.WriteLine("No se realizó el respaldo del ADD, por una de las siguientes razones:");
                                sw.WriteLine("-No se pudo establecer una conexión con SACI.");
                                sw.WriteLine("-SACI estaba en modo exclusivo.");
                                sw.WriteLine("-SACI estaba en modo de restauración.");
                                sw.WriteLine("Revisa la configuración del ADD y revisa que el servicio Servidor de aplicaciones Britevex este iniciado para que se generen los respaldos correctamente.");
                            }
                        }
                        // This message does not contain the "No tiene espacio" phrase that the
                        // interface handlers pass through verbatim, so their failure record shows
                        // the generic retry message instead.
                        throw new Exception("No se pudo establecer una conexión con SACI " + System.Environment.NewLine + "no se realizó el respaldo del ADD.");
                    }
                    // Every other failure without a response message leaves as the
                    // CallRestException built from webx.ToString().
                    throw Ex;
                }

            }
            finally
            {
                // Runs on every path, including the rethrows above, so each request produces
                // exactly one timing record with the final success flag.
                timer.Stop();
                _trackingUtil.TrackRequest(timer, success, startTime, url, ExtensionClass.GetMethodName("BackupComponentsV2"));
            }

            // The first item is the per-backup folder, not the copied file; the second is the
            // backup name without ".zip".
            return (pathBackupstemp, company.Alias + dateTime);
        }


        public async Task<(string, string, string, string)> SetToaFileAsync(Product product, string databaseName, string dateTime, string productName, string alias, string RFC, string ResourceOrigin)
        {
            var (pathBackupstemp, _filesourcePath, _filedestinationPath, filename) = GetSourceDestinationPath(product, databaseName, dateTime, alias, ResourceOrigin);
            // Make zip name with backup name.
            string backupName = pathBackupstemp;
            if (filename != null)
            {
                // Example: ResourceOrigin "Service", productName "BDG_" and alias "GeneralesSQL"
                // put the archive at
                // <base>\BackupsService\Zipped\BDG_\_GeneralesSQL<dateTime>.zip.
                string zippedsDirectoryBase = Path.Combine(AssemblyHelper.GetSpecifiedDirectory(), "Backups" + ResourceOrigin, "Zipped", productName);
                string basePath = Path.Combine(AssemblyHelper.GetSpecifiedDirectory(), "Backups" + ResourceOrigin, "Zipped");
                // Spaces in RFC are removed before it is joined to dateTime.
                // Backupdatabasegenerals passes the alias as RFC, so "CompacWAdmin" yields
                // Zipped\CompacWAdmin<dateTime>.
                var encryptionPath = Path.Combine(AssemblyHelper.GetSpecifiedDirectory(), "Backups" + ResourceOrigin, "Zipped", RFC.Replace(" ", string.Empty) + dateTime);
                if (!Directory.Exists(zippedsDirectoryBase))
                {
                    Directory.CreateDirectory(zippedsDirectoryBase);
                }

                // ZipFile.CreateFromDirectory throws IOException when this archive already exists,
                // so the same file name cannot be zipped twice into one product folder without
                // clearing it first.
                var zipPath = Path.Combine(zippedsDirectoryBase, "_" + filename);
                // ContinueWith with an async lambda produces a nested task. Awaiting twice waits
                // for that inner task too, so deleting the folder and any exception it throws
                // reach this method.
                await await Task.Run(() =>
                {
                    // Zipping runs on the thread pool; by default the archive holds the folder's
                    // contents without the folder itself as a root entry.
                    ZipFile.CreateFromDirectory(backupName, zipPath);
                }).ContinueWith(async (i) =>
                {
                    try
                    {
                        // A zip failure is logged here. The temp folder is deleted anyway, and
                        // the zip failure is rethrown after that.
                        if (i.Exception != null)
                            await _trackingUtil.WriteAsync(new Tracking(TrackingType.ERROR, i.Exception.Message, i.Exception.ToString()));

                        // GetFiles lists only top-level files, and the parameterless Delete()
                        // refuses a folder that still has subfolders. A nested folder therefore
                        // makes cleanup fail and takes the catch below.
                        DirectoryInfo basePathBackup = new DirectoryInfo(backupName);
                        foreach (FileInfo file in basePathBackup.GetFiles())
                        {
                            file.Delete();
                        }
                        // If this delete fails, the catch below throws its own exception, and the
                        // zip failure rethrow further down is not reached; the zip error is only
                        // in the log written above.
                        basePathBackup.Delete();
                    }
                    catch (Exception ex)
                    {
                        var exceptionMessage = "No se pudo borrar la carpeta temporal del zipeo " + backupName;
                        await _trackingUtil.WriteAsync(new Tracking(TrackingType.ERROR, exceptionMessage, ex.ToString()));
                        _trackingUtil.TrackException(ex);
                        throw new Exception(exceptionMessage, ex);
                    }

                    // With the folder gone, a zip failure is rethrown as a plain Exception. Its
                    // message comes from GetBaseException, which unwraps the AggregateException
                    // the faulted task holds, and that AggregateException is kept as the inner
                    // exception.
                    if (i.Exception != null)
                        throw new Exception(i.Exception.GetBaseException().Message, i.Exception);
                });

                // The private EncryptInterface below reads the third and fourth items: it writes
                // into an Encrypted folder under the Zipped path and names its output after the
                // last segment of the encryption path.
                return (zipPath, filename ?? "", basePath, encryptionPath);
            }
            else
            {
                // The message embeds all four computed path values as JSON so the log shows
                // exactly what GetSourceDestinationPath returned.
                var exceptionMessage = "El nombre del archivo no puede ser vacío "
                        + JsonConvert.SerializeObject((pathBackupstemp, _filesourcePath, _filedestinationPath, filename));
                await _trackingUtil.WriteAsync(new Tracking(TrackingType.ERROR, exceptionMessage, string.Empty));
                _trackingUtil.TrackException(new Exception(exceptionMessage));
                throw new Exception(exceptionMessage);
            }
        }

        /// <summary>
        /// Same zip-then-delete steps as SetToaFileAsync, but paths come from
        /// GetSourceDestinationPathFE, so the folder it zips and the archive name use the alias
        /// after RemoveSpecialCharacters. The interface flows call it for product names containing
        /// "factura" or "adminpaq".
        /// </summary>
        public async Task<(string, string, string, string)> SetToaFileFEAsync(Product product, string databaseName, string dateTime, string productName, string alias, string RFC, string ResourceOrigin)
        {
            var (pathBackupstemp, _filesourcePath, _filedestinationPath, filename) = GetSourceDestinationPathFE(product, databaseName, dateTime, alias, ResourceOrigin);
            // Make zip name with backup name.
            string backupName = pathBackupstemp;
            if (filename != null)
            {
                string zippedsDirectoryBase = Path.Combine(AssemblyHelper.GetSpecifiedDirectory(), "Backups" + ResourceOrigin, "Zipped", productName);
                string basePath = Path.Combine(AssemblyHelper.GetSpecifiedDirectory(), "Backups" + ResourceOrigin, "Zipped");
                var encryptionPath = Path.Combine(AssemblyHelper.GetSpecifiedDirectory(), "Backups" + ResourceOrigin, "Zipped", RFC.Replace(" ", string.Empty) + dateTime);
                if (!Directory.Exists(zippedsDirectoryBase))
                {
                    Directory.CreateDirectory(zippedsDirectoryBase);
                }

                var zipPath = Path.Combine(zippedsDirectoryBase, "_" + filename);
                // ContinueWith is created without options, so its lambda runs whether the zip task
                // succeeded or faulted. Cleanup therefore always runs, and the double await
                // surfaces errors from both the cleanup and the zip.
                await await Task.Run(() =>
                {
                    ZipFile.CreateFromDirectory(backupName, zipPath);
                }).ContinueWith(async (i) =>
                {
                    try
                    {
                        if (i.Exception != null)
                            await _trackingUtil.WriteAsync(new Tracking(TrackingType.ERROR, i.Exception.Message, i.Exception.ToString()));

                        DirectoryInfo basePathBackup = new DirectoryInfo(backupName);
                        foreach (FileInfo file in basePathBackup.GetFiles())
                        {
                            file.Delete();
                        }
                        basePathBackup.Delete();
                    }
                    catch (Exception ex)
                    {
                        var exceptionMessage = "No se pudo borrar la carpeta temporal del zipeo " + backupName;
                        await _trackingUtil.WriteAsync(new Tracking(TrackingType.ERROR, exceptionMessage, ex.ToString()));
                        _trackingUtil.TrackException(ex);
                        throw new Exception(exceptionMessage, ex);
                    }

                    if (i.Exception != null)
                        throw new Exception(i.Exception.GetBaseException().Message, i.Exception);
                });

                return (zipPath, filename ?? "", basePath, encryptionPath);
            }
            else
            {
                var exceptionMessage = "El nombre del archivo no puede ser vacío "
                        + JsonConvert.SerializeObject((pathBackupstemp, _filesourcePath, _filedestinationPath, filename));
                await _trackingUtil.WriteAsync(new Tracking(TrackingType.ERROR, exceptionMessage, string.Empty));
                _trackingUtil.TrackException(new Exception(exceptionMessage));
                throw new Exception(exceptionMessage);
            }
        }


        /// <summary>
        /// Runs the SQL backup script for one company and returns a five-item tuple in which only
        /// Item5, the database name used, is filled. Exceptions are tracked and rethrown.
        /// GenerateInterfaceBackups and BackupInterfacesAsync call this outside their per-company
        /// try, so a failed database backup ends the whole interface and reaches the entry point's
        /// failure handling.
        /// </summary>
        public async Task<(string, string, string, string, string)> BackupProductCompanyV2(ISQLUtil sqlUtil, Product product, Company company, string dateTime, string RFC, string ResourceOrigin)
        {
            var zippedResult = (string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
            var dataBaseName = string.Empty;
            try
            {

                // The tests are lowercase substring checks and "sp" is tested first. Any product
                // name whose lowercase form contains those two letters, including one containing
                // "respaldo", gets the fixed database name.
                if (product.Name.ToLower().Contains("sp"))
                {
                    dataBaseName = "ComercialSP";
                }
                else if(product.Name.ToLower().Contains("factura") || product.Name.ToLower().Contains("adminpaq"))
                {
                    dataBaseName = company.Name;
                    // For these file-based products, the company's Server is replaced by the
                    // product's DirectoryBase before the script runs. The change stays on the
                    // Company object the caller holds.
                    company.Server = product.DirectoryBase;                    
                }
                else
                {
                    // Every other product asks SQLUtil for the database name from the company.
                    dataBaseName = sqlUtil.GetDataBaseName(company);
                }
                
                try {
                    // The script receives every connection field of the company plus
                    // sqlUtil.ProductName and ResourceOrigin; where it writes its output is
                    // decided inside SQLUtil.
                    await sqlUtil.ExecuteBackupScriptAsync(
                        dataBaseName,
                        company.Alias,
                        sqlUtil.ProductName,
                        dateTime,
                        company.Server,
                        company.Instance,
                        company.User,
                        company.Password,
                        company.Name,
                        company.ModulosIntegrados,
                        company.VersionBDD,
                        company.DirectoryBase,
                        ResourceOrigin
                    );
                } catch (Exception ex) {
                    throw ex;
                }
            }
            catch (Exception ex)
            {
                _trackingUtil.TrackException(ex);
                throw ex;
            }

            // The first four items stay empty strings; callers in this class read only Item5.
            zippedResult.Item5 = dataBaseName;
            return zippedResult;
        }


        /// <summary>
        /// Returns a file's size in megabytes rounded to two decimals, or -1 when FileInfo cannot
        /// be read.
        /// </summary>
        private decimal GetFileSize(string filePath)
        {
            decimal fSize = decimal.Zero;
            try
            {
                System.IO.FileInfo fi = new System.IO.FileInfo(filePath);
                // 1,048,576 is 1024 × 1024 bytes. The division is done in float and rounded half
                // away from zero, so 1,572,864 bytes gives 1.5 and 1,000,000 bytes gives 0.95.
                fSize = (decimal)Math.Round((float)fi.Length / 1048576.0f, 2, MidpointRounding.AwayFromZero);
            }
            catch
            {
                // A missing file makes FileInfo.Length throw FileNotFoundException, which lands
                // here, so callers see -1 rather than an exception.
                fSize = decimal.MinusOne;
            }
            return fSize;
        }

        /// <summary>
        /// Backs up each listed general database on its own. Each alias is matched exactly against
        /// four fixed names, and each match runs backup, zip, encrypt, detail query, upload and
        /// cleanup for that database. One BitacoraScheduler record and one tracking event follow
        /// per item, and a failing database is recorded and skipped so the loop continues with the
        /// next one.
        /// </summary>
        public async Task Backupdatabasegenerals(List<SchedulerDate> databasegenerales, List<Product> prods, Product configADD)
        {
            string ResourceOrigin = "Service";
            // One timestamp is taken for the whole call, so every database processed here shares
            // it in its file and folder names.
            string dateTimes = ExtensionClass.GetDateTime();
            foreach (var dbg in databasegenerales)
            {
                var stopWatch = Stopwatch.StartNew();
                var trackingAction = new TrackingAction()  // This class collects as custom property, as part of the body below
                {
                    Action = "Save Company Backup",
                    User = _token.GetUsername(),
                    UserNameId = _token.GetUserNameId(),
                    CompanyName = dbg.Name,
                    CompanyProduct = dbg.ProductName,
                    CompanyAlias = dbg.Alias,
                    Success = true
                };

                // Example: SizeCompanyDB null and SizeADDDB 5120 give 5120 / 1024 = 5; with both
                // null the size is 0.
                var trackingActionMeasurements = new TrackingActionMeasurements()
                {
                    CalculatedSize = (decimal)0.0 + ((dbg.SizeCompanyDB ?? dbg.SizeADDDB ?? 0) / 1024)
                }; // This class collects as custom measurements event, as part of the metrics below
                
                try
                {
                    // The whole working folder is deleted before each database, so nothing from
                    // the previous item or an earlier run sits in the folder the zip and encrypt
                    // steps use.
                    var backupDirectoryBase = Path.Combine(AssemblyHelper.GetSpecifiedDirectory(), "Backups" + ResourceOrigin);
                    if (Directory.Exists(backupDirectoryBase))
                    {
                        Directory.Delete(backupDirectoryBase, true);
                    }

                    // zippedResults is never assigned, so its Item5 is an empty string. It is
                    // passed to SetToaFileAsync as databaseName, which GetSourceDestinationPath
                    // does not use to build paths.
                    var zippedResults = (string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                    var zippedResultsFinal = (string.Empty, string.Empty, string.Empty, string.Empty);
                    // All company-detail lists start empty, so PrepareCompanyDetails serializes
                    // only the single general-database entry added by the matching branch.
                    CompanyDetails companydetails = new CompanyDetails();
                    List<ContaCompanyDetail> cconta = new List<ContaCompanyDetail>();
                    List<NominaCompanyDetail> cnomina = new List<NominaCompanyDetail>();
                    List<PremiumCompanyDetail> cpremium = new List<PremiumCompanyDetail>();
                    List<FacturaCompanyDetail> cfactura = new List<FacturaCompanyDetail>();
                    List<AdminPAQCompanyDetail> cadminpaq = new List<AdminPAQCompanyDetail>();

                    companydetails.ContaCompanyDetailsList = cconta;
                    companydetails.NominaCompanyDetailslist = cnomina;
                    companydetails.PremiumCompanyDetailsList = cpremium;
                    companydetails.FacturaCompanyDetailsList = cfactura;
                    companydetails.AdminPAQCompanyDetailsList = cadminpaq;

                    List<BDGeneralesDetail> basedatosgeneralesList = new List<BDGeneralesDetail>();
                    BDGeneralesDetail basedatosgenerales = new BDGeneralesDetail();
                    List<BDGeneralsDetails> extdetailsList = new List<BDGeneralsDetails>();
                    List<BDMovimientos> movList = new List<BDMovimientos>();
                    BDGeneralsDetails extdetails = new BDGeneralsDetails();
                    BDMovimientos mov = new BDMovimientos();
                    var res = ("", "", "");
                    // Alias checks are exact and case-sensitive, and each branch picks its
                    // connection product by exact name. LastOrDefault returns null when no product
                    // has that name, and the first member access then throws into the catch, which
                    // records the failure.
                    if (dbg.Alias == "GeneralesSQL")
                    {
                        Product dataconection = prods.Where(x => x.Name == "BriteVex® Contabilidad / Bancos").LastOrDefault();
                        // Steps run strictly in sequence: the database backup, then
                        // SetToaFileAsync, then encryption, then the detail and version queries,
                        // then the upload.
                        await ExecuteBackupScriptAsyncDBGeneral(dbg.Alias, dbg.Alias, dateTimes, dataconection.Server, dataconection.Instance, dataconection.User, dataconection.Password, dataconection.Name, ResourceOrigin);
                        var detailsquery = await SQLUtil.GetDBGeneral_GeneralesSQL(dataconection.Server, dataconection.Instance, dataconection.User, dataconection.Password, dbg.Alias);
                        // The product name "BDG_" becomes the Zipped subfolder, and the alias is
                        // passed both as alias and as RFC, so the encryption path is
                        // Zipped\GeneralesSQL<dateTimes>.
                        zippedResultsFinal = await SetToaFileAsync(dataconection, zippedResults.Item5, dateTimes, "BDG_", dbg.Alias, dbg.Alias, ResourceOrigin);
                        // Encryption runs on the thread pool. The result's second item is the file
                        // measured by GetFileSize, and its third item is recorded as Detail and as
                        // the BitacoraScheduler file name.
                        res = await Task.Run(() =>
                        {
                            return CryptoUtility.EncryptInterface(zippedResultsFinal, dateTimes, dbg.Alias, "BDG_", ResourceOrigin);
                        });
                        var versionsql = await SQLUtil.GetVersionSql(dataconection.Server, dataconection.Instance, dataconection.User, dataconection.Password, dbg.Alias);
                        basedatosgenerales.NameBDGeneral = dbg.Alias;
                        mov.Empresas = detailsquery.Empresas;
                        mov.Perfiles = detailsquery.Perfiles;
                        mov.Usuarios = detailsquery.Usuarios;
                        movList.Add(mov);
                        basedatosgenerales.BDMovimientos = movList;
                        extdetails.Equipo = Environment.MachineName;
                        extdetails.VersionSQL = versionsql;
                        extdetailsList.Add(extdetails);
                        basedatosgenerales.BDGeneralsDetails = extdetailsList;
                        basedatosgeneralesList.Add(basedatosgenerales);
                        companydetails.BDGeneralesDetailList = basedatosgeneralesList;
                        // Builds the compressed metadata string, trimming oversized entries if
                        // needed; tryNumber starts at 0.
                        var value = PrepareCompanyDetails(companydetails, 0);
                        trackingAction.Detail = res.Item3;
                        trackingActionMeasurements.FileSize = GetFileSize(res.Item2);
                        // The upload is filed under the fixed category "generales"; the padding
                        // argument is the text that RSAEncryptionPadding.Pkcs1.ToString() returns.
                        await _awsManger.UploadFileAsync(res.Item2, res.Item3, "generales", RSAEncryptionPadding.Pkcs1.ToString(), res.Item1, value,ResourceOrigin);
                        // Deleting the working folder right after the upload leaves no backup
                        // files on disk once this database succeeds.
                        if (Directory.Exists(backupDirectoryBase))
                        {
                            Directory.Delete(backupDirectoryBase, true);
                        }
                    }
                    // Same sequence as the GeneralesSQL branch, except that the SQL version is
                    // read before the detail query; neither query depends on the zip.
                    if (dbg.Alias == "nomGenerales")
                    {
                        Product dataconection = prods.Where(x => x.Name == "BriteVex® Nóminas").LastOrDefault();
                        await ExecuteBackupScriptAsyncDBGeneral(dbg.Alias, dbg.Alias, dateTimes, dataconection.Server, dataconection.Instance, dataconection.User, dataconection.Password, dataconection.Name, ResourceOrigin);
                        zippedResultsFinal = await SetToaFileAsync(dataconection, zippedResults.Item5, dateTimes, "BDG_", dbg.Alias, dbg.Alias, ResourceOrigin);
                        res = await Task.Run(() =>
                        {
                            return CryptoUtility.EncryptInterface(zippedResultsFinal, dateTimes, dbg.Alias, "BDG_", ResourceOrigin);
                        });
                        var versionsql = await SQLUtil.GetVersionSql(dataconection.Server, dataconection.Instance, dataconection.User, dataconection.Password, dbg.Alias);
                        var detailsquery = await SQLUtil.GetDBGeneral_nomGenerales(dataconection.Server, dataconection.Instance, dataconection.User, dataconection.Password, dbg.Alias);
                        basedatosgenerales.NameBDGeneral = dbg.Alias;
                        mov.Empresas = detailsquery.Empresas;
                        mov.Perfiles = detailsquery.Perfiles;
                        mov.Usuarios = detailsquery.Usuarios;
                        movList.Add(mov);
                        basedatosgenerales.BDMovimientos = movList;
                        extdetails.Equipo = Environment.MachineName;
                        extdetails.VersionSQL = versionsql;
                        extdetailsList.Add(extdetails);
                        basedatosgenerales.BDGeneralsDetails = extdetailsList;
                        basedatosgeneralesList.Add(basedatosgenerales);
                        companydetails.BDGeneralesDetailList = basedatosgeneralesList;
                        var value = PrepareCompanyDetails(companydetails, 0);
                        trackingAction.Detail = res.Item3;
                        trackingActionMeasurements.FileSize = GetFileSize(res.Item2);
                        await _awsManger.UploadFileAsync(res.Item2, res.Item3, "generales", RSAEncryptionPadding.Pkcs1.ToString(), res.Item1, value, ResourceOrigin);
                        if (Directory.Exists(backupDirectoryBase))
                        {
                            Directory.Delete(backupDirectoryBase, true);
                        }
                    }

                    // This alias stands for two databases. Both are backed up and zipped into the
                    // same BDG_ folder, but only the second SetToaFileAsync result is kept and
                    // handed to the encryptor, with "CompacWAdmin" as the name.
                    if (dbg.Alias == "CompacWAdmin RepositorioAdminPAQ")
                    {
                        Product dataconection = prods.Where(x => x.Name == "BriteVex® Comercial Premium").LastOrDefault();
                        await ExecuteBackupScriptAsyncDBGeneral("RepositorioAdminPAQ", "RepositorioAdminPAQ", dateTimes, dataconection.Server, dataconection.Instance, dataconection.User, dataconection.Password, dataconection.Name, ResourceOrigin);
                        await ExecuteBackupScriptAsyncDBGeneral("CompacWAdmin", "CompacWAdmin", dateTimes, dataconection.Server, dataconection.Instance, dataconection.User, dataconection.Password, dataconection.Name, ResourceOrigin);

                        zippedResultsFinal = await SetToaFileAsync(dataconection, zippedResults.Item5, dateTimes, "BDG_", "RepositorioAdminPAQ", "RepositorioAdminPAQ", ResourceOrigin);
                        zippedResultsFinal = await SetToaFileAsync(dataconection, zippedResults.Item5, dateTimes, "BDG_", "CompacWAdmin", "CompacWAdmin", ResourceOrigin);
                        res = await Task.Run(() =>
                        {
                            return CryptoUtility.EncryptInterface(zippedResultsFinal, dateTimes, "CompacWAdmin", "BDG_", ResourceOrigin);
                        });
                        // The detail query receives both database names, while the SQL version is
                        // read from the second database only.
                        var detailsquery = await SQLUtil.GetDBGeneral_Comercial(dataconection.Server, dataconection.Instance, dataconection.User, dataconection.Password, "CompacWAdmin", "RepositorioAdminPAQ");
                        var versionsql = await SQLUtil.GetVersionSql(dataconection.Server, dataconection.Instance, dataconection.User, dataconection.Password, "CompacWAdmin");
                        basedatosgenerales.NameBDGeneral = dbg.Alias;
                        mov.Empresas = detailsquery.Empresas;
                        mov.Perfiles = detailsquery.Perfiles;
                        mov.Usuarios = detailsquery.Usuarios;
                        movList.Add(mov);
                        basedatosgenerales.BDMovimientos = movList;
                        extdetails.Equipo = Environment.MachineName;
                        extdetails.VersionSQL = versionsql;
                        extdetailsList.Add(extdetails);
                        basedatosgenerales.BDGeneralsDetails = extdetailsList;
                        basedatosgeneralesList.Add(basedatosgenerales);
                        companydetails.BDGeneralesDetailList = basedatosgeneralesList;
                        var value = PrepareCompanyDetails(companydetails, 0);
                        trackingAction.Detail = res.Item3;
                        trackingActionMeasurements.FileSize = GetFileSize(res.Item2);
                        await _awsManger.UploadFileAsync(res.Item2, res.Item3, "generales", RSAEncryptionPadding.Pkcs1.ToString(), res.Item1, value, ResourceOrigin);
                        if (Directory.Exists(backupDirectoryBase))
                        {
                            Directory.Delete(backupDirectoryBase, true);
                        }
                    }

                    // This branch connects with the configADD product passed in, not with one
                    // picked from prods by name.
                    if (dbg.Alias == "DB_Directory")
                    {
                        Product dataconection = configADD;
                        await ExecuteBackupScriptAsyncDBGeneral(dbg.Alias, dbg.Alias, dateTimes, dataconection.Server, dataconection.Instance, dataconection.User, dataconection.Password, dataconection.Name, ResourceOrigin);
                        zippedResultsFinal = await SetToaFileAsync(dataconection, zippedResults.Item5, dateTimes, "BDG_", dbg.Alias, dbg.Alias, ResourceOrigin);
                        res = await Task.Run(() =>
                        {
                            return CryptoUtility.EncryptInterface(zippedResultsFinal, dateTimes, dbg.Alias, "BDG_", ResourceOrigin);
                        });

                        var detailsquery = await SQLUtil.GetDBGeneral_DBDirectory(dataconection.Server, dataconection.Instance, dataconection.User, dataconection.Password, dbg.Alias);
                        var versionsql = await SQLUtil.GetVersionSql(dataconection.Server, dataconection.Instance, dataconection.User, dataconection.Password, dbg.Alias);
                        basedatosgenerales.NameBDGeneral = dbg.Alias;
                        mov.Empresas = detailsquery.Empresas;
                        mov.Perfiles = detailsquery.Perfiles;
                        mov.Usuarios = detailsquery.Usuarios;
                        movList.Add(mov);
                        basedatosgenerales.BDMovimientos = movList;
                        extdetails.Equipo = Environment.MachineName;
                        extdetails.VersionSQL = versionsql;
                        extdetailsList.Add(extdetails);
                        basedatosgenerales.BDGeneralsDetails = extdetailsList;
                        basedatosgeneralesList.Add(basedatosgenerales);
                        companydetails.BDGeneralesDetailList = basedatosgeneralesList;
                        var value = PrepareCompanyDetails(companydetails, 0);
                        trackingAction.Detail = res.Item3;
                        trackingActionMeasurements.FileSize = GetFileSize(res.Item2);
                        await _awsManger.UploadFileAsync(res.Item2, res.Item3, "generales", RSAEncryptionPadding.Pkcs1.ToString(), res.Item1, value, ResourceOrigin);

                        if (Directory.Exists(backupDirectoryBase))
                        {
                            Directory.Delete(backupDirectoryBase, true);
                        }
                        
                    }
                    // Reached after whichever branch ran. The record takes dbg's own alias, RFC
                    // and GUID, and uses res.Item3 as the file name.
                    List<BitacoraScheduler> bitacoraScheduler = new List<BitacoraScheduler>();
                    BitacoraScheduler logscheduler = new BitacoraScheduler();
                    logscheduler.ID = Guid.NewGuid();
                    logscheduler.ProductName = "BriteVex® BD Generales";
                    logscheduler.Alias = dbg.Alias;
                    logscheduler.RFC = dbg.RFC;
                    logscheduler.GUIDDSL = dbg.GUID.ToString();
                    // The timestamp is local time formatted as day/month/year with a 24-hour
                    // clock; the same format is used on every record in this class.
                    logscheduler.Date = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
                    logscheduler.File = res.Item3;
                    logscheduler.Comment = "Se generó el respaldo con éxito.";
                    bitacoraScheduler.Add(logscheduler);
                    await _repository.AddAsync<BitacoraScheduler>(bitacoraScheduler);
                    stopWatch.Stop();
                    trackingActionMeasurements.EllapsedTime = (float)stopWatch.ElapsedMilliseconds;
                    trackingAction.Timestamp = DateTime.Now;
                    _trackingUtil.TrackEvent(trackingAction, trackingActionMeasurements, false);
                    trackingActionMeasurements.CalculatedSize = decimal.Zero;
                }
                catch (Exception ex)
                {
                    List<BitacoraScheduler> bitacoraScheduler = new List<BitacoraScheduler>();
                    BitacoraScheduler logscheduler = new BitacoraScheduler();
                    logscheduler.ID = Guid.NewGuid();
                    logscheduler.ProductName = "BriteVex® BD Generales";
                    logscheduler.Alias = dbg.Alias;
                    logscheduler.RFC = dbg.RFC;
                    logscheduler.GUIDDSL = dbg.GUID.ToString();
                    logscheduler.Date = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
                    logscheduler.File = "";
                    logscheduler.Comment = ex.Message.ToString();
                    bitacoraScheduler.Add(logscheduler);
                    await _repository.AddAsync<BitacoraScheduler>(bitacoraScheduler);
                    stopWatch.Stop();
                    trackingActionMeasurements.EllapsedTime = (float)stopWatch.ElapsedMilliseconds;
                    trackingAction.Timestamp = DateTime.Now;
                    trackingAction.Success = false;
                    trackingAction.Comments = ex.Message;
                    _trackingUtil.TrackEvent(trackingAction, trackingActionMeasurements, false);
                    trackingActionMeasurements.CalculatedSize = decimal.Zero;
                }
            }
         }

        //Obtiene el scheduler que corresponde a la empresa y producto de la interface
        public SchedulerDate GetInterfacesCompanyData(List<SchedulerDate> schedulers, InterfaceSchema interfaceCompany)
        {
            // Returns the first scheduler whose Alias equals the interface's companyAlias and
            // whose ProductName contains its productName. For product names containing "Fact" or
            // "Admin" (case-sensitive) with no alias match, it retries comparing Name instead.
            // With no match, or on any exception, the result is the new empty SchedulerDate, never
            // null, so callers read null properties rather than failing.
            SchedulerDate companyData = new SchedulerDate();
            try
            {
                List<SchedulerDate> checkList = new List<SchedulerDate>();

                checkList = schedulers.Where(x => x.Alias == interfaceCompany.companyAlias
                 && x.ProductName.Contains(interfaceCompany.productName)).ToList();
                if(interfaceCompany.productName.Contains("Fact") && checkList.Count() == 0)
                {
                    checkList = schedulers.Where(x => x.Name == interfaceCompany.companyAlias
                    && x.ProductName.Contains(interfaceCompany.productName)).ToList();
                }else if (interfaceCompany.productName.Contains("Admin") && checkList.Count() == 0)
                {
                    checkList = schedulers.Where(x => x.Name == interfaceCompany.companyAlias
                    && x.ProductName.Contains(interfaceCompany.productName)).ToList();
                }


                if (checkList.Count > 0)
                {
                    // Ties are broken by list order: the earliest matching scheduler wins.
                    companyData = checkList[0];
                }
            }
            catch {
                /* Silently fails */
            }
            return companyData;
        }

        /// <summary>
        /// Collects per-company details for every product that has at least one flagged company.
        /// For "factura" and "adminpaq" products only the first flagged company is read from its
        /// directory; the other products query SQL for all flagged companies. With
        /// omitsInvalidRecords true, the file-based readers are asked to skip bad records, which
        /// BackupV2InterfacesAsync uses as its retry.
        /// </summary>
        public async Task<CompanyDetails> GetInterfacesDetails(InterfaceSchema interfaceCompany, Boolean omitsInvalidRecords = false)
        {
            /* Se obtienen detalles empresas de interfaces */
            CompanyDetails companyDetails = new CompanyDetails();
            companyDetails.ContaCompanyDetailsList = new List<ContaCompanyDetail>();
            companyDetails.NominaCompanyDetailslist = new List<NominaCompanyDetail>();
            companyDetails.PremiumCompanyDetailsList = new List<PremiumCompanyDetail>();
            companyDetails.FacturaCompanyDetailsList = new List<FacturaCompanyDetail>();
            companyDetails.AdminPAQCompanyDetailsList = new List<AdminPAQCompanyDetail>();
            foreach (var product in interfaceCompany.ProductsList)
            {
                if (product.Companies.Count > 0)
                {
                    // Where is deferred, so companiesqry is re-evaluated on each use; ToList here
                    // only serves the count check.
                    IEnumerable<Company> companiesqry = product.Companies.Where(s => s.GenerateBackup == true);                    
                    if (companiesqry.ToList().Count > 0)
                    {
                        // One SQLUtil per product, chosen by the product ID as a string.
                        var sqlUtil = SQLUtil.CreateInstance(product.ID.ToString());
                        if (product.Name.ToLower().Contains("factura"))
                        {
                            Facturacion factura = new Facturacion();
                            // Task.Run given an async delegate returns a task for the inner
                            // result, so one await yields the detail object itself.
                            FacturaCompanyDetail companydetailsfac = await Task.Run(() =>
                            {                                
                                // Only the first flagged company's DirectoryBase and Name are
                                // read; other flagged companies of the same product add no detail
                                // entry.
                                return factura.GetCompanyDetailsAsync(companiesqry.First().DirectoryBase, companiesqry.First().Name, omitsInvalidRecords);
                            });
                            companyDetails.FacturaCompanyDetailsList.Add(companydetailsfac);
                        }
                        else if(product.Name.ToLower().Contains("adminpaq"))
                        {
                            AdminPAQ adminPAQ = new AdminPAQ();
                            AdminPAQCompanyDetail companydetailsadminp = await Task.Run(() =>
                            {
                                return adminPAQ.GetCompanyDetailsAsync(companiesqry.First().DirectoryBase, companiesqry.First().Name, omitsInvalidRecords);
                            });
                            companyDetails.AdminPAQCompanyDetailsList.Add(companydetailsadminp);
                        }
                        else
                        {
                            List<Company> companiesLstDB = await Task.Run(() =>
                            {
                                return sqlUtil.GetCompaniesDetailsAsync(companiesqry.ToList(), product.Server, product.Instance, product.User, product.Password, product.Name);
                            });

                            foreach (var item in companiesLstDB)
                            {
                                // The three checks are independent ifs, not else-ifs, so a product
                                // name containing more than one of the words adds the same company
                                // to each matching list.
                                if (product.Name.Contains("Contabilidad") && item.GenerateBackup)
                                {
                                    companyDetails.ContaCompanyDetailsList.Add(
                                        item.ContaCompanyDtl
                                    );
                                }

                                if (product.Name.Contains("Nóminas") && item.GenerateBackup)
                                {
                                    companyDetails.NominaCompanyDetailslist.Add(
                                        item.NominaCompanyDtl
                                    );
                                }

                                if (product.Name.Contains("Comercial") && item.GenerateBackup)
                                {
                                    companyDetails.PremiumCompanyDetailsList.Add(
                                        item.PremiumCompanyDtl
                                    );
                                }


                            }

                        }

                        
                    }


                }
            }

            return companyDetails;
        }

        /// <summary>
        /// Backs up every flagged company of every product in the interface and returns (last zip
        /// tuple, company count, calculated size, RFC, last database name, errors).
        /// Component-backup failures are collected in errors and the company's archive is still
        /// built. A failure in BackupProductCompanyV2 or in zipping propagates to the caller. The
        /// tuple returned is the one from the last company processed.
        /// </summary>
        public async Task<((string, string, string, string), int, decimal, string, string, List<string>)> GenerateInterfaceBackups(InterfaceSchema interfaceCompany, string ResourceOrigin, string dateTime)
        {
            string RFC = string.Empty;
            int companies = 0;
            decimal calculatedSize = (decimal)0.0;
            string databaseName = string.Empty;            
            var zippedResult = (string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
            var createsfiles = (string.Empty, string.Empty, string.Empty, string.Empty);
            /* Lista para errores en la generación de respaldos */
            List<string> errors = new List<string>();
            foreach (var product in interfaceCompany.ProductsList)
            {
                // The count includes every company of the product, flagged or not.
                companies += product.Companies.Count;
                if (product.Companies.Count > 0)
                {
                    IEnumerable<Company> companiesqry = product.Companies.Where(s => s.GenerateBackup == true);
                    if (companiesqry.ToList().Count > 0)
                    {
                        var serialsqry = companiesqry.Select(p => p.RFC).ToList();
                        /* Tomando el primer RFC como predeterminado */ 
                        RFC = serialsqry[0];                        
                        // Only products with at least one flagged company get here, so
                        // serialsqry[0] above always exists; RFC ends up from the last such
                        // product.
                        var sqlUtil = SQLUtil.CreateInstance(product.ID.ToString());
                        // Iterating all companies and testing the flag inside selects the same set
                        // as companiesqry, in the original order.
                        foreach (var company in product.Companies)
                        {
                            if (company.GenerateBackup == true)
                            {
                                // Example: SizeCompanyDB 3072 adds 3; a company with both sizes
                                // null adds 0.
                                calculatedSize += ((company.SizeCompanyDB ?? company.SizeADDDB ?? 0) / 1024);
                                zippedResult = await BackupProductCompanyV2(sqlUtil, product, company, dateTime, RFC, ResourceOrigin);
                                databaseName = zippedResult.Item5;
                                try
                                {
                                    
                                    // Spaces are stripped from the company object itself. A null
                                    // GUIDDSL throws here, which the catch below records as an
                                    // error before zipping anyway.
                                    company.GUIDDSL = company.GUIDDSL.Replace(" ", string.Empty);
                                    
                                    if (!string.IsNullOrEmpty(company.GUIDDSL))
                                    {
                                        // Arguments follow V2's order, dateTime before
                                        // databaseName; an empty GUIDDSL skips the component
                                        // backup and goes straight to zipping.
                                        var files = await BackupComponentsV2(product, company, sqlUtil.ProductName, dateTime, zippedResult.Item5.ToString(), ResourceOrigin);
                                        var addversion = ExtensionClass.GetADDVersion(files.Item1, files.Item2);
                                        if (product.Name.Contains("Contabilidad"))
                                        {
                                            // The first item is removed, updated and appended, so
                                            // the list rotates. With two companies and details [A,
                                            // B], the first company updates A and leaves [B, A],
                                            // and the second then updates B. The pairing holds
                                            // only when both lists follow the same company order.
                                            var item = interfaceCompany.CompanyDetails.ContaCompanyDetailsList.FirstOrDefault();
                                            if (item != null)
                                            {
                                                interfaceCompany.CompanyDetails.ContaCompanyDetailsList.Remove(item);
                                                item.VersionSQLADD = addversion;
                                                interfaceCompany.CompanyDetails.ContaCompanyDetailsList.Add(item);
                                            }
                                        }else if (product.Name.Contains("Nóminas"))
                                        {
                                            var item = interfaceCompany.CompanyDetails.NominaCompanyDetailslist.FirstOrDefault();
                                            if (item != null)
                                            {
                                                interfaceCompany.CompanyDetails.NominaCompanyDetailslist.Remove(item);
                                                item.VersionSQLADD = addversion;
                                                interfaceCompany.CompanyDetails.NominaCompanyDetailslist.Add(item);
                                            }
                                        }else if (product.Name.Contains("Comercial"))
                                        {
                                            var item = interfaceCompany.CompanyDetails.PremiumCompanyDetailsList.FirstOrDefault();
                                            if (item != null)
                                            {
                                                interfaceCompany.CompanyDetails.PremiumCompanyDetailsList.Remove(item);
                                                item.VersionSQLADD = addversion;
                                                interfaceCompany.CompanyDetails.PremiumCompanyDetailsList.Add(item);
                                            }
                                        }
                                    }

                                }
                                catch (Exception ex)
                                {
                                    errors.Add(ex.Message);
                                    if (product.Name.ToLower().Contains("factura"))
                                    {
                                        string productname = "Factura Electrónica";
                                        createsfiles = await SetToaFileFEAsync(product, zippedResult.Item5, dateTime, productname, company.Name, RFC, ResourceOrigin);
                                    }
                                    else if (product.Name.ToLower().Contains("adminpaq"))
                                    {
                                        string productname = "AdminPAQ";
                                        createsfiles = await SetToaFileFEAsync(product, zippedResult.Item5, dateTime, productname, company.Name, RFC, ResourceOrigin);                                        
                                    }
                                    else
                                    {
                                        createsfiles = await SetToaFileAsync(product, zippedResult.Item5, dateTime, sqlUtil.ProductName, company.Alias, RFC, ResourceOrigin);
                                        
                                    }
                                    continue;
                                }

                                // Success path: zip the folder holding the SQL backup and, when
                                // present, the copied component backup.
                                if (product.Name.ToLower().Contains("factura"))
                                {
                                    string productname = "Factura Electrónica";
                                    createsfiles = await SetToaFileFEAsync(product, zippedResult.Item5, dateTime, productname, company.Name, RFC, ResourceOrigin);
                                    
                                }
                                else if (product.Name.ToLower().Contains("adminpaq"))
                                {
                                    string productname = "AdminPAQ";
                                    createsfiles = await SetToaFileFEAsync(product, zippedResult.Item5, dateTime, productname, company.Name, RFC, ResourceOrigin);

                                }
                                else
                                {
                                    createsfiles = await SetToaFileAsync(product, zippedResult.Item5, dateTime, sqlUtil.ProductName, company.Alias, RFC, ResourceOrigin);                                    
                                }

                            }
                        }
                    }
                }

            }

            // Only the zip tuple of the last processed company is returned, so later encryption
            // works from that tuple's paths.
            return (createsfiles, companies, calculatedSize, RFC, databaseName, errors);
        }

        /// <summary>
        /// Encrypts the interface's package, choosing the FE variant for product names containing
        /// "factura" or "adminpaq" (case-insensitive) and the general variant otherwise. Both run
        /// on the thread pool and return a three-item result that the callers use as (key value,
        /// file path, file name).
        /// </summary>
        public async Task<(string, string, string)> EncryptInterfaceBackups(InterfaceSchema interfaceCompany, (string, string, string, string) zippedResult, string ResourceOrigin, string dateTime, string RFC)
        {
            var res = ("", "", "");
            if (interfaceCompany.productName.ToLower().Contains("factura") || interfaceCompany.productName.ToLower().Contains("adminpaq"))
            {
                res = await Task.Run(() =>
                {
                    return CryptoUtility.EncryptInterfaceFE(zippedResult, dateTime, RFC, interfaceCompany.companyAlias,ResourceOrigin);
                });
            }
            else
            {
                res = await Task.Run(() =>
                {
                    return CryptoUtility.EncryptInterface(zippedResult, dateTime, RFC, interfaceCompany.companyAlias, ResourceOrigin);
                });
            }
            return res;
        }

        /// <summary>
        /// Runs generate, encrypt and upload for one interface with a single timestamp. It returns
        /// (company count, calculated size, uploaded file size in MB, last database name, uploaded
        /// file name). The errors list from GenerateInterfaceBackups is not carried further.
        /// </summary>
        private async Task<(int, decimal, decimal, string, string)> InterfaceBackupProcess(InterfaceSchema interfaceCompany, string ResourceOrigin)
        {
            (string, string, string, string) zippedResult = (string.Empty, string.Empty, string.Empty, string.Empty);
            int companies = 0;
            string detail = string.Empty;
            // The same timestamp reaches both backup generation and encryption, so the encryption
            // path built from RFC + dateTime matches on both sides.
            string dateTime = ExtensionClass.GetDateTime();
            string RFC = string.Empty;
            string databaseName = string.Empty;
            decimal calculatedSize = (decimal)0.0;
            var rese = await GenerateInterfaceBackups(interfaceCompany, ResourceOrigin, dateTime);
            zippedResult = rese.Item1;
            companies = rese.Item2;
            calculatedSize = rese.Item3;
            RFC = rese.Item4;
            databaseName = rese.Item5;
            var res = await EncryptInterfaceBackups(interfaceCompany, zippedResult, ResourceOrigin, dateTime, RFC);
            /* Preparando información para enviar a sqs*/
            var companyData = PrepareCompanyDetails(interfaceCompany.CompanyDetails, 0);
            detail = res.Item3;
            decimal fileSize = GetFileSize(res.Item2);
            // The origin is passed as the literal "Service", which equals the ResourceOrigin both
            // interface entry points use.
            await _awsManger.UploadFileAsync(res.Item2, res.Item3, interfaceCompany.productName, RSAEncryptionPadding.Pkcs1.ToString(), res.Item1, companyData, "Service");
            return (companies, calculatedSize, fileSize, databaseName, detail);
        }

        /// <summary>
        /// Processes each interface in turn: it clears the working folder, resolves which scheduler
        /// the interface belongs to, and loads company details with one relaxed retry. It then runs
        /// InterfaceBackupProcess, writes a BitacoraScheduler record and clears the folder again.
        /// Each interface ends with exactly one tracking event whether it succeeds or fails, and a
        /// failure does not stop the remaining interfaces.
        /// </summary>
        public async Task BackupV2InterfacesAsync(List<InterfaceSchema> interfaces, List<SchedulerDate> schedulers)
        {
            //Generar backups     
            //Encriptar el archivo generado         
            string ResourceOrigin = "Service";
            int companies = 0;
            Console.WriteLine("GUID");

            foreach (var _interface in interfaces)
            {

                var stopWatch = Stopwatch.StartNew();
                var trackingAction = new TrackingAction()  // This class collects as custom property, as part of the body below
                {
                    Action = "Save Company Backup",
                    User = _token.GetUsername(),
                    UserNameId = _token.GetUserNameId(),
                    Success = true
                };
                var trackingActionMeasurements = new TrackingActionMeasurements(); // This class collects as custom measurements event, as part of the metrics below
                // The path is joined with a backslash, matching what Path.Combine gives on Windows
                // for the same folder.
                var backupDirectoryBase = AssemblyHelper.GetSpecifiedDirectory() + "\\" + "Backups" + ResourceOrigin;
                if (Directory.Exists(backupDirectoryBase))
                {
                    Directory.Delete(backupDirectoryBase, true);
                }
                // Precondition: schedulers must not be empty. With one scheduler it is used for
                // every interface, and the fallback in the catch indexes schedulers[0] outside any
                // handler, so an empty list ends the whole call.
                SchedulerDate companyData;
                try {
                    /* Revisar primero si existen _interfaces para revisar si solo se pidio generar un respaldo*/
                    if (schedulers.Count() == 1)
                    {
                        companyData = schedulers[0];
                    }
                    else
                    {
                        /* Se genera más de un respaldo */ 
                        companyData = GetInterfacesCompanyData(schedulers, _interface);
                    }
                }
                catch
                {
                    companyData = schedulers[0];
                }
                trackingAction.CompanyName = companyData.Name;
                trackingAction.CompanyProduct = companyData.ProductName;
                trackingAction.CompanyAlias = companyData.Alias;
                try
                {
                    // Set when the first detail read fails; it only adds a comment to the tracking
                    // event and does not mark the backup as failed.
                    bool detailError = false;
                    try
                    {
                        // The first attempt keeps invalid records; if it throws, a second attempt
                        // asks the readers to omit them.
                        _interface.CompanyDetails = await GetInterfacesDetails(_interface, false);
                    }
                    catch
                    {
                        /* Se reintenta omitiendo los registros inválidos */
                        detailError = true;
                        try
                        {
                            _interface.CompanyDetails = await GetInterfacesDetails(_interface, true);
                        }
                        catch
                        {
                            // When both attempts fail, empty lists replace the details so the
                            // backup still runs and PrepareCompanyDetails has lists to serialize.
                            _interface.CompanyDetails = new CompanyDetails();
                            _interface.CompanyDetails.ContaCompanyDetailsList = new List<ContaCompanyDetail>();
                            _interface.CompanyDetails.NominaCompanyDetailslist = new List<NominaCompanyDetail>();
                            _interface.CompanyDetails.PremiumCompanyDetailsList = new List<PremiumCompanyDetail>();
                            _interface.CompanyDetails.FacturaCompanyDetailsList = new List<FacturaCompanyDetail>();
                            _interface.CompanyDetails.AdminPAQCompanyDetailsList = new List<AdminPAQCompanyDetail>();
                        }
                    }

                    var processResult = await InterfaceBackupProcess(_interface, ResourceOrigin);
                    trackingActionMeasurements.FileSize = processResult.Item3;
                    trackingAction.Detail = processResult.Item5;
                    companies += processResult.Item1;
                    // Added to the size measured for this interface and zeroed after TrackEvent
                    // below.
                    trackingActionMeasurements.CalculatedSize += processResult.Item2;

                    await _repository.GetAllAsync<SchedulerDate>();
                    
                    List<BitacoraScheduler> bitacoraScheduler = new List<BitacoraScheduler>();
                    BitacoraScheduler logscheduler = new BitacoraScheduler();
                    if (schedulers.Count() == 1)
                    {
                        // With a single scheduler the record always describes that scheduler,
                        // whatever the interface's own alias and product are.
                        logscheduler.ID = Guid.NewGuid();
                        logscheduler.ProductName = schedulers[0].ProductName;
                        logscheduler.Alias = schedulers[0].Alias;
                        logscheduler.RFC = schedulers[0].RFC;
                        logscheduler.GUIDDSL = schedulers[0].GUID.ToString();
                        logscheduler.Date = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
                        logscheduler.File = trackingAction.Detail;
                        logscheduler.Comment = "Se generó el respaldo con éxito.";
                        bitacoraScheduler.Add(logscheduler);
                    }
                    else
                    {
                        List<SchedulerDate> checkList = new List<SchedulerDate>();

                        checkList = schedulers.Where(x => x.Alias == _interface.companyAlias
                         && x.ProductName.Contains(_interface.productName)).ToList();
                        if (_interface.productName.Contains("Fact") && checkList.Count() == 0)
                        {
                            checkList = schedulers.Where(x => x.Name == _interface.companyAlias
                            && x.ProductName.Contains(_interface.productName)).ToList();
                        }
                        else if (_interface.productName.Contains("Admin") && checkList.Count() == 0)
                        {
                            checkList = schedulers.Where(x => x.Name == _interface.companyAlias
                            && x.ProductName.Contains(_interface.productName)).ToList();
                        }
                        // The record uses companyData resolved at the top of the loop, which may
                        // be an empty SchedulerDate whose fields are null.
                        logscheduler.ID = Guid.NewGuid();
                        logscheduler.ProductName = companyData.ProductName;
                        logscheduler.Alias = companyData.Alias;
                        logscheduler.RFC = companyData.RFC;
                        logscheduler.GUIDDSL = companyData.GUID.ToString();
                        logscheduler.Date = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
                        logscheduler.File = trackingAction.Detail;
                        logscheduler.Comment = "Se generó el respaldo con éxito.";
                        bitacoraScheduler.Add(logscheduler);
                    }
                                       
                    //Agregando a la bitacora para emailing
                    await _repository.AddAsync<BitacoraScheduler>(bitacoraScheduler);
                    // The working folder is cleared after the record is stored, so a failure in
                    // AddAsync leaves the files for the error path's cleanup.
                    backupDirectoryBase = AssemblyHelper.GetSpecifiedDirectory() + "\\" + "Backups" + ResourceOrigin;
                    if (Directory.Exists(backupDirectoryBase))
                    {
                        Directory.Delete(backupDirectoryBase, true);
                    }

                    stopWatch.Stop();
                    trackingActionMeasurements.EllapsedTime = (float)stopWatch.ElapsedMilliseconds;
                    trackingAction.Timestamp = DateTime.Now;
                    // A run that needed the relaxed detail read is still reported as successful,
                    // with a comment about inconsistent document data.
                    if (detailError)
                    {
                        trackingAction.Comments = "La base de datos de los documentos presenta inconsistencias.";
                    }
                    _trackingUtil.TrackEvent(trackingAction, trackingActionMeasurements, false);
                    trackingActionMeasurements.CalculatedSize = decimal.Zero;
                }
                catch (Exception ex) {
                    // Failure path for this interface: log, find the scheduler by alias or name,
                    // store a failure record, clear the folder and track the event. Any failure
                    // while doing this, including no scheduler matching the interface so that
                    // checkList[0] throws, drops to the last-resort handler below.
                    try
                    {
                        /* Log de errores a analizar */ 
                        await _trackingUtil.WriteAsync(new Tracking(TrackingType.ERROR, ex.Message, ex.ToString()));
                        _trackingUtil.TrackException(ex);
                        List<BitacoraScheduler> bitacoraScheduler = new List<BitacoraScheduler>();
                        BitacoraScheduler logscheduler = new BitacoraScheduler();
                        List<SchedulerDate> checkList = new List<SchedulerDate>();
                        /* Prepara log de error en el scheduler */ 
                        checkList = schedulers.Where(x => x.Alias == _interface.companyAlias
                         && x.ProductName.Contains(_interface.productName)).ToList();
                        if (_interface.productName.Contains("Fact") && checkList.Count() == 0)
                        {
                            checkList = schedulers.Where(x => x.Name == _interface.companyAlias
                            && x.ProductName.Contains(_interface.productName)).ToList();
                        }
                        else if (_interface.productName.Contains("Admin") && checkList.Count() == 0)
                        {
                            checkList = schedulers.Where(x => x.Name == _interface.companyAlias
                            && x.ProductName.Contains(_interface.productName)).ToList();
                        }
                        /* Asigando valor inicial para mensaje*/ 
                        string msg = string.Empty;
                        // Messages containing "No tiene espacio" are stored as they are; every
                        // other exception is replaced by a fixed message asking to schedule the
                        // backup again.
                        if (ex.Message.Contains("No tiene espacio"))
                        {
                            msg = ex.Message;
                        }
                        else
                        {
                            msg = "Ocurrió un error en la generación de este respaldo, por favor agenda nuevamente.";
                        }

                        logscheduler.ID = Guid.NewGuid();
                        logscheduler.ProductName = checkList[0]. ProductName;
                        logscheduler.Alias = checkList[0].Alias;
                        logscheduler.RFC = checkList[0].RFC;
                        logscheduler.GUIDDSL = checkList[0].GUID.ToString();
                        logscheduler.Date = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
                        logscheduler.File = "";
                        logscheduler.Comment = msg;
                        bitacoraScheduler.Add(logscheduler);
                        //Agregando a la bitacora para emailing
                        await _repository.AddAsync<BitacoraScheduler>(bitacoraScheduler);
                        backupDirectoryBase = AssemblyHelper.GetSpecifiedDirectory() + "\\" + "Backups" + ResourceOrigin;
                        if (Directory.Exists(backupDirectoryBase))
                        {
                            Directory.Delete(backupDirectoryBase, true);
                        }

                        stopWatch.Stop();
                        trackingActionMeasurements.EllapsedTime = (float)stopWatch.ElapsedMilliseconds;
                        trackingAction.Timestamp = DateTime.Now;
                        trackingAction.Success = false;
                        trackingAction.Comments = msg;

                        /* Manejo de información TrackerUtil a ApplicationInsights */ 
                        _trackingUtil.TrackEvent(trackingAction, trackingActionMeasurements, false);
                    }
                    catch(Exception exc)
                    {
                        /* Log final en caso de que falle procesamiento de errores */
                        await _trackingUtil.WriteAsync(new Tracking(TrackingType.ERROR, "Excepción no administada: " + exc.Message, ex.StackTrace));
                        // Last resort: the event reports failure with the secondary exception's
                        // message, while the file log receives the original exception's stack
                        // trace. No BitacoraScheduler record is written, and the folder is not
                        // cleared here.
                        stopWatch.Stop();
                        trackingActionMeasurements.EllapsedTime = (float)stopWatch.ElapsedMilliseconds;
                        trackingAction.Timestamp = DateTime.Now;
                        trackingAction.Success = false;
                        trackingAction.Comments = "Excepción no administada: " + exc.Message;
                        _trackingUtil.TrackEvent(trackingAction, trackingActionMeasurements, false);
                    }

                }
            }
        }

        /// <summary>
        /// Older form of the interface loop with the generate and encrypt steps written inline. It
        /// differs from BackupV2InterfacesAsync in several ways: the working folder is not cleared
        /// before each interface, and company details are read once with no relaxed retry.
        /// Component-backup errors are not collected, and the zip tuples are declared outside the
        /// loop. Per-interface failures are still recorded and tracked without stopping the loop.
        /// </summary>
        public async Task BackupInterfacesAsync(List<InterfaceSchema> interfaces, List<SchedulerDate> schedulers)
        {            
            //Generar backups     
            //Encriptar el archivo generado         
            string ResourceOrigin = "Service";
            int companies = 0;            
            (string, string, string, string, string) zippedResults = (string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
            
            (string, string, string, string) zippedResultsFinal = (string.Empty, string.Empty, string.Empty, string.Empty);
            Console.WriteLine("GUID");
         
            foreach (var _interface in interfaces)
            {

                var stopWatch = Stopwatch.StartNew();
                var trackingAction = new TrackingAction()  // This class collects as custom property, as part of the body below
                {
                    Action = "Save Company Backup",
                    User = _token.GetUsername(),
                    UserNameId = _token.GetUserNameId(),
                    Success = true
                };
                var trackingActionMeasurements = new TrackingActionMeasurements(); // This class collects as custom measurements event, as part of the metrics below
                // Fills the company fields of the tracking event. Lookup failures, such as an
                // empty match list, are swallowed, and those fields stay null.
                try {
                    /* Revisar primero si existen _interfaces para revisar si solo se pidio generar un respaldo*/
                    if (schedulers.Count() == 1)
                    {
                        trackingAction.CompanyName = schedulers[0].Name;
                        trackingAction.CompanyProduct = schedulers[0].ProductName;
                        trackingAction.CompanyAlias = schedulers[0].Alias;
                    }
                    else
                    {
                        /* Se genera más de un respaldo */ 
                        List<SchedulerDate> checkList = new List<SchedulerDate>();

                        checkList = schedulers.Where(x => x.Alias == _interface.companyAlias
                         && x.ProductName.Contains(_interface.productName)).ToList();
                        if (_interface.productName.Contains("Fact") && checkList.Count() == 0)
                        {
                            checkList = schedulers.Where(x => x.Name == _interface.companyAlias && x.ProductName.Contains(_interface.productName)).ToList();
                        }
                        else if (_interface.productName.Contains("Admin") && checkList.Count() == 0)
                        {
                            checkList = schedulers.Where(x => x.Name == _interface.companyAlias && x.ProductName.Contains(_interface.productName)).ToList();
                        }
                        trackingAction.CompanyName = checkList[0].Name;
                        trackingAction.CompanyProduct = checkList[0].ProductName;
                        trackingAction.CompanyAlias = checkList[0].Alias;
                    }

                    
                }
                catch
                {
                    /* error de info _interface en logs */
                    /* Silently fails */
                }
                try {
                    // Details are rebuilt from scratch for each interface, so nothing from a
                    // previous interface or caller survives.
                    _interface.CompanyDetails = new CompanyDetails();
                    _interface.CompanyDetails.ContaCompanyDetailsList = new List<ContaCompanyDetail>();
                    _interface.CompanyDetails.NominaCompanyDetailslist = new List<NominaCompanyDetail>();
                    _interface.CompanyDetails.PremiumCompanyDetailsList = new List<PremiumCompanyDetail>();
                    _interface.CompanyDetails.FacturaCompanyDetailsList = new List<FacturaCompanyDetail>();
                    _interface.CompanyDetails.AdminPAQCompanyDetailsList = new List<AdminPAQCompanyDetail>();
                    // One timestamp per interface; every company of the interface shares it in its
                    // file names.
                    string dateTime = ExtensionClass.GetDateTime();
                    string RFC = string.Empty;
                    
                    foreach (var product in _interface.ProductsList)
                    {
                        companies += product.Companies.Count;
                        if (product.Companies.Count > 0)
                        {
                            /* Solamente genera de las empresas en Generate Backup */ 
                            IEnumerable<Company> companiesqry = product.Companies.Where(s => s.GenerateBackup == true);
                            /* Se obtiene el RFC en el primer nivel (producto) para por defecto utilizarlo*/
                            var serialsqry = companiesqry.Select(p => p.RFC).ToList();
                            var aliasqry = companiesqry.Select(a => a.Alias).ToList();
                            // A product with companies but none flagged is skipped, as in
                            // GenerateInterfaceBackups.
                            if (serialsqry.Count == 0)
                            {
                                continue;
                            }
                            RFC = serialsqry[0];

                            /* Creando instancia SQLUtil */
                            var sqlUtil = SQLUtil.CreateInstance(product.ID.ToString());
                            //Se guardan los detalles de la compañía
                            if (product.Name.ToLower().Contains("factura"))
                            {
                                // For these products the company Name, not the Alias, identifies
                                // the data read from DirectoryBase.
                                var aliasnameqry = companiesqry.Select(a => a.Name).ToList();
                                Facturacion factura = new Facturacion();
                                FacturaCompanyDetail detalleFactura = await factura.GetCompanyDetailsAsync(companiesqry.First().DirectoryBase,aliasnameqry[0],false);
                                _interface.CompanyDetails.FacturaCompanyDetailsList.Add(detalleFactura);
                            }
                            else if (product.Name.ToLower().Contains("adminpaq"))
                            {
                                AdminPAQ adminPAQ = new AdminPAQ();
                                AdminPAQCompanyDetail detailadmin = await adminPAQ.GetCompanyDetailsAsync(companiesqry.First().DirectoryBase, companiesqry.First().Name, false);
                                _interface.CompanyDetails.AdminPAQCompanyDetailsList.Add(detailadmin);
                            }
                            else
                            {
                                List<Company> companiesLstDB = await sqlUtil.GetCompaniesDetailsAsync(companiesqry.ToList(), product.Server, product.Instance, product.User, product.Password,product.Name);
                                foreach (var item in companiesLstDB)
                                {
                                    // Trim throws on a null GUIDDSL, which ends this interface
                                    // through the outer catch.
                                    item.GUIDDSL = item.GUIDDSL.Trim();
                                    if (item.GUIDDSL == "")
                                    {
                                        System.Console.WriteLine("Asignacion GUID generico");
                                        Guid idU = new Guid("00000000-0000-0000-0000-000000000000");
                                    }
                                    else
                                    {
                                        // new Guid throws FormatException when GUIDDSL is not in a
                                        // GUID format, which also ends this interface through the
                                        // outer catch.
                                        Guid idU = new Guid(item.GUIDDSL);
                                    }
                                    if (product.Name.Contains("Contabilidad") && item.GenerateBackup)
                                    {
                                        _interface.CompanyDetails.ContaCompanyDetailsList.Add(
                                            item.ContaCompanyDtl
                                        );
                                    }
                                    if (product.Name.Contains("Nóminas") && item.GenerateBackup)
                                    {
                                        _interface.CompanyDetails.NominaCompanyDetailslist.Add(
                                            item.NominaCompanyDtl
                                        );
                                    }

                                    if (product.Name.Contains("Comercial") && item.GenerateBackup)
                                    {
                                        _interface.CompanyDetails.PremiumCompanyDetailsList.Add(
                                            item.PremiumCompanyDtl
                                        );
                                    }


                                }


                            }

                            //Creando respaldos
                            try
                            {
                                /* Generando respaldos en formato modificado por ADD. */ 
                                foreach (var company in product.Companies)
                                {
                                    /* Solo en caso en La propiedad GenerateBackup -> true */ 
                                    if (company.GenerateBackup == true)
                                    {
                                        // Accumulated across every flagged company of every
                                        // product in this interface; zeroed only after the success
                                        // event.
                                        trackingActionMeasurements.CalculatedSize += ((company.SizeCompanyDB ?? company.SizeADDDB ?? 0) / 1024);
                                        /* Se optiene un despues de la creación del backup */ 
                                        zippedResults = await BackupProductCompanyV2(sqlUtil, product, company, dateTime, RFC, ResourceOrigin);
  
                                        // Same per-company sequence as GenerateInterfaceBackups:
                                        // an optional component backup with version stamping, then
                                        // zipping.
                                        try
                                        {
                                            company.GUIDDSL = company.GUIDDSL.Replace(" ", string.Empty);
                                            if (!string.IsNullOrEmpty(company.GUIDDSL))
                                            {
                                                var files = await BackupComponentsV2(product, company, sqlUtil.ProductName, dateTime, zippedResults.Item5.ToString(), ResourceOrigin);
                                                var addversion = ExtensionClass.GetADDVersion(files.Item1, files.Item2);
                                                if(product.Name.Contains("Contabilidad"))
                                                {
                                                    var item = _interface.CompanyDetails.ContaCompanyDetailsList.FirstOrDefault();
                                                    if(item != null)
                                                    {
                                                        _interface.CompanyDetails.ContaCompanyDetailsList.Remove(item);
                                                        item.VersionSQLADD = addversion;
                                                        _interface.CompanyDetails.ContaCompanyDetailsList.Add(item);
                                                    }                                                    
                                                } else if (product.Name.Contains("Nóminas"))
                                                {
                                                    var item = _interface.CompanyDetails.NominaCompanyDetailslist.FirstOrDefault();
                                                    if (item != null)
                                                    {                                                        
                                                        _interface.CompanyDetails.NominaCompanyDetailslist.Remove(item);
                                                        item.VersionSQLADD = addversion;
                                                        _interface.CompanyDetails.NominaCompanyDetailslist.Add(item);
                                                    }
                                                }
                                                else if (product.Name.Contains("Comercial"))
                                                {
                                                    var item = _interface.CompanyDetails.PremiumCompanyDetailsList.FirstOrDefault();
                                                    if (item != null)
                                                    {
                                                        _interface.CompanyDetails.PremiumCompanyDetailsList.Remove(item);
                                                        item.VersionSQLADD = addversion;
                                                        _interface.CompanyDetails.PremiumCompanyDetailsList.Add(item);
                                                    }
                                                }
                                                
                                            }

                                        }
                                        catch (Exception)
                                        {
                                            // A component-backup failure still zips the SQL
                                            // backup, but unlike GenerateInterfaceBackups the
                                            // error message is not kept anywhere.
                                            if (product.Name.ToLower().Contains("factura"))
                                            {
                                                string productname = "Factura Electrónica";
                                                zippedResultsFinal = await SetToaFileFEAsync(product, zippedResults.Item5, dateTime, productname, company.Name, RFC, ResourceOrigin);

                                            }
                                            else if (product.Name.ToLower().Contains("adminpaq"))
                                            {
                                                string productname = "AdminPAQ";
                                                zippedResultsFinal = await SetToaFileFEAsync(product, zippedResults.Item5, dateTime, productname, company.Name, RFC, ResourceOrigin);

                                            }else
                                            {
                                                zippedResultsFinal = await SetToaFileAsync(product, zippedResults.Item5, dateTime, sqlUtil.ProductName, company.Alias, RFC, ResourceOrigin);
                                            }
                                            continue;
                                        }

                                        if (product.Name.ToLower().Contains("factura"))
                                        {
                                            string productname = "Factura Electrónica";
                                            zippedResultsFinal = await SetToaFileFEAsync(product, zippedResults.Item5, dateTime, productname, company.Name, RFC, ResourceOrigin);

                                        }
                                        else if (product.Name.ToLower().Contains("adminpaq"))
                                        {
                                            string productname = "AdminPAQ";
                                            zippedResultsFinal = await SetToaFileFEAsync(product, zippedResults.Item5, dateTime, productname, company.Name, RFC, ResourceOrigin);

                                        }
                                        else
                                        {
                                            zippedResultsFinal = await SetToaFileAsync(product, zippedResults.Item5, dateTime, sqlUtil.ProductName, company.Alias, RFC, ResourceOrigin);
                                        }
                                    }

                                }

                                
                            }
                            catch (Exception ex)
                            {
                                throw ex;
                            }

                        }

                    }
                    // Encrypts whichever zip tuple was produced last and uploads it with the
                    // compressed details, then records success.
                    try
                    {
                        /* Encriptar información */
                        var res = ("", "", "");
                        if (_interface.productName.ToLower().Contains("factura") || _interface.productName.ToLower().Contains("adminpaq"))
                        {
                            res = await Task.Run(() =>
                            {
                                return CryptoUtility.EncryptInterfaceFE(zippedResultsFinal, dateTime, RFC, _interface.companyAlias,ResourceOrigin);
                            });
                        }
                        else
                        {
                            res = await Task.Run(() =>
                            {
                                return CryptoUtility.EncryptInterface(zippedResultsFinal, dateTime, RFC, _interface.companyAlias, ResourceOrigin);
                            });
                        }
                        // Returns the compressed details string, with the largest entries removed
                        // when it exceeds the size limit in PrepareCompanyDetails.
                        var companyData = PrepareCompanyDetails(_interface.CompanyDetails, 0);

                        /* Agregando datos a trackingAction */
                        trackingAction.Detail = res.Item3;
                        trackingActionMeasurements.FileSize = GetFileSize(res.Item2);
                        await _awsManger.UploadFileAsync(res.Item2, res.Item3, _interface.productName, RSAEncryptionPadding.Pkcs1.ToString(), res.Item1, companyData,"Service");

                        await _repository.GetAllAsync<SchedulerDate>();
                        
                        List<BitacoraScheduler> bitacoraScheduler = new List<BitacoraScheduler>();
                        BitacoraScheduler logscheduler = new BitacoraScheduler();
                        // With a single scheduler the record always describes that scheduler;
                        // otherwise the first scheduler matching the interface by alias, or by
                        // name for "Fact"/"Admin" products, is used, and checkList[0] throws when
                        // none matches.
                        if (schedulers.Count() == 1)
                        {
                            logscheduler.ID = Guid.NewGuid();
                            logscheduler.ProductName = schedulers[0].ProductName;
                            logscheduler.Alias = schedulers[0].Alias;
                            logscheduler.RFC = schedulers[0].RFC;
                            logscheduler.GUIDDSL = schedulers[0].GUID.ToString();
                            logscheduler.Date = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
                            logscheduler.File = res.Item3;
                            logscheduler.Comment = "Se generó el respaldo con éxito.";
                            bitacoraScheduler.Add(logscheduler);
                        }
                        else
                        {
                            List<SchedulerDate> checkList = new List<SchedulerDate>();

                            checkList = schedulers.Where(x => x.Alias == _interface.companyAlias
                             && x.ProductName.Contains(_interface.productName)).ToList();
                            if (_interface.productName.Contains("Fact") && checkList.Count() == 0)
                            {
                                checkList = schedulers.Where(x => x.Name == _interface.companyAlias
                                && x.ProductName.Contains(_interface.productName)).ToList();
                            }
                            else if (_interface.productName.Contains("Admin") && checkList.Count() == 0)
                            {
                                checkList = schedulers.Where(x => x.Name == _interface.companyAlias
                                && x.ProductName.Contains(_interface.productName)).ToList();
                            }
                            logscheduler.ID = Guid.NewGuid();
                            logscheduler.ProductName = checkList[0].ProductName;
                            logscheduler.Alias = checkList[0].Alias;
                            logscheduler.RFC = checkList[0].RFC;
                            logscheduler.GUIDDSL = checkList[0].GUID.ToString();
                            logscheduler.Date = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
                            logscheduler.File = res.Item3;
                            logscheduler.Comment = "Se generó el respaldo con éxito.";
                            bitacoraScheduler.Add(logscheduler);
                        }
                                           
                        //Agregando a la bitacora para emailing
                        await _repository.AddAsync<BitacoraScheduler>(bitacoraScheduler);
                        var backupDirectoryBase = AssemblyHelper.GetSpecifiedDirectory() + "\\" + "Backups" + ResourceOrigin;
                        if (Directory.Exists(backupDirectoryBase))
                        {
                            Directory.Delete(backupDirectoryBase, true);
                        }

                        stopWatch.Stop();
                        trackingActionMeasurements.EllapsedTime = (float)stopWatch.ElapsedMilliseconds;
                        trackingAction.Timestamp = DateTime.Now;
                        _trackingUtil.TrackEvent(trackingAction, trackingActionMeasurements, false);
                        trackingActionMeasurements.CalculatedSize = decimal.Zero;
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
                catch (Exception ex) {
                    try
                    {
                        await _trackingUtil.WriteAsync(new Tracking(TrackingType.ERROR, ex.Message, ex.ToString()));
                        _trackingUtil.TrackException(ex);

                        List<BitacoraScheduler> bitacoraScheduler = new List<BitacoraScheduler>();
                        BitacoraScheduler logscheduler = new BitacoraScheduler();
                        List<SchedulerDate> checkList = new List<SchedulerDate>();

                        checkList = schedulers.Where(x => x.Alias == _interface.companyAlias
                         && x.ProductName.Contains(_interface.productName)).ToList();
                        if (_interface.productName.Contains("Fact") && checkList.Count() == 0)
                        {
                            checkList = schedulers.Where(x => x.Name == _interface.companyAlias
                            && x.ProductName.Contains(_interface.productName)).ToList();
                        }
                        else if (_interface.productName.Contains("Admin") && checkList.Count() == 0)
                        {
                            checkList = schedulers.Where(x => x.Name == _interface.companyAlias
                            && x.ProductName.Contains(_interface.productName)).ToList();
                        }

                        string msg = string.Empty;
                        if (ex.Message.Contains("No tiene espacio"))
                        {
                            msg = ex.Message;
                        }
                        else
                        {
                            msg = "Ocurrió un error en la generación de este respaldo, por favor agenda nuevamente.";
                        }    

                        logscheduler.ID = Guid.NewGuid();
                        logscheduler.ProductName = checkList[0].ProductName;
                        logscheduler.Alias = checkList[0].Alias;
                        logscheduler.RFC = checkList[0].RFC;
                        logscheduler.GUIDDSL = checkList[0].GUID.ToString();
                        logscheduler.Date = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
                        logscheduler.File = "";
                        logscheduler.Comment = msg;
                        bitacoraScheduler.Add(logscheduler);
                        await _repository.AddAsync<BitacoraScheduler>(bitacoraScheduler);

                        var backupDirectoryBase = AssemblyHelper.GetSpecifiedDirectory() + "\\" + "Backups" + ResourceOrigin;
                        if (Directory.Exists(backupDirectoryBase))
                        {
                            Directory.Delete(backupDirectoryBase, true);
                        }
                        stopWatch.Stop();
                        trackingActionMeasurements.EllapsedTime = (float)stopWatch.ElapsedMilliseconds;
                        trackingAction.Timestamp = DateTime.Now;
                        trackingAction.Success = false;
                        trackingAction.Comments = msg;
                        _trackingUtil.TrackEvent(trackingAction, trackingActionMeasurements, false);
                    }
                    catch(Exception exc)
                    {
                        // Last resort: only a log line and a failed tracking event are written; no
                        // record is stored and the working folder is left in place.
                        await _trackingUtil.WriteAsync(new Tracking(TrackingType.ERROR, "Excepción no administada: " + exc.Message, ex.StackTrace));
                        stopWatch.Stop();
                        trackingActionMeasurements.EllapsedTime = (float)stopWatch.ElapsedMilliseconds;
                        trackingAction.Timestamp = DateTime.Now;
                        trackingAction.Success = false;
                        trackingAction.Comments = "Excepción no administada: " + exc.Message;
                        _trackingUtil.TrackEvent(trackingAction, trackingActionMeasurements, false);
                    }

                }
            }    
        }


        /// <summary>
        /// Encrypts the zipped content under the Zipped folder (Item3) into an Encrypted subfolder
        /// and protects the random password with CryptoUtility.EncryptPasswordPK using PKCS#1
        /// padding. It returns (protected password, encrypted file path, file name), the same shape
        /// the CryptoUtility methods return to the entry points. The time taken and the success
        /// flag are always traced.
        /// </summary>
        private (string, string, string) EncryptInterface((string, string, string, string) zippedResult, string dateTime)
        {
            var stopWatch = Stopwatch.StartNew();
            bool success = false;
            string publicK = string.Empty;
            string encryptScheme = string.Empty;
            var encryptionPath = zippedResult.Item4;
            string fileName = string.Empty;

            try
            {
                // A fresh password is generated for every call, so no two packages share a file
                // key.
                var password = CryptoUtility.GeneratePassword(20, 8);
                string key = Path.Combine(zippedResult.Item3, "Encrypted");
                // Example: encryption path ...\Zipped\ABC123<dateTime> gives file name
                // ABC123<dateTime>, and the result path is
                // ...\Zipped\Encrypted\ABC123<dateTime>.zip.
                fileName = encryptionPath.Split('\\').Last();
                if (!Directory.Exists(key))
                {
                    Directory.CreateDirectory(key);
                }

                // Encoding.Unicode gives UTF-16 little-endian bytes. The same bytes go
                // Base64-encoded to EncryptFiles and raw to the public-key step, so the file key
                // and the protected value come from one password.
                var passwordbytes = Encoding.Unicode.GetBytes(password);
                CryptoUtility.EncryptFiles(key, encryptionPath, fileName, Convert.ToBase64String(passwordbytes), dateTime);
                encryptScheme = CryptoUtility.EncryptPasswordPK(RSAEncryptionPadding.Pkcs1, passwordbytes);
                publicK = key + "\\" + fileName + ".zip";
                success = true;
            }
            catch (Exception ex)
            {
                _trackingUtil.TrackException(ex);
                throw ex;
            }
            finally
            {
                // The trace is written on both success and failure, with the elapsed seconds as a
                // decimal string.
                stopWatch.Stop();
                var props = new Dictionary<string, string>();
                props.Add("Success", success.ToString());
                props.Add("Ellapsed Time", stopWatch.Elapsed.TotalSeconds.ToString());
                _trackingUtil.TrackTrace(ExtensionClass.GetMethodName("EncryptInterface"), SeverityLevel.Information, props);
            }

            return (encryptScheme, publicK, fileName + ".zip");
        }

        /// <summary>
        /// Creates a new SQLUtil instead of using SQLUtil.CreateInstance, runs the backup script
        /// for a general database, and returns (script result, dataBaseName + dateTime).
        /// </summary>
        public async Task<(string, string)> ExecuteBackupScriptAsyncDBGeneral(string dataBaseName, string productName, string dateTime, string Server, string Instance, string User, string Password, string Name, string ResourceOrigin)
        {
            var sqlUtil = new SQLUtil();
            var backupResult = await sqlUtil.ExecuteBackupScriptAsyncDBGeneral(dataBaseName, productName, dateTime, Server, Instance, User, Password, Name, ResourceOrigin);
            return (backupResult, dataBaseName + dateTime);
        }

        /// <summary>
        /// Sends the backups report through the "MyTemplateBackupsReport" template with the given
        /// header, text and table.
        /// </summary>
        public async Task SendEmailAlerts(string emailDestination, string header, string text, string dataTable)
        {
            await _awsManger.SendEmailAlerts(emailDestination, header, text, dataTable, "MyTemplateBackupsReport");
        }
        /// <summary>
        /// Sends the test template to one address with empty header, text and table.
        /// </summary>
        public async Task SendEmailTest(string emailDestination)
        {
            await _awsManger.SendEmailAlerts(emailDestination, string.Empty, string.Empty, string.Empty, "MyTemplateEmailTest");
        }


        /// <summary>
        /// Serializes the company details to JSON, logs its size and full text, and returns the
        /// JSON after the Compress extension. For a null argument, JsonConvert.SerializeObject
        /// yields the text "null", so jsonString is never null here.
        /// </summary>
        private string PrepareJsonCompressCompanyDetails(CompanyDetails companyDetails)
        {
            string jsonString = JsonConvert.SerializeObject(companyDetails);
            try
            {
                IDictionary<string, string> details = new Dictionary<string, string>();
                if (!String.IsNullOrEmpty(jsonString))
                {
                    details.Add("Validation", "Metadata");
                    details.Add("Type", "OriginalData");
                    // Size is the JSON length in characters, not in bytes.
                    details.Add("Size", jsonString.Length.ToString());
                    details.Add("Full text", jsonString);
                }
                else
                {
                    details.Add("Validation", "Metadata");
                    details.Add("Type", "OriginalData");
                    details.Add("Size", "0");
                    details.Add("Full text", jsonString);
                }
                string message = JsonConvert.SerializeObject(details);
                // The metadata, including the full JSON, goes to the static TrackingUtil.WriteLog
                // rather than the injected tracker; logging failures are ignored so they cannot
                // block the upload.
                Backup.Core.Utils.TrackingUtil.WriteLog(new Tracking(TrackingType.ERROR, string.Format("Values: {0}", message), string.Empty));
            }
            catch
            {
                //Silently fails
            }
            var jsonCompressed = jsonString.Compress();
            return jsonCompressed;
        }

        /// <summary>
        /// Removes the first entry whose serialized JSON length is at least maxSize and reports
        /// whether anything was removed. PrepareCompanyDetails passes the largest length over all
        /// lists, so only an entry that long in this list can match.
        /// </summary>
        private bool RemoveFirstCompanyDataBySize<T>(List<T> companyDetails, int maxSize)
        {
            bool result = false;
            // Activator.CreateInstance requires T to have a public parameterless constructor. The
            // instance is only a placeholder and is discarded unless a match replaces it.
            T toRemove = (T)Activator.CreateInstance(typeof(T));
            bool fit = false;
            if (companyDetails != null)
            {
                foreach (T data in companyDetails as List<T>)
                {
                    // The comparison is >=, so an entry exactly as long as maxSize, which is the
                    // largest entry itself, is the one removed.
                    if (JsonConvert.SerializeObject(data).Length >= maxSize)
                    {
                        toRemove = data;
                        fit = true;
                        break;
                    }
                }
            }

            if (fit)
            {
                // List.Remove deletes the first element equal to toRemove, which is the element
                // found above unless T defines value equality.
                companyDetails.Remove(toRemove);
                result = true;
                try
                {
                    string message = "Removed company: " + JsonConvert.SerializeObject(toRemove);
                    _trackingUtil.WriteAsync(new Tracking(TrackingType.INFORMATION, message, string.Empty));
                    IDictionary<string, string> props = new Dictionary<string, string>();
                    props.Add("Company detail removed", message);
                    _trackingUtil.TrackTrace(ExtensionClass.GetMethodName("RemoveFirstCompanyDataBySize"), SeverityLevel.Information, props);
                }
                catch
                {
                    //Silently fails
                }
            }

            return result;
        }

        /// <summary>
        /// Returns (entry count, longest serialized JSON length) for one list; a null list gives
        /// (0, 0).
        /// </summary>
        private (int, int) ObtainCompanyData<T>(List<T> companyDetails)
        {
            int count = 0;
            int sizeBiggerCompany = 0;
            if (companyDetails != null)
            {
                foreach (T data in companyDetails as List<T>)
                {
                    int serializeLenght = JsonConvert.SerializeObject(data).Length;
                    if (serializeLenght > sizeBiggerCompany)
                    {
                        sizeBiggerCompany = serializeLenght;
                    }
                    count++;
                }
            }

            return (count, sizeBiggerCompany);
        }

        /// <summary>
        /// Builds the compressed details string and shrinks it recursively while it exceeds 1612
        /// characters. Each round removes the largest single entry across all lists and tries
        /// again, up to 50 rounds. It stops early when at most one entry is left and then returns
        /// the oversized string as it is. Every round logs its input and output metadata.
        /// </summary>
        private string PrepareCompanyDetails(CompanyDetails companyDetails, int tryNumber = 0)
        {
            string jsonBase64Compress = PrepareJsonCompressCompanyDetails(companyDetails);
            try
            {
                IDictionary<string, string> details = new Dictionary<string, string>();
                if (!String.IsNullOrEmpty(jsonBase64Compress))
                {
                    details.Add("Validation", "Metadata");
                    details.Add("Type", "Entry");
                    details.Add("Number", tryNumber.ToString());
                    details.Add("Size", jsonBase64Compress.Length.ToString());
                    details.Add("Full text", jsonBase64Compress);
                }
                else
                {
                    details.Add("Validation", "Metadata");
                    details.Add("Type", "Entry");
                    details.Add("Number", tryNumber.ToString());
                    details.Add("Size", "0");
                    details.Add("Full text", jsonBase64Compress);
                }
                string message = JsonConvert.SerializeObject(details);
                Backup.Core.Utils.TrackingUtil.WriteLog(new Tracking(TrackingType.ERROR, string.Format("Values: {0}", message), string.Empty));
            }
            catch
            {
                //Silently fails
            }

            // Limits: more than 1612 characters after compression and fewer than 50 rounds so far.
            // A null result would skip trimming altogether.
            if (jsonBase64Compress != null && jsonBase64Compress.Length > 1612 && tryNumber < 50)
            {
                int count = 0;
                int sizeBiggerCompany = 0;
                int ballastSize = 0;
                int maxValue = 0;
                (int, int) result = ObtainCompanyData(companyDetails.ContaCompanyDetailsList);
                ballastSize = result.Item1;
                sizeBiggerCompany = result.Item2;
                count += ballastSize;
                maxValue = maxValue > sizeBiggerCompany ? maxValue : sizeBiggerCompany;
                result = ObtainCompanyData(companyDetails.PremiumCompanyDetailsList);
                ballastSize = result.Item1;
                sizeBiggerCompany = result.Item2;
                count += ballastSize;
                maxValue = maxValue > sizeBiggerCompany ? maxValue : sizeBiggerCompany;
                result = ObtainCompanyData(companyDetails.NominaCompanyDetailslist);
                ballastSize = result.Item1;
                sizeBiggerCompany = result.Item2;
                count += ballastSize;
                maxValue = maxValue > sizeBiggerCompany ? maxValue : sizeBiggerCompany;
                result = ObtainCompanyData(companyDetails.FacturaCompanyDetailsList);
                ballastSize = result.Item1;
                sizeBiggerCompany = result.Item2;
                count += ballastSize;
                maxValue = maxValue > sizeBiggerCompany ? maxValue : sizeBiggerCompany;
                result = ObtainCompanyData(companyDetails.AdminPAQCompanyDetailsList);
                ballastSize = result.Item1;
                sizeBiggerCompany = result.Item2;
                count += ballastSize;
                maxValue = maxValue > sizeBiggerCompany ? maxValue : sizeBiggerCompany;
                result = ObtainCompanyData(companyDetails.BDGeneralesDetailList);
                ballastSize = result.Item1;
                sizeBiggerCompany = result.Item2;
                count += ballastSize;
                maxValue = maxValue > sizeBiggerCompany ? maxValue : sizeBiggerCompany;
                // With a single entry left nothing is removed, because trimming would leave no
                // details; the oversized string goes out as it is.
                if (count > 1)
                {
                    // Lists are tried in the order AdminPAQ, Factura, Nomina, Premium, BDGenerales
                    // and Conta, and the && chain stops at the first successful removal. Example:
                    // Conta [800], Nomina [1200, 500] gives maxValue 1200; AdminPAQ and Factura
                    // are empty, so the 1200-long Nomina entry is removed.
                    if (!RemoveFirstCompanyDataBySize(companyDetails.AdminPAQCompanyDetailsList, maxValue) &&
                        !RemoveFirstCompanyDataBySize(companyDetails.FacturaCompanyDetailsList, maxValue) &&
                    !RemoveFirstCompanyDataBySize(companyDetails.NominaCompanyDetailslist, maxValue) &&
                    !RemoveFirstCompanyDataBySize(companyDetails.PremiumCompanyDetailsList, maxValue) &&
                    !RemoveFirstCompanyDataBySize(companyDetails.BDGeneralesDetailList, maxValue))
                    {
                        RemoveFirstCompanyDataBySize(companyDetails.ContaCompanyDetailsList, maxValue);
                    }
                    // The recursion recompresses the reduced details and its result replaces this
                    // round's string; tryNumber increases by one per round, bounding the depth at
                    // 50.
                    jsonBase64Compress = PrepareCompanyDetails(companyDetails, ++tryNumber);
                }
            }
            // Output metadata is logged at every recursion level, so a trimmed result appears once
            // per round in the log.
            try
            {
                IDictionary<string, string> details = new Dictionary<string, string>();
                if (!String.IsNullOrEmpty(jsonBase64Compress))
                {
                    details.Add("Validation", "Metadata");
                    details.Add("Type", "Output");
                    details.Add("Number", tryNumber.ToString());
                    details.Add("Size", jsonBase64Compress.Length.ToString());
                    details.Add("Full text", jsonBase64Compress);
                }
                else
                {
                    details.Add("Validation", "Metadata");
                    details.Add("Type", "Output");
                    details.Add("Number", tryNumber.ToString());
                    details.Add("Size", "0");
                    details.Add("Full text", jsonBase64Compress);
                }
                string message = JsonConvert.SerializeObject(details);
                Backup.Core.Utils.TrackingUtil.WriteLog(new Tracking(TrackingType.ERROR, string.Format("Values: {0}", message), string.Empty));
            }
            catch
            {
                //Silently fails
            }

            return jsonBase64Compress;
        }
    }
}
