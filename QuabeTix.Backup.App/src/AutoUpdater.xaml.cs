/*
 * Checks for a newer release and offers it through a modal window. The constructor reads an
 * encrypted update URL from settings, decrypts it and downloads a JSON manifest into jsonVals. It
 * then compares the manifest version with the running assembly's version and shows the dialog only
 * when the manifest version is higher. The buttons then either download and launch the installer,
 * record a skip in appsettings.public.json, or close the window. Every other method reads
 * jsonVals, so the manifest must be loaded before Start, showWindow or any button handler runs.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using QuabeTix.Backup.Core.Utils;
using QuabeTix.Backup.Schema;
using Newtonsoft.Json;
using Telerik.Windows.Controls;

namespace QuabeTix.Backup.App
{
    /// <summary>
    /// Tipo Personalizado para el Actualizador
    /// </summary>
    public partial class AutoUpdater : System.Windows.Window
    {
        /// <summary>
        /// Decrypted manifest URL, kept after the constructor loads the manifest from it.
        /// </summary>
        private string gUrl;
        /// <summary>
        /// Manifest loaded once in the constructor; the version, message, installer URL and
        /// mandatory flag all come from it.
        /// </summary>
        private JsonVals jsonVals;
        public AutoUpdater()
        {
            try
            {
               
                this.InitializeComponent();

                // The user-level Configuration value wins unless it is null or empty, in which
                // case the install-level value is used.
                string encodedUrl = (string.IsNullOrEmpty(SettingsUtil.Configuration["Updater:Url"])) ? SettingsUtil.ConfigurationInstall["Updater:Url"].Trim() : SettingsUtil.Configuration["Updater:Url"].Trim();

                gUrl = CryptoUtility.DecryptRijndael(encodedUrl, "");
                jsonVals = DownloadAndDeserializeJsonData<JsonVals>(gUrl);

                // Start also writes the version text into updateMsg, so the dialog shows both that
                // text and the alert. ShowDialog is modal, so the constructor does not return
                // until the window closes.
                if (Start())
                {
                    
                    SetMessages();
                    showWindow();
                }
            }
            catch (Exception a)
            {
                TrackingUtil.WriteLog(new Tracking(TrackingType.Error, "const: ", a.ToString()));
            }
        }


        /// <summary>
        /// When Mandatoria is 1, closing ends the whole application rather than just this window,
        /// so an update cannot be declined.
        /// </summary>
        private void RadButton_Click_Close(object sender, System.Windows.RoutedEventArgs e)
        { if (GetMandatoria() == 1) { System.Windows.Application.Current.Shutdown(); } else { Close(); } }

        

        /// <summary>
        /// Loads the whole file as a dynamic JSON object, sets res[key1][key2] to value, and
        /// rewrites the file indented. Failures such as a missing file or a missing key1 section
        /// are logged rather than thrown.
        /// </summary>
        private void setJson(string jSonFile, string key1, string key2, string value)
        {
            try
            {
                string jsonFileD = File.ReadAllText(jSonFile);
                dynamic res = JsonConvert.DeserializeObject(jsonFileD);
                res[key1][key2] = value;

                string json1 = JsonConvert.SerializeObject(res, Formatting.Indented);

                File.WriteAllText(jSonFile, json1);

            }
            catch (Exception a)
            { TrackingUtil.WriteLog(new Tracking(TrackingType.Error, "setting appsetings: ", a.ToString())); }

        }
        private void RadButton_Click_Skip(object sender, System.Windows.RoutedEventArgs e)
        {

            try
            {
                // Skipping works only when Mandatoria is exactly 0. With a value such as 2, Skip
                // does nothing, while Close and showWindow treat the update as optional because
                // they test only for 1.
                if (GetMandatoria() == 0)
                {
                    var jsonFile = "";
                    if (Debugger.IsAttached)
                    {
                        // Under a debugger the settings file sits in a Public folder four levels
                        // above the current directory. Otherwise it is in the current directory.
                        jsonFile = Path.GetFullPath("..\\..\\..\\..\\");
                        jsonFile = Path.Combine(jsonFile, "Public");
                    }
                    else { jsonFile = Directory.GetCurrentDirectory(); }

                    string jSonFile = Path.Combine(jsonFile, "appsettings.public.json");
                    // Sets NewVersion.Skip to "Si"; showWindow reads this setting on later runs.
                    setJson(jSonFile, "NewVersion", "Skip", "Si");
                    Close();

                }

            }
            catch (Exception a)
            {
                TrackingUtil.WriteLog(new Tracking(TrackingType.Error, "updating appsetings: ", a.ToString()));
            }
        }
        private void showWindow()
        {
            if (GetMandatoria() == 1)
            {
                // A mandatory update hides Skip and always shows the dialog.
                BtnSkip.Visibility = Visibility.Hidden;
                this.ShowDialog();
            }
            else
            {
                string encodedUrl1 = (string.IsNullOrEmpty(SettingsUtil.Configuration["NewVersion:Skip"])) ? SettingsUtil.ConfigurationInstall["NewVersion:Skip"].Trim() : SettingsUtil.Configuration["NewVersion:Skip"].Trim();
                string encodedUrl = CryptoUtility.DecryptRijndael(encodedUrl1, "");
                // The optional dialog appears only when the decrypted NewVersion:Skip value is
                // "no" or "false", compared case-insensitively. Any other value suppresses the
                // window.
                if (encodedUrl.ToLower().Equals("no") || encodedUrl.ToLower().Equals("false"))
                {
                    this.ShowDialog();
                }
            }
        }

        public bool Start()
        {

            Version installedVersion = GetInstalledVersion();
            Version newVersion = GetNewVersion();
            TrackingUtil.WriteLog(new Tracking(TrackingType.Info, "versionNew: " + newVersion.ToString() + " versionInstalled: " + installedVersion.ToString(), ""));
            if (newVersion > installedVersion)
            {
                this.updateMsg.Text = @"Tiene instalada la versión " + installedVersion.ToString() + " hay una actualización " + newVersion.ToString();
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// Shows or hides the busy overlay with the given text. By default it also clears
        /// DataContext; pass refreshModel false to keep it.
        /// </summary>
        private void LoaderBehaivor(bool showIt, string message, bool refreshModel = true)
        {
            try
            {
                this.radBusyIndicator.BusyContent = message;
                this.radBusyIndicator.IsBusy = showIt;
                if (refreshModel) { this.DataContext = null; }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Método de Actualización
        /// </summary>
        protected async void RadButton_Click_Update(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                LoaderBehaivor(true, "Obteniendo Archivo...");
                // DoUpdate runs on a thread-pool thread, so the busy indicator stays responsive
                // during the download. The application shuts down once it returns.
                await Task.Run(() => { DoUpdate(); });
                System.Windows.Application.Current.Shutdown();
                LoaderBehaivor(false, "Estado: Completado");
            }
            catch (Exception ex)
            {
                LoaderBehaivor(false, "Estado: Completado");
                throw new Exception("Error en la recuperación de archivo", ex);

            }
        }
        /// <summary>
        /// Descarga de Archivo
        /// </summary>
        public void DoUpdate()
        {

            WebClient webClient = new WebClient();

            string downloadUrl = GetDownloadUrl();
            var downloadsFolder = AssemblyHelper.GetDownloadsFolder();
            // The file name is the text after the last '/'. For example, ".../App_1.2.msi" gives
            // "App_1.2.msi", and the extension after its last '.' is ".msi".
            string onlyFileName = downloadUrl.Substring(downloadUrl.LastIndexOf("/") + 1);

            // A name with no '.' makes Substring throw here, before anything is downloaded. The
            // comparisons below are case-sensitive, so ".MSI" matches no branch.
            var lastCompManif = onlyFileName.Substring(onlyFileName.LastIndexOf("."));

            if (lastCompManif.Equals(".msi"))
            {
                    try
                    {
                        // The installer is saved to the downloads folder under its own name,
                        // overwriting any earlier copy.
                        webClient.DownloadFile(downloadUrl, downloadsFolder + "\\" + onlyFileName);

                        Process p = new System.Diagnostics.Process();
                        p.StartInfo = new System.Diagnostics.ProcessStartInfo(downloadsFolder + "\\" + onlyFileName)
                        {
                            UseShellExecute = true
                        };
                        // UseShellExecute opens the file through its Windows file association
                        // instead of starting it directly.
                        p.Start();
                    }
                    catch (Exception ex)
                    {
                        string lg = ex.ToString();
                    }
            }
            else if (lastCompManif.Equals(".exe"))
            {
                    try
                    {
                        webClient.DownloadFile(downloadUrl, downloadsFolder + "\\" + onlyFileName);

                        Process p = new System.Diagnostics.Process();
                        p.StartInfo = new System.Diagnostics.ProcessStartInfo(downloadsFolder + "\\" + onlyFileName)
                        {
                            UseShellExecute = true,
                            CreateNoWindow = false,
                            WindowStyle = ProcessWindowStyle.Hidden
                        };
                        p.Start();

                        // DoUpdate is not on the UI thread, so Shutdown is marshalled through the
                        // Dispatcher.
                        this.Dispatcher.Invoke(() =>
                        {
                            System.Windows.Application.Current.Shutdown();
                        });
                    }
                    catch (Exception ex)
                    {
                        string lgx = ex.ToString();

                    }
            }
            else if (lastCompManif.Equals(".adfexeadfadf"))
            {
                webClient.DownloadFile(downloadUrl, downloadsFolder + "\\" + onlyFileName);

                System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo();
                startInfo.CreateNoWindow = false;
                startInfo.UseShellExecute = false;
                startInfo.FileName = downloadsFolder + "\\" + onlyFileName;
                startInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                try
                {
                    using (Process exeProcess = Process.Start(startInfo))
                    {
                        exeProcess.WaitForExit();
                    }
                }
                catch (Exception ex) { string lgx = ex.ToString(); }
            }

            webClient.Dispose();

        }
        /// <summary>
        /// Obtiene Versión Instalada
        /// </summary>
        public Version GetInstalledVersion()
        {
            try
            {
                var version = Assembly.GetEntryAssembly().GetName().Version;
                return version;
            }
            catch (Exception ext)
            { TrackingUtil.WriteLog(new Tracking(TrackingType.Error, "giv: ", ext.ToString())); return new Version("0.0.0.0"); }
        }
        /// <summary>
        /// Obtiene Versión Nueva
        /// </summary>
        public Version GetNewVersion()
        {
            try
            {
                Version installedVersion = new Version(jsonVals.NuevaVersion);
                return installedVersion;
            }
            catch (Exception ext)
            {
                TrackingUtil.WriteLog(new Tracking(TrackingType.Error, "gnv: ", ext.ToString()));
                return new Version("0.0.0.0");
            }
        }

        /// <summary>
        /// Descarga Archivo y Valores Json
        /// </summary>
        private T DownloadAndDeserializeJsonData<T>(string url) where T : new()
        {
            using (var w = new WebClient())
            {
                var jsonData = string.Empty;
                try
                {
                    // A failed download leaves jsonData empty and is only logged.
                    jsonData = w.DownloadString(url);
                }
                catch (Exception a)
                {
                    TrackingUtil.WriteLog(new Tracking(TrackingType.Error, "webclient: ", a.ToString()));
                }
                return !string.IsNullOrEmpty(jsonData) ? JsonConvert.DeserializeObject<T>(jsonData) : new T();
            }

        }

        private void SetMessages()
        {
            // The alert may hold HTML entities; HtmlDecode turns, for example, "&aacute;" into "á"
            // before display.
            this.alertMsg.Text = System.Net.WebUtility.HtmlDecode(jsonVals.mensajes.Alerta);

        }

        private string GetDownloadUrl()
        {

            return jsonVals.caracteristicas.UrlInstalador;
        }
        private int GetMandatoria()
        {

            return jsonVals.caracteristicas.Mandatoria;
        }

    }

    /// <summary>
    /// JSON
    /// </summary>
    public class JsonVals
    {
        /// <summary>
        /// Version text parsed by GetNewVersion; the property names match the manifest's JSON keys.
        /// </summary>
        public string NuevaVersion { get; set; }
        public Caracteristicas caracteristicas { get; set; }
        public Mensajes mensajes { get; set; }
    }
    /// <summary>
    /// Mensajes
    /// </summary>
    public class Mensajes
    {
        public string Alerta { get; set; }
    }
    /// <summary>
    /// Caracteristicas
    /// </summary>
    public class Caracteristicas
    {
        public string UrlInstalador { get; set; }
        /// <summary>
        /// Treated as mandatory when 1 and skippable when 0.
        /// </summary>
        public int Mandatoria { get; set; }
    }

}
