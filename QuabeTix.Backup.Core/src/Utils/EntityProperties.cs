using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.IO;
using QuabeTix.Backup.Core;
using System.Threading;
using Microsoft.ApplicationInsights.DataContracts;
using QuabeTix.Backup.Schema;
using System.Diagnostics;
using Newtonsoft.Json;
using Microsoft.Extensions.Configuration;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.WindowsServer.TelemetryChannel;
using System.Reflection;
using System.Text.RegularExpressions;

namespace QuabeTix.Backup.Core.Utils
{
    public static class Telemetry
    {
        /// <summary>
        /// Si el registro de telemetria ser encuentra activo o no
        /// </summary>
        public static bool Enabled { get; set; } = true;

        /// <summary>
        /// Telemetry Key Instrumentation Key en archivo Settings
        /// </summary>
        private static string geturl = (string.IsNullOrEmpty(SettingsUtil.Configuration["ApplicationInsights:InstrumentationKey"])) ? SettingsUtil.ConfigurationInstall["ApplicationInsights:InstrumentationKey"].Trim() : SettingsUtil.Configuration["ApplicationInsights:InstrumentationKey"].Trim();
        private static string TelemetryKey = CryptoUtility.DecryptRijndael(geturl, "");

        private static TelemetryClient _telemetry = GetAppInsightsClient();
        
        /// <summary>
        /// Telemetry Object
        /// </summary>
        private static TelemetryClient GetAppInsightsClient()
        {
            TelemetryConfiguration tconfig = new TelemetryConfiguration();
            tconfig.InstrumentationKey = TelemetryKey;
            tconfig.TelemetryChannel = new ServerTelemetryChannel();
            tconfig.TelemetryChannel.DeveloperMode = System.Diagnostics.Debugger.IsAttached;

            return new TelemetryClient(tconfig)
            {
                Context = {
                Component = { Version = Assembly.GetEntryAssembly().GetName().Version.ToString() },
                    Session = { Id = Guid.NewGuid().ToString() },
                    User = { Id = (Environment.UserName + Environment.MachineName).GetHashCode().ToString() },
                    Device =
                    {
                        OperatingSystem = Environment.OSVersion.ToString(),
                        Type = Environment.Is64BitOperatingSystem.ToString()
                    }}
            };
        }

        /// <summary>
        /// Asigna el Id usuario en Telemetry
        /// </summary>
        /// <param name="user"></param>
        public static void SetUser(string user)
        {
            _telemetry.Context.User.AuthenticatedUserId = user;
        }

        /// <summary>
        /// Registra el Evento indicado con el Telemetry
        /// </summary>
        /// <param name="telemetryEvent"></param>
        public static void TrackEvent(EventTelemetry telemetryEvent)
        {
            try
            {
                if (telemetryEvent != null && Enabled)
                {
                    _telemetry.TrackEvent(telemetryEvent);
                    Flush();
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Registra una metrica con el Telemetry
        /// </summary>
        /// <param name="metricTelemetry"></param>
        public static void TrackMetric(MetricTelemetry metricTelemetry)
        {
            try
            {
                if (metricTelemetry != null && Enabled)
                {
                    _telemetry.TrackMetric(metricTelemetry);
                    Flush();
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Registra la Excepcion capturada junto con algunas propiedades en el Telemetry
        /// </summary>
        /// <param name="ex"></param>
        /// <param name="properties"></param>
        public static void TrackException(Exception ex, Dictionary<string, string> properties = null)
        {
            try
            {
                if (ex != null && Enabled)
                {
                    if (properties == null)
                    {
                        _telemetry.TrackException(new ExceptionTelemetry(ex));
                    }
                    else
                    {
                        _telemetry.TrackException(ex, properties);
                    }
                    Flush();
                }
            }
            catch (Exception exc)
            {
            }
        }

        /// <summary>
        /// Registra el Trace Indicado con el Telemetry
        /// </summary>
        /// <param name="trace"></param>
        public static void TrackTrace(TraceTelemetry trace)
        {
            try
            {
                if (trace != null && Enabled)
                {
                    _telemetry.TrackTrace(trace);
                    Flush();
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Registra el Trace Indicado con el Telemetry
        /// </summary>
        /// <param name="message"></param>
        /// <param name="severityLevel"></param>
        /// <param name="Properties"></param>
        public static void TrackTrace(string message, SeverityLevel severityLevel = SeverityLevel.Information, IDictionary<string, string> Properties = null)
        {
            TraceTelemetry trace = new TraceTelemetry();
            trace.Message = message;
            trace.SeverityLevel = severityLevel;
            if (Properties != null && Properties.Count > 0)
            {
                foreach (var item in Properties)
                {
                    trace.Properties[item.Key] = item.Value;
                }
            }
            TrackTrace(trace);
        }
        
        /// <summary>
        /// Registra una dependencia con el Telemetry
        /// </summary>
        /// <param name="dependencyTelemetry"></param>
        public static void TrackDependency(DependencyTelemetry dependencyTelemetry)
        {
            try
            {
                if (dependencyTelemetry != null && Enabled)
                {
                    _telemetry.TrackDependency(dependencyTelemetry);
                    Flush();
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Registra un RequestTelemetry con el Telemetry
        /// </summary>
        /// <param name="requestTelemetry"></param>
        public static void TrackRequest(RequestTelemetry requestTelemetry)
        {
            try
            {
                if (requestTelemetry != null && Enabled)
                {
                    _telemetry.TrackRequest(requestTelemetry);
                    Flush();
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Realiza el flush del Telemetry
        /// </summary>
        internal static void Flush()
        {
            _telemetry.Flush();
        }
    }

    public class TrackingUtil : ITrackingUtil
    {
        private const string SensitiveDataKey = "<sensitive-data-key>";

        private string _system;

        public TrackingUtil()
        {
            var savedir = Path.Combine(AssemblyHelper.GetSpecifiedDirectory(), "Logs");
            if (savedir.Contains("\\App\\Logs") ||
                savedir.Contains("\\CompanyService\\Logs") ||
                savedir.Contains("\\FilesService\\Logs"))
            {
                savedir = savedir.Replace("\\App\\Logs", "\\Logs");
                savedir = savedir.Replace("\\CompanyService\\Logs", "\\Logs");
                savedir = savedir.Replace("\\FilesService\\Logs", "\\Logs");
            }
            if (!Directory.Exists(savedir))
            {
                Directory.CreateDirectory(savedir);
            }
            //Desde la ruta del ensamblado, obtiene el nombre del directorio terminal para identificar en que servicio se realizó la accion
            try
            {
                var directorioAssembly = string.Empty;
                directorioAssembly = AssemblyHelper.GetSpecifiedDirectory();
                _system = "";
                var index = directorioAssembly.LastIndexOf("\\");
                if (index > 0 && index < directorioAssembly.Length)
                {
                    _system = directorioAssembly.Substring(index + 1);
                }
                if (string.IsNullOrEmpty(_system) || _system.Length < 3 || _system == "Respaldos")
                {
                    _system = "Debug";
                }
                switch (_system)
                {
                    case "App":
                        _system = "Proceso Manual";
                        break;
                    case "CompanyService":
                        _system = "Respaldo Programado de Empresa";
                        break;
                    case "FilesService":
                        _system = "Respaldo Programado de Archivos";
                        break;
                }
            }
            catch { }
        }

        /// <summary>
        /// Escribe en el log un mensaje de Tracking Async
        /// Genrated para Backups
        /// </summary>
        /// <param name="tracking"></param>
        /// <returns></returns>
        public async Task WriteAsync(Schema.Tracking tracking)
        {
            await WriteAsync(tracking, "tracking");
        }

        /// <summary>
        /// Escribe en el log un mensaje de Tracking Async
        /// Genrated para Backups
        /// </summary>
        /// <param name="tracking"></param>
        /// <param name="trackingName"></param>
        /// <returns></returns>
        public async Task WriteAsync(Schema.Tracking tracking,string trackingName)
        {
            string serialized = null;
            string path = null;
            try
            {
                Console.WriteLine(tracking.Message);
                path = Path.Combine(AssemblyHelper.GetSpecifiedDirectory(), "Logs", trackingName + ".log");
                if (path.Contains("\\App\\Logs\\" + trackingName + ".log") ||
                path.Contains("\\CompanyService\\Logs\\" + trackingName + ".log") ||
                path.Contains("\\FilesService\\Logs\\" + trackingName + ".log"))
                {
                    path = path.Replace("\\App\\Logs\\" + trackingName + ".log", "\\Logs\\" + trackingName + ".log");
                    path = path.Replace("\\CompanyService\\Logs\\" + trackingName + ".log", "\\Logs\\" + trackingName + "Service.log");
                    path = path.Replace("\\FilesService\\Logs\\" + trackingName + ".log", "\\Logs\\" + trackingName + "FileService.log");
                }
                serialized = JsonConvert.SerializeObject(tracking);
                await File.AppendAllTextAsync(path, "\n" + serialized);
            }
            catch(Exception ex)
            {
                RetrySaveFile(path, serialized);
            }

        }

        /// <summary>
        /// Escribe en el log un mensaje de Tracking Async
        /// Usado para hacer debug en el codigo
        /// </summary>
        /// <param name="tracking"></param>
        /// <returns></returns>
        public static async Task WriteLog(Schema.Tracking tracking)
        {
            await WriteLog(tracking, "tracking");
        }

        /// <summary>
        /// Escribe en el log un mensaje de Tracking Async
        /// Usado para hacer debug en el codigo
        /// </summary>
        /// <param name="tracking"></param>
        /// <returns></returns>
        public static async Task WriteLog(Schema.Tracking tracking, string trackingName)
        {
            string path = null;
            string serialized = null;
            try
            {
               
                path = Path.Combine(AssemblyHelper.GetSpecifiedDirectory(), "Logs", trackingName + ".log");
                if (path.Contains("\\App\\Logs\\" + trackingName + ".log") ||
                path.Contains("\\CompanyService\\Logs\\" + trackingName + ".log") ||
                path.Contains("\\FilesService\\Logs\\" + trackingName + ".log"))
                {
                    path = path.Replace("\\App\\Logs\\" + trackingName + ".log", "\\Logs\\" + trackingName + ".log");
                    path = path.Replace("\\CompanyService\\Logs\\" + trackingName + ".log", "\\Logs\\" + trackingName + "Service.log");
                    path = path.Replace("\\FilesService\\Logs\\" + trackingName + ".log", "\\Logs\\" + trackingName + "Service.log");
                }
                serialized = JsonConvert.SerializeObject(tracking);
                await File.AppendAllTextAsync(path, "\n" + serialized);
            }
            catch
            {
                RetrySaveFile(path, serialized);
            }
        }
        
        /// <summary>
        /// Reintenta agregar el texto al archivo indicado, hasta 5 veces
        /// </summary>
        /// <param name="path"></param>
        /// <param name="text"></param>

        private static void RetrySaveFile(string path, string text)
        {
            if (string.IsNullOrEmpty(path) && string.IsNullOrEmpty(text)) { return; }
            for (int i = 0; i < 5; i++)
            {
                try
                {
                    File.AppendAllText(path, "\n" + text);
                }
                catch
                {
                    Console.WriteLine("RetrySaveFile Error");
                    Thread.Sleep(500);
                    continue;
                }
                break;
            }
        }

        /// <summary>
        /// Escribe en el log un mensaje async del objeto TrackingAction
        /// </summary>
        /// <param name="tracking"></param>
        /// <returns></returns>
        public async Task WriteTrackingActionAsync(Schema.TrackingAction tracking, string trackingName)
        {
            try
            {
                string path = Path.Combine(AssemblyHelper.GetSpecifiedDirectory(), "Binnacle", trackingName + ".log");
                if (path.Contains("\\App\\Binnacle\\" + trackingName + ".log") ||
                    path.Contains("\\CompanyService\\Binnacle\\" + trackingName + ".log") ||
                    path.Contains("\\FilesService\\Binnacle\\" + trackingName + ".log"))
                {
                    path = path.Replace("\\App\\Binnacle\\" + trackingName + ".log", "\\Binnacle\\" + trackingName + ".log");
                    path = path.Replace("\\CompanyService\\Binnacle\\" + trackingName + ".log", "\\Binnacle\\" + trackingName + ".log");
                    path = path.Replace("\\FilesService\\Binnacle\\" + trackingName + ".log", "\\Binnacle\\" + trackingName + ".log");
                }
                var dir = Path.GetDirectoryName(path);
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                if (File.Exists(path))
                {
                    //Si el archivo mayor a 5 MB
                    try
                    {
                        FileInfo file = new FileInfo(path);
                        if (file.Length > 5242880)
                        {
                            string newPath = path.Replace(".log", DateTime.Now.ToString("yyyy-MM-ddTHHmmss") + ".log");
                            File.Move(path, newPath);
                        }
                    }
                    catch (Exception ex) { TrackException(ex); }
                }
                string serialized = JsonConvert.SerializeObject(tracking);
                await File.AppendAllTextAsync(path, "\n" + serialized);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Escribe en el log un mensaje de TrackingAction
        /// </summary>
        /// <param name="tracking"></param>
        public void WriteTrackingAction(Schema.TrackingAction tracking, string trackingName)
        {
            try
            {
                string path = Path.Combine(AssemblyHelper.GetSpecifiedDirectory(), "Binnacle", trackingName + ".log");
                if (path.Contains("\\App\\Binnacle\\" + trackingName + ".log") ||
                    path.Contains("\\CompanyService\\Binnacle\\" + trackingName + ".log") ||
                    path.Contains("\\FilesService\\Binnacle\\" + trackingName + ".log"))
                {
                    path = path.Replace("\\App\\Binnacle\\" + trackingName + ".log", "\\Binnacle\\" + trackingName + ".log");
                    path = path.Replace("\\CompanyService\\Binnacle\\" + trackingName + ".log", "\\Binnacle\\" + trackingName + ".log");
                    path = path.Replace("\\FilesService\\Binnacle\\" + trackingName + ".log", "\\Binnacle\\" + trackingName + ".log");
                }
                var dir = Path.GetDirectoryName(path);
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                if (File.Exists(path))
                {
                    //Si el archivo mayor a 5 MB
                    try
                    {
                        FileInfo file = new FileInfo(path);
                        if (file.Length > 5242880)
                        {
                            string newPath = path.Replace(".log", DateTime.Now.ToString("yyyy-MM-ddTHHmmss") + ".log");
                            File.Move(path, newPath);
                        }
                    }
                    catch (Exception ex) { TrackException(ex); }
                }
                string serialized = JsonConvert.SerializeObject(tracking);
                File.AppendAllText(path, "\n" + serialized);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Lee del log los mensajes de TrackingAction de los ultimos dias indicados
        /// </summary>
        /// <param name="trackingName"></param>
        /// <param name="period"></param>
        public async Task<string> ReadTrackingActionAsync(string trackingName, int period)
        {
            try
            {
                string path = Path.Combine(AssemblyHelper.GetSpecifiedDirectory(), "Binnacle", trackingName + ".log");
                if (path.Contains("\\App\\Binnacle\\" + trackingName + ".log") ||
                    path.Contains("\\CompanyService\\Binnacle\\" + trackingName + ".log") ||
                    path.Contains("\\FilesService\\Binnacle\\" + trackingName + ".log"))
                {
                    path = path.Replace("\\App\\Binnacle\\" + trackingName + ".log", "\\Binnacle\\" + trackingName + ".log");
                    path = path.Replace("\\CompanyService\\Binnacle\\" + trackingName + ".log", "\\Binnacle\\" + trackingName + ".log");
                    path = path.Replace("\\FilesService\\Binnacle\\" + trackingName + ".log", "\\Binnacle\\" + trackingName + ".log");
                }
                var dir = Path.GetDirectoryName(path);
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                var now = DateTime.Now;
                var fechas = new List<string>();
                for (int fechaIndex = 0; fechaIndex < period; fechaIndex++)
                {
                    fechas.Add(now.ToString("yyyy-MM-dd"));
                    now = now.AddDays(-1);
                }
                var minDate = now;
                var direccionSinArchivo = Path.GetDirectoryName(path) + Path.DirectorySeparatorChar;
                var dirIndex = Directory.GetFiles(direccionSinArchivo);
                var dirsSorted = new Dictionary<DateTime, string>();
                foreach(var file in dirIndex)
                {
                    var nombreArchivo = file.Replace(direccionSinArchivo, "");
                    // Only this log and its rotated copies (its name, then a date, then .log).
                    if (Regex.IsMatch(nombreArchivo, "^" + Regex.Escape(trackingName) + "[^\\.]*\\.log$"))
                    {
                        var infoArchivo = new FileInfo(file);
                        if (!dirsSorted.ContainsKey(infoArchivo.LastWriteTime))
                        {
                            dirsSorted.Add(infoArchivo.LastWriteTime, file);
                        }
                        else
                        {
                            dirsSorted.Add(infoArchivo.LastWriteTime.AddSeconds(1), file);
                        }
                    }
                }
                var foundRecords = new StringBuilder("[");
                foreach(var filePath in dirsSorted.Where(x => x.Key >= minDate).OrderByDescending(x => x.Key).Select(x => x.Value).ToList())
                {
                    var firstDateFound = false;
                    var lastDateFound = false;
                    var recordsFile =  await File.ReadAllLinesAsync(filePath);
                    foreach(var record in recordsFile)
                    {
                        if (record.Length > 48)
                        {
                            //14 - 10 { ,"Timestamp":"2020-03-06T09:55:44"
                            if (fechas.Contains(record.Substring(14, 10)))
                            {
                                firstDateFound = true;
                                foundRecords.Append(record + ",");
                            }
                            else if (firstDateFound)
                            {
                                foundRecords.Remove(foundRecords.Length - 1, 1);
                                lastDateFound = true;
                                break;
                            }
                        }
                    }
                    if(!firstDateFound || lastDateFound)
                    {
                        break;
                    }
                }
                // A file read in the period to its end leaves its last record's comma.
                if (foundRecords[foundRecords.Length - 1] == ',')
                {
                    foundRecords.Remove(foundRecords.Length - 1, 1);
                }
                foundRecords.Append("]");
                return foundRecords.ToString();
            }
            catch (Exception ex) 
            {
                Telemetry.TrackException(ex);
                return "[]";
            }
        }

        /// <summary>
        /// Capturar un TelemetryRequest
        /// </summary>
        /// <param name="timer"></param>
        /// <param name="success"></param>
        /// <param name="startTime"></param>
        /// <param name="endpoint"></param>
        /// <param name="methodName"></param>
        /// <param name="Properties"></param>
        public void TrackRequest(Stopwatch timer, bool success, DateTime startTime, string endpoint, string methodName, IDictionary<string, string> Properties = null)
        {
            RequestTelemetry request = new RequestTelemetry();
            request.Name = methodName;
            request.Success = success;
            request.Timestamp = startTime;
            request.Duration = timer.Elapsed;
            request.Url = new Uri(endpoint);
            if (Properties != null && Properties.Count > 0)
            {
                foreach (var item in Properties)
                {
                    request.Properties[item.Key] = item.Value;
                }
            }
            Telemetry.TrackRequest(request);
        }

        /// <summary>
        /// Registrar una Excepcion
        /// </summary>
        /// <param name="ex"></param>
        public void TrackException(Exception ex)
        {
            Telemetry.TrackException(ex);
        }

        /// <summary>
        /// Registrar un mensaje Trace
        /// </summary>
        /// <param name="message"></param>
        /// <param name="severityLevel"></param>
        /// <param name="Properties"></param>
        public void TrackTrace(string message, SeverityLevel severityLevel, IDictionary<string, string> Properties)
        {
            TraceTelemetry trace = new TraceTelemetry();
            trace.Message = message;
            trace.SeverityLevel = severityLevel;
            if (Properties != null && Properties.Count > 0)
            {
                foreach (var item in Properties)
                {
                    trace.Properties[item.Key] = item.Value;
                }
            }
            Telemetry.TrackTrace(trace);
        }

        /// <summary>
        /// Sustituye la propiedad sensible "Email" por una prodiedad "Email" con los datos en Encriptado.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private string encryptSensitiveData(string data)
        {
            var cleanData = data;
            try
            {
                //Busca la propiedad "Email" en la data del mensaje, y la sustituye por un encriptado rijndael

                var emailMatch = Regex.Match(data, "Email: ([^,]+)");
                if (emailMatch.Success && emailMatch.Groups.Count > 1)
                {
                    var email = emailMatch.Groups[1].Value;
                    var encEmail = CryptoUtility.EncryptRijndael(email, SensitiveDataKey);
                    cleanData = data.Replace(email, encEmail);
                }
            }
            catch
            {
                return data;
            }
            return cleanData;
        }

        /// <summary>
        /// Capturar un evento por medio del EventTelemetry
        /// </summary>
        /// <param name="trackingData"></param>
        /// <param name="trackingMeasurements"></param>
        /// <param name="skipClientFileSave"></param>
        public void TrackEvent(Schema.TrackingAction trackingData, Schema.TrackingActionMeasurements trackingMeasurements = null, bool skipClientFileSave = false)
        {
            try
            {
                EventTelemetry telemetryEvent = new EventTelemetry();
                telemetryEvent.Name = trackingData.Action;
                trackingData.System = _system;
                var detailClean = encryptSensitiveData(trackingData.Detail);
                telemetryEvent.Properties.Add("Timestamp", trackingData.Timestamp.ToString("yyyy-MM-ddTHH:mm:ss"));
                telemetryEvent.Properties.Add("Detail", detailClean);
                telemetryEvent.Properties.Add("User", trackingData.User);
                telemetryEvent.Properties.Add("UserNameId", trackingData.UserNameId);
                telemetryEvent.Properties.Add("CompanyName", trackingData.CompanyName);
                telemetryEvent.Properties.Add("CompanyProduct", trackingData.CompanyProduct);
                telemetryEvent.Properties.Add("CompanyAlias", trackingData.CompanyAlias);
                telemetryEvent.Properties.Add("System", _system);
                telemetryEvent.Properties.Add("success", trackingData.Success.ToString());
                telemetryEvent.Properties.Add("comments", trackingData.Comments);

                if (trackingMeasurements != null)
                {
                    if (trackingMeasurements.EllapsedTime > 0)
                    {
                        telemetryEvent.Metrics.Add("EllapsedTime", trackingMeasurements.EllapsedTime);
                    }
                    if (trackingMeasurements.FileSize > 0)
                    {
                        telemetryEvent.Metrics.Add("FileSize", (float)trackingMeasurements.FileSize);
                    }
                    if (trackingMeasurements.CalculatedSize > 0)
                    {
                        telemetryEvent.Metrics.Add("CalculatedSize", (float)trackingMeasurements.CalculatedSize);
                    }
                }
                Telemetry.TrackEvent(telemetryEvent);
            }
            catch
            {

            }
            if (!skipClientFileSave)
            {
                try
                {
                    WriteTrackingAction(trackingData, "ActionTracking");
                }
                catch { }
            }
        }
    }
}
