/*
 * Refreshes the scheduling data shown for every company of every product, and runs the
 * second-generation backup of each configured interface. RefreshDataScheduler reloads
 * configuration and schedules, then fills each company's display fields (its shared-GUIDDSL count,
 * next execution and backup limit) through product-specific scheduler helpers. BackupV2Interfaces
 * walks the interfaces in _interfaceViewModel, loads each one's details, and passes it to
 * BackupV2InterfaceBackupProcess, which generates, encrypts and uploads one backup. The temporary
 * folder "Backups" plus ResourceOrigin is deleted before and after each backup, so no run reuses
 * files from an earlier one.
 */
using QuabeTix.Backup.App.Interface;
using QuabeTix.Backup.Core;
using QuabeTix.Backup.Core.Utils;
using QuabeTix.Backup.Schema;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows;
using Telerik.Windows.Controls;

namespace QuabeTix.Backup.App
{
    public partial class BackupUserControl
    {
        #region Existing Code
        /// <summary>
        /// Rebuilds per-company schedule and limit text; per-company failures are only logged,
        /// while any other failure hides the loader, is tracked and is rethrown wrapped in a new
        /// exception.
        /// </summary>
        public async Task RefreshDataScheduler()
        {
            var topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);

            try
            {
                LoaderBehaivor(true, "Actualizando el calendario...");

                IEnumerable<Company> companies = _mainWindowViewModel.Products.SelectMany(p => p.Companies);

                List<SchedulerDate> schedulerDates = new List<SchedulerDate>();
                List<SchedulerDate> facturaSchedulers = new List<SchedulerDate>();
                List<SchedulerDate> containerSchedulers = new List<SchedulerDate>();
                // Stored in the field _globalConfiguration rather than a local, so other members
                // of the control can read it after the refresh.
                _globalConfiguration = await _mainWindowViewModel.GetGlobalConfigurations();

                // Schedules are set before Refresh, and SchedulerDates is copied only after both
                // have finished, so the helpers below see the refreshed dates.
                await Task.Run(async () => await _mainWindowViewModel.SetSchedules());

                await Task.Run(async () => await _mainWindowViewModel.Refresh());

                schedulerDates = _mainWindowViewModel.SchedulerDates.ToList();

                List<DBGeneral> dbGenerals = await Task.Run(async () => await _mainWindowViewModel.GetDBGeneral(_mainWindowViewModel.Products.ToList()));

                List<string> duplicatedCompanies = new List<string>();

                Dictionary<string, string> companyAliases = new Dictionary<string, string>();

                // First pass: find identifiers that point at more than one directory, so the
                // second pass can flag those companies.
                foreach (Company oneCompany in companies)
                {
                    // Identifier is alias-or-name, RFC and product id joined by dashes, e.g. an
                    // empty Alias with Name "Acme" gives "Acme-<RFC>-<ProductID>".
                    string companyIdentificator = $"{(string.IsNullOrEmpty(oneCompany.Alias) ? oneCompany.Name : oneCompany.Alias)}-{oneCompany.RFC}-{oneCompany.ProductID}";
                    string productName = _mainWindowViewModel.Products.Where(x => x.ID == new Guid(oneCompany.ProductID.ToString())).Select(x => x.Name).FirstOrDefault();
                    // For these two products the Name is used even when an Alias exists; the
                    // second pass rebuilds keyCompany the same way so the lookups match.
                    if (productName == "BriteVex® Factura Electrónica" || productName == "BriteVex® AdminPAQ")
                    {
                        companyIdentificator = $"{oneCompany.Name}-{oneCompany.RFC}-{oneCompany.ProductID}";
                    }

                    // The first company with an identifier records its DirectoryBase; a later one
                    // with the same identifier but another directory marks it as duplicated, while
                    // one with the same directory is ignored. The list may hold an identifier more
                    // than once, and only its presence is checked.
                    if (companyAliases.ContainsKey(companyIdentificator) && companyAliases[companyIdentificator] != oneCompany.DirectoryBase)
                    {
                        duplicatedCompanies.Add(companyIdentificator);
                    }
                    else if (!companyAliases.ContainsKey(companyIdentificator))
                    {
                        companyAliases.Add(companyIdentificator, oneCompany.DirectoryBase);
                    }
                }

                var ts = new TimeSpan();
                // Second pass: each company is handled inside its own try, so an exception logs
                // that company and the loop goes on with the next one.
                companies.ToList().ForEach((Action<Company>)(p =>
                {
                    try
                    {
                        var keyCompany = $"{(string.IsNullOrEmpty(p.Alias) ? p.Name : p.Alias)}-{p.RFC}-{p.ProductID}";
                        // Trimmed in place on the company object, so the comparison below and
                        // later readers see the value without surrounding spaces.
                        p.GUIDDSL = p.GUIDDSL.Trim(' ');
                        string timeExecute;
                        string productName = _mainWindowViewModel.Products.Where(x => x.ID == new Guid(p.ProductID.ToString())).Select(selector => selector.Name).FirstOrDefault();
                        IEnumerable<Company> allCompanies = _mainWindowViewModel.Products.SelectMany(@if => @if.Companies);

                        if (!string.IsNullOrEmpty(p.GUIDDSL))
                        {
                            // The count includes p itself, since p comes from the same products.
                            // Three companies sharing a GUIDDSL give 3, shown as "2", meaning two
                            // others; a count of 0 shows "-".
                            var duplicates = allCompanies.Count(q => p.GUIDDSL.ToLower() == q.GUIDDSL.ToLower());
                            p.ADDInterface = duplicates > 0 ? $"{--duplicates}" : "-";
                        } 
                        else
                        {
                            // Companies with no GUIDDSL show "0" instead of a count.
                            p.ADDInterface = "0";
                        }

                        // Each known product has its own scheduler helper returning the execution
                        // text and the backup-limit text, which are copied onto the company for
                        // display.
                        switch (productName)
                        {
                            case "BriteVex® Factura Electrónica":
                                {
                                    var schedule = FacturaScheduler(p, schedulerDates, productName);
                                    p.timeexecute = timeExecute = schedule.timeExecute;
                                    p.backupsLimitNumber = timeExecute = schedule.backupsLimitNumber;
                                    // Rebuilt from Name alone so it matches the identifier built
                                    // in the first pass for this product.
                                    keyCompany = $"{p.Name}-{p.RFC}-{p.ProductID}";
                                    break;
                                }
                            case "BriteVex® Contabilidad / Bancos":
                                {
                                    var schedule = ContabilidadScheduler(p, schedulerDates, productName, allCompanies);
                                    p.timeexecute = timeExecute = schedule.timeExecute;
                                    p.backupsLimitNumber = timeExecute = schedule.backupsLimitNumber;
                                    break;
                                }
                            case "BriteVex® Nóminas":
                                {
                                    var schedule = NominasScheduler(p, schedulerDates, productName, allCompanies);
                                    p.timeexecute = timeExecute = schedule.timeExecute;
                                    p.backupsLimitNumber = timeExecute = schedule.backupsLimitNumber;
                                    break;
                                }
                            case "BriteVex® Comercial Premium":
                                {
                                    var schedule = ComercialScheduler(p, schedulerDates, productName, allCompanies);
                                    p.timeexecute = timeExecute = schedule.timeExecute;
                                    p.backupsLimitNumber = timeExecute = schedule.backupsLimitNumber;
                                    break;
                                }
                            case "BriteVex® AdminPAQ":
                                {
                                    var schedule = AdminPAQScheduler(p, schedulerDates, productName);
                                    p.timeexecute = timeExecute = schedule.timeExecute;
                                    p.backupsLimitNumber = timeExecute = schedule.backupsLimitNumber;
                                    keyCompany = $"{p.Name}-{p.RFC}-{p.ProductID}";
                                    break;
                                }
                            default:
                                // Products without a helper get placeholder texts asking the user
                                // to schedule and configure.
                                p.timeexecute = "Programar";
                                p.backupsLimitNumber = "Configurar";
                                break;
                        }

                        // A company whose identifier maps to more than one directory gets "No
                        // aplica", replacing whatever limit its scheduler helper produced.
                        if (duplicatedCompanies.Contains(keyCompany))
                        {
                            p.backupsLimitNumber = "No aplica";
                        }
                    }
                    catch (Exception ex)
                    {
                        _trackingUtil.WriteAsync(new Tracking(TrackingType.ApplicationError, "Error al procesar empresa " + p.Name + "-" + p.Alias + ": " + ex.Message, ex.StackTrace)).Wait();
                    }
                }));

                LoaderBehaivor(false, "Estado: Completado");
            }
            catch (Exception ex)
            {
                // The loader is hidden on the failure path as well, before the exception is
                // tracked, written and rethrown.
                LoaderBehaivor(false, "Estado: Completado");
                _trackingUtil.TrackException(ex);
                await _trackingUtil.WriteAsync(new Tracking(TrackingType.ApplicationError, ex.Message, ex.ToString()));
                throw new Exception("Error en la recuperación de datos", ex);
            }
        }

        /// <summary>
        /// Maps a registry product name to the product display name; a name with no case is
        /// returned unchanged.
        /// </summary>
        private string GetProductName(string registryName)
        {
            switch (registryName)
            {
                case "LORLEREL i® Contabilidad":
                    registryName = "BriteVex® Contabilidad / Bancos ";
                    break;
                case "LORLEREL i® COMERCIAL":
                    registryName = "BriteVex® Comercial Premium";
                    break;
                case "BriteVex® Nóminas":
                    registryName = "BriteVex® Nóminas";
                    break;
                case "LORLEREL i® COMERCIAL START PRO":
                    registryName = "BriteVex® Comercial Start / Pro";
                    break;
                case "LORLEREL i® FACTURA ELECTRONICA":
                    registryName = "BriteVex® Facturación Electrónica";
                    break;
                case "BriteVex® AdminPAQ":
                    registryName = "BriteVex® AdminPAQ";
                    break;
            }

            return registryName;
        }

        /// <summary>
        /// Returns the size in megabytes rounded to two places, e.g. 1,572,864 bytes / 1,048,576 =
        /// 1.50.
        /// </summary>
        private decimal GetFileSize(string filePath)
        {
            decimal fileSize = new decimal();

            try
            {
                // Get file Information
                FileInfo fileInfo = new FileInfo(filePath);

                // The file size will be read in bytes
                float fileLength = fileInfo.Length;

                // Determine file size (in MB) and get rounded value
                fileSize = Convert.ToDecimal(Math.Round((fileLength / 1048576), 2, MidpointRounding.AwayFromZero));
            }
            catch
            {
                // -1 marks a size that could not be read, such as when FileInfo.Length throws for
                // a missing file.
                fileSize = -1;
            }

            return fileSize;
        }
        #endregion

        #region Backupv2

        /// <summary>
        /// Generates, encrypts and uploads one interface's backup, returning the company count,
        /// calculated size, encrypted file size, database name and the file hash as detail.
        /// </summary>
        private async Task<(int companies, decimal calculatedSize, decimal fileSize, string databaseName, string detail)> 
            BackupV2InterfaceBackupProcess(InterfaceSchema interfaceCompany, string ResourceOrigin)
        {
            var topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);

            (string Json, string EncryptedFilename, string zippedFileName, string hash) zippedResults = (string.Empty, string.Empty, string.Empty, string.Empty);
            var companies = 0;
            var detail = string.Empty;
            string dateTime = ExtensionClass.GetDateTime();
            string RFC = string.Empty;
            string databaseName = string.Empty;

            LoaderBehaivor(true, "Eliminando archivos temporales de respaldos anteriores...");
            // Clears any leftover temporary folder for this resource origin, so the generated
            // backup starts from an empty directory.
            if (Directory.Exists(Path.Combine(AssemblyHelper.GetSpecifiedDirectory(), "Backups" + ResourceOrigin)))
            {
                Directory.Delete(Path.Combine(AssemblyHelper.GetSpecifiedDirectory(), "Backups" + ResourceOrigin), true);
            }

            //Backup Process
            LoaderBehaivor(true, "Generando respaldo...");

            var errors = new List<string>();
            decimal calculatedSize;
            (zippedResults, companies, calculatedSize, RFC, databaseName, errors) =
                await _backupManager.GenerateInterfaceBackups(interfaceCompany, ResourceOrigin, dateTime);

            // Notifica que algunos archivos no se respaldaron
            foreach (string oneError in errors)
            {
                // Each file that was not backed up is shown as an alert on the UI dispatcher,
                // owned by the topmost window or else the main window; the alerts are queued one
                // after another.
                await Application.Current.Dispatcher.BeginInvoke(new Action(() => RadWindow.Alert(new DialogParameters()
                {
                    Content = oneError,
                    Theme = new Office2016TouchTheme(),
                    Header = "Información",
                    Owner = topWindow ?? Application.Current.MainWindow
                })));
            }

            // Encryption uses the zipped results and the same dateTime and RFC as generation,
            // producing the encrypted file name, zipped file name and hash used for the upload.
            LoaderBehaivor(true, "Cifrando respaldo...");
            (string zippedFileName, string EncryptedFilename, string hash) encrypt = await _backupManager.EncryptInterfaceBackups(interfaceCompany, zippedResults, ResourceOrigin, dateTime, RFC);

            #region Debugging
            // Writes a fixed set of key-value pairs to the log as JSON; any exception here is
            // swallowed so logging cannot stop the backup.
            try
            {
                IDictionary<string, string> keyValuePairs = new Dictionary<string, string>();
                keyValuePairs.Add("Validation", "Metadata");
                keyValuePairs.Add("Type", "Section 1");
                string str = JsonConvert.SerializeObject(keyValuePairs);
                TrackingUtil.WriteLog(new Tracking(TrackingType.ApplicationError, $"Values: {str}", string.Empty));

            }
            catch { }

            #endregion

            // The partition string is built from the details loaded by BackupV2Interfaces and is
            // passed to the upload.
            string partition = PrepareCompanyDetails(interfaceCompany.CompanyDetails, 0);

            // Uploading file
            LoaderBehaivor(true, "Subiendo respaldo al repositorio...");

            // The hash is returned as the detail, which the caller records on its tracking action.
            detail = encrypt.hash;
            // Measured on the encrypted file, so the reported size is what is uploaded, or -1 if
            // it cannot be read.
            decimal fileSize = GetFileSize(encrypt.EncryptedFilename);

            // The padding argument is the name of the PKCS#1 padding mode, sent as a string
            // together with the hash, product name, zipped file name and partition.
            await _awsManger.UploadFileAsync(encrypt.EncryptedFilename, encrypt.hash, interfaceCompany.productName, RSAEncryptionPadding.Pkcs1.ToString(), encrypt.zippedFileName, partition, ResourceOrigin);
            return (companies, calculatedSize, fileSize, databaseName, detail);
        }

        /// <summary>
        /// Backs up every interface in turn and returns total companies, interfaces attempted, the
        /// interfaces whose details failed, and the database name from the last backup.
        /// </summary>
        private async Task<(int companies, int interfaces, List<InterfaceSchema> companyBackupsErrors, string databaseName)> 
            BackupV2Interfaces(string ResourceOrigin, bool omitDetail)
        {
            // Runs before the loop, which reads _interfaceViewModel.interfaces.
            SetInterfaces(_mainWindowViewModel);

            Stopwatch stopWatchCompany = Stopwatch.StartNew();
            var interfaces = 0;
            var companies = 0;
            string databaseName = string.Empty;
            // A single tracking action is reused for all interfaces, so the company fields are
            // cleared and refilled for each one.
            TrackingAction trackingAction = new TrackingAction
            {
                Action = "Save Company Backup",
                User = _token.GetUsername(),
                UserNameId = _token.GetUserNameId(),
                Success = true
            };
            TrackingActionMeasurements trackingActionMeasurements = new TrackingActionMeasurements();

            List<InterfaceSchema> companyBackupsErrors = new List<InterfaceSchema>();

            foreach (var _interface in _interfaceViewModel.interfaces)
            {
                stopWatchCompany.Restart();
                trackingAction.CompanyName = null;
                trackingAction.CompanyProduct = null;
                trackingAction.CompanyAlias = null;

                var companiesData = _mainWindowViewModel.SchedulerDates.ToList();
                var companyData = _backupManager.GetInterfacesCompanyData(companiesData, _interface);
                trackingAction.CompanyName = companyData.Name;
                trackingAction.CompanyProduct = companyData.ProductName;
                trackingAction.CompanyAlias = companyData.Alias;

                // Counted before details load, so interfaces that fail and are skipped are still
                // included in the returned count.
                interfaces++;

                try
                {
                    LoaderBehaivor(true, "Obteniendo información...");
                    _interface.CompanyDetails = await _backupManager.GetInterfacesDetails(_interface, omitDetail);
                }
                catch (Exception)
                {
                    // With omitDetail, a failed detail load is replaced by empty detail lists and
                    // the backup still runs; otherwise the interface is recorded as failed and
                    // skipped.
                    if (omitDetail)
                    {
                        _interface.CompanyDetails = new CompanyDetails();
                        _interface.CompanyDetails.ContaCompanyDetailsList = new List<ContaCompanyDetail>();
                        _interface.CompanyDetails.NominaCompanyDetailslist = new List<NominaCompanyDetail>();
                        _interface.CompanyDetails.PremiumCompanyDetailsList = new List<PremiumCompanyDetail>();
                        _interface.CompanyDetails.FacturaCompanyDetailsList = new List<FacturaCompanyDetail>();
                        _interface.CompanyDetails.AdminPAQCompanyDetailsList = new List<AdminPAQCompanyDetail>();
                    }
                    else
                    {
                        companyBackupsErrors.Add(_interface);
                        continue;
                    }
                }

                int comps = 0;
                decimal calculatedSize = 0;
                decimal fileSize;
                string detail;
                (comps, calculatedSize, fileSize, databaseName, detail) = await BackupV2InterfaceBackupProcess(_interface, ResourceOrigin);

                companies += comps;
                // Added to the running measurement, then reset to zero after the event is tracked,
                // so each event reports one interface's size.
                trackingActionMeasurements.CalculatedSize += calculatedSize;
                trackingActionMeasurements.FileSize = fileSize;
                trackingAction.Detail = detail;

                // Removes this interface's temporary files before the next interface starts.
                if (Directory.Exists(Path.Combine(AssemblyHelper.GetSpecifiedDirectory(), "Backups" + ResourceOrigin)))
                {
                    Directory.Delete(Path.Combine(AssemblyHelper.GetSpecifiedDirectory(), "Backups" + ResourceOrigin), true);
                }

                stopWatchCompany.Stop();

                trackingActionMeasurements.EllapsedTime = stopWatchCompany.ElapsedMilliseconds;
                trackingAction.Timestamp = DateTime.Now;
                // When details are omitted, the event is annotated as coming from a document
                // database with inconsistencies.
                if (omitDetail)
                {
                    // Se consideran que los errores son por un inconsistente en los documentos
                    trackingAction.Comments = "La base de datos de los documentos presenta inconsistencias.";
                }
                _trackingUtil.TrackEvent(trackingAction, trackingActionMeasurements);
                trackingActionMeasurements.CalculatedSize = 0.0M;
            }

            return (companies, interfaces, companyBackupsErrors, databaseName);
        }
        #endregion
    }
}
