/*
 * Runs the main borderless window of the backup client. The constructor stores the injected view
 * models and services, seeds the main view model with initial values and makes it the DataContext.
 * After the first render, the window tries persisted OAuth2 credentials and falls back to
 * interactive login. It then shows the company backup view and builds the footer from
 * configuration. The login menu item either signs in or, after confirmation, signs out and clears
 * data held by the main, cloud backup and dashboard view models. Navigation changes swap
 * ContentNavigation by item tag, and Window_Closing cancels each close request and asks for
 * confirmation before shutdown.
 */
using QuabeTix.Backup.Core;
using QuabeTix.Backup.Core.Utils;
using QuabeTix.Backup.Schema;
using Microsoft.Extensions.DependencyInjection;
using Telerik.Windows;
using Telerik.Windows.Controls;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

namespace QuabeTix.Backup.App
{
    /// <summary>
    /// Interaction logic for ManWindowPretty.xaml
    /// </summary>
    public partial class ManWindowPretty : Window, IComponentConnector
    {
        /// <summary>
        /// Resource lookups use this base name inside the executing assembly. A missing resource
        /// set shows up only when a string is first requested, not when the manager is built.
        /// </summary>
        ResourceManager rm = new ResourceManager("QuabeTix.Backup.App.Properties.Resource_es-MX", Assembly.GetExecutingAssembly());

        private const string PANE_FOOTER_TEXT = "";
        /// <summary>
        /// The service and view model fields are assigned once in the constructor and then read by
        /// every handler. Sign-in and sign-out set the logout flags on the main, cloud backup and
        /// dashboard view models together, so the three stay in step.
        /// </summary>
        private IMainWindowViewModel _mainWindowViewModel;

        private IAWSManager _AWSManager;

        private ITrackingUtil _trackingUtil;
        private IToken _token;
        private ICloudBackupViewModel _cloudBackupViewModel;
        private IDashboardViewModel _dashboardViewModel;

        public ManWindowPretty(IMainWindowViewModel mainWindowViewModel, ITrackingUtil trackingUtil, IToken token, ICloudBackupViewModel cloudBackupViewModel, IDashboardViewModel dashboardViewModel, IAWSManager awmanager)
        {
            // The XAML loads outside the try block, so a failure here reaches the caller instead
            // of being written to tracking. Pane and selection events raised during this call
            // still see null fields, which is why those handlers check for null.
            InitializeComponent();

            try
            {
                _AWSManager = awmanager;

                _mainWindowViewModel = mainWindowViewModel;
                _trackingUtil = trackingUtil;
                _token = token;
                _cloudBackupViewModel = cloudBackupViewModel;
                _dashboardViewModel = dashboardViewModel;
                // The initial UI state is assigned before DataContext is set, so bindings read
                // these values the first time they attach.
                _mainWindowViewModel.IsProductGridEnabled = true;
                _mainWindowViewModel.IsLoadingCredentials = false;
                _mainWindowViewModel.PaneFooterContent = PANE_FOOTER_TEXT;
                _mainWindowViewModel.PaneHeaderContent = "Bienvenido";
                _mainWindowViewModel.ComputerName = Environment.MachineName;
                _mainWindowViewModel.CloseAction = "Salir";

                // Assigning DataContext last means every seeded property is already in place when
                // the bindings resolve.
                DataContext = _mainWindowViewModel;

                // The handler is wired in code so that a press anywhere the window does not handle
                // itself drags the borderless window.
                MouseDown += Window_MouseDown;
            }
            catch (AggregateException aEx)
            {
                // AggregateException is caught ahead of the general handler. Both handlers record
                // the message and the full exception text as an error entry, so the window still
                // opens.
                _trackingUtil.WriteAsync(new Tracking(TrackingType.Error, aEx.Message, aEx.ToString()));
            }
            catch (Exception ex)
            {
                _trackingUtil.WriteAsync(new Tracking(TrackingType.Error, ex.Message, ex.ToString()));
            }
        }

        void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove is only valid while the left button is held, so other buttons are ignored.
            if (e.ChangedButton == MouseButton.Left)
            {
                DragMove();
            }
        }

        private void NavigationView_PaneOpened(object sender, RoutedEventArgs e)
        {
            // The view model can still be null if the pane raises this event while
            // InitializeComponent runs, before the constructor assigns the field.
            if (_mainWindowViewModel != null)
            {
                _mainWindowViewModel.PaneFooterContent = "";
            }
        }

        private void NavigationView_PaneClosed(object sender, RoutedEventArgs e)
        {

            // Same guard as PaneOpened. Closing the pane also leaves the footer content blank.
            if (_mainWindowViewModel != null)
            {
                _mainWindowViewModel.PaneFooterContent = string.Empty;
            }
        }

        /// <summary>
        /// Cerrar la aplicación
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RadMenuItem_Click_Close(object sender, RadRoutedEventArgs e)
        {
            // The dialog owner is the first topmost window, if there is one. Otherwise it falls
            // back to MainWindow, so the confirmation stays above whatever is in front.
            var topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
            // BeginInvoke queues the confirmation so it opens after the menu click finishes. Its
            // result is handled by OnConfirmClose, the same path used when the window is closed.
            Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
            { RadWindow.Confirm(new DialogParameters
            {
                Content = "¿Estás seguro de cerrar la aplicación?\nAl salir se cancelará la generación y carga de respaldos actuales.\nLos respaldos calendarizados seguirán generándose.",
                Closed = OnConfirmClose,
                Theme = new Telerik.Windows.Controls.Office2016TouchTheme(),
                Header = "Confirmación",
                OkButtonContent = "Sí",
                CancelButtonContent = "Cancelar",
                Owner = topWindow ?? Application.Current.MainWindow
            });
            }));
        }

        /// <summary>
        /// Shows or hides the loader through two bound properties. Hiding it also resets the
        /// message, because callers pass an empty string.
        /// </summary>
        void ShowLoader(Boolean show, String message = "")
        {
            _mainWindowViewModel.LoaderVisibility = show;
            _mainWindowViewModel.LoadingMessage = message;
        }

        /// <summary>
        /// Minimizar la aplicación
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RadMenuItem_Click_Minimize(object sender, RadRoutedEventArgs e)
        {
            // Minimizes only. Background work and the session are unaffected.
            this.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// One menu item handles both sign-in and sign-out. The current token status decides which
        /// path runs.
        /// </summary>
        private async void RadMenuItem_Click_Login(object sender, RadRoutedEventArgs e)
        {
            var topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
            // A false status means no valid session, so the login path runs. A true status leads
            // to the sign-out confirmation in the else branch.
            bool token = await _token.ValidateTokenStatus();

            if (token == false)
            {
                ShowLoader(true, "Iniciando Sesíon");

                try
                {
                    // The logout flags are cleared before login starts, so the view models stop
                    // treating the session as ended.
                    _cloudBackupViewModel.logout = false;
                    _dashboardViewModel.logout = false;
                    _dashboardViewModel.logout = false;
                    _mainWindowViewModel.logout = false;
                    // The continuation is scheduled on the captured UI synchronization context so
                    // it can update bound properties and open dialogs. With
                    // TaskContinuationOptions.None it runs whether the login succeeds or faults.
                    _token.DoLoginOauth2Async(false).ContinueWith((obj) =>
                    {
                        // The user name and action are refreshed before the outcome is checked.
                        // The view model therefore reflects the token's state after success and
                        // after failure alike.
                        _mainWindowViewModel.Username = _token.GetUsername();
                        _mainWindowViewModel.UserAction = _token.GetUserAction();
                        // A faulted login is sorted by substrings of the exception message.
                        // Timeout and expired-license messages get fixed alert texts. Any other
                        // message is shown as is.
                        if (obj.Exception != null)
                        {
                            if (obj.Exception.Message.Contains("No se obtuvo respuesta en el tiempo esperado"))
                            {
                                var topWin = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
                                ShowLoader(false, "");

                                RadWindow.Alert(new DialogParameters
                                {
                                    Content = "No se obtuvo respuesta en el tiempo esperado, debe solicitar un nuevo inicio de sesión.",
                                    Theme = new Telerik.Windows.Controls.Office2016TouchTheme(),
                                    Header = "Información",
                                    Owner = topWin ?? Application.Current.MainWindow
                                });
                                // Every failure branch clears Notify, refreshes the identity
                                // fields and sets IsLoadingCredentials to true. This moves the UI
                                // out of its loading state even though login failed.
                                _mainWindowViewModel.Notify = false;
                                _mainWindowViewModel.Username = _token.GetUsername();
                                _mainWindowViewModel.UserAction = _token.GetUserAction();
                                _mainWindowViewModel.IsLoadingCredentials = true;
                            }
                            else if (obj.Exception.Message.Contains("ha expirado"))
                            {
                                var topWin = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
                                ShowLoader(false, "");

                                RadWindow.Alert(new DialogParameters
                                {
                                    Content = "La licencia ha expirado o ya no es válida.",
                                    Theme = new Telerik.Windows.Controls.Office2016TouchTheme(),
                                    Header = "Información",
                                    Owner = topWin ?? Application.Current.MainWindow
                                });
                                _mainWindowViewModel.Notify = false;
                                _mainWindowViewModel.Username = _token.GetUsername();
                                _mainWindowViewModel.UserAction = _token.GetUserAction();
                                _mainWindowViewModel.IsLoadingCredentials = true;
                            }
                            else
                            {
                                var topWin = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
                                ShowLoader(false, "");

                                RadWindow.Alert(new DialogParameters
                                {
                                    Content = obj.Exception.Message,
                                    Theme = new Telerik.Windows.Controls.Office2016TouchTheme(),
                                    Header = "Información",
                                    Owner = topWin ?? Application.Current.MainWindow
                                });
                                _mainWindowViewModel.Notify = false;
                                _mainWindowViewModel.Username = _token.GetUsername();
                                _mainWindowViewModel.UserAction = _token.GetUserAction();
                                _mainWindowViewModel.IsLoadingCredentials = true;
                            }
                        }
                        else
                        {
                            // Tracking runs inside an empty catch, so a logging failure cannot
                            // stop the navigation to the backup view below.
                            try
                            {
                                TrackingAction trackingAction = new TrackingAction
                                {
                                    Timestamp = DateTime.Now,
                                    Action = "Start Backups",
                                    Detail = "Login Access",
                                    User = _token.GetUsername(),
                                    UserNameId = _token.GetUserNameId(),
                                    Success = true
                                };
                                _trackingUtil.TrackEvent(trackingAction, null, true);
                            }
                            catch { }

                            ShowLoader(false, "");
                            // On success the company backup control is resolved from the service
                            // provider and shown, and the matching navigation item is marked
                            // selected.
                            this._mainWindowViewModel.ContentNavigation = App.ServiceProvider.GetService<BackupUserControl>();
                            this.NavMisEmpresas.IsSelected = true;
                        }
                    }, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
                }
                catch
                {

                    // This catch only sees exceptions thrown while the login call is being
                    // started, not faults inside the task, which the continuation handles. It
                    // opens the modal LoginWindow, centered on this window.
                    var loginWin = App.ServiceProvider.GetService<LoginWindow>();
                    loginWin.Owner = this;
                    loginWin.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    loginWin.WindowStyle = WindowStyle.None;
                    loginWin.ShowDialog();

                    // ShowDialog blocks until the login window closes. The flags are reset and the
                    // loader hidden when its DialogResult is true.
                    if (loginWin.DialogResult == true)
                    {
                        ShowLoader(false, "");
                        _cloudBackupViewModel.logout = false;
                        _dashboardViewModel.logout = false;
                        _dashboardViewModel.logout = false;
                        _mainWindowViewModel.logout = false;
                    }
                }
            }
            else
            {
                // When a session is active, the sign-out confirmation is queued on the dispatcher
                // and its result goes to OnConfirm.
                Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    RadWindow.Confirm(new DialogParameters
                    {
                        Content = "¿Estás seguro de cerrar sesión?",
                        Closed = OnConfirm,
                        Theme = new Telerik.Windows.Controls.Office2016TouchTheme(),
                        Header = "Confirmación",
                        OkButtonContent = "Sí",
                        CancelButtonContent = "Cancelar",
                        Owner = topWindow ?? Application.Current.MainWindow
                    });
                }));
            }
        }

        //Cerrar sesión.
        private async void OnConfirm(object sender, WindowClosedEventArgs e)
        {
            // Signs out only when the user confirmed. Cancelling or dismissing the dialog leaves
            // the session and all view model data untouched.
            try
            {
                if (e.DialogResult == true)
                {
                    ShowLoader(true, "Cerrando Sesión");
                    try
                    {
                        // Sign-out is tracked only when the token reports a user name other than
                        // the placeholder "No autenticado". Any tracking error is swallowed.
                        if (_token.GetUsername() != "No autenticado")
                        {

                            TrackingAction trackingAction = new TrackingAction
                            {
                                Timestamp = DateTime.Now,
                                Action = "Close Backups",
                                Detail = "Logout credentials",
                                User = _token.GetUsername(),
                                UserNameId = _token.GetUserNameId(),
                                Success = true
                            };
                            _trackingUtil.TrackEvent(trackingAction, null, true);
                        }
                    }
                    catch { }

                    // The session is closed and awaited before the identity fields are read again,
                    // so GetUsername and GetUserAction return the post-logout values.
                    await _token.CloseSessionAsync(true);
                    _mainWindowViewModel.Username = _token.GetUsername();
                    _mainWindowViewModel.UserAction = _token.GetUserAction();
                    // Cached data on each view model is dropped and its logout flag set. Views
                    // bound to them then stop showing the previous user's companies, clouds,
                    // charts and products.
                    _cloudBackupViewModel.CloudBackupCompanys = null;
                    _cloudBackupViewModel.logout = true;

                    _dashboardViewModel.CloudBackupCompanys = null;
                    _dashboardViewModel.DataClouds = null;
                    _dashboardViewModel.datauser = null;
                    _dashboardViewModel.Grafs = null;
                    _dashboardViewModel.logout = true;
                    _mainWindowViewModel.logout = true;
                    _mainWindowViewModel.Products = null;
                    _mainWindowViewModel.dbgeneralesdescrp = null;
                    ShowLoader(false, "");
                }
            }

            catch (Exception ex)
            {
                // Any failure during sign-out hides the loader and is recorded through
                // TrackException. It is not rethrown, because this is an async void event handler.
                ShowLoader(false, "");
                _trackingUtil.TrackException(ex);
            }
        }

        /// <summary>
        /// Setting SelectedIndex raises RadNavigationView_SelectionChanged, which swaps the
        /// content. This is the path the delegate given to BackupUserControl uses to switch views,
        /// and the method always returns true.
        /// </summary>
        public bool Change_Selected_Item(int IndexItem)
        {
            this.MainRadNavigation.SelectedIndex = IndexItem;
            return true;
        }

        private void RadNavigationView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Same null guard as the pane handlers, because selection can change while the XAML is
            // still loading.
            if (_mainWindowViewModel != null)
            {
                var _selectedItem = this.MainRadNavigation.SelectedItem as RadNavigationViewItem;
                if (_selectedItem != null)
                {
                    // Tag is an object, so each case is a constant pattern. It matches only when
                    // Tag is a string equal to that text. Items with no tag or an unknown tag
                    // leave the current content in place.
                    switch (_selectedItem.Tag)
                    {
                        case "Respaldos":
                            _mainWindowViewModel.ContentNavigation = App.ServiceProvider.GetService<CloudBackupControl>();
                            break;

                        case "ArchivosLocales":
                            _mainWindowViewModel.ContentNavigation = App.ServiceProvider.GetService<BackupOtherFilesControl>();
                            break;

                        case "ArchivosNube":
                            _mainWindowViewModel.ContentNavigation = App.ServiceProvider.GetService<BackupOtherFilesList>();
                            break;

                        case "Bitacora":
                            _mainWindowViewModel.ContentNavigation = App.ServiceProvider.GetService<LogUserControl>();
                            break;

                        case "MiEspacio":
                            _mainWindowViewModel.ContentNavigation = App.ServiceProvider.GetService<DashboardUserControl>();
                            break;

                        case "Manual":

                            // The manual address comes from the user configuration when that value
                            // is present. When it is empty it falls back to the install
                            // configuration, and the result is trimmed before decryption.
                            var config = string.IsNullOrEmpty(SettingsUtil.Configuration["Urls:Manual"]) ? SettingsUtil.ConfigurationInstall["Urls:Manual"].Trim() : SettingsUtil.Configuration["Urls:Manual"].Trim();
                            // The stored value is decrypted. An empty result falls back to the
                            // built-in address on the next line.
                            var valueend = CryptoUtility.DecryptRijndael(config, "");
                            var url = string.IsNullOrEmpty(valueend) ? @"https://www.vendor.example" : valueend;

                            // UseShellExecute must be true for Process.Start to open a URL in the
                            // default browser. Without it the address would be treated as an
                            // executable path.
                            var psi = new System.Diagnostics.ProcessStartInfo
                            {
                                FileName = url,
                                UseShellExecute = true
                            };
                            System.Diagnostics.Process.Start(psi);
                            // The event is marked handled after the browser is launched. The
                            // current content view is not replaced for this item.
                            e.Handled = true;
                            break;

                        case "MisEmpresas":
                            _mainWindowViewModel.ContentNavigation = App.ServiceProvider.GetService<BackupUserControl>();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the two footer texts in three independent try blocks: the endpoint message, the
        /// demo prefix and the OS name. A failure in one step still lets the version text at the
        /// end be written.
        /// </summary>
        private async Task msgFooterAsync()
        {
            string msg = "";
            string footerPrefix = "";
            // The footer is cleared first, so stale text never stays while the endpoint call is
            // pending.
            footer.Text = "";

            try
            {
                var config = string.IsNullOrEmpty(SettingsUtil.Configuration["AWS:FooterMsgEndpoint"]) ? SettingsUtil.ConfigurationInstall["AWS:FooterMsgEndpoint"].Trim() : SettingsUtil.Configuration["AWS:FooterMsgEndpoint"].Trim();
                var valueend = CryptoUtility.DecryptRijndael(config, "");
                var url = valueend;
                // The endpoint address is read and decrypted the same way as the manual URL. The
                // response is turned into text with ToString. If any step throws, msg stays empty
                // and the demo footer line is blank.
                var valid = await _AWSManager.consumingEndpoint(url);
                msg = valid.ToString();
                await _trackingUtil.WriteAsync(
                            new Tracking(
                                TrackingType.Information,
                                "msg: " + msg
                            )
                        );
            }
            catch (Exception ex) { }

            footerMsgDemo.Text = msg;
            try
            {
                // The prefix comes from the Demo:ShowMsg setting after decryption. An empty
                // decrypted value keeps the prefix it already had.
                var config = string.IsNullOrEmpty(SettingsUtil.Configuration["Demo:ShowMsg"]) ? SettingsUtil.ConfigurationInstall["Demo:ShowMsg"].Trim() : SettingsUtil.Configuration["Demo:ShowMsg"].Trim();
                var valueend = CryptoUtility.DecryptRijndael(config, "");
                footerPrefix = string.IsNullOrEmpty(valueend) ? footerPrefix : valueend;
            }
            catch (Exception ex) { }

            try
            {
                // msg is reused here only for logging the OS name. footerMsgDemo was already
                // assigned above, so this value never reaches the UI.
                msg = ExtensionClass.FriendlyNameSO();
                await _trackingUtil.WriteAsync(
                            new Tracking(
                                TrackingType.Information,
                                "SO: " + msg
                            )
                        );
            }
            catch (Exception ex) { }

            footer.Text = footerPrefix + " v " + Assembly.GetEntryAssembly().GetName().Version.ToString();
        }
        /// <summary>
        /// Copies the signed-in identity into the view model and records a start event with the
        /// detail "Persistent Credential Access". InitialiceUser calls it after both the
        /// persisted-credential path and the interactive fallback, and tracking errors are
        /// swallowed.
        /// </summary>
        private void loginSuccessPrepareData()
        {
            _mainWindowViewModel.Username = _token.GetUsername();
            _mainWindowViewModel.UserAction = _token.GetUserAction();
            try
            {
                TrackingAction trackingAction = new TrackingAction
                {
                    Timestamp = DateTime.Now,
                    Action = "Start Backups",
                    Detail = "Persistent Credential Access",
                    User = _token.GetUsername(),
                    UserNameId = _token.GetUserNameId(),
                    Success = true
                };
                _trackingUtil.TrackEvent(trackingAction, null, true);
            }
            catch { }
        }

        /// <summary>
        /// Runs once the window content is first rendered, so alerts opened here have a visible
        /// owner window.
        /// </summary>
        private async void Window_ContentRendered(object sender, EventArgs e)
        {
            AutoUpdater AUpdater = new AutoUpdater();

            if (Application.Current != null)
            {
                var topWin = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
                // The unsupported-products alert is shown at most once, because Notify is cleared
                // right after.
                if (_mainWindowViewModel.Notify)
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = "Se detectaron productos no soportados.",
                        Theme = new Telerik.Windows.Controls.Office2016TouchTheme(),
                        Header = "Información",
                        Owner = topWin ?? Application.Current.MainWindow
                    });
                    _mainWindowViewModel.Notify = false;
                }
                ShowLoader(true, "Iniciando Sesión");
                // Login is awaited before the footer work starts, so the loader covers the
                // credential check. The footer call is then started without waiting for it.
                await InitialiceUser();

                msgFooterAsync();
            }
        }

        /// <summary>
        /// Gives the backup control a delegate that routes to Change_Selected_Item, so the control
        /// can switch the navigation selection. It then shows that control.
        /// </summary>
        private void setContentNavigationWithDelegate()
        {
            BackupUserControl BackupUserControl = App.ServiceProvider.GetService<BackupUserControl>();
            BackupUserControl.changeViewDelegate = delegate (int indexItem)
            {
                return this.Change_Selected_Item(indexItem);
            };
            _mainWindowViewModel.ContentNavigation = BackupUserControl;
        }

        /// <summary>
        /// Tries persisted credentials first. Any exception there is tracked and followed by an
        /// interactive OAuth2 login. If that login also fails, the same three alert branches used
        /// by the menu login run here.
        /// </summary>
        private async Task InitialiceUser()
        {
            try
            {
                // Success here skips the interactive login entirely. The flow then goes straight
                // to loginSuccessPrepareData and the backup view.
                await _token.GetPersistedCredentialsOauth2Async();

                loginSuccessPrepareData();

                _mainWindowViewModel.IsLoadingCredentials = true;

                ShowLoader(false, "");
                setContentNavigationWithDelegate();
            }
            catch (Exception oex)
            {
                _trackingUtil.TrackException(oex);

                try
                {
                    await _token.DoLoginOauth2Async(false);

                    loginSuccessPrepareData();

                    _mainWindowViewModel.IsLoadingCredentials = true;

                    ShowLoader(false, "");

                    setContentNavigationWithDelegate();
                }

                catch (Exception ex)
                {
                    _trackingUtil.TrackException(ex);
                    // Await rethrows the task's exception directly rather than wrapped, so these
                    // substring checks run against the exception thrown by the login.
                    if (ex.Message.Contains("No se obtuvo respuesta en el tiempo esperado"))
                    {
                        var topWin = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
                        ShowLoader(false, "");

                        RadWindow.Alert(new DialogParameters
                        {
                            Content = "No se obtuvo respuesta en el tiempo esperado, debe solicitar un nuevo inicio de sesión.",
                            Theme = new Telerik.Windows.Controls.Office2016TouchTheme(),
                            Header = "Información",
                            Owner = topWin ?? Application.Current.MainWindow
                        });
                        _mainWindowViewModel.Notify = false;
                        _mainWindowViewModel.Username = _token.GetUsername();
                        _mainWindowViewModel.UserAction = _token.GetUserAction();
                        _mainWindowViewModel.IsLoadingCredentials = true;
                    }

                    else if (ex.Message.Contains("ha expirado"))
                    {
                        var topWin = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
                        ShowLoader(false, "");

                        RadWindow.Alert(new DialogParameters
                        {
                            Content = "La licencia ha expirado o ya no es válida.",
                            Theme = new Telerik.Windows.Controls.Office2016TouchTheme(),
                            Header = "Información",
                            Owner = topWin ?? Application.Current.MainWindow
                        });
                        _mainWindowViewModel.Notify = false;
                        _mainWindowViewModel.Username = _token.GetUsername();
                        _mainWindowViewModel.UserAction = _token.GetUserAction();
                        _mainWindowViewModel.IsLoadingCredentials = true;
                    }

                    else
                    {
                        // In the general branch the exception is also written as an error entry
                        // with its full text, before the raw message is shown to the user.
                        _trackingUtil.TrackException(ex);
                        await _trackingUtil.WriteAsync(
                                            new Tracking(
                                                TrackingType.Error,
                                                ex.Message,
                                                ex.ToString()
                                            )
                                        );
                        var topWin = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
                        ShowLoader(false, "");

                        RadWindow.Alert(new DialogParameters
                        {
                            Content = ex.Message,
                            Theme = new Telerik.Windows.Controls.Office2016TouchTheme(),
                            Header = "Información",
                            Owner = topWin ?? Application.Current.MainWindow
                        });
                        _mainWindowViewModel.Notify = false;
                        _mainWindowViewModel.Username = _token.GetUsername();
                        _mainWindowViewModel.UserAction = _token.GetUserAction();
                        _mainWindowViewModel.IsLoadingCredentials = true;
                    }
                }
            }
            // Whatever the outcome, the main view model's logout flag is cleared once
            // initialization ends.
            if (_mainWindowViewModel.logout)
            {
                _mainWindowViewModel.logout = false;
            }
        }

        /// <summary>
        /// Every close request is cancelled here. The application ends only through OnConfirmClose
        /// calling Shutdown after the user confirms.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;

            var topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
            // The confirmation is queued with BeginInvoke, so it opens after the Closing event has
            // returned with the close already cancelled.
            Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
            { RadWindow.Confirm(new DialogParameters
            {
                Content = "¿Estás seguro de cerrar la aplicación?\nAl salir se cancelará la generación y carga de respaldos actuales.\nLos respaldos calendarizados seguirán generándose.",
                Closed = OnConfirmClose,
                Theme = new Telerik.Windows.Controls.Office2016TouchTheme(),
                Header = "Confirmación",
                OkButtonContent = "Sí",
                CancelButtonContent = "Cancelar",
                Owner = topWindow ?? Application.Current.MainWindow
            });
            }));
        }

        private void OnConfirmClose(object sender, WindowClosedEventArgs e)

        {
            try
            {
                if (e.DialogResult == true)
                {
                    try
                    {
                        // Application close is tracked only for an authenticated user, matching
                        // the sign-out check. Tracking errors are swallowed.
                        if (_token.GetUsername() != "No autenticado")
                        {

                            TrackingAction trackingAction = new TrackingAction
                            {
                                Timestamp = DateTime.Now,
                                Action = "Close Backups",
                                Detail = "Close with credentials",
                                User = _token.GetUsername(),
                                UserNameId = _token.GetUserNameId(),
                                Success = true
                            };
                            _trackingUtil.TrackEvent(trackingAction, null, true);
                        }
                    }
                    catch { }

                    // Passes false here, whereas sign-out from the menu passes true. The view
                    // model data is then cleared the same way as on sign-out.
                    _token.CloseSessionAsync(false);
                    _mainWindowViewModel.Username = _token.GetUsername();
                    _mainWindowViewModel.UserAction = _token.GetUserAction();
                    _cloudBackupViewModel.CloudBackupCompanys = null;
                    _cloudBackupViewModel.logout = true;

                    _dashboardViewModel.CloudBackupCompanys = null;
                    _dashboardViewModel.DataClouds = null;
                    _dashboardViewModel.datauser = null;
                    _dashboardViewModel.Grafs = null;
                    _dashboardViewModel.logout = true;
                    _mainWindowViewModel.logout = true;
                    _mainWindowViewModel.Products = null;
                    _mainWindowViewModel.dbgeneralesdescrp = null;

                    // Setting DataContext to null and then back to the same view model makes every
                    // binding re-read the cleared values.
                    this.DataContext = null;
                    this.DataContext = this._mainWindowViewModel;

                    // Shutdown ends the application. This is the only path in this window that
                    // lets a close go through.
                    Application.Current.Shutdown();
                }
            }

            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
