/*
 * Shows the user's cloud backups, grouped by company, and lets them refresh the list, download or
 * delete the selected backups, or open a details window for one entry. The view model is the
 * DataContext and holds the company collection, the loader flag and message, and a logout flag.
 * Each action first awaits token validation, then calls the backup manager, then reloads through
 * RefreshData; RefreshData shows the loader through refreshModel while GetBackups replaces the
 * collection. Deleting takes two steps: the Eliminar click opens a confirmation, and its Closed
 * callback, OnBackupDelete, does the delete. Errors are tracked and shown as Telerik alerts owned
 * by the topmost window, or by the main window if no window is topmost.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Collections.ObjectModel;

//quabetix
using QuabeTix.Backup.App.ViewModel;
using QuabeTix.Backup.Core;
using QuabeTix.Backup.Core.Utils;
using QuabeTix.Backup.Schema;

//Telerik
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;


//others
using Newtonsoft.Json;
using Microsoft.Extensions.DependencyInjection;

namespace QuabeTix.Backup.App
{
    /// <summary>
    /// Lógica de interacción para CloudBackupControl.xaml
    /// </summary>
    public partial class CloudBackupControl : UserControl
    {
        /// <summary>
        /// View model bound as DataContext; every handler reads the selection from its
        /// CloudBackupCompanys collection and changes its loader state.
        /// </summary>
        ICloudBackupViewModel _cloudBackupViewModel;

        /// <summary>
        /// Backup manager behind the list, download and delete calls.
        /// </summary>
        IAWSManager _awsmanager;

        ITrackingUtil _trackingUtil;

        IToken _token;

        /// <summary>
        /// Setting DataContext here lets the XAML bindings resolve against the injected view model
        /// from the start.
        /// </summary>
        public CloudBackupControl(ICloudBackupViewModel cloudBackupViewModel, IAWSManager awsManager, ITrackingUtil trackingUtil, IToken token)
        {
            this.InitializeComponent();
            this._cloudBackupViewModel = cloudBackupViewModel;
            this._awsmanager = awsManager;
            this._trackingUtil = trackingUtil;
            this._token = token;
            this.DataContext = _cloudBackupViewModel;
        }

        /// <summary>
        /// WPF can raise Loaded more than once for the same control, for example when it is added
        /// to the visual tree again; this flag limits the token check and the first fetch to the
        /// first Loaded.
        /// </summary>
        private bool firstLoad = true;

        /// <summary>
        /// Sets the loader flag and message, then rebinds the whole control so every binding reads
        /// the view model again. Any exception is tracked and rethrown, so it reaches the caller's
        /// catch block.
        /// </summary>
        private void refreshModel(bool isLoading = false, string msg = "")
        {
            try
            {

                _cloudBackupViewModel.LoaderVisibility = isLoading;
                _cloudBackupViewModel.LoadingMessage = msg;


                // Assigning the same instance again would not change the dependency property, so
                // nothing would refresh; clearing it first forces every binding to update.
                this.DataContext = null;
                this.DataContext = this._cloudBackupViewModel;
            
            }
            catch (Exception ex) { _trackingUtil.TrackException(ex); throw ex; }
        }

        /// <summary>
        /// Shows the loader, starts GetBackups and returns at once without waiting for the fetch.
        /// The continuation hides the loader and reports failures. It uses the synchronization
        /// context current at the call, so RefreshData must be called on the UI thread.
        /// </summary>
        private void RefreshData()
        {
            // Taken before the fetch starts, so the error alert gets the window that was topmost
            // when the refresh began.
            var topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);


            refreshModel(true, "Obteniendo datos de la nube...");

            GetBackups().ContinueWith(async i =>
            {
                // A faulted task exposes an AggregateException; its InnerException carries the
                // original error, and only that error's message is checked for the license text.
                if (i.Exception != null)
                {
                    await _trackingUtil.WriteAsync(new Tracking(TrackingType.Exception, i.Exception.Message, i.Exception.ToString()));

                    string msg = "Ocurrió un error al obtener la información de tus respaldos " + Environment.NewLine + "en la nube, por favor intenta de nuevo más tarde.";

                    // The text is lowered first, so "Licencia Vencida" in any casing matches
                    // "licencia vencida" and replaces the generic message with the short license
                    // message.
                    if (i.Exception.InnerException.Message.ToLower().Contains("licencia vencida"))
                    {
                        msg = "Licencia vencida o no válida";
                    }

                    await Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        DialogParameters alert = new DialogParameters
                        {
                            Content = msg,
                            Theme = new Office2016TouchTheme(),
                            Header = "Error",
                            IconTemplate = this.Resources["IconTemplate"] as DataTemplate,
                            Owner = topWindow ?? Application.Current.MainWindow
                        };
                        RadWindow.Alert(alert);
                    }));

                    refreshModel(false, "Estado: Compledado...");
                }

                // Reached on success and also after the error branch, so the loader is hidden in
                // both cases.
                refreshModel(false, "Estado: Compledado...");

            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Async void handler: errors from token validation or from the synchronous start of
        /// RefreshData, which includes refreshModel, are caught here and shown as an alert.
        /// </summary>
        private async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

            var topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);

            try
            {

                if (firstLoad)
                {
                    firstLoad = false;
                    //validar credenciales
                    await _token.ValidateToken();

                    RefreshData();
                }

                // When the view model reports a logout, the bindings are cut by clearing
                // DataContext. The flag is then reset so the clearing happens only once per
                // logout.
                if (_cloudBackupViewModel.logout)
                {

                    this.DataContext = null;
                    _cloudBackupViewModel.logout = false;
                }

            }
            catch (Exception errr)
            {
                await Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                {
                    DialogParameters alert = new DialogParameters
                    {
                        Content = errr.Message.ToString().MessageRepleace(),
                        Theme = new Office2016TouchTheme(),
                        Header = "Error",
                        IconTemplate = this.Resources["IconTemplate"] as DataTemplate,
                        Owner = topWindow ?? Application.Current.MainWindow
                    };
                    RadWindow.Alert(alert);
                }));
            }

        }

        /// <summary>
        /// Replaces the collection with a new ObservableCollection built from ListBackups, called
        /// with false and "App". RefreshData's continuation then rebinds the control, so the view
        /// shows the new instance.
        /// </summary>
        public async Task GetBackups()
        {
            _cloudBackupViewModel.CloudBackupCompanys = new ObservableCollection<CloudBackupCompany>(await _awsmanager.ListBackups(false, "App"));
        }

        /// <summary>
        /// The button is disabled only while the token is checked. RefreshData does not wait for
        /// the fetch, so the button is enabled again before the new list arrives.
        /// </summary>
        private async void RadButton_Click_Refresh(object sender, RoutedEventArgs e)
        {

            var button = sender as RadButton;
            button.IsEnabled = false;

            var topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
            try
            {

                await _token.ValidateToken();
                RefreshData();
            }
            catch (Exception ex)
            {
                _trackingUtil.TrackException(ex);
                await Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                {
                    DialogParameters alert = new DialogParameters
                    {
                        Content = ex.Message.ToString().MessageRepleace(),
                        Theme = new Office2016TouchTheme(),
                        Header = "Error",
                        IconTemplate = this.Resources["IconTemplate"] as DataTemplate,
                        Owner = topWindow ?? Application.Current.MainWindow
                    };
                    RadWindow.Alert(alert);
                }));

            }
            button.IsEnabled = true;
        }

        /// <summary>
        /// Validates the token, gathers the selected backups of every company, downloads them to
        /// the folder from AssemblyHelper.GetDownloadsFolder, shows that path and then reloads the
        /// list.
        /// </summary>
        private async void RadButton_Click_Descargar(object sender, RoutedEventArgs e)
        {

            var topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
            try
            {

                await _token.ValidateToken();
                // A list that was never loaded is reported through the catch block as an error
                // alert.
                if (_cloudBackupViewModel.CloudBackupCompanys == null)
                {
                    throw new Exception("No se encontraron registros");
                }


                // Flattens the selection across all companies. For example, company A has three
                // backups with one selected and company B has two, both selected, which gives
                // three items. The query is lazy and runs again each time it is enumerated.
                var selectedbackups = _cloudBackupViewModel.CloudBackupCompanys.SelectMany(p => p.CloudBackups.Where(q => q.SelectedBackup));

                // With nothing selected, an information alert is shown and the method returns
                // before the loader appears.
                if (selectedbackups.ToList().Count == 0)
                {
                    await Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = "No hay registros seleccionados.",
                            Theme = new Office2016TouchTheme(),
                            Header = "Información",
                            Owner = topWindow ?? Application.Current.MainWindow
                        });
                    }));
                    return;
                }
                else
                {
                    // The loader stays visible while DownloadObject runs and is hidden at the end
                    // of the method.
                    refreshModel(true, "Descargando...");

                    var downloadPath = AssemblyHelper.GetDownloadsFolder();

                    await _awsmanager.DownloadObject(selectedbackups, downloadPath);

                    await Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = $"El archivo y/o archivos se han descargado exitosamente {Environment.NewLine} en la ruta: {downloadPath}",
                            Theme = new Office2016TouchTheme(),
                            Header = "Información",
                            Owner = topWindow ?? Application.Current.MainWindow
                        });
                    }));

                }

                // Hides the download loader; RefreshData then shows it again with the fetch
                // message.
                refreshModel(false);
                RefreshData();
            }
            catch (Exception ex)
            {
                // Records the error in two ways, through TrackException and as a Tracking entry.
                // refreshModel with its defaults then hides the loader and clears the message.
                _trackingUtil.TrackException(ex);

                await _trackingUtil.WriteAsync(new Tracking(TrackingType.Exception, ex.Message, ex.ToString()));

                await Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                {
                    DialogParameters alert = new DialogParameters
                    {
                        Content = ex.Message.ToString().MessageRepleace(),
                        Theme = new Office2016TouchTheme(),
                        Header = "Error",
                        IconTemplate = this.Resources["IconTemplate"] as DataTemplate,
                        Owner = topWindow ?? Application.Current.MainWindow
                    };
                    RadWindow.Alert(alert);
                }));
                refreshModel();
            }

        }


        /// <summary>
        /// Closed callback of the delete confirmation. The token is validated for every way of
        /// closing, but the delete runs only when DialogResult is true, which is the "Sí" button;
        /// Cancel or closing the dialog leaves it null or false.
        /// </summary>
        private async void OnBackupDelete(object sender, WindowClosedEventArgs e)
        {

            var topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
            try
            {


                await _token.ValidateToken();

                var result = e.DialogResult;
                if (result == true)
                {
                    refreshModel(true, "Eliminando...");

                    // The selection is built when the user confirms, from the collection current
                    // at that moment.
                    var selectedbackups = _cloudBackupViewModel.CloudBackupCompanys.SelectMany(p => p.CloudBackups.Where(q => q.SelectedBackup));

                    // DeleteObject receives both the selected backups and the whole company
                    // collection.
                    await _awsmanager.DeleteObject(selectedbackups, _cloudBackupViewModel.CloudBackupCompanys);

                    // Starts the reload without waiting for it; its continuation hides the loader
                    // again once the fetch finishes.
                    RefreshData();

                    var msg = string.Empty;

                    // The message follows the count: two or more selected backups give the plural
                    // text, exactly one gives the singular.
                    if (selectedbackups.ToList().Count > 1)
                        msg = "¡Los respaldos se eliminaron exitosamente!";
                    else
                        msg = "¡El respaldo se eliminó exitosamente!";


                    await Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = msg,
                            Theme = new Office2016TouchTheme(),
                            Header = "Información",
                            Owner = topWindow ?? Application.Current.MainWindow
                        });
                    }));

                    refreshModel();

                }
            }
            catch (Exception ex)
            {
                // The loader is hidden before tracking, so the control is usable again even if
                // tracking fails.
                refreshModel();
                _trackingUtil.TrackException(ex);

                await Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                {
                    DialogParameters alert = new DialogParameters
                    {
                        Content = ex.Message,
                        Theme = new Office2016TouchTheme(),
                        Header = "Información",
                        IconTemplate = this.Resources["IconTemplate"] as DataTemplate,
                        Owner = topWindow ?? Application.Current.MainWindow
                    };
                    RadWindow.Alert(alert);
                }));
            }

        }

        /// <summary>
        /// Checks the selection and asks for confirmation only; the delete itself runs in
        /// OnBackupDelete once the dialog closes.
        /// </summary>
        private async void RadButton_Click_Eliminar(object sender, RoutedEventArgs e)
        {

            var topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
            try
            {
                await _token.ValidateToken();

                if (_cloudBackupViewModel.CloudBackupCompanys == null)
                {
                    throw new Exception("No se encontraron registros");
                }

                var selectedbackups = _cloudBackupViewModel.CloudBackupCompanys.SelectMany(p => p.CloudBackups.Where(q => q.SelectedBackup));

                if (selectedbackups.ToList().Count == 0)
                {
                    await Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = "No hay registros seleccionados.",
                            Theme = new Office2016TouchTheme(),
                            Header = "Información",
                            Owner = topWindow ?? Application.Current.MainWindow
                        });
                    }));

                    return;
                }
                else
                {

                    var msg = string.Empty;

                    // Same rule as the success message: more than one selected backup gives the
                    // plural question.
                    if (selectedbackups.ToList().Count > 1)
                        msg = "¿Estás seguro de eliminar los respaldos permanentemente?";
                    else
                        msg = "¿Estás seguro de eliminar el respaldo permanentemente?";


                    await Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        // Hooking Closed to OnBackupDelete is what links the user's answer to the
                        // delete.
                        RadWindow.Confirm(new DialogParameters
                        {
                            Content = msg,
                            Closed = OnBackupDelete,
                            Theme = new Office2016TouchTheme(),
                            Header = "Confirmación",
                            OkButtonContent = "Sí",
                            CancelButtonContent = "Cancelar",
                            Owner = topWindow ?? Application.Current.MainWindow
                        });
                    }));
                }
            }
            catch (Exception ex)
            {
                // Only WriteAsync tracking is used here before the error alert.
                await _trackingUtil.WriteAsync(new Tracking(TrackingType.Exception, ex.Message, ex.ToString()));

                await Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                {
                    DialogParameters alert = new DialogParameters
                    {
                        Content = ex.Message.ToString().MessageRepleace(),
                        Theme = new Office2016TouchTheme(),
                        Header = "Error",
                        IconTemplate = this.Resources["IconTemplate"] as DataTemplate,
                        Owner = topWindow ?? Application.Current.MainWindow
                    };
                    RadWindow.Alert(alert);
                }));
            }

        }


        /// <summary>
        /// Synchronous handler for a click on a TextBlock whose Tag holds a compressed string. The
        /// string is decompressed to JSON, deserialized into CompanyDetails, copied list by list
        /// into a CompaniesDetailsViewModel, and shown in a modal window.
        /// </summary>
        private  void TextBlock_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
            try
            {
                // Any failure here, such as a Tag that is not a TextBlock's or a missing Tag, ends
                // in the generic error alert of the catch block.
                string tagObj = (e.Source as TextBlock).Tag.ToString();

                string decompress = tagObj.Decompress();

                // Holds only the deserialized details; the window receives CompanyDetails built
                // below, not this object.
                InterfaceViewModel _interface = new InterfaceViewModel();

                _interface._interface = new InterfaceSchema();

                _interface._interface.CompanyDetails = new QuabeTix.Backup.Schema.CompanyDetails();

                CompaniesDetailsViewModel CompanyDetails = new CompaniesDetailsViewModel();

                QuabeTix.Backup.Schema.CompanyDetails ComDet = JsonConvert.DeserializeObject<QuabeTix.Backup.Schema.CompanyDetails>(decompress);

                _interface._interface.CompanyDetails = ComDet;

                // The six target lists start empty, so the window gets lists that are not null
                // even when the source has no entries for them.
                CompanyDetails.ContaCompanyDetailList = new ObservableCollection<ContaCompanyDetail>();

                CompanyDetails.PremiumCompanyDetailList = new ObservableCollection<PremiumCompanyDetail>();

                CompanyDetails.NominaCompanyDetailList = new ObservableCollection<NominaCompanyDetail>();

                CompanyDetails.FacturaCompanyDetailList = new ObservableCollection<FacturaCompanyDetail>();

                CompanyDetails.AdminPAQCompanyDetailList = new ObservableCollection<AdminPAQCompanyDetail>();

                CompanyDetails.BDGeneralesDetailList = new ObservableCollection<BDGeneralesDetail>();

                // BDGeneralesDetailList, FacturaCompanyDetailsList and AdminPAQCompanyDetailsList
                // are checked for null. The Conta, Premium and Nomina lists are iterated without a
                // check, so JSON missing one of them ends in the catch block.
                if (_interface._interface.CompanyDetails.BDGeneralesDetailList != null)
                {
                    _interface._interface.CompanyDetails.BDGeneralesDetailList.ForEach(DBgCompanyDetail =>
                    {
                        // Copies the three fields into a new BDGeneralesDetail for the details
                        // view model.
                        BDGeneralesDetail DBG = new BDGeneralesDetail();
                        DBG.BDGeneralsDetails = DBgCompanyDetail.BDGeneralsDetails;
                        DBG.BDMovimientos = DBgCompanyDetail.BDMovimientos;
                        DBG.NameBDGeneral = DBgCompanyDetail.NameBDGeneral;
                        CompanyDetails.BDGeneralesDetailList.Add(DBG);
                    });
                }
                // Each Conta entry becomes a new ContaCompanyDetail that holds its details and a
                // one-item extra list with VersionSQL, VersionSQLADD and Equipo.
                _interface._interface.CompanyDetails.ContaCompanyDetailsList.ForEach(ContaCompanyDetail =>
                {
                    ContaCompanyDetail CompDet = new ContaCompanyDetail();

                    CompDet.ContaDetails = new System.Collections.Generic.List<ContaDetails>();

                    ContaExtraDetails Extra = new ContaExtraDetails();

                    CompDet.ContaExtraDetails = new System.Collections.Generic.List<ContaExtraDetails>();

                    // The condition is true for any non-null list, empty ones included; an empty
                    // list simply adds nothing.
                    if (ContaCompanyDetail.ContaDetails != null && ContaCompanyDetail.ContaDetails.Count > 0 || ContaCompanyDetail.ContaDetails != null)
                    {
                        foreach (var item in ContaCompanyDetail.ContaDetails)
                        {
                            CompDet.ContaDetails.Add(item);
                        }
                    }

                    // The conciliation list is created only when Cuenta is present, and then holds
                    // exactly one item built from Cuenta, Nombre and UltimaConciliacion.
                    if (ContaCompanyDetail.Cuenta != null)
                    {
                        Conciliaciones ConciliacionesD = new Conciliaciones();

                        CompDet.ConciliacionesList = new List<Conciliaciones>();

                        ConciliacionesD.Cuenta = ContaCompanyDetail.Cuenta;
                        ConciliacionesD.Nombre = ContaCompanyDetail.Nombre;
                        ConciliacionesD.UltimaConciliacion = ContaCompanyDetail.UltimaConciliacion;

                        CompDet.ConciliacionesList.Add(ConciliacionesD);
                    }


                    CompDet.CompanyName = ContaCompanyDetail.CompanyName;

                    Extra.VersionSQL = ContaCompanyDetail.VersionSQL;
                    Extra.VersionSQLADD = ContaCompanyDetail.VersionSQLADD;
                    Extra.Equipo = ContaCompanyDetail.Equipo;

                    CompDet.ContaExtraDetails.Add(Extra);

                    CompanyDetails.ContaCompanyDetailList.Add(CompDet);

                });

                // Premium entries are copied the same way as Conta entries, without the
                // conciliation step.
                _interface._interface.CompanyDetails.PremiumCompanyDetailsList.ForEach(PremiumCompanyDetail =>
                {
                    PremiumCompanyDetail ComDet = new PremiumCompanyDetail();

                    ComDet.PremiumDetails = new List<PremiumDetails>();

                    PremiumExtraDetails Extra = new PremiumExtraDetails();

                    ComDet.PremiumExtraDetails = new System.Collections.Generic.List<PremiumExtraDetails>();

                    if (PremiumCompanyDetail.PremiumDetails != null && PremiumCompanyDetail.PremiumDetails.Count > 0 || PremiumCompanyDetail.PremiumDetails != null)
                    {
                        foreach (var item in PremiumCompanyDetail.PremiumDetails)
                        {
                            ComDet.PremiumDetails.Add(item);
                        }
                    }

                    ComDet.CompanyName = PremiumCompanyDetail.CompanyName;

                    Extra.VersionSQL = PremiumCompanyDetail.VersionSQL;
                    Extra.VersionSQLADD = PremiumCompanyDetail.VersionSQLADD;
                    Extra.Equipo = PremiumCompanyDetail.Equipo;

                    ComDet.PremiumExtraDetails.Add(Extra);

                    CompanyDetails.PremiumCompanyDetailList.Add(ComDet);

                });

                // Nomina entries are copied the same way, but TotalPagar is computed on each
                // detail first.
                _interface._interface.CompanyDetails.NominaCompanyDetailslist.ForEach(NominaCompanyDetail =>
                {
                    NominaCompanyDetail ComDet = new NominaCompanyDetail();

                    ComDet.NominaDetails = new System.Collections.Generic.List<NominaDetails>();

                    NominasExtraDetails Extra = new NominasExtraDetails();

                    ComDet.NominasExtraDetails = new System.Collections.Generic.List<NominasExtraDetails>();

                    if (NominaCompanyDetail.NominaDetails != null && NominaCompanyDetail.NominaDetails.Count > 0 || NominaCompanyDetail.NominaDetails != null)
                    {
                        foreach (var item in NominaCompanyDetail.NominaDetails)
                        {
                            // Net pay applies only to positive perceptions. For example, 10000
                            // perceptions and 2500 deductions give 7500; perceptions of 0 give 0
                            // whatever the deductions. The deserialized item is changed and added
                            // as is, not copied.
                            if (item.TotalPercepciones > 0)
                            {
                                item.TotalPagar = item.TotalPercepciones - item.TotalDeducciones;
                            }
                            else
                            {
                                item.TotalPagar = 0;
                            }

                            ComDet.NominaDetails.Add(item);
                        }
                    }

                    ComDet.CompanyName = NominaCompanyDetail.CompanyName;

                    Extra.VersionSQL = NominaCompanyDetail.VersionSQL;
                    Extra.VersionSQLADD = NominaCompanyDetail.VersionSQLADD;
                    Extra.Equipo = NominaCompanyDetail.Equipo;

                    ComDet.NominasExtraDetails.Add(Extra);

                    CompanyDetails.NominaCompanyDetailList.Add(ComDet);

                });


                // For Factura and AdminPAQ entries, Equipo is the only field copied into the
                // one-item extra list.
                if (_interface._interface.CompanyDetails.FacturaCompanyDetailsList != null)
                {
                    _interface._interface.CompanyDetails.FacturaCompanyDetailsList.ForEach(FacturaCompanyDetail =>
                    {
                        FacturaCompanyDetail ComDet = new FacturaCompanyDetail();

                        ComDet.FacturaDetails = new System.Collections.Generic.List<FacturaDetail>();
                        ComDet.FacturaExtraDetails = new System.Collections.Generic.List<FacturaExtraDetails>();

                        FacturaExtraDetails Extra = new FacturaExtraDetails();

                        if (FacturaCompanyDetail.FacturaDetails != null && FacturaCompanyDetail.FacturaDetails.Count > 0 || FacturaCompanyDetail.FacturaDetails != null)
                        {
                            foreach (var item in FacturaCompanyDetail.FacturaDetails)
                            {
                                ComDet.FacturaDetails.Add(item);
                            }
                        }

                        ComDet.CompanyName = FacturaCompanyDetail.CompanyName;

                        Extra.Equipo = FacturaCompanyDetail.Equipo;

                        ComDet.FacturaExtraDetails.Add(Extra);

                        CompanyDetails.FacturaCompanyDetailList.Add(ComDet);

                    });
                }

                if (_interface._interface.CompanyDetails.AdminPAQCompanyDetailsList != null)
                {
                    _interface._interface.CompanyDetails.AdminPAQCompanyDetailsList.ForEach(AdminPAQCompanyDetail =>
                    {
                        AdminPAQCompanyDetail ComDet = new AdminPAQCompanyDetail();

                        ComDet.AdminPAQDetails = new System.Collections.Generic.List<AdminPAQDetail>();

                        ComDet.AdminPAQExtraDetails = new System.Collections.Generic.List<AdminPAQExtraDetails>();

                        AdminPAQExtraDetails Extra = new AdminPAQExtraDetails();

                        if (AdminPAQCompanyDetail.AdminPAQDetails != null && AdminPAQCompanyDetail.AdminPAQDetails.Count > 0 || AdminPAQCompanyDetail.AdminPAQDetails != null)
                        {
                            foreach (var item in AdminPAQCompanyDetail.AdminPAQDetails)
                            {
                                ComDet.AdminPAQDetails.Add(item);
                            }
                        }

                        ComDet.CompanyName = AdminPAQCompanyDetail.CompanyName;

                        Extra.Equipo = AdminPAQCompanyDetail.Equipo;

                        ComDet.AdminPAQExtraDetails.Add(Extra);

                        CompanyDetails.AdminPAQCompanyDetailList.Add(ComDet);

                    });
                }

                // ShowDialog blocks this handler until the details window closes.
                var AppView = new View.CompaniesDetails(CompanyDetails);
                AppView.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                AppView.ShowDialog();

            }
            catch (Exception fex)
            {
                // The catch uses the static Telemetry tracker and shows a fixed message instead of
                // the exception text. BeginInvoke is not awaited, because this handler is not
                // async.
                Telemetry.TrackException(fex);
                Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                {
                    DialogParameters alert = new DialogParameters
                    {
                        Content = "Error en cargado de datos.",
                        Theme = new Office2016TouchTheme(),
                        Header = "Error",
                        IconTemplate = this.Resources["IconTemplate"] as DataTemplate,
                        Owner = topWindow ?? Application.Current.MainWindow
                    };
                    RadWindow.Alert(alert);
                }));
            }
        }
    }
}
