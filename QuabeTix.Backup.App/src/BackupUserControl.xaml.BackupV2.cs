/*
 * Runs the version-2 backup flow from a button click and writes its tracking data. BackupProcessV2
 * first checks that there is something to back up and that the SACI Windows service is running. It
 * then calls initializeBackupAsync, which backs up the selected interfaces and then the selected
 * general databases through BackupV2Generals. Each general database is backed up by script, packed
 * into a file, passed through CryptoUtility and uploaded with serialized metadata, and a tracking
 * event is sent for each one. If some company backups fail, the user is asked whether to retry,
 * and OnBackupErrorsProcessV2Confirmed starts the flow again with omitDetail set.
 */
using LanvoDor.Auth.Schema;
using QuabeTix.Backup.App.Interface;
using QuabeTix.Backup.Core;
using QuabeTix.Backup.Core.Utils;
using QuabeTix.Backup.Schema;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using System.Diagnostics;
using Microsoft.ApplicationInsights.DataContracts;
using Telerik.Windows.Data;
using System.ServiceProcess;
using System.Resources;

namespace QuabeTix.Backup.App
{
    /// <summary>
    /// Lógica de interacción para BackupUserControl.xaml
    /// </summary>
    public partial class BackupUserControl : UserControl
    {
        /// <summary>
        /// Procesa el Backup para Base de Datos Generales.
        /// </summary>
        private async Task BackupV2Generals(
            string ResourceOrigin,
            List<QuabeTix.Backup.Schema.DBGeneral> dbgeneral,
            string databaseName)
        {
            // Restarted for each database inside the loop, so the elapsed time in each tracking
            // event covers only that database.
            var stopWatchCompany = Stopwatch.StartNew();

            // Computed once, so every script, file and encryption call in this run shares the same
            // timestamp.
            string dateTimes = Core.Utils.ExtensionClass.GetDateTime();
            (string Bakfile, string BakfileFullPath, string Detail, string local_Pathbak_Company) zippedResults =
                (string.Empty, string.Empty, string.Empty, string.Empty);

            // One tracking object is reused for every database; each pass overwrites the company
            // fields, Detail and Timestamp, and Success stays true.
            TrackingAction trackingAction = new TrackingAction
            {
                Action = "Save Company Backup",
                User = _token.GetUsername(),
                UserNameId = _token.GetUserNameId(),
                Success = true
            };

            var trackingActionMeasurements = new TrackingActionMeasurements();

            foreach (var bdg in dbgeneral)
            {
                // The per-origin working folder is removed before each database, so files from an
                // earlier database or run are not picked up by this one.
                LoaderBehaivor(true, "Eliminando archivos temporales de respaldos anteriores...", true);

                if (Directory.Exists(Path.Combine(AssemblyHelper.GetSpecifiedDirectory(), "Backups" + ResourceOrigin)))
                {
                    Directory.Delete(Path.Combine(AssemblyHelper.GetSpecifiedDirectory(), "Backups" + ResourceOrigin), true);
                }

                stopWatchCompany.Restart();

                // CompanyName and CompanyAlias both take the database name, because general
                // databases have no separate alias.
                trackingAction.CompanyName = bdg.DataBase;
                trackingAction.CompanyProduct = "BriteVex® BD Generales";
                trackingAction.CompanyAlias = bdg.DataBase;
                // The company size is used if present, then the ADD size, then 0, and the result
                // is divided by 1024; for example, SizeCompanyDB null and SizeADDDB 4096 add 4.
                // Because it is reset to 0 at the end of each pass, the += holds only one
                // database's size.
                trackingActionMeasurements.CalculatedSize += (bdg.SizeCompanyDB ?? bdg.SizeADDDB ?? 0) / 1024;

                // Each per-product detail list is set to a new empty list, so only
                // BDGeneralesDetailList, filled below, carries data for a general database.
                CompanyDetails companydetails = new CompanyDetails();
                List<ContaCompanyDetail> e = new List<ContaCompanyDetail>();
                List<NominaCompanyDetail> i = new List<NominaCompanyDetail>();
                List<PremiumCompanyDetail> o = new List<PremiumCompanyDetail>();
                List<FacturaCompanyDetail> p = new List<FacturaCompanyDetail>();
                List<AdminPAQCompanyDetail> q = new List<AdminPAQCompanyDetail>();
                companydetails.ContaCompanyDetailsList = e;
                companydetails.NominaCompanyDetailslist = i;
                companydetails.PremiumCompanyDetailsList = o;
                companydetails.FacturaCompanyDetailsList = p;
                companydetails.AdminPAQCompanyDetailsList = q;


                // These objects are created inside the loop, so each database gets its own
                // one-entry detail structure and earlier entries are not shared.
                var BDgenerlaesdetails = new List<BDGeneralesDetail>();
                var basedatosgenerales = new BDGeneralesDetail();
                List<BDGeneralsDetails> extdetailsList = new List<BDGeneralsDetails>();
                List<BDMovimientos> movList = new List<BDMovimientos>();
                var extdetails = new BDGeneralsDetails();
                BDMovimientos mov = new BDMovimientos();


                string loaderBehaivorMessage = String.Empty;
                string nameBdg = String.Empty;
                string section = String.Empty;
                Product dataConectionProduct = null;
                string productDatabaseName = String.Empty;

                // Maps the general database name to its progress text, the product whose
                // connection data is used, the database name passed to encryption and the SQL
                // version query, and the section label that gets logged. Any other name leaves the
                // product null and the message empty.
                switch (bdg.DataBase)
                {
                    case "GeneralesSQL":
                        loaderBehaivorMessage = $"Generando respaldo de GeneralesSQL...";
                        dataConectionProduct =
                            _mainWindowViewModel.Products.Where(x =>
                                x.Name == "BriteVex® Contabilidad / Bancos").LastOrDefault();
                        productDatabaseName = bdg.DataBase;
                        section = "Section 2";
                        break;
                    case "nomGenerales":
                        loaderBehaivorMessage = $"Generando respaldo de nomGenerales...";
                        dataConectionProduct =
                            _mainWindowViewModel.Products.Where(x => x.Name == "BriteVex® Nóminas").LastOrDefault();
                        productDatabaseName = bdg.DataBase;
                        section = "Section 3";
                        break;
                    case "DB_Directory":
                        loaderBehaivorMessage = $"Generando respaldo de DB_Directory...";
                        Product pri = new Product("ADD");
                        // DB_Directory takes its connection from GetProductADD, while the other
                        // cases pick the last product in the list whose Name matches.
                        dataConectionProduct = await _mainWindowViewModel.GetProductADD();
                        productDatabaseName = bdg.DataBase;
                        section = "Section 4";
                        break;
                    case "CompacWAdmin RepositorioAdminPAQ":
                        loaderBehaivorMessage = $"Generando respaldo de CompacWAdmin RepositorioAdminPAQ...";
                        dataConectionProduct =
                            _mainWindowViewModel.Products.Where(x =>
                                x.Name == "BriteVex® Comercial Premium").LastOrDefault();
                        productDatabaseName = "CompacWAdmin";
                        section = "Section 5";
                        break;
                    default:

                        break;
                }

                LoaderBehaivor(true, loaderBehaivorMessage, true);

                (string SectionKey, string ScriptPath, string BakPath) res = ("", "", "");
                // The combined AdminPAQ entry backs up two databases, RepositorioAdminPAQ and
                // CompacWAdmin, with the same product and timestamp.
                if (bdg.DataBase == "CompacWAdmin RepositorioAdminPAQ")
                {
                    (string res1, string res2) res1 = await _backupManager.ExecuteBackupScriptAsyncDBGeneral("RepositorioAdminPAQ", "RepositorioAdminPAQ", dateTimes,
                        dataConectionProduct.Server, dataConectionProduct.Instance, dataConectionProduct.User,
                        dataConectionProduct.Password, dataConectionProduct.Name, ResourceOrigin);
                    (string res1, string res2) res2 = await _backupManager.ExecuteBackupScriptAsyncDBGeneral("CompacWAdmin", "CompacWAdmin", dateTimes,
                        dataConectionProduct.Server, dataConectionProduct.Instance, dataConectionProduct.User,
                        dataConectionProduct.Password, dataConectionProduct.Name, ResourceOrigin);

                    zippedResults = await _backupManager.SetToaFileAsync(dataConectionProduct, databaseName,
                        dateTimes, "BDG_", "RepositorioAdminPAQ", "RepositorioAdminPAQ", ResourceOrigin);
                    // This overwrites zippedResults, so only the CompacWAdmin result reaches the
                    // encryption step, which matches productDatabaseName being "CompacWAdmin".
                    zippedResults = await _backupManager.SetToaFileAsync(dataConectionProduct, databaseName,
                        dateTimes, "BDG_", "CompacWAdmin", "CompacWAdmin", ResourceOrigin);
                }
                else
                {
                    (string res1, string res2) res1 = await _backupManager.ExecuteBackupScriptAsyncDBGeneral(bdg.DataBase, bdg.DataBase, dateTimes,
               dataConectionProduct.Server, dataConectionProduct.Instance, dataConectionProduct.User,
               dataConectionProduct.Password, dataConectionProduct.Name, ResourceOrigin);

                    // The file takes the "BDG_" prefix and the databaseName returned by the
                    // interface backup step.
                    zippedResults = await _backupManager.SetToaFileAsync(dataConectionProduct, databaseName,
                    dateTimes, "BDG_", bdg.DataBase, bdg.DataBase, ResourceOrigin);
                }



                // EncryptInterface runs on a worker thread so the loader stays responsive. It
                // returns the section key, the script path and the bak path used by the upload
                // below.
                LoaderBehaivor(true, "Cifrando respaldo...", true);
                
                //Just for UI purposes
                res = await Task.Run(() => CryptoUtility.EncryptInterface(zippedResults, dateTimes, productDatabaseName, "BDG_", ResourceOrigin));

                // The SQL version comes from the same server, instance and credentials used for
                // the backup, queried against productDatabaseName.
                var versionsql = await SQLUtil.GetVersionSql(dataConectionProduct.Server, dataConectionProduct.Instance, dataConectionProduct.User, dataConectionProduct.Password, productDatabaseName);
                var version = versionsql;


                // Builds the metadata for one database: a movement entry with its Empresas,
                // Perfiles and Usuarios counts, and a details entry with this machine's name and
                // the SQL version.
                basedatosgenerales.NameBDGeneral = bdg.DataBase;
                mov.Empresas = bdg.Empresas;
                mov.Perfiles = bdg.Perfiles;
                mov.Usuarios = bdg.Usuarios;
                movList.Add(mov);

                basedatosgenerales.BDMovimientos = movList;
                extdetails.Equipo = Environment.MachineName;
                extdetails.VersionSQL = version;
                extdetailsList.Add(extdetails);
                basedatosgenerales.BDGeneralsDetails = extdetailsList;
                BDgenerlaesdetails.Add(basedatosgenerales);
                companydetails.BDGeneralesDetailList = BDgenerlaesdetails;


                // The section label is serialized and written to the log. Any exception here is
                // swallowed so logging cannot stop the backup.
                try
                {
                    var section1 = new Dictionary<string, string>
                    {
                        { "Validation", "Metadata" },
                        { "Type", section }
                    };
                    var jsonsection1 = Newtonsoft.Json.JsonConvert.SerializeObject(section1);
                    TrackingUtil.WriteLog(new Tracking(TrackingType.Error, $"Values: {jsonsection1}", string.Empty));
                }
                catch
                {

                }


                // The details are serialized before the upload because the result goes with the
                // file as metadata.
                string serilized = PrepareCompanyDetails(companydetails);
                LoaderBehaivor(true, "Subiendo respaldo al repositorio...", true);

                // The file size is read from ScriptPath before the upload and before the working
                // folder is deleted below.
                trackingAction.Detail = res.BakPath;
                trackingActionMeasurements.FileSize = GetFileSize(res.ScriptPath);

                // The upload uses the "generales" category, the string form of the PKCS#1 padding
                // and the section key from the encryption step.
                await _awsManger.UploadFileAsync(res.ScriptPath, res.BakPath, "generales", RSAEncryptionPadding.Pkcs1.ToString(), res.SectionKey, serilized, ResourceOrigin);

                // The working folder is deleted again after the upload, so the next database
                // starts with an empty folder.
                if (Directory.Exists(Path.Combine(AssemblyHelper.GetSpecifiedDirectory(), "Backups" + ResourceOrigin)))
                {
                    Directory.Delete(Path.Combine(AssemblyHelper.GetSpecifiedDirectory(), "Backups" + ResourceOrigin), true);
                }

                stopWatchCompany.Stop();

                // The elapsed time and timestamp are set just before the event is sent, so each
                // event reports one database.
                trackingActionMeasurements.EllapsedTime = stopWatchCompany.ElapsedMilliseconds;
                trackingAction.Timestamp = DateTime.Now;

                _trackingUtil.TrackEvent(trackingAction, trackingActionMeasurements);

                // Resets the size total so the next database's event does not add this one's size.
                trackingActionMeasurements.CalculatedSize = 0;
                dataConectionProduct = null;

            }
        }

        private async Task BackupProcessV2(bool omitDetail = false)
        {
            // The topmost window, if any, owns every dialog here, with the main window as
            // fallback.
            var topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);

            // A null product list means nothing was loaded; the user is told and the process stops
            // before any service check.
            if (_mainWindowViewModel.Products == null)
            {
                await Application.Current.Dispatcher.BeginInvoke(new Action(() => RadWindow.Alert(new DialogParameters
                {
                    Content = "No se detectaron empresas por respaldar.",
                    Theme = new Office2016TouchTheme(),
                    Header = "Información",
                    Owner = topWindow ?? Application.Current.MainWindow
                })));
                return;
            }
            // Flattens the companies and the general databases marked GenerateBackup. The company
            // list is used here only for the empty check.
            var products = _mainWindowViewModel.Products.SelectMany(p => p.Companies.Where(t => t.GenerateBackup)).ToList();
            var dbgeneral = _mainWindowViewModel.dbgeneralesdescrp.SelectMany(p => p.dBGenerals.Where(t => t.GenerateBackup)).ToList();
            // Stops only when both lists are empty; a run with only general databases still goes
            // ahead.
            if (products.Count == 0 && dbgeneral.Count() == 0)
            {
                await Application.Current.Dispatcher.BeginInvoke(new Action(() => RadWindow.Alert(new DialogParameters
                {
                    Content = "No hay registros seleccionados.",
                    Theme = new Office2016TouchTheme(),
                    Header = "Información",
                    Owner = topWindow ?? Application.Current.MainWindow
                })));
                return;
            }

            // success, interfaces and companies are passed by value to initializeBackupAsync, so
            // the telemetry in the finally block reports the values set here.
            var stopWatch = Stopwatch.StartNew();
            var success = false;
            int interfaces = 0;
            int companies = 0;

            TrackingAction trackingAction = new TrackingAction
            {
                Action = "Save Company Backup",
                User = _token.GetUsername(),
                UserNameId = _token.GetUserNameId(),
                Success = true
            };

            var trackingActionMeasurements = new TrackingActionMeasurements();
            try
            {
                LoaderBehaivor(true, "Verificando SACI..", true);

                // The service is checked, and started if stopped, up to two times before the user
                // is told SACI is unavailable.
                var serviceStatus = await ValidarServicioSaciAsync();

                if (serviceStatus == ServiceControllerStatus.Running)
                {
                    LoaderBehaivor(false, "SACI correcto", true);
                    await initializeBackupAsync(topWindow, omitDetail, interfaces, companies, success, dbgeneral);
                }
                else
                {
                    var serviceStatus1 = await ValidarServicioSaciAsync();
                    if (serviceStatus1 == ServiceControllerStatus.Running)
                    {
                        LoaderBehaivor(false, "SACI correcto", true);
                        await initializeBackupAsync(topWindow, omitDetail, interfaces, companies, success, dbgeneral);
                    }
                    else
                    {
                        LoaderBehaivor(false, "Ocurrio un error en SACI.", true);
                        await Application.Current.Dispatcher.BeginInvoke(new Action(() => RadWindow.Alert(new DialogParameters
                        {
                            Content = "No se pudo establecer una conexión con SACI.",
                            Theme = new Office2016TouchTheme(),
                            Header = "Información",
                            Owner = topWindow ?? Application.Current.MainWindow
                        })));
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure from the service check or the backup ends here: it is tracked,
                // written to the log and shown to the user.
                _trackingUtil.TrackException(ex);
                await _trackingUtil.WriteAsync(new Tracking(TrackingType.Error, ex.Message,
                    ex.ToString()));

                var messagereturncatch = string.Empty;


                // A SQL message containing this text is replaced by the Spanish "database in use"
                // text; any other message is shown as it is.
                if (ex.Message.Contains("the current backup or file manipulation"))
                {
                    messagereturncatch = "La base de datos está en uso.";
                }
                else
                {
                    messagereturncatch = ex.Message;
                }
                // The "close the company" message is shown as information with its text as is;
                // anything else is shown as an error after MessageRepleace.
                if (messagereturncatch.Contains("No es posible generar el respaldo. \nPor favor asegúrate de cerrar la empresa."))
                {
                    await Application.Current.Dispatcher.BeginInvoke(new Action(() => RadWindow.Alert(new DialogParameters
                    {
                        Content = messagereturncatch,
                        Theme = new Office2016TouchTheme(),
                        Header = "Información",
                        Owner = topWindow ?? Application.Current.MainWindow
                    })));
                    trackingAction.Comments = messagereturncatch;
                }
                else
                {
                    await Application.Current.Dispatcher.BeginInvoke(new Action(() => RadWindow.Alert(new DialogParameters
                    {
                        Content = messagereturncatch.MessageRepleace(),
                        Theme = new Office2016TouchTheme(),
                        Header = "Error",
                        IconTemplate = Resources["IconTemplate"] as DataTemplate,
                        Owner = topWindow ?? Application.Current.MainWindow
                    })));
                    trackingAction.Comments = messagereturncatch.MessageRepleace();
                }
                LoaderBehaivor(false, "Estado: Completado", true);
                stopWatch.Stop();

                trackingActionMeasurements.EllapsedTime = stopWatch.ElapsedMilliseconds;
                trackingAction.Timestamp = DateTime.Now;
                // Only this path sends an event with Success false; the finally block still runs
                // after this return.
                trackingAction.Success = false;
                _trackingUtil.TrackEvent(trackingAction, trackingActionMeasurements);
                return;
            }
            finally
            {
                // Runs on every exit, including the early alerts inside the try, and sends a trace
                // with the success flag, elapsed seconds and the counts.
                stopWatch.Stop();
                var telemetries = new Dictionary<string, string>();
                telemetries.Add("Success", success.ToString());
                telemetries.Add("Ellapsed Time", stopWatch.Elapsed.TotalSeconds.ToString());
                telemetries.Add("Interfaces", interfaces.ToString());
                telemetries.Add("Companies", companies.ToString());
                _trackingUtil.TrackTrace(Core.Utils.ExtensionClass.GetMethodName("BackupProcessV2"), SeverityLevel.Information, telemetries);
            }
        }
        /// <summary>
        /// Evento que invoca el confirm del backup
        /// </summary>
        private async void OnBackupErrorsProcessV2Confirmed(object sender, WindowClosedEventArgs e)
        {
            // DialogResult is a nullable bool, so closing the dialog without choosing counts as
            // cancel.
            if (e.DialogResult == true)
            {
                // Runs the action stored by initializeBackupAsync, which calls CheckBackups on the
                // failed companies, then runs the whole backup again with omitDetail true.
                _backupErrorsProcessV2.Invoke();

                await BackupProcessV2(true);
            }
        }

        private async Task<ServiceControllerStatus> ValidarServicioSaciAsync()
        {
            // Looks up the service by name on the local machine.
            ServiceController servicio = new ServiceController();
            servicio.ServiceName = "Saci_BriteVex";
            // Only a Stopped service is started; any other state, such as pending or paused, is
            // returned as it is.
            if (servicio.Status == ServiceControllerStatus.Stopped)
            {
                servicio.Start();
                // WaitForStatus throws if the service is not Running within 3 seconds, and
                // BackupProcessV2's catch handles that. The extra 3-second delay gives the service
                // time after it reports Running.
                servicio.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromMilliseconds(3000));
                await Task.Delay(3000);
            }

            return servicio.Status;
        }

        private async Task initializeBackupAsync(Window topWindow, bool omitDetail, int interfaces, int companies, bool success, List<DBGeneral> dbgeneral)
        {
            var databaseName = string.Empty;
            // "App" names the working folder "BackupsApp" and tags the uploads and encryption with
            // their origin.
            var ResourceOrigin = "App";

            //Validate hd space for backup
            ExtensionClass.ValidateHDSpace();

            // Disk space and the token are checked before any backup starts, so a failure here
            // stops the run before any file is written.
            await _token.ValidateToken();

            var companyBackupsErrors = new List<InterfaceSchema>();

            (companies, interfaces, companyBackupsErrors, databaseName) = await BackupV2Interfaces(ResourceOrigin, omitDetail);

            await BackupV2Generals(ResourceOrigin, dbgeneral, databaseName);

            // These assignments change only this method's copies; the caller's variables keep
            // their old values.
            success = true;

            LoaderBehaivor(false, "Estado: Completado", true);

            // The interface list and the check marks are cleared before the result dialog, whether
            // or not some companies failed.
            _interfaceViewModel.interfaces.Clear();

            await _trackingUtil.WriteAsync(new Tracking(TrackingType.Info, "Se terminó la ejecución de respaldos.", ""));

            UncheckBackup();

            if (companyBackupsErrors.Count == 0)
            {
                await Application.Current.Dispatcher.BeginInvoke(new Action(() => RadWindow.Alert(new DialogParameters
                {
                    Content = "¡Se han generado los respaldos exitosamente!",
                    Theme = new Office2016TouchTheme(),
                    Header = "Información",
                    Owner = topWindow ?? Application.Current.MainWindow
                })));
            }
            else
            {
                // Keeps the failed companies in a stored action so the confirm handler can mark
                // them again before a forced retry.
                _backupErrorsProcessV2 = new BackupErrorsProcessV2(() => CheckBackups(companyBackupsErrors));

                await Application.Current.Dispatcher.BeginInvoke(new Action(() => RadWindow.Confirm(new DialogParameters
                {
                    Content =
                        $"Algunas de las empresas ({companyBackupsErrors.Count} empresas) no lograron respaldarse por inconsistencias en sus BD, ¿Desea tratar de forzar el guardado ingnorando inconsistencias?",
                    Theme = new Office2016TouchTheme(),
                    Closed = OnBackupErrorsProcessV2Confirmed,
                    Header = "Confirmación",
                    OkButtonContent = "Sí",
                    CancelButtonContent = "Cancelar",
                    Owner = topWindow ?? Application.Current.MainWindow
                })));
            }
        }

        /// <summary>
        /// async void is needed for the WPF event signature; BackupProcessV2 catches exceptions
        /// thrown during the service check and the backup, so they do not escape this handler.
        /// </summary>
        private async void RadButton_Click_BackupV2(object sender, RoutedEventArgs e)
        {
            await BackupProcessV2();
        }
    }
}
