/*
 * Refreshes the backup screen's data. RefreshDataContext first validates the session token, then
 * loads five products, the general databases, the global configuration and the schedules. It then
 * fills in each company's schedule text, backup-limit text, duplicate marker, linked-company count
 * and picture. ComercialScheduler is one of the per-product methods called from that company loop,
 * and it reads _globalConfiguration, which is assigned just before the loop starts. A failure
 * loading one product or one company is reported and skipped; a token failure or any other
 * unhandled error is rethrown wrapped in a new Exception.
 */
using QuabeTix.Backup.Core;
using QuabeTix.Backup.Core.Constants;
using QuabeTix.Backup.Schema;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using QuabeTix.Backup.Core.Utils;

namespace QuabeTix.Backup.App
{
    /// <summary>
    /// Interaction logic for BackupUserControl.xaml
    /// </summary>
    public partial class BackupUserControl : UserControl
    {
        /// <summary>
        /// Returns the schedule text and backup-limit text for a Comercial company, and also writes
        /// both onto the company. Companies with a GUIDDSL are matched against the schedules by
        /// GUID, RFC and product name. A nonzero Nóminas schedule is used first, then a nonzero
        /// Contabilidad / Bancos schedule, and only then the company's own schedule. Companies
        /// without a GUIDDSL are matched by RFC, alias and product instead. The companies parameter
        /// is not read.
        /// </summary>
        public (string timeExecute, string backupsLimitNumber) ComercialScheduler(Company company, List<SchedulerDate> schedulerDates, string nameproduct, IEnumerable<Company> companies)
        {
            // A zero TimeSpan, used as the baseline for asking whether a linked schedule has any
            // hourweek or daysmonth value set.
            TimeSpan timeSpan = new TimeSpan(0, 0, 0, 0);
            List<SchedulerDate> listSQL = new List<SchedulerDate>(), listSQL2 = new List<SchedulerDate>();
            // The default limit text. Every path that returns without a matching schedule keeps
            // it.
            company.backupsLimitNumber = "Configurar";

            if (!string.IsNullOrEmpty(company.GUIDDSL))
            {
                // The Guid constructor throws FormatException on a malformed string. In
                // RefreshDataContext that exception is caught by the per-company handler.
                Guid guidcompany = new Guid(company.GUIDDSL);

                List<SchedulerDate> listPRO = new List<SchedulerDate>();
                // This match requires alias, GUID, product name and RFC to be equal. Only the
                // first match is used further on.
                listPRO = schedulerDates.Where(x => (x.Alias.Equals(company.Alias)
                                && x.GUID.Equals(guidcompany)
                                && x.ProductName.Equals(nameproduct)
                                && x.RFC.ToString() == company.RFC.ToString()
                                )).ToList();

                if (listPRO.Count() > 0)
                {
                    // With "1" the company's own limit is shown when it is above zero. A null or
                    // zero limit falls back to "Configurar". For example, a limit of 5 gives "05 -
                    // Config. Personalizada". Any other value defers to the global setting.
                    if (listPRO[0].BackupsLimitNumberUseConfiguration == "1")
                    {
                        company.backupsLimitNumber = (listPRO[0].BackupsLimitNumber > 0) ? string.Format("{0:D2} - Config. Personalizada", listPRO[0].BackupsLimitNumber.Value) : "Configurar";
                    }
                    else
                    {
                        // The global limit is shown only when the active flag is set and not "0".
                        // For example, a global limit of 7 gives "07 - Config. Global".
                        company.backupsLimitNumber = (_globalConfiguration.GlobalBackupLimitNumerActive == null || _globalConfiguration.GlobalBackupLimitNumerActive == "0") ? "Configurar" : string.Format("{0:D2} - Config. Global", _globalConfiguration.BackupsLimitNumber.Value);
                    }
                }
                String str = "BriteVex® Nóminas";

                // The linked Nóminas schedule is matched on GUID and RFC but not alias, so it may
                // carry a different alias than this company.
                listSQL2 = schedulerDates.Where(x => (
                                x.GUID.Equals(guidcompany)
                                && x.ProductName.Equals(str)
                                && x.RFC.ToString() == company.RFC.ToString()
                                )).ToList();
                if (listSQL2.Count() > 0)
                {
                    // A schedule counts as set when either its hourweek or its daysmonth differs
                    // from zero. When it is set, its time text is returned together with the limit
                    // text already computed from listPRO.
                    if (listSQL2[0].hourweek != timeSpan || listSQL2[0].daysmonth != timeSpan)
                    {
                        company.timeexecute = SetStringDate(listSQL2, true);
                        return (company.timeexecute, company.backupsLimitNumber);
                    }
                }

                List<SchedulerDate> listSQL3 = new List<SchedulerDate>();
                String str2 = "BriteVex® Contabilidad / Bancos";

                // Same lookup as the Nóminas one, for Contabilidad / Bancos. It is consulted only
                // when no set Nóminas schedule was found.
                listSQL3 = schedulerDates.Where(x => (
                                x.GUID.Equals(guidcompany)
                                && x.ProductName.Equals(str2)
                                && x.RFC.ToString() == company.RFC.ToString()
                                )).ToList();

                if (listSQL3.Count() > 0)
                {
                    if (listSQL3[0].hourweek != timeSpan || listSQL3[0].daysmonth != timeSpan)
                    {
                        company.timeexecute = SetStringDate(listSQL3, true);
                        return (company.timeexecute, company.backupsLimitNumber);
                    }
                }

                // Reached only when neither linked product has a set schedule. The limit is
                // recomputed with the same rule as above, and the time is formatted from the
                // company's own schedule with the flag false.
                if (listPRO.Count() > 0)
                {
                    if (listPRO[0].BackupsLimitNumberUseConfiguration == "1")
                    {
                        company.backupsLimitNumber = (listPRO[0].BackupsLimitNumber > 0) ? string.Format("{0:D2} - Config. Personalizada", listPRO[0].BackupsLimitNumber.Value) : "Configurar";
                    }
                    else
                    {
                        company.backupsLimitNumber = (_globalConfiguration.GlobalBackupLimitNumerActive == null || _globalConfiguration.GlobalBackupLimitNumerActive == "0") ? "Configurar" : string.Format("{0:D2} - Config. Global", _globalConfiguration.BackupsLimitNumber.Value);
                    }

                    company.timeexecute = SetStringDate(listPRO, false);
                    return (company.timeexecute, company.backupsLimitNumber);
                }
            }
            else
            {
                // A blank alias is replaced by the company name before matching. This change stays
                // on the company object.
                if (company.Alias.ToString() == "") company.Alias = company.Name;

                // Without a GUID the company is identified by RFC, alias and product name
                // together.
                listSQL = schedulerDates.Where(x => (
                                x.RFC.ToString() == company.RFC.ToString()
                                && x.Alias.ToString() == company.Alias.ToString()
                                && x.ProductName.Equals(nameproduct)
                                )).ToList();

                if (listSQL.Count() > 0)
                {
                    company.timeexecute = SetStringDate(listSQL, false);
                    if (listSQL[0].BackupsLimitNumberUseConfiguration == "1")
                    {
                        company.backupsLimitNumber = (listSQL[0].BackupsLimitNumber > 0) ? string.Format("{0:D2} - Config. Personalizada", listSQL[0].BackupsLimitNumber.Value) : "Configurar";
                    }
                    else
                    {
                        company.backupsLimitNumber = (_globalConfiguration.GlobalBackupLimitNumerActive == null || _globalConfiguration.GlobalBackupLimitNumerActive == "0") ? "Configurar" : string.Format("{0:D2} - Config. Global", _globalConfiguration.BackupsLimitNumber.Value);
                    }

                    return (company.timeexecute, company.backupsLimitNumber);
                }
            }

            // Reached only when no own schedule matched, so the limit is still "Configurar" and
            // the time text is whatever the company already held.
            return (company.timeexecute.ToString(), company.backupsLimitNumber);
        }

        public async Task RefreshDataContext()
        {
            // The topmost window, if any, becomes the owner of the error dialogs below; otherwise
            // the main window is used.
            Window topWindow = Application.Current.Windows.Cast<Window>()
            .FirstOrDefault(win => win.Topmost);
            try
            {
                // A token failure stops the refresh before any data is touched and surfaces as a
                // user-facing message.
                await this._token.ValidateToken();
            }
            catch (Exception ex1)
            {
                this._trackingUtil.TrackException(ex1);
                throw new Exception("Por favor autentícate con tu usuario " + Environment.NewLine + "de QuabeTix e inténtalo de nuevo.", ex1);
            }
            try
            {
                // The product collection is replaced on every refresh, so products from earlier
                // refreshes do not accumulate.
                this._mainWindowViewModel.Products = new ObservableCollection<QuabeTix.Backup.Schema.Product>();
                List<IProductContants> ProductContans = new List<IProductContants>()
        {
          new ProductContants.Contabilidad(),
          new ProductContants.Comercial(),
          new ProductContants.Nominas(),
          new ProductContants.Facturacion(),
          new ProductContants.AdminPAQ()
        };
                // The view model is assigned as DataContext only once; later refreshes reuse it.
                if (this.DataContext == null)
                    this.DataContext = (object)this._mainWindowViewModel;

                // ex is declared once, outside the loop, and captured by the dialog lambdas. Each
                // BeginInvoke is awaited, so the queued action reads ex before the next iteration
                // can reassign it.
                Exception ex;
                foreach (IProductContants item in ProductContans)
                {
                    try
                    {
                        LoaderBehaivor(true, "Obteniendo Empresas de " + GetProductName((string)item.INSTALLED_NAME), false);
                        Product productn = await this._mainWindowViewModel.GetProduct(item);
                        Product product = productn;
                        this._mainWindowViewModel.Products.Add(product);
                    }
                    catch (Exception ext1)
                    {
                        ex = ext1;
                        // A product that is not installed is skipped with no dialog.
                        if (ex.Message.Equals("Producto No Instalado"))
                            continue;
                        else if (ex.Message.Contains(@"Servidor\Lorlerel.properties"))
                        {

                            // An error whose message mentions the server properties path is shown
                            // as the terminal-configuration message instead of the raw text.
                            ex = new Exception("La configuración que se tiene en este equipo es Terminal,\npor lo cual no es posible generar respaldos,\nsolo se pueden visualizar los archivos locales.");
                        }

                        await Application.Current.Dispatcher.BeginInvoke((Delegate)new Action(() =>
                        {
                            DialogParameters dialogParameters = new DialogParameters();
                            dialogParameters.Content = (object)ex.Message.MessageRepleace();
                            dialogParameters.Theme = (Theme)new Office2016TouchTheme();
                            dialogParameters.Header = (object)"Error";
                            dialogParameters.IconTemplate = this.Resources["IconTemplate"] as DataTemplate;
                            dialogParameters.Owner = (ContentControl)topWindow ?? Application.Current.MainWindow;
                            RadWindow.Alert(dialogParameters);
                        }));
                        // After the error dialog the loop continues, so the remaining products
                        // still load.
                        LoaderBehaivor(false, "Estado: Completado", true);
                        continue;
                    }
                }

                try
                {
                    LoaderBehaivor(true, "Obteniendo Bases de datos generales", false);
                    // The general-database query runs on a pool thread. The await resumes on the
                    // UI context, which is what allows griddatabase to be changed right after.
                    List<DBGeneral> dbs = await Task.Run(async () => await this._mainWindowViewModel.GetDBGeneral(this._mainWindowViewModel.Products.ToList<Product>()));
                    int count = dbs.Count();
                    if (count == 0)
                    {

                        // With no general databases the database grid is hidden. It is not made
                        // visible again anywhere here.
                        this.griddatabase.Visibility = Visibility.Hidden;
                    }
                    LoaderBehaivor(true, "Estado: Completado", false);
                }
                catch (Exception ex2)
                {

                    // A failure loading databases is reported but does not stop the refresh;
                    // companies are still processed.
                    ex = ex2;
                    this._trackingUtil.TrackException(ex);
                    await Application.Current.Dispatcher.BeginInvoke((Delegate)new Action(() =>
                    {
                        DialogParameters dialogParameters = new DialogParameters();
                        dialogParameters.Content = (object)ex.Message.ToString().MessageRepleace();
                        dialogParameters.Theme = (Theme)new Office2016TouchTheme();
                        dialogParameters.Header = (object)"Error";
                        dialogParameters.IconTemplate = this.Resources["IconTemplate"] as DataTemplate;
                        dialogParameters.Owner = (ContentControl)topWindow ?? Application.Current.MainWindow;
                        RadWindow.Alert(dialogParameters);
                    }));
                    LoaderBehaivor(false, "Estado: Completado", true);
                }

                LoaderBehaivor(true, "Obteniendo informacón adicional", false);
                int count1 = this._mainWindowViewModel.Products.Count;
                if (count1 != 0)
                {
                    // Companies of all products are flattened into one list, which is used both
                    // for the loop and for the cross-company GUID counts.
                    List<Company> allCompanies = this._mainWindowViewModel.Products.SelectMany<Product, Company>((Func<Product, IEnumerable<Company>>)(p => (IEnumerable<Company>)p.Companies)).ToList<Company>();

                    List<SchedulerDate> schedulerDates = new List<SchedulerDate>();
                    // Must run before the company loop, because ComercialScheduler reads
                    // _globalConfiguration.
                    this._globalConfiguration = await this._mainWindowViewModel.GetGlobalConfigurations();
                    // SetSchedules and Refresh are awaited one after the other, so SchedulerDates
                    // is read only after both have finished.
                    await Task.Run((Func<Task>)(async () => await this._mainWindowViewModel.SetSchedules()));
                    await Task.Run((Func<Task>)(async () => await this._mainWindowViewModel.Refresh()));

                    //Produtos instalados
                    schedulerDates = this._mainWindowViewModel.SchedulerDates.ToList<SchedulerDate>();

                    // dictionary maps each company key to the first DirectoryBase seen for it.
                    // stringList collects keys that later appear with a different directory.
                    List<string> stringList = new List<string>();
                    Dictionary<string, string> dictionary = new Dictionary<string, string>();

                    foreach (Company enterprise in allCompanies)
                    {

                        try
                        {
                            // The key is alias (or name when the alias is empty), RFC and product
                            // ID, for example "ACME-XAXX010101000-<product id>".
                            string alias2 = String.Format("{0}-{1}-{2}", String.IsNullOrEmpty(enterprise.Alias) ? enterprise.Name : enterprise.Alias, enterprise.RFC, enterprise.ProductID);
                            // The product name picks the scheduler below. A ProductID that is not
                            // a valid GUID throws and is caught per company.
                            var Prod = _mainWindowViewModel.Products.Where(x => x.ID == new Guid(enterprise.ProductID.ToString())).Select(p => p.Name).FirstOrDefault();
                            // A null GUIDDSL throws here, so that company is logged and skipped.
                            enterprise.GUIDDSL = enterprise.GUIDDSL.Trim(' ');
                            (string, string) result;
                            switch (Prod)
                            {
                                case "BriteVex® Factura Electrónica":
                                    result = FacturaScheduler(enterprise, schedulerDates, Prod);
                                    enterprise.timeexecute = result.Item1;
                                    enterprise.backupsLimitNumber = result.Item2;
                                    // Factura Electrónica and AdminPAQ companies are keyed by name
                                    // rather than alias.
                                    alias2 = String.Format("{0}-{1}-{2}", enterprise.Name, enterprise.RFC, enterprise.ProductID);
                                    break;

                                case "BriteVex® AdminPAQ":
                                    result = AdminPAQScheduler(enterprise, schedulerDates, Prod);
                                    enterprise.timeexecute = result.Item1;
                                    enterprise.backupsLimitNumber = result.Item2;
                                    alias2 = String.Format("{0}-{1}-{2}", enterprise.Name, enterprise.RFC, enterprise.ProductID);
                                    break;

                                case "BriteVex® Contabilidad / Bancos":
                                    result = ContabilidadScheduler(enterprise, schedulerDates, Prod, allCompanies);
                                    enterprise.timeexecute = result.Item1;
                                    enterprise.backupsLimitNumber = result.Item2;
                                    break;

                                case "BriteVex® Nóminas":
                                    result = NominasScheduler(enterprise, schedulerDates, Prod, allCompanies);
                                    enterprise.timeexecute = result.Item1;
                                    enterprise.backupsLimitNumber = result.Item2;
                                    break;

                                case "BriteVex® Comercial Premium":
                                    result = ComercialScheduler(enterprise, schedulerDates, Prod, allCompanies);
                                    enterprise.timeexecute = result.Item1;
                                    enterprise.backupsLimitNumber = result.Item2;
                                    break;

                                default:
                                    enterprise.timeexecute = "Programar";
                                    enterprise.backupsLimitNumber = "Configurar";
                                    break;
                            }

                            // Suppose companies A, B and C share a key, with directories X, Y and
                            // X. A records X. B differs, so the key is listed. C matches X but the
                            // key is already listed, so B and C both get "No aplica" below, while
                            // A keeps its limit.
                            if (dictionary.ContainsKey(alias2) && dictionary[alias2] != enterprise.DirectoryBase)
                                stringList.Add(alias2);
                            else if (!dictionary.ContainsKey(alias2))
                                dictionary.Add(alias2, enterprise.DirectoryBase);

                            if (!string.IsNullOrEmpty(enterprise.GUIDDSL))
                            {
                                // The count includes the company itself. For example, three
                                // companies sharing one GUIDDSL each show "2". A company without a
                                // GUIDDSL shows "0".
                                int num1 = allCompanies.Count<Company>((Func<Company, bool>)(q => enterprise.GUIDDSL.ToLower() == q.GUIDDSL.ToLower()));
                                enterprise.ADDInterface = num1 <= 0 ? "-" : (num1 = num1 - 1).ToString();
                            }
                            else
                                enterprise.ADDInterface = "0";
                            if (stringList.Contains(alias2))
                                enterprise.backupsLimitNumber = "No aplica";
                        }
                        catch (Exception companyEx)
                        {
                            ITrackingUtil trackingUtil = this._trackingUtil;
                            Tracking tracking = new Tracking(TrackingType.Error,
                              "Error al procesar empresa " + enterprise.Name + "-" + enterprise.Alias + ": " + companyEx.Message, companyEx.StackTrace);
                            // The error is written synchronously and the loop moves on to the next
                            // company.
                            trackingUtil.WriteAsync(tracking).Wait();
                        }
                    }

                    // Each company takes its product's picture.
                    this._mainWindowViewModel.Products.ToList<Product>().ForEach((Action<Product>)(p =>
                    {
                        byte[] prodPic = p.Picture;
                        p.Companies.ToList<Company>().ForEach((Action<Company>)(a => a.Picture = prodPic));
                    }));

                    LoaderBehaivor(false, "Estado: Completado", false);
                }
                else
                {
                    LoaderBehaivor(false, "Estado: Completado", true);
                    // With no products loaded, only an information entry recording the count is
                    // written.
                    await this._trackingUtil.WriteAsync(new Tracking(TrackingType.Information, "prods count: " + this._mainWindowViewModel.Products.Count.ToString(), "BackupsUserCtrl"));
                }

            }
            catch (Exception ex)
            {
                LoaderBehaivor(false, "Estado: Completado", true);
                this._trackingUtil.TrackException(ex);
                await this._trackingUtil.WriteAsync(new Tracking(TrackingType.Error, ex.Message, ex.ToString()));
                // Any other failure ends the refresh wrapped in a new Exception, with the original
                // kept as the inner exception.
                throw new Exception("Error en la recuperación de datos", ex);
            }
        }

    }
}
