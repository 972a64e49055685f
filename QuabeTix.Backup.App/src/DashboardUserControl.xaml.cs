/*
 * Shows cloud backup information from an injected dashboard view model in a pie series and two
 * table areas, loading it once when the control first loads and again when the refresh button is
 * used. refreshData validates the token, shows a loading message, awaits the view model's Refresh
 * and then rebinds the controls through refreshModel on the UI thread. Errors are logged through
 * the tracking utility and shown as a Telerik alert owned by the topmost window, or by the main
 * window when none is topmost. A logout flag on the view model makes the next Loaded event rebind
 * the controls without fetching data.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Threading;
using QuabeTix.Backup.Core.Utils;
using QuabeTix.Backup.Core;
using Telerik.Windows.Controls;
using QuabeTix.Backup.Schema;
using System.Threading.Tasks;

namespace QuabeTix.Backup.App
{
    /// <summary>
    /// Interaction logic for DashboardUserControl.xaml
    /// </summary>
    public partial class DashboardUserControl : UserControl
    {
        private IDashboardViewModel _dashboardViewModel;
        private ITrackingUtil _trackingUtil;
        /// <summary>
        /// Loaded can fire again when the control re-enters the visual tree, so this flag limits
        /// the automatic fetch to the first load of each instance.
        /// </summary>
        private bool firstLoad = true;
        private IToken _token;

        public DashboardUserControl(IDashboardViewModel dashboardViewModel, ITrackingUtil trackingUtil, IToken token)
        {
            this.InitializeComponent();
            _dashboardViewModel = dashboardViewModel;
            _trackingUtil = trackingUtil;
            _token = token;
        }

        /// <summary>
        /// Sets the loader flag and message on the view model, then rebinds the chart and both
        /// tables. DataContext is cleared before it is set again because reassigning the same view
        /// model instance would not make the bindings re-evaluate.
        /// </summary>
        private void refreshModel(bool isLoading = false, string msg = "")
        {
            _dashboardViewModel.LoaderVisibility = isLoading;
            _dashboardViewModel.LoadingMessage = msg;
            pieseries.ItemsSource = _dashboardViewModel.Grafs;
            mytabledata.DataContext = _dashboardViewModel.DataClouds;
            mytabledatauser.DataContext = _dashboardViewModel.datauser;
            this.DataContext = null;
            this.DataContext = _dashboardViewModel;
        }

        public async Task refreshData()
        {
            // Get the window that should be the parent of the DialogWindow. 
            Window topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);

            try
            {
                await _token.ValidateToken();
                refreshModel(true, "Obteniendo información...");

                // FromCurrentSynchronizationContext runs the continuation on the UI thread when
                // this is called from it, so refreshModel can touch controls. Unwrap makes the
                // outer await also wait for the async lambda, including logging and the alert.
                await _dashboardViewModel.Refresh().ContinueWith(async (i) =>
                {
                    // A faulted Refresh does not throw here; its AggregateException shows up on
                    // the antecedent task and is handled in this branch.
                    if (i.Exception != null)
                    {
                        string msg = "Ocurrió un error al obtener la información de tus respaldos " + Environment.NewLine + "en la nube, por favor intenta de nuevo más tarde.";
                        // Only this message on the first inner exception switches to the license
                        // text; it is matched case-insensitively. For example, "Licencia Vencida"
                        // becomes "licencia vencida" and matches.
                        if (i.Exception.InnerException.Message.ToLower().Contains("licencia vencida")) {
                            msg = "Licencia vencida o no válida";
                        }
                        await _trackingUtil.WriteAsync(new Tracking(TrackingType.Error, i.Exception.Message, i.Exception.ToString()));
                       
                        await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            DialogParameters dialog = new DialogParameters();
                            dialog.Content = msg.MessageRepleace();
                            dialog.Theme = new Office2016TouchTheme();
                            dialog.Header = "Error";
                            dialog.IconTemplate = this.Resources["IconTemplate"] as DataTemplate;
                            dialog.Owner = topWindow != null ? topWindow : Application.Current.MainWindow;

                            RadWindow.Alert(dialog);
                        }));
                        refreshModel(false);
                    }
                    // Runs whether Refresh succeeded or failed, so the loader is always hidden at
                    // the end.
                    refreshModel(false);
                }, TaskScheduler.FromCurrentSynchronizationContext()).Unwrap();
            }
            catch (Exception ex)
            {
                await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    DialogParameters dialog = new DialogParameters();
                    dialog.Content = ex.Message.ToString().MessageRepleace();
                    dialog.Theme = new Office2016TouchTheme();
                    dialog.Header = "Error";
                    dialog.IconTemplate = this.Resources["IconTemplate"] as DataTemplate;
                    dialog.Owner = topWindow != null ? topWindow : Application.Current.MainWindow;

                    RadWindow.Alert(dialog);
                }));
            }
        }

        /// <summary>
        /// This is an async void event handler, so every exception is caught here and none reaches
        /// the dispatcher.
        /// </summary>
        public async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Get the window that should be the parent of the DialogWindow. 
            Window topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);

            try
            {
                if (firstLoad)
                {
                    firstLoad = false;

                    await _token.ValidateToken();

                    await refreshData();
                }
                // The view model sets logout, and it is cleared here so the rebinding runs only
                // once per logout.
                if (_dashboardViewModel.logout)
                {
                    this.DataContext = null;
                    pieseries.ItemsSource = _dashboardViewModel.Grafs;
                    mytabledata.DataContext = _dashboardViewModel.DataClouds;
                    mytabledatauser.DataContext = _dashboardViewModel.datauser;
                    this.DataContext = _dashboardViewModel;
                    _dashboardViewModel.logout = false;
                }
            }
            catch (Exception ex)
            {
                await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    DialogParameters dialog = new DialogParameters();
                    dialog.Content = ex.Message.ToString().MessageRepleace();
                    dialog.Theme = new Office2016TouchTheme();
                    dialog.Header = "Error";
                    dialog.IconTemplate = this.Resources["IconTemplate"] as DataTemplate;
                    dialog.Owner = topWindow != null ? topWindow : Application.Current.MainWindow;
                    RadWindow.Alert(dialog);
                }));
            }
        }

        /// <summary>
        /// The button stays disabled while the refresh runs, which prevents overlapping refreshes.
        /// refreshData catches its own errors, so the button is normally enabled again afterwards.
        /// </summary>
        public async void RadButton_Click_Refresh(object sender, RoutedEventArgs e)
        {
            var button = sender as RadButton;
            button.IsEnabled = false;
            await refreshData();
            button.IsEnabled = true;
        }

        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            openLink(sender, e);
        }

        /// <summary>
        /// With UseShellExecute set to true, the URI opens through the shell's default handler,
        /// such as the browser, and is not started as an executable.
        /// </summary>
        private void openLink(object sender, System.Windows.Navigation.RequestNavigateEventArgs e) {
            var ps = new ProcessStartInfo(e.Uri.AbsoluteUri) {
                UseShellExecute = true
            };
            Process.Start(ps);
            // Marks the navigation request as handled, so the Hyperlink's own navigation does not
            // run as well.
            e.Handled = true;
        }
    }
}
