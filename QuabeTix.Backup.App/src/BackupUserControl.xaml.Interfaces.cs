/*
 * Turns the backup selections held on the main window view model into InterfaceSchema entries,
 * restores selections from a list of schemas, and handles three UI events of the control.
 * SetInterfaces reads the companies flagged GenerateBackup and builds one schema per flagged
 * company from Clone() results of the view model's products and companies. CheckBackups works the
 * other way, flagging view-model companies named in the schemas. UncheckBackup clears the flag on
 * every company, while CheckBackups only sets flags. The event handlers refresh data, open a modal
 * list of companies that share a GUIDDSL, and open the scheduler configuration for a general
 * database, each reporting failures through _trackingUtil and a Telerik alert.
 */
using QuabeTix.Backup.App.Interface;
using QuabeTix.Backup.Core;
using QuabeTix.Backup.Core.Utils;
using QuabeTix.Backup.Schema;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using Telerik.Windows.Controls;

namespace QuabeTix.Backup.App
{
    /// <summary>
    /// Lógica de interacción para BackupUserControl.xaml
    /// </summary>
    public partial class BackupUserControl : UserControl
    {
        /// <summary>
        /// Clears GenerateBackup on every company of every product in the main view model, leaving
        /// no company selected for backup.
        /// </summary>
        private void UncheckBackup() =>
            _mainWindowViewModel.Products.SelectMany(s => s.Companies).ToList().ForEach(company => company.GenerateBackup = false);

        /// <summary>
        /// Selects for backup the view-model companies that the given schemas name. Matching uses
        /// the key "ID-ProductID", so company ID 7 in product 3 gives "7-3" and is flagged only
        /// when both IDs match. Flags that are already true stay true.
        /// </summary>
        private void CheckBackups(List<InterfaceSchema> companies)
        {
            // Keys come only from companies whose Name equals the schema's companyAlias. Schemas
            // with a null ProductsList add nothing.
            var idRespaldos = new List<string>();

            foreach (var _interface in companies)
            {
                if (_interface.ProductsList != null)
                {
                    foreach (var product in _interface.ProductsList)
                    {
                        foreach (var company in product.Companies)
                        {
                            if (_interface.companyAlias == company.Name)
                                idRespaldos.Add($"{company.ID}-{company.ProductID}");
                        }
                    }
                }
            }

            // This second pass runs over the view model's own companies, not the schemas' product
            // lists, so only these objects get their flags changed.
            IEnumerable<Company> Companies = _mainWindowViewModel.Products.SelectMany(s => s.Companies);
            foreach (var company in Companies)
            {
                if (idRespaldos.Contains($"{company.ID}-{company.ProductID}"))
                {
                    company.GenerateBackup = true;
                }
            }
        }

        /// <summary>
        /// Rebuilds _interfaceViewModel.interfaces from scratch, with one InterfaceSchema per
        /// company flagged GenerateBackup. All lookups run on Clone() results taken from the view
        /// model. Any exception is tracked and rethrown, wrapped in a Spanish message.
        /// </summary>
        private void SetInterfaces(IMainWindowViewModel windowViewModel)
        {
            var companies = GetCompaniesClone(windowViewModel);
            _interfaceViewModel.interfaces = new List<InterfaceSchema>();
            try
            {
                companies.Where(p => p.GenerateBackup).ToList().ForEach(company =>
                  {
                      var productos = new List<Product>();
                      InterfaceSchema _interface = new InterfaceSchema();
                      Product product = new Product(ProductsID.GetProductName(company.ProductID.ToString().ToUpper()));

                      // A fresh set of product clones is taken for each flagged company, so each
                      // schema gets its own product list. The product picked is the first clone
                      // holding a company with the same Alias.
                      productos = GetProductsClone(windowViewModel);
                      product = productos.Where(p => p.Companies.Any(b => b.Alias == company.Alias)).FirstOrDefault();

                      List<Company> companiesProduct = new List<Company>();
                      _interface.ProductsList = new List<Product>();

                      // A case-insensitive name test chooses between two schema shapes. These
                      // products get a single product holding only the companies that share the
                      // company's GUIDDSL; any other product gets every cloned product.
                      if (product.Name.ToLower().Contains("factura") || product.Name.ToLower().Contains("adminpaq"))
                      {
                          // productName is the second space-separated word, so the name needs at
                          // least two words. For example, "A B C" gives "B".
                          string[] productalias = product.Name.Split(' ');
                          _interface.productName = productalias[1];
                          _interface.companyAlias = company.Name;

                          companiesProduct = GetCompaniesClone(windowViewModel);
                          // Keeps the clones whose GUIDDSL equals the selected company's, ignoring
                          // case. Clones with a null GUIDDSL are skipped.
                          companiesProduct = companiesProduct.Where(p => p.GUIDDSL != null && p.GUIDDSL.ToLower() == company.GUIDDSL.ToLower()).ToList();

                          // Within that group, only clones matching Name, Alias and DirectoryBase
                          // keep GenerateBackup true; every other clone is set to false.
                          foreach (var companyProduct in companiesProduct)
                          {
                              if (companyProduct.Name.Equals(company.Name) && companyProduct.Alias.Equals(company.Alias) && companyProduct.DirectoryBase.Equals(company.DirectoryBase))
                              {
                                  companyProduct.GenerateBackup = true;
                              }
                              else
                              {
                                  companyProduct.GenerateBackup = false; 
                              }
                          }
                          product.Companies = companiesProduct;
                          _interface.ProductsList.Add(product);
                      }
                      else
                      {
                          // Here productName is the last word, so "A B C" gives "C". companyAlias
                          // holds the Alias, while the other branch stores the Name.
                          _interface.productName = product.Name.Split(' ').Last();
                          _interface.companyAlias = company.Alias;
                          productos.ToList().ForEach(productC => _interface.ProductsList.Add(productC));
                      }

                      _interfaceViewModel.interfaces.Add(_interface);
                  });

            }
            catch (Exception ex)
            {
                // WriteAsync is not awaited here, so the wrapped exception is thrown without
                // waiting for the write.
                _trackingUtil.TrackException(ex);
                _trackingUtil.WriteAsync(new Tracking(TrackingType.Error, ex.Message, ex.ToString()));
                throw new Exception("Error en la construcción de interfaces.", ex);
            }
        }
        /// <summary>
        /// Returns one Clone() result per view-model product, cast to Product, in the same order. A
        /// failing Clone or cast is tracked and rethrown wrapped.
        /// </summary>
        private List<Product> GetProductsClone(IMainWindowViewModel windowViewModel)
        {
            List<Product> _products = new List<Product>();
            try
            {
                foreach (var product in windowViewModel.Products)
                {
                    _products.Add((Product)product.Clone());
                }
            }
            catch (Exception ex)
            {
                _trackingUtil.TrackException(ex);
                _trackingUtil.WriteAsync(new Tracking(TrackingType.Error, ex.Message, ex.ToString()));
                throw new Exception("Error en la clonación de productos.", ex);
            }
            return _products;
        }

        /// <summary>
        /// Flattens every product's companies and returns their Clone() results in
        /// product-then-company order. Failures are tracked and rethrown wrapped.
        /// </summary>
        private List<Company> GetCompaniesClone(IMainWindowViewModel windowViewModel)
        {
            List<Company> _companies = new List<Company>();
            try
            {
                IEnumerable<Company> Companies = windowViewModel.Products.SelectMany(s => s.Companies);
                foreach (var comp in Companies)
                {
                    _companies.Add((Company)comp.Clone());
                }
            }
            catch (Exception ex)
            {
                _trackingUtil.TrackException(ex);
                _trackingUtil.WriteAsync(new Tracking(TrackingType.Error, ex.Message, ex.ToString()));
                throw new Exception("Error en la clonación de empresas.", ex);
            }
            return _companies;
        }

        /// <summary>
        /// Disables the refresh button while RefreshDataContext runs and re-enables it in finally,
        /// whether the refresh succeeds or fails.
        /// </summary>
        private async void RadButton_Clic_Refresh(object sender, RoutedEventArgs e)
        {
            btn_Refresh.IsEnabled = false;

            // The topmost window is read before the await and used as the alert's owner. When no
            // window is topmost, the main window is used instead.
            Window topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);

            try
            {
                await RefreshDataContext();
            }
            catch (Exception ex)
            {
                _trackingUtil.TrackException(ex);
                await _trackingUtil.WriteAsync(new Tracking(TrackingType.Error, ex.Message, ex.ToString()));
                // The alert is shown through the dispatcher, and the exception message passes
                // through MessageRepleace first.
                await Application.Current.Dispatcher.BeginInvoke(new Action(() => RadWindow.Alert(new DialogParameters()
                {
                    Content = ex.Message.ToString().MessageRepleace(),
                    Theme = new Office2016TouchTheme(),
                    Header = "Error",
                    IconTemplate = this.Resources["IconTemplate"] as DataTemplate,
                    Owner = topWindow ?? Application.Current.MainWindow
                })));
            }
            finally
            {
                btn_Refresh.IsEnabled = true;
            }

        }
        /// <summary>
        /// Reads three values off the clicked TextBlock: Text as a count, Tag as a GUIDDSL and
        /// ToolTip as an alias. A count above zero opens InterfaceDetails modally with the other
        /// companies sharing that GUIDDSL, and zero or less shows an information alert. A
        /// non-numeric Text or a missing Tag or ToolTip lands in the catch and shows a generic
        /// error.
        /// </summary>
        private void TextBlock_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Window topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);

            try
            {
                List<Company> companies = null;
                int count = int.Parse((e.Source as TextBlock).Text);
                string GUIDDSL = ((e.Source as TextBlock).Tag).ToString();
                string Alias = ((e.Source as TextBlock).ToolTip).ToString();

                if (count>0)
                {
                    // Selects companies whose GUIDDSL matches ignoring case but whose Alias
                    // differs from the clicked one. The ForEach assigns the same list once per
                    // product, so the result equals that of a single pass.
                    _mainWindowViewModel.Products.ToList().ForEach(p => companies = _mainWindowViewModel.Products.SelectMany(a => a.Companies).Where(q => q.GUIDDSL.ToLower() == GUIDDSL.ToLower() && q.Alias != Alias).ToList());
                    ObservableCollection<Company> _companies = new ObservableCollection<Company>(companies);
                    IInterfaceViewModel viewModel = App.ServiceProvider.GetService<IInterfaceViewModel>();

                    viewModel.GUIDDSL = GUIDDSL;
                    viewModel.Companies = _companies;
                    InterfaceDetails interfaceDetails = new InterfaceDetails(viewModel);

                    // Sets the dialog's owner to the native handle of the window hosting this
                    // control, so the modal dialog stays on top of it. The cast requires that the
                    // control is presented through an HwndSource.
                    var windowInteropHelper = (HwndSource)PresentationSource.FromVisual(this);
                    WindowInteropHelper helper = new WindowInteropHelper(interfaceDetails);
                    helper.Owner = windowInteropHelper.Handle;

                    interfaceDetails.ShowDialog();
                }
                else
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() => RadWindow.Alert(new DialogParameters()
                    {
                        Content = "Esta empresa no comparte ADD.",
                        Theme = new Office2016TouchTheme(),
                        Header = "Información",
                        Owner = topWindow ?? Application.Current.MainWindow
                    })));
                    return;
                }
            }
            catch (Exception ex)
            {
                _trackingUtil.TrackException(ex);
                _trackingUtil.WriteAsync(new Tracking(TrackingType.Error, ex.Message, ex.ToString()));

                Application.Current.Dispatcher.BeginInvoke(new Action(() => RadWindow.Alert(new DialogParameters()
                {
                    Content = "Error al obtener información.",
                    Theme = new Office2016TouchTheme(),
                    Header = "Error",
                    IconTemplate = this.Resources["IconTemplate"] as DataTemplate,
                    Owner = topWindow ?? Application.Current.MainWindow
                })));
            }
        }

        /// <summary>
        /// Opens the scheduler configuration for the general database bound to the clicked
        /// TextBlock. The token is validated first. Scheduler dates and log entries for that
        /// database are then filtered out of the main view model and passed, with all scheduler
        /// executions, to a modal ConfigurationWindows. After the window closes, getRefresh decides
        /// whether RefreshDataScheduler runs.
        /// </summary>
        private async void GUID_Scheduler_databasegeneral(object sender, MouseButtonEventArgs e)
        {
            Window topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);

            try
            {
                InitializeComponent();
                await _token.ValidateToken();
                List<SchedulerDate> dates = null;
                List<BitacoraScheduler> bitacoras = null;
                List<SchedulerExecute> schedulerExecutes = null;

                schedulerExecutes = _mainWindowViewModel.SchedulerExecutes.ToList();
                TextBlock textBlock = (TextBlock)sender;
                Object o1 = textBlock.DataContext;
                // The sender's DataContext must be a DBGeneral; anything else throws and ends in
                // the error alert.
                var generaldatabase = (DBGeneral)o1;
                // Dates need the exact product name. Log entries instead match "bd generales"
                // ignoring case and drop any comment containing "--borrado--".
                dates = _mainWindowViewModel.SchedulerDates.Where(q => q.Alias == generaldatabase.DataBase && q.ProductName.Equals("BriteVex® BD Generales")).ToList();
                // Entries are sorted newest first by Convert.ToDateTime of Date. A Date that fails
                // to parse throws and is reported in the catch.
                bitacoras = _mainWindowViewModel.BitacoraSchedulers.Where(q => q.Alias == generaldatabase.DataBase && !q.Comment.Contains("--borrado--") && q.ProductName.ToLower().Contains("bd generales")).OrderByDescending(o => Convert.ToDateTime(o.Date)).ToList();

                string visibility = "Hidden";
                bool gridview = false;
                ObservableCollection<SchedulerDate> schedulerDates = new ObservableCollection<SchedulerDate>(dates);
                ObservableCollection<BitacoraScheduler> bitCollection = new ObservableCollection<BitacoraScheduler>(bitacoras);
                ObservableCollection<SchedulerExecute> schedulerexecutes = new ObservableCollection<SchedulerExecute>(schedulerExecutes);

                IConfigurationWindowsViewModel viewModel = App.ServiceProvider.GetService<IConfigurationWindowsViewModel>();
                viewModel.title = "Config. Respaldos Programados";
                viewModel.schedulerViewModel = App.ServiceProvider.GetService<ISchedulerViewModel>();
                IBitacoraSchedulerViewModel _viewModel = App.ServiceProvider.GetService<IBitacoraSchedulerViewModel>();


                viewModel.schedulerViewModel.schedulerDates = schedulerDates;
                viewModel.schedulerViewModel.bitacora = bitCollection;
                viewModel.schedulerViewModel.schedulerexecute = schedulerexecutes;
                // Sets the add controls to "Hidden", turns the add grid off and sets global
                // configuration to false before the window is built.
                viewModel.schedulerViewModel.showadd = visibility;
                viewModel.schedulerViewModel.globalConfiguration = false;
                viewModel.schedulerViewModel.showaddgrid = gridview;
                viewModel.schedulerViewModel.TagTitleResource = "Base de datos";
                viewModel.schedulerViewModel.TagTitleElement = "Activar configuración por empresa de respaldos programados";
                viewModel.schedulerViewModel.MarginName = "102, -17, 0, 0";
                viewModel.schedulerViewModel.AliasHeader = "Base de datos";

                ConfigurationWindows configurationWindows = new ConfigurationWindows(viewModel, _backupRepository, _backupManager, _mainWindowViewModel, _trackingUtil, _token);



                var windowInteropHelper = (HwndSource)PresentationSource.FromVisual(this);
                WindowInteropHelper helper = new WindowInteropHelper(configurationWindows);
                helper.Owner = windowInteropHelper.Handle;
                configurationWindows.ShowDialog();

                // getRefresh is read after ShowDialog returns, so the scheduler data reloads only
                // when the window has set it.
                bool refresh = configurationWindows.getRefresh;
                if (refresh)
                {
                    await RefreshDataScheduler();
                }

            }
            catch (Exception ex)
            {
                await Application.Current.Dispatcher.BeginInvoke(new Action(() => RadWindow.Alert(new DialogParameters()
                {
                    Content = ex.Message.ToString().MessageRepleace(),
                    Theme = new Office2016TouchTheme(),
                    Header = "Error",
                    IconTemplate = this.Resources["IconTemplate"] as DataTemplate,
                    Owner = topWindow ?? Application.Current.MainWindow
                })));

                // Re-enables the backup and refresh buttons after a failure, then tracks the
                // exception and awaits the log write.
                btn_Backup.IsEnabled = true;
                btn_Refresh.IsEnabled = true;
                _trackingUtil.TrackException(ex);
                await _trackingUtil.WriteAsync(new Tracking(TrackingType.Error, ex.Message, ex.ToString()));
            }
        }
    }
}
