/*
 * Runs the whole backup workflow behind the backup button. It checks disk space and the session
 * token, then handles each interface in turn: it gathers company details, backs up every selected
 * company through _backupManager, packages the result, encrypts it with CryptoUtility and uploads
 * it through _awsManger with the serialized details as metadata. Each selected general database
 * then goes through its own backup, package, encrypt and upload sequence. One TrackingAction and
 * one TrackingActionMeasurements instance are reused for every upload and reset between uploads.
 * The working folder is deleted before the run and after each upload. Any exception ends the run
 * in a single catch, and the finally block always sends a summary trace.
 */
using QuabeTix.Backup.Core.Utils;
using static QuabeTix.Backup.Core.Utils.SQLUtil;
using QuabeTix.Backup.Schema;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Telerik.Windows.Controls;

namespace QuabeTix.Backup.App
{
    /// <summary>
    /// Interaction logic for BackupUserControl.xaml
    /// </summary>
    public partial class BackupUserControl : UserControl
    {
        #region Backup

        /// <summary>
        /// Click handler, declared async void. No caller can observe its exceptions, so every
        /// failure must be handled by the try/catch/finally in this method.
        /// </summary>
        private async void RadButton_Click_Backup(object sender, RoutedEventArgs e)
        {
            // Holds the exception from the current company's components step, or null. It is set
            // to null before each company, so one company's failure cannot send a later company
            // down the alert path.
            object componentsError = default;
            // The first Topmost window, if there is one, owns every dialog shown here. When no
            // window is topmost, Application.Current.MainWindow is used as the owner instead.
            Window topWindow = (Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost));
            // Times the whole run from the click to the finally block. There, Elapsed.TotalSeconds
            // is reported as the "Ellapsed Time" property.
            Stopwatch stopWatch = Stopwatch.StartNew();
            bool success = false;
            // These counters feed the summary trace in finally. companies adds
            // product.Companies.Count, selected or not. For example, a product with 5 companies, 2
            // of them selected, adds 5.
            int interfaces = 0;
            int companies = 0;
            // Names the working folder "Backups" + ResourceOrigin under
            // AssemblyHelper.GetSpecifiedDirectory(). The same value is passed to every backup,
            // packaging, encryption and upload call.
            string ResourceOrigin = "App";
            // Restarted at the start of each interface and each general database, so it times a
            // single upload event. In the catch it reports the time since the last restart.
            Stopwatch stopWatchCompany = Stopwatch.StartNew();
            // A single instance shared by every event sent in this run. Success starts true and
            // only the catch sets it to false. The company fields and Detail are overwritten
            // before each upload.
            TrackingAction trackingAction = new TrackingAction()
            {
                Action = "Save Company Backup",
                User = _token.GetUsername(),
                UserNameId = _token.GetUserNameId(),
                Success = true
            };
            // CalculatedSize accumulates over one upload and is set back to 0 after each
            // TrackEvent. FileSize is overwritten from the encrypted file before each upload.
            TrackingActionMeasurements trackingActionMeasurements = new TrackingActionMeasurements();

            try
            {
                //perform a space HD validation
                ExtensionClass.ValidateHDSpace();

                // If either this call or the disk-space check throws, control goes straight to the
                // catch. In that case no folder is deleted and no backup is started.
                await _token.ValidateToken();

                // A null product list becomes an exception. The catch handles it and shows its
                // message through the error dialog branch.
                if (_mainWindowViewModel.Products == null)
                    throw new Exception("No se detectaron empresas por respaldar.");

                // Collects the selected companies across all products and the selected general
                // databases. These lists only decide whether there is anything to do and which
                // general databases to process.
                List<Company> companiesv = _mainWindowViewModel.Products.SelectMany(p => p.Companies.Where(t => t.GenerateBackup)).ToList();
                List<DBGeneral> dbgeneral = _mainWindowViewModel.dbgeneralesdescrp.SelectMany(p => p.dBGenerals.Where(t => t.GenerateBackup)).ToList();

                // With nothing selected, only an information dialog is shown. success stays false,
                // and the finally block still reports zero interfaces and companies.
                if(companiesv.Count == 0 && dbgeneral.Count() == 0)
                {
                    // BeginInvoke returns a DispatcherOperation, and awaiting it waits until the
                    // alert call has run on the application dispatcher.
                    await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = $"No hay registros seleccionados.",
                            Theme = new Telerik.Windows.Controls.Office2016TouchTheme(),
                            Header = "Información",
                            Owner = topWindow ?? Application.Current.MainWindow
                        });
                    }));
                }
                else
                {
                    await _token.ValidateToken();

                    // LoaderBehaivor is called with true and a status text while work is in
                    // progress. It is called with false at either end of the run.
                    LoaderBehaivor(true, "Obteniendo información...");

                    (string, string, string, string, string) zippedResults = (string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                    (string, string, string, string) zippedResultsFinal = (string.Empty, string.Empty, string.Empty, string.Empty);

                    //delete directory data
                    if (Directory.Exists(Path.Combine(AssemblyHelper.GetSpecifiedDirectory(), $"Backups{ResourceOrigin}")))
                    {
                        // Recursively removes any working folder left over, so the run starts from
                        // an empty folder. The same delete follows every upload below.
                        Directory.Delete(Path.Combine(AssemblyHelper.GetSpecifiedDirectory(), $"Backups{ResourceOrigin}"), true);
                    }

                    //set interfaces
                    SetInterfaces(_mainWindowViewModel);

                    //iterate products from interfaces
                    foreach (InterfaceSchema _interface in _interfaceViewModel.interfaces)
                    {
                        // Looks up the scheduler entry that matches this interface and copies its
                        // company data into trackingAction. The lookup does not stop the backup if
                        // it fails.
                        try
                        {
                            // Starts this interface's timing. The general-database loop reuses the
                            // same stopwatch later.
                            stopWatchCompany.Restart();
                            // Clears the previous interface's company values. If the lookup below
                            // fails, this event is then tracked with nulls rather than stale
                            // names.
                            trackingAction.CompanyName = null;
                            trackingAction.CompanyProduct = null;
                            trackingAction.CompanyAlias = null;
                            List<SchedulerDate> SchedulerDates = new List<SchedulerDate>();
                            // The first attempt matches the entry's Alias to the interface alias,
                            // and the entry's ProductName must contain the interface product name.
                            SchedulerDates = _mainWindowViewModel.SchedulerDates.Where(x => x.Alias == _interface.companyAlias && x.ProductName.Contains(_interface.productName)).ToList();

                            // When the product name contains "Fact" or "Admin" and the alias match
                            // finds nothing, the entry's Name is compared with the interface alias
                            // instead.
                            if (_interface.productName.Contains("Fact") && SchedulerDates.Count() == 0)
                            {
                                SchedulerDates = _mainWindowViewModel.SchedulerDates.Where(x => x.Name == _interface.companyAlias && x.ProductName.Contains(_interface.productName)).ToList();
                            }
                            else
                            {
                                if (_interface.productName.Contains("Admin") && SchedulerDates.Count() == 0)
                                    SchedulerDates = _mainWindowViewModel.SchedulerDates.Where(x => x.Name == _interface.companyAlias && x.ProductName.Contains(_interface.productName)).ToList();
                            }
                            // Uses the first match. An empty list makes the indexer throw, and the
                            // empty catch swallows it, so the tracking fields stay null and the
                            // backup continues.
                            trackingAction.CompanyName = SchedulerDates[0].Name;
                            trackingAction.CompanyProduct = SchedulerDates[0].ProductName;
                            trackingAction.CompanyAlias = SchedulerDates[0].Alias;
                        }
                        catch
                        {
                            // ignored
                        }
                        
                        // Counted whether or not the scheduler lookup succeeded.
                        interfaces++;

                        // A new CompanyDetails with five empty lists is created for each
                        // interface. Details gathered for one interface are therefore not carried
                        // into the next interface's upload metadata.
                        _interface.CompanyDetails = new CompanyDetails();

                        _interface.CompanyDetails.ContaCompanyDetailsList = new List<ContaCompanyDetail>();
                        _interface.CompanyDetails.NominaCompanyDetailslist = new List<NominaCompanyDetail>();
                        _interface.CompanyDetails.PremiumCompanyDetailsList = new List<PremiumCompanyDetail>();
                        _interface.CompanyDetails.FacturaCompanyDetailsList = new List<FacturaCompanyDetail>();
                        _interface.CompanyDetails.AdminPAQCompanyDetailsList = new List<AdminPAQCompanyDetail>();

                        // One timestamp for this interface, shared by every company backup, every
                        // packaging call and the encryption below.
                        var dateTime = ExtensionClass.GetDateTime();

                        // Ends up holding the RFC of the first selected company of the last
                        // product in this interface that has selected companies. That value is
                        // used by the encryption step.
                        string RFC = string.Empty;

                        //iterate products inside the interface
                        foreach (Product product in _interface.ProductsList)
                        {
                            // Adds every company of the product, including unselected ones.
                            companies += product.Companies.Count;

                            LoaderBehaivor(true, "Obteniendo información...");

                            // Products with no companies, or with none marked GenerateBackup, are
                            // skipped entirely: no details, no backups.
                            if (product.Companies.Count > 0)
                            {
                                var companiesqry = product.Companies.Where(s => s.GenerateBackup);

                                // companiesqry is a deferred query. Each ToList or First call
                                // below evaluates the GenerateBackup filter again.
                                if (companiesqry.ToList().Count > 0)
                                {
                                    var getRFC = companiesqry.Select(p => p.RFC).ToList();
                                    // Takes the first selected company's RFC. That same RFC is
                                    // then passed for every company of the product in the backup
                                    // and packaging calls.
                                    RFC = getRFC[0];

                                    // One SQLUtil per product, keyed by the product ID string. It
                                    // is reused for the detail query, for each company backup and
                                    // for its ProductName in packaging.
                                    var sqlUtil = SQLUtil.CreateInstance(product.ID.ToString());

                                    //comparing the product name to apply rules
                                    if (product.Name.ToLower().Contains("factura"))
                                    {
                                        Facturacion factura = new Facturacion();
                                        // Only the first selected company's directory and name are
                                        // read for these products. Task.Run moves the call off the
                                        // dispatcher thread.
                                        var r = await Task.Run(() => factura.GetCompanyDetailsAsync(companiesqry.First().DirectoryBase, companiesqry.First().Name, false));

                                        FacturaCompanyDetail result = r as FacturaCompanyDetail;
                                        _interface.CompanyDetails.FacturaCompanyDetailsList.Add(result);
                                    }
                                    else if (product.Name.ToLower().Contains("adminpaq"))
                                    {
                                        AdminPAQ adminPAQ = new AdminPAQ();
                                        var r = await Task.Run(() => adminPAQ.GetCompanyDetailsAsync(companiesqry.First().DirectoryBase, companiesqry.First().Name, false));

                                        AdminPAQCompanyDetail result = r as AdminPAQCompanyDetail;
                                        _interface.CompanyDetails.AdminPAQCompanyDetailsList.Add(result);
                                    }
                                    else
                                    {
                                        // For every other product, one call fetches the details of
                                        // all selected companies, using the product's server,
                                        // instance and credentials.
                                        List<Company> companiesa = await Task.Run(() => sqlUtil.GetCompaniesDetailsAsync(companiesqry.ToList(), product.Server, product.Instance, product.User, product.Password, product.Name));

                                        //for each Company in Product util to ger Details
                                        foreach (var result2 in companiesa)
                                        {
                                            // Routes each returned detail by a case-sensitive
                                            // substring of the product name. A name containing
                                            // "Contabilidad" adds to the Conta list, and the same
                                            // rule applies for "Nóminas" and "Comercial".
                                            if (product.Name.Contains("Contabilidad") && result2.GenerateBackup)
                                            {
                                                if (result2.GenerateBackup)
                                                    _interface.CompanyDetails.ContaCompanyDetailsList.Add(result2.ContaCompanyDtl);
                                            }

                                            if (product.Name.Contains("Nóminas") && result2.GenerateBackup)
                                            {
                                                if (result2.GenerateBackup)
                                                    _interface.CompanyDetails.NominaCompanyDetailslist.Add(result2.NominaCompanyDtl);
                                            }

                                            if (product.Name.Contains("Comercial") && result2.GenerateBackup)
                                            {
                                                if (result2.GenerateBackup)
                                                    _interface.CompanyDetails.PremiumCompanyDetailsList.Add(result2.PremiumCompanyDtl);
                                            }
                                        }
                                    }

                                    // Backs up each selected company of this product.
                                    // zippedResults and zippedResultsFinal are overwritten for
                                    // each company.
                                    LoaderBehaivor(true, "Generando respaldo...");
                                    //for each company inside a Product
                                    foreach (var company in product.Companies)
                                    {
                                        if (company.GenerateBackup)
                                        {
                                            // Prefers SizeCompanyDB, falls back to SizeADDDB when
                                            // the first is null, and uses 0 when both are null,
                                            // then divides by 1024. For example, SizeCompanyDB of
                                            // 3072 adds 3.
                                            trackingActionMeasurements.CalculatedSize += ((decimal?)company.SizeCompanyDB ?? (decimal?)company.SizeADDDB ?? 0) / 1024;
                                            // Returns five strings. Only Item5 is read afterwards:
                                            // it feeds the components step and every packaging
                                            // call.
                                            zippedResults = await _backupManager.BackupProductCompanyV2(sqlUtil, product, company, dateTime, RFC, ResourceOrigin);

                                            // Cleared before each company so only this company's
                                            // components failure can take the alert branch.
                                            componentsError = null;
                                            try
                                            {
                                                //check values that contains spaces
                                                company.GUIDDSL = company.GUIDDSL.Replace(" ", string.Empty);

                                                if (!string.IsNullOrEmpty(company.GUIDDSL))
                                                {
                                                    (string, string) resulti = await _backupManager.BackupComponentsV2(product, company, sqlUtil.ProductName, dateTime, zippedResults.Item5.ToString(), ResourceOrigin);
                                                    // The version is derived from the pair that the
                                                    // components backup returns.
                                                    var version = ExtensionClass.GetADDVersion(resulti.Item1, resulti.Item2);

                                                    // Writes the version into the first item of the list
                                                    // matching the product name. That item is removed
                                                    // and re-added, so it moves to the end of its list.
                                                    if (product.Name.Contains("Contabilidad"))
                                                    {
                                                        var getitem = _interface.CompanyDetails.ContaCompanyDetailsList.FirstOrDefault();
                                                        if (getitem != null)
                                                        {
                                                            _interface.CompanyDetails.ContaCompanyDetailsList.Remove(getitem);
                                                            getitem.VersionSQLADD = version;
                                                            _interface.CompanyDetails.ContaCompanyDetailsList.Add(getitem);
                                                        }
                                                    }
                                                    else if (product.Name.Contains("Nóminas"))
                                                    {
                                                        var getitem = _interface.CompanyDetails.NominaCompanyDetailslist.FirstOrDefault();
                                                        if (getitem != null)
                                                        {
                                                            _interface.CompanyDetails.NominaCompanyDetailslist.Remove(getitem);
                                                            getitem.VersionSQLADD = version;
                                                            _interface.CompanyDetails.NominaCompanyDetailslist.Add(getitem);
                                                        }
                                                    }
                                                    else if (product.Name.Contains("Comercial"))
                                                    {
                                                        var getitem = _interface.CompanyDetails.PremiumCompanyDetailsList.FirstOrDefault();
                                                        if (getitem != null)
                                                        {
                                                            _interface.CompanyDetails.PremiumCompanyDetailsList.Remove(getitem);
                                                            getitem.VersionSQLADD = version;
                                                            _interface.CompanyDetails.PremiumCompanyDetailsList.Add(getitem);
                                                        }
                                                    }
                                                }
                                            }
                                            catch (Exception componentsException)
                                            {
                                                // The exception is kept rather than rethrown, so
                                                // this company is still packaged and the run goes on
                                                // to the next company.
                                                componentsError = componentsException;
                                            }
                                            // On a components failure the user sees the message,
                                            // and the zip is built with the same SetToa variant
                                            // the product uses on success.
                                            if (componentsError is Exception ex)
                                            {
                                                await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                                {
                                                    RadWindow.Alert(new DialogParameters
                                                    {
                                                        Content = $"{ex.Message}",
                                                        Theme = new Telerik.Windows.Controls.Office2016TouchTheme(),
                                                        Header = "Información",
                                                        Owner = topWindow ?? Application.Current.MainWindow
                                                    });
                                                }));

                                                if (product.Name.ToLower().Contains("factura"))
                                                {
                                                    zippedResultsFinal = await _backupManager.SetToaFileFEAsync(product, zippedResults.Item5, dateTime, "Factura Electrónica", company.Name, RFC, ResourceOrigin);
                                                }
                                                else if (product.Name.ToLower().Contains("adminpaq"))
                                                {
                                                    zippedResultsFinal = await _backupManager.SetToaFileFEAsync(product, zippedResults.Item5, dateTime, "AdminPAQ", company.Name, RFC, ResourceOrigin);
                                                }
                                                else
                                                {
                                                    zippedResultsFinal = await _backupManager.SetToaFileAsync(product, zippedResults.Item5, dateTime, sqlUtil.ProductName, company.Alias, RFC, ResourceOrigin);
                                                }
                                            }
                                            else
                                            {
                                                componentsError = null;

                                                // The factura/adminpaq products use the FE packaging
                                                // call with a fixed origin label and the company
                                                // Name. Others use SetToaFileAsync with
                                                // sqlUtil.ProductName and the company Alias. The
                                                // value left after the last company is what gets
                                                // encrypted.
                                                if (product.Name.ToLower().Contains("factura"))
                                                {
                                                    var originType = "Factura Electrónica";
                                                    zippedResultsFinal = await _backupManager.SetToaFileFEAsync(product, zippedResults.Item5, dateTime, originType, company.Name, RFC, ResourceOrigin);
                                                }
                                                else if (product.Name.ToLower().Contains("adminpaq"))
                                                {
                                                    var originType = "AdminPAQ";
                                                    zippedResultsFinal = await _backupManager.SetToaFileFEAsync(product, zippedResults.Item5, dateTime, originType, company.Name, RFC, ResourceOrigin);
                                                }
                                                else
                                                {
                                                    zippedResultsFinal = await _backupManager.SetToaFileAsync(product, zippedResults.Item5, dateTime, sqlUtil.ProductName, company.Alias, RFC, ResourceOrigin);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Encrypts the packaged result of this interface. This happens once per
                        // interface, after every product has been processed.
                        LoaderBehaivor(true, "Cifrando respaldo...");

                        //crear archivos de respaldo cifrado
                        (string, string, string) id = ("", "", "");
                        // The encryption variant depends on the interface's productName, not on
                        // the names of the products iterated above.
                        if (_interface.productName.ToLower().Contains("factura") || _interface.productName.ToLower().Contains("adminpaq"))
                        {
                            // Returns three strings. Item2 is the file that is measured and
                            // uploaded, Item3 becomes trackingAction.Detail and the upload's
                            // second argument, and Item1 is passed through to the upload.
                            id = await Task.Run(() => CryptoUtility.EncryptInterfaceFE(zippedResultsFinal, dateTime, RFC, _interface.companyAlias, ResourceOrigin));
                        }
                        else
                        {
                            id = await Task.Run(() => CryptoUtility.EncryptInterface(zippedResultsFinal, dateTime, RFC, _interface.companyAlias, ResourceOrigin));
                        }

                        try
                        {
                            // Writes a marker entry with the JSON
                            // {"Validation":"Metadata","Type":"Section 1"}. Section numbers 1 to 5
                            // show which upload path was reached. Any exception while logging is
                            // swallowed so it cannot abort the backup.
                            var values = new Dictionary<string, string>();
                            values.Add("Validation", "Metadata");
                            values.Add("Type", "Section 1");
                            var jsonformatted = JsonConvert.SerializeObject(values);
                            TrackingUtil.WriteLog(new QuabeTix.Backup.Schema.Tracking(TrackingType.Error, $"Values: {jsonformatted}", string.Empty));
                        }
                        catch
                        {

                        }

                        // Serializes this interface's collected details into the string sent as
                        // upload metadata.
                        string extPropertiesAdd = PrepareCompanyDetails(_interface.CompanyDetails, 0);

                        LoaderBehaivor(true, "Subiendo respaldo al repositorio...");

                        trackingAction.Detail = id.Item3;
                        // FileSize is taken from the encrypted file, whereas CalculatedSize came
                        // from the database sizes summed above.
                        trackingActionMeasurements.FileSize = GetFileSize(id.Item2);
                        // Uploads under the interface's product name. The textual form of the
                        // PKCS#1 padding descriptor is passed along with Item1 and the serialized
                        // details.
                        await _awsManger.UploadFileAsync(id.Item2, id.Item3, _interface.productName, RSAEncryptionPadding.Pkcs1.ToString(), id.Item1, extPropertiesAdd, ResourceOrigin);

                        //delete directory data
                        if (Directory.Exists(Path.Combine(AssemblyHelper.GetSpecifiedDirectory(), $"Backups{ResourceOrigin}")))
                        {
                            // Removes this interface's working files after the upload, so the next
                            // interface packages only its own output.
                            Directory.Delete(Path.Combine(AssemblyHelper.GetSpecifiedDirectory(), $"Backups{ResourceOrigin}"), true);
                        }

                        // Sends one event per interface. CalculatedSize is then set to 0 so sizes
                        // do not carry into the next event.
                        stopWatchCompany.Stop();
                        trackingActionMeasurements.EllapsedTime = stopWatchCompany.ElapsedMilliseconds;
                        trackingAction.Timestamp = DateTime.Now;
                        _trackingUtil.TrackEvent(trackingAction, trackingActionMeasurements, false);
                        trackingActionMeasurements.CalculatedSize = 0;
                    }
                    
                    //generating local backup for the general databases
                    var dateTimes = ExtensionClass.GetDateTime();

                    // Each selected general database gets its own backup, package, encrypt and
                    // upload sequence. All of them share the single timestamp taken just above.
                    foreach (DBGeneral bdg in dbgeneral)
                    {
                        // Restarts the event timer and sets the tracking fields to the database
                        // name and a fixed product label.
                        stopWatchCompany.Restart();
                        trackingAction.CompanyName = bdg.DataBase;
                        trackingAction.CompanyProduct = "BriteVex® BD Generales";
                        trackingAction.CompanyAlias = bdg.DataBase;
                        // Uses the same size fallback and the same division by 1024 as the company
                        // backups.
                        trackingActionMeasurements.CalculatedSize += ((decimal?)bdg.SizeCompanyDB ?? (decimal?)bdg.SizeADDDB ?? 0) / 1024;

                        // The product lists stay empty here. Only BDGeneralesDetailList is filled,
                        // so the uploaded metadata describes just this database.
                        CompanyDetails companydetails = new CompanyDetails();

                        List<ContaCompanyDetail> contacompanyList = new List<ContaCompanyDetail>();
                        List<NominaCompanyDetail> nominacompanyList = new List<NominaCompanyDetail>();
                        List<PremiumCompanyDetail> premiumcompanyList = new List<PremiumCompanyDetail>();
                        List<FacturaCompanyDetail> facturacompanyList = new List<FacturaCompanyDetail>();
                        List<AdminPAQCompanyDetail> adminpaqcompanyList = new List<AdminPAQCompanyDetail>();

                        companydetails.ContaCompanyDetailsList = contacompanyList;
                        companydetails.NominaCompanyDetailslist = nominacompanyList;
                        companydetails.PremiumCompanyDetailsList = premiumcompanyList;
                        companydetails.FacturaCompanyDetailsList = facturacompanyList;
                        companydetails.AdminPAQCompanyDetailsList = adminpaqcompanyList;

                        // Fresh detail objects for each database. Each branch below adds exactly
                        // one movement entry and one machine/SQL-version entry.
                        List<BDGeneralesDetail> basedatosgeneralesList = new List<BDGeneralesDetail>();
                        BDGeneralesDetail basedatosgenerales = new BDGeneralesDetail();

                        List<BDGeneralsDetails> extdetailsList = new List<BDGeneralsDetails>();
                        List<BDMovimientos> movList = new List<BDMovimientos>();

                        BDGeneralsDetails extdetails = new BDGeneralsDetails();
                        BDMovimientos mov = new BDMovimientos();

                        (string, string, string) res;

                        // Branches compare the database name exactly. A name that matches no
                        // branch uploads nothing, but the event below is still sent.
                        if (bdg.DataBase == "GeneralesSQL")
                        {
                            res = ("", "", "");

                            LoaderBehaivor(true, "Generando respaldo de GeneralesSQL...");

                            // Connection settings come from the last product with this exact name.
                            // If none matches, dataconection is null and reading its Server throws
                            // into the outer catch, ending the run.
                            Product dataconection = _mainWindowViewModel.Products.Where(x => x.Name == "BriteVex® Contabilidad / Bancos").LastOrDefault();
                            var resultFactura = await _backupManager.ExecuteBackupScriptAsyncDBGeneral(bdg.DataBase, bdg.DataBase, dateTimes, dataconection.Server, dataconection.Instance, dataconection.User, dataconection.Password, dataconection.Name, ResourceOrigin);
                            // Packages with the "BDG_" label and the database name in both name
                            // positions. The result is then encrypted with the database name and
                            // "BDG_".
                            zippedResultsFinal = await _backupManager.SetToaFileAsync(dataconection, zippedResults.Item5, dateTimes, "BDG_", bdg.DataBase, bdg.DataBase, ResourceOrigin);

                            LoaderBehaivor(true, "Cifrando respaldo...");

                            //crear archivos de respaldo cifrado
                            res = await Task.Run(() => CryptoUtility.EncryptInterface(zippedResultsFinal, dateTimes, bdg.DataBase, "BDG_", ResourceOrigin));

                            // Reads the SQL Server version through the same connection, and it is
                            // stored in the metadata below.
                            var Versionsql = await SQLUtil.GetVersionSql(dataconection.Server, dataconection.Instance, dataconection.User, dataconection.Password, bdg.DataBase);
                            // Builds the metadata: the database name, its
                            // Empresas/Perfiles/Usuarios values, this machine's name and the SQL
                            // version.
                            basedatosgenerales.NameBDGeneral = bdg.DataBase;
                            mov.Empresas = bdg.Empresas;
                            mov.Perfiles = bdg.Perfiles;
                            mov.Usuarios = bdg.Usuarios;
                            movList.Add(mov);
                            basedatosgenerales.BDMovimientos = movList;
                            extdetails.Equipo = Environment.MachineName;
                            extdetails.VersionSQL = Versionsql;
                            extdetailsList.Add(extdetails);
                            basedatosgenerales.BDGeneralsDetails = extdetailsList;

                            basedatosgeneralesList.Add(basedatosgenerales);
                            companydetails.BDGeneralesDetailList = basedatosgeneralesList;

                            // Marker entry for Section 2, handled like Section 1, with logging
                            // errors swallowed.
                            try
                            {
                                var values = new Dictionary<string, string>();
                                values.Add("Validation", "Metadata");
                                values.Add("Type", "Section 2");
                                var jsonformatted = JsonConvert.SerializeObject(values);
                                TrackingUtil.WriteLog(new QuabeTix.Backup.Schema.Tracking(TrackingType.Error, $"Values: {jsonformatted}", string.Empty));
                            }
                            catch
                            {

                            }

                            var extpropertiesgeneral = PrepareCompanyDetails(companydetails, 0);

                            LoaderBehaivor(true, "Subiendo respaldo al repositorio...");

                            trackingAction.Detail = res.Item3;
                            trackingActionMeasurements.FileSize = GetFileSize(res.Item2);
                            // General databases are uploaded under the fixed category "generales"
                            // instead of a product name.
                            await _awsManger.UploadFileAsync(res.Item2, res.Item3, "generales", RSAEncryptionPadding.Pkcs1.ToString(), res.Item1, extpropertiesgeneral, ResourceOrigin);

                            //delete directory data
                            if (Directory.Exists(Path.Combine(AssemblyHelper.GetSpecifiedDirectory(), $"Backups{ResourceOrigin}")))
                            {
                                Directory.Delete(Path.Combine(AssemblyHelper.GetSpecifiedDirectory(), $"Backups{ResourceOrigin}"), true);
                            }
                        }

                        // Same sequence as the branch above, with connection settings from the
                        // payroll product and marker Section 3.
                        if (bdg.DataBase == "nomGenerales")
                        {
                            LoaderBehaivor(true, "Generando respaldo de nomGenerales...");

                            res = ("", "", "");

                            // LastOrDefault again; a missing product leaves dataconection null,
                            // and the catch ends the run.
                            Product dataconection = _mainWindowViewModel.Products.Where(x => x.Name == "BriteVex® Nóminas").LastOrDefault();
                            var resultFactura = await _backupManager.ExecuteBackupScriptAsyncDBGeneral(bdg.DataBase, bdg.DataBase, dateTimes, dataconection.Server, dataconection.Instance, dataconection.User, dataconection.Password, dataconection.Name, ResourceOrigin);
                            zippedResultsFinal = await _backupManager.SetToaFileAsync(dataconection, zippedResults.Item5, dateTimes, "BDG_", bdg.DataBase, bdg.DataBase, ResourceOrigin);

                            LoaderBehaivor(true, "Cifrando respaldo...");

                            //crear archivos de respaldo cifrado
                            res = await Task.Run(() => CryptoUtility.EncryptInterface(zippedResultsFinal, dateTimes, bdg.DataBase, "BDG_", ResourceOrigin));

                            var Versionsql = await SQLUtil.GetVersionSql(dataconection.Server, dataconection.Instance, dataconection.User, dataconection.Password, bdg.DataBase);
                            basedatosgenerales.NameBDGeneral = bdg.DataBase;
                            mov.Empresas = bdg.Empresas;
                            mov.Perfiles = bdg.Perfiles;
                            mov.Usuarios = bdg.Usuarios;
                            movList.Add(mov);
                            basedatosgenerales.BDMovimientos = movList;
                            extdetails.Equipo = Environment.MachineName;
                            extdetails.VersionSQL = Versionsql;
                            extdetailsList.Add(extdetails);
                            basedatosgenerales.BDGeneralsDetails = extdetailsList;
                            basedatosgeneralesList.Add(basedatosgenerales);
                            companydetails.BDGeneralesDetailList = basedatosgeneralesList;

                            try
                            {
                                var values = new Dictionary<string, string>();
                                values.Add("Validation", "Metadata");
                                values.Add("Type", "Section 3");
                                var jsonformatted = JsonConvert.SerializeObject(values);
                                TrackingUtil.WriteLog(new QuabeTix.Backup.Schema.Tracking(TrackingType.Error, $"Values: {jsonformatted}", string.Empty));
                            }
                            catch
                            {

                            }

                            var extpropertiesgeneral = PrepareCompanyDetails(companydetails, 0);

                            LoaderBehaivor(true, "Subiendo respaldo al repositorio...");

                            trackingAction.Detail = res.Item3;
                            trackingActionMeasurements.FileSize = GetFileSize(res.Item2);
                            await _awsManger.UploadFileAsync(res.Item2, res.Item3, "generales", RSAEncryptionPadding.Pkcs1.ToString(), res.Item1, extpropertiesgeneral, ResourceOrigin);

                            //delete directory data
                            if (Directory.Exists(Path.Combine(AssemblyHelper.GetSpecifiedDirectory(), $"Backups{ResourceOrigin}")))
                            {
                                Directory.Delete(Path.Combine(AssemblyHelper.GetSpecifiedDirectory(), $"Backups{ResourceOrigin}"), true);
                            }
                        }

                        // This selection covers two databases. RepositorioAdminPAQ is backed up
                        // first, then CompacWAdmin, both through the same connection.
                        if (bdg.DataBase == "CompacWAdmin RepositorioAdminPAQ")
                        {
                            LoaderBehaivor(true, "Generando respaldo de CompacWAdmin RepositorioAdminPAQ...");

                            res = ("", "", "");

                            Product dataconection = _mainWindowViewModel.Products.Where(x => x.Name == "BriteVex® Comercial Premium").LastOrDefault();
                            var resultFactura = await _backupManager.ExecuteBackupScriptAsyncDBGeneral("RepositorioAdminPAQ", "RepositorioAdminPAQ", dateTimes, dataconection.Server, dataconection.Instance, dataconection.User, dataconection.Password, dataconection.Name, ResourceOrigin);
                            var resultFactura1 = await _backupManager.ExecuteBackupScriptAsyncDBGeneral("CompacWAdmin", "CompacWAdmin", dateTimes, dataconection.Server, dataconection.Instance, dataconection.User, dataconection.Password, dataconection.Name, ResourceOrigin);
                            
                            // Packages both backups one after the other; zippedResultsFinal is
                            // assigned by each call.
                            zippedResultsFinal = await _backupManager.SetToaFileAsync(dataconection, zippedResults.Item5, dateTimes, "BDG_", "RepositorioAdminPAQ", "RepositorioAdminPAQ", ResourceOrigin);
                            zippedResultsFinal = await _backupManager.SetToaFileAsync(dataconection, zippedResults.Item5, dateTimes, "BDG_", "CompacWAdmin", "CompacWAdmin", ResourceOrigin);

                            LoaderBehaivor(true, "Cifrando respaldo...");

                            //crear archivos de respaldo cifrado
                            res = await Task.Run(() => CryptoUtility.EncryptInterface(zippedResultsFinal, dateTimes, "CompacWAdmin", "BDG_", ResourceOrigin));

                            // The version is read from CompacWAdmin, while the metadata stores the
                            // combined selection name from bdg.DataBase.
                            var Versionsql = await SQLUtil.GetVersionSql(dataconection.Server, dataconection.Instance, dataconection.User, dataconection.Password, "CompacWAdmin");
                            basedatosgenerales.NameBDGeneral = bdg.DataBase;
                            mov.Empresas = bdg.Empresas;
                            mov.Perfiles = bdg.Perfiles;
                            mov.Usuarios = bdg.Usuarios;
                            movList.Add(mov);
                            basedatosgenerales.BDMovimientos = movList;
                            extdetails.Equipo = Environment.MachineName;
                            extdetails.VersionSQL = Versionsql;
                            extdetailsList.Add(extdetails);
                            basedatosgenerales.BDGeneralsDetails = extdetailsList;
                            basedatosgeneralesList.Add(basedatosgenerales);
                            companydetails.BDGeneralesDetailList = basedatosgeneralesList;

                            try
                            {
                                var values = new Dictionary<string, string>();
                                values.Add("Validation", "Metadata");
                                // Marker for Section 4, with logging errors swallowed.
                                values.Add("Type", "Section 4");
                                var jsonformatted = JsonConvert.SerializeObject(values);
                                TrackingUtil.WriteLog(new QuabeTix.Backup.Schema.Tracking(TrackingType.Error, $"Values: {jsonformatted}", string.Empty));
                            }
                            catch
                            {

                            }

                            var extpropertiesgeneral = PrepareCompanyDetails(companydetails, 0);

                            LoaderBehaivor(true, "Subiendo respaldo al repositorio...");

                            trackingAction.Detail = res.Item3;
                            trackingActionMeasurements.FileSize = GetFileSize(res.Item2);
                            await _awsManger.UploadFileAsync(res.Item2, res.Item3, "generales", RSAEncryptionPadding.Pkcs1.ToString(), res.Item1, extpropertiesgeneral, ResourceOrigin);

                            //delete directory data
                            if (Directory.Exists(Path.Combine(AssemblyHelper.GetSpecifiedDirectory(), $"Backups{ResourceOrigin}")))
                            {
                                Directory.Delete(Path.Combine(AssemblyHelper.GetSpecifiedDirectory(), $"Backups{ResourceOrigin}"), true);
                            }
                        }

                        // Same sequence as the other general databases, but the connection comes
                        // from the awaited GetProductADD call instead of a name lookup.
                        if (bdg.DataBase == "DB_Directory")
                        {
                            LoaderBehaivor(true, "Generando respaldo de DB_Directory...");

                            res = ("", "", "");

                            Product product =  new Product("ADD");
                            Product dataconection = await _mainWindowViewModel.GetProductADD();
                            var resultFactura = await _backupManager.ExecuteBackupScriptAsyncDBGeneral(bdg.DataBase, bdg.DataBase, dateTimes, dataconection.Server, dataconection.Instance, dataconection.User, dataconection.Password, dataconection.Name, ResourceOrigin);
                            zippedResultsFinal = await _backupManager.SetToaFileAsync(dataconection, zippedResults.Item5, dateTimes, "BDG_", bdg.DataBase, bdg.DataBase, ResourceOrigin);

                            LoaderBehaivor(true, "Cifrando respaldo...");

                            //crear archivos de respaldo cifrado
                            res = await Task.Run(() => CryptoUtility.EncryptInterface(zippedResultsFinal, dateTimes, bdg.DataBase, "BDG_", ResourceOrigin));

                            var Versionsql = await SQLUtil.GetVersionSql(dataconection.Server, dataconection.Instance, dataconection.User, dataconection.Password, bdg.DataBase);
                            basedatosgenerales.NameBDGeneral = bdg.DataBase;
                            mov.Empresas = bdg.Empresas;
                            mov.Perfiles = bdg.Perfiles;
                            mov.Usuarios = bdg.Usuarios;
                            movList.Add(mov);
                            basedatosgenerales.BDMovimientos = movList;
                            extdetails.Equipo = Environment.MachineName;
                            extdetails.VersionSQL = Versionsql;
                            extdetailsList.Add(extdetails);
                            basedatosgenerales.BDGeneralsDetails = extdetailsList;

                            basedatosgeneralesList.Add(basedatosgenerales);
                            companydetails.BDGeneralesDetailList = basedatosgeneralesList;

                            try
                            {
                                var values = new Dictionary<string, string>();
                                values.Add("Validation", "Metadata");
                                // Marker for Section 5, with logging errors swallowed.
                                values.Add("Type", "Section 5");
                                var jsonformatted = JsonConvert.SerializeObject(values);
                                TrackingUtil.WriteLog(new QuabeTix.Backup.Schema.Tracking(TrackingType.Error, $"Values: {jsonformatted}", string.Empty));
                            }
                            catch
                            {

                            }

                            var extpropertiesgeneral = PrepareCompanyDetails(companydetails, 0);

                            LoaderBehaivor(true, "Subiendo respaldo al repositorio...");

                            trackingAction.Detail = res.Item3;
                            trackingActionMeasurements.FileSize = GetFileSize(res.Item2);
                            await _awsManger.UploadFileAsync(res.Item2, res.Item3, "generales", RSAEncryptionPadding.Pkcs1.ToString(), res.Item1, extpropertiesgeneral, ResourceOrigin);

                            //delete directory data
                            if (Directory.Exists(Path.Combine(AssemblyHelper.GetSpecifiedDirectory(), $"Backups{ResourceOrigin}")))
                            {
                                Directory.Delete(Path.Combine(AssemblyHelper.GetSpecifiedDirectory(), $"Backups{ResourceOrigin}"), true);
                            }
                        }
                       
                        // Sends one event per general database and sets CalculatedSize back to 0,
                        // as in the interface loop.
                        stopWatchCompany.Stop();
                        trackingActionMeasurements.EllapsedTime = stopWatchCompany.ElapsedMilliseconds;
                        trackingAction.Timestamp = DateTime.Now;
                        _trackingUtil.TrackEvent(trackingAction, trackingActionMeasurements, false);
                        trackingActionMeasurements.CalculatedSize = 0;
                    }

                    // Set only after every interface and every general database has been uploaded
                    // without an exception reaching the catch.
                    success = true;

                    LoaderBehaivor(false, "Estado: Completado");

                    //clean interfaces
                    _interfaceViewModel.interfaces.Clear();

                    //add tracking log for execution                    
                    await _trackingUtil.WriteAsync(new Backup.Schema.Tracking(TrackingType.Successful, $"Se terminó la ejecución de respaldos.", ""));

                    // Runs only on the successful path. After a failure the selections are left as
                    // they were.
                    UncheckBackup();

                    await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = $"¡Se han generado los respaldos exitosamente!",
                            Theme = new Telerik.Windows.Controls.Office2016TouchTheme(),
                            Header = "Información",
                            Owner = topWindow ?? Application.Current.MainWindow
                        });
                    }));
                }               
            }
            catch (Exception ex)
            {
                // Records the exception and writes an error entry with its message and full text.
                // This happens before the dialog is shown.
                _trackingUtil.TrackException(ex);

                await _trackingUtil.WriteAsync(new Backup.Schema.Tracking(TrackingType.Error, ex.Message, $"{ex}"));

                string messagereturncatch = string.Empty;
                // A message containing this fragment is replaced with a short message saying the
                // database is in use. Any other message is shown as it is.
                if (ex.Message.Contains("the current backup or file manipulation"))
                {
                    messagereturncatch = "La base de datos está en uso.";
                }
                else
                {
                    messagereturncatch = ex.Message;
                }

                // This specific message is shown unchanged under the "Información" header. Every
                // other message goes through ExtensionClass.MessageRepleace and appears under the
                // "Error" header with the IconTemplate resource.
                if (messagereturncatch.Contains($"No es posible generar el respaldo. \nPor favor asegúrate de cerrar la empresa."))
                {
                    await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = $"{messagereturncatch}",
                            Theme = new Telerik.Windows.Controls.Office2016TouchTheme(),
                            Header = "Información",
                            Owner = topWindow ?? Application.Current.MainWindow
                        });
                    }));
                    trackingAction.Comments = $"{messagereturncatch}";
                }
                else
                {
                    await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = $"{ExtensionClass.MessageRepleace(messagereturncatch)}",
                            Theme = new Telerik.Windows.Controls.Office2016TouchTheme(),
                            Header = "Error",
                            IconTemplate = Resources["IconTemplate"] as DataTemplate,
                            Owner = topWindow ?? Application.Current.MainWindow
                        });
                    }));
                    trackingAction.Comments = $"{ExtensionClass.MessageRepleace(messagereturncatch)}";
                }

                LoaderBehaivor(false, "Estado: Completado");

                // Sends the failed event using the company fields left by the iteration that
                // threw, with the time since the last restart of stopWatchCompany.
                stopWatchCompany.Stop();
                trackingActionMeasurements.EllapsedTime = stopWatchCompany.ElapsedMilliseconds;
                trackingAction.Timestamp = DateTime.Now;
                trackingAction.Success = false;
                _trackingUtil.TrackEvent(trackingAction, trackingActionMeasurements, false);
            }
            finally
            {
                // Runs on success, on failure and when nothing was selected, so every click
                // produces exactly one summary trace.
                stopWatch.Stop();

                //add tracking to analytics - AppInsights
                Dictionary<string, string> properties = new Dictionary<string, string>
                {
                    { "Success", success.ToString() },
                    { "Ellapsed Time", stopWatch.Elapsed.TotalSeconds.ToString() },
                    { "Interfaces", interfaces.ToString() },
                    { "Companies", companies.ToString() }
                };

                // Sends the success flag, total seconds and the interface and company counts as
                // Information-level properties under the name returned by
                // ExtensionClass.GetMethodName.
                _trackingUtil.TrackTrace(ExtensionClass.GetMethodName("RadButton_Click_Backup"), Microsoft.ApplicationInsights.DataContracts.SeverityLevel.Information, properties);
            }
        }

        #endregion Backup
    }
}
