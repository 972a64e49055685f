/*
 * Drives a WPF settings panel for email alerts. It lists up to five alert accounts from the
 * repository, opens a modal dialog to add or edit one, and deletes the selected one. It also sends
 * test emails, allowing one per address per minute, and stores the weekdays for sending as a 7-bit
 * mask in the first GlobalConfiguration record. Each account change reloads the list through
 * refreshEmailAccount, which enables the weekday controls only while accounts exist and clears the
 * saved days when none remain. getSelectedDays and show_SelectedDays convert between checkboxes
 * and mask, and getNextExecution turns the mask into the next send date shown.
 */
using LanvoDor.Auth.Schema;
using QuabeTix.Backup.App.Interface;
using QuabeTix.Backup.Core;
using QuabeTix.Backup.Core.Utils;
using QuabeTix.Backup.Schema;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace QuabeTix.Backup.App
{
    /// <summary>
    /// Interaction logic for EmailConfigurationControl.xaml
    /// </summary>
    public partial class EmailConfigurationControl : UserControl
    {
        /// <summary>
        /// Row last picked in the grid; set by RadGridView_SelectionChanged and read by
        /// Update_Email and Remove_Email. After a selection is cleared it holds a blank EmailAlert
        /// rather than null.
        /// </summary>
        EmailAlert _emailAlertSelected;
        /// <summary>
        /// Upper limit on alert accounts; at this count or more the add button is disabled, both
        /// here and in refreshEmailAccount.
        /// </summary>
        private const int _maxAccounts = 5;
        private IEmailConfigurationControlViewModel _emailConfigurationControlViewModel;
        private IRepository _backupRepository;
        private IBackupManager _backupManger;
        private IMainWindowViewModel _mainWindowViewModel;
        private ITrackingUtil _trackingUtil;
        private IToken _token;
        private IConfigurationWindows _windowContainer;
        /// <summary>
        /// Time of the last test send per email address, used by Send_EmailTest to refuse a new
        /// test within 60 seconds.
        /// </summary>
        private Dictionary<string, DateTime> _emailTests;
        /// <summary>
        /// Only the first element is ever read or written; an empty list means no global record
        /// exists yet.
        /// </summary>
        private List<GlobalConfiguration> _globalConfigurations;
        private List<EmailAlert> _emailAlert;
        /// <summary>
        /// Only the first element is written, and its TS and UTS are reset whenever the weekday
        /// selection is saved.
        /// </summary>
        private List<EmailAlertExecute> _emailAlertExecutes;
        public EmailConfigurationControl(
           IEmailConfigurationControlViewModel emailConfigurationControlViewModel,
           IConfigurationWindows windowContainer,
           IRepository backupRepository,
           IBackupManager backupManger,
           IMainWindowViewModel mainWindowViewModel,
           ITrackingUtil trackingUtil,
           IToken token)
        {
            InitializeComponent();
            _emailConfigurationControlViewModel = emailConfigurationControlViewModel;
            _backupRepository = backupRepository;
            _backupManger = backupManger;
            _mainWindowViewModel = mainWindowViewModel;
            _trackingUtil = trackingUtil;
            _token = token;
            _windowContainer = windowContainer;
            DataContext = _emailConfigurationControlViewModel;
            // Nothing is selected when the panel opens, so edit and remove stay off until
            // RadGridView_SelectionChanged enables them.
            BtnUpdateEmailAccount.IsEnabled = false;
            BtnRemoveEmailAccount.IsEnabled = false;
            // With no accounts there is nowhere to send, so the weekday checkboxes and their save
            // button start disabled; refreshEmailAccount applies the same rule later.
            if (_emailConfigurationControlViewModel.EmailAlerts.Count == 0)
            {
                week1.IsEnabled = false;
                week2.IsEnabled = false;
                week3.IsEnabled = false;
                week4.IsEnabled = false;
                week5.IsEnabled = false;
                week6.IsEnabled = false;
                week7.IsEnabled = false;
                BtnDayUpdate.IsEnabled = false;
            }
            // Blocks adding a sixth account when the view model already holds five or more.
            if (_emailConfigurationControlViewModel.EmailAlerts.Count >= _maxAccounts)
            {
                BtnAddEmailAccount.IsEnabled = false;
            }
            _emailTests = new Dictionary<string, DateTime>();
            // The constructor runs on the UI thread, so loadInitialState awaits the loads instead of
            // blocking on them; getNextExecution needs _globalConfigurations to be loaded before it
            // reads them.
            loadInitialState();
        }
        private async void loadInitialState()
        {
            try
            {
                await loadConfigurations();
                await Status_service();
                getNextExecution();
            }
            catch (Exception ex)
            {
                // Nothing awaits this method, so a failed load is logged here instead of reaching
                // the dispatcher.
                await _trackingUtil.WriteAsync(new Tracking(TrackingType.Exception, ex.Message, ex.ToString()));
            }
        }
        /// <summary>
        /// Opens the account dialog on a blank EmailAlert and reloads the list and next send date
        /// only when the dialog reports that something changed.
        /// </summary>
        private async void New_Email(object sender, RoutedEventArgs e)
        {
            EmailAlert emailAlert = new EmailAlert();
            ConfigureEmailAccountWindows configureEmailAccountWindows = new ConfigureEmailAccountWindows(emailAlert, _backupRepository, _mainWindowViewModel, _trackingUtil, _token);
            // The dialog's owner is set through the native handle of the window hosting this
            // control, so it stays modal above that window; this needs the control to be shown in
            // a window.
            HwndSource hwndSource = (HwndSource)PresentationSource.FromVisual(this);
            WindowInteropHelper windowInteropHelper = new WindowInteropHelper(configureEmailAccountWindows);
            windowInteropHelper.Owner = hwndSource.Handle;
            configureEmailAccountWindows.ShowDialog();
            if (configureEmailAccountWindows.getRefresh)
            {
                await refreshEmailAccount();
                getNextExecution();
            }
        }
        /// <summary>
        /// Passes the selected EmailAlert instance itself to the dialog, so edits are made on that
        /// object; the list is reloaded only when the dialog asks for a refresh.
        /// </summary>
        private async void Update_Email(object sender, RoutedEventArgs e)
        {
            try
            {
                EmailAlert emailAlert = _emailAlertSelected;
                ConfigureEmailAccountWindows configureEmailAccountWindows = new ConfigureEmailAccountWindows(emailAlert, _backupRepository, _mainWindowViewModel, _trackingUtil, _token);
                HwndSource hwndSource = (HwndSource)PresentationSource.FromVisual(this);
                WindowInteropHelper windowInteropHelper = new WindowInteropHelper(configureEmailAccountWindows);
                windowInteropHelper.Owner = hwndSource.Handle;
                configureEmailAccountWindows.ShowDialog();
                if (configureEmailAccountWindows.getRefresh)
                {
                    await refreshEmailAccount();
                }
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Deletes the selected account by its ID, then reloads; if it was the last account,
        /// refreshEmailAccount also clears the saved weekdays before the next date is recomputed.
        /// </summary>
        private async void Remove_Email(object sender, RoutedEventArgs e)
        {
            try
            {
                EmailAlert emailAlert = _emailAlertSelected;
                List<Guid> IDS = new List<Guid>() { emailAlert.ID };
                await _backupRepository.DeleteAsync<EmailAlert>(IDS);
                await refreshEmailAccount();
                getNextExecution();
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Save button handler for the weekday checkboxes.
        /// </summary>
        private async void DayReportUpdate(object sender, RoutedEventArgs e)
        {
            await UpdateGlobalConfigurationUpdate();
        }
        /// <summary>
        /// Test-send handler on a TextBlock inside a grid row; the row's DataContext must be an
        /// EmailAlert, and the token is validated before sending.
        /// </summary>
        private async void Send_EmailTest(object sender, MouseButtonEventArgs e)
        {
            InitializeComponent();
            await _token.ValidateToken();
            TextBlock textBlock = (TextBlock)sender;
            object context = textBlock.DataContext;
            EmailAlert emailAlert = (EmailAlert)context;
            await Send_EmailTest(emailAlert);
        }
        /// <summary>
        /// Loads the three record sets into fields in sequence; getNextExecution and the save
        /// methods rely on _globalConfigurations being filled.
        /// </summary>
        private async Task loadConfigurations()
        {
            _globalConfigurations = await _backupRepository.GetAllAsync<GlobalConfiguration>();
            _emailAlert = await _backupRepository.GetAllAsync<EmailAlert>();
            _emailAlertExecutes = await _backupRepository.GetAllAsync<EmailAlertExecute>();
        }
        /// <summary>
        /// Saves the checked weekdays as a mask into the first GlobalConfiguration, creating it if
        /// none exists, then resets the first EmailAlertExecute to the current time. It recomputes
        /// the shown send date and shows a success or failure dialog. A tracking record and event
        /// are written after either outcome, with Success set to "1"/true unless an exception was
        /// caught.
        /// </summary>
        private async Task UpdateGlobalConfigurationUpdate()
        {
            // The dialog owner is the topmost window if there is one, else the main window; it is
            // looked up once before any awaits.
            Window topWindow = Application.Current
                  .Windows
                  .Cast<Window>()
                  .FirstOrDefault(win => win.Topmost);
            bool newRecord = false;
            List<TrackingConfiguration> lTrackingUpdates = new List<TrackingConfiguration>();
            TrackingConfiguration TrackingConfiguration = new TrackingConfiguration { ID = new Guid(), TS = DateTime.Now, Action = "Save EmailAlert Day", Success = "1", ProductName = "Configuración Global", Alias = null, Name = "Configuración Global" };
            lTrackingUpdates.Add(TrackingConfiguration);
            List<TrackingAction> customDimensions = new List<TrackingAction>();
            TrackingAction eventProperty = new TrackingAction
            {
                Timestamp = TrackingConfiguration.TS,
                Action = "EmailAlert Day Updating",
                Detail = TrackingConfiguration.Detail,
                Success = true,
                User = _token.GetUsername(),
                UserNameId = _token.GetUserNameId(),
                CompanyName = TrackingConfiguration.Name,
                CompanyProduct = TrackingConfiguration.ProductName,
                CompanyAlias = TrackingConfiguration.Alias
            };
            customDimensions.Add(eventProperty);
            try
            {
                // Re-reads from the repository instead of trusting the cached list, so the save
                // works on the stored record.
                _globalConfigurations = await _backupRepository.GetAllAsync<GlobalConfiguration>();
                if (_globalConfigurations.Count() == 0)
                {
                    _globalConfigurations.Add(new GlobalConfiguration());
                    newRecord = true;
                }
                //asignar los días que se registraron
                _globalConfigurations[0].DayEmailAlert = getSelectedDays();
                _globalConfigurations[0].UTSEmailAlert = DateTime.Now;
                //Guardamos los cambios
                if (newRecord)
                {
                    await _backupRepository.AddAsync(_globalConfigurations);
                }
                else
                {
                    await _backupRepository.UpdateAsync(_globalConfigurations);
                }
                //Sección para guardar la secuencia de la ejecución del próximo envio de correo
                _emailAlertExecutes = await _backupRepository.GetAllAsync<EmailAlertExecute>();
                if (_emailAlertExecutes.Count() == 0)
                {
                    _emailAlertExecutes.Add(new EmailAlertExecute { ID = Guid.NewGuid(), TS = DateTime.Now, UTS = DateTime.Now });
                    await _backupRepository.AddAsync(_emailAlertExecutes);
                }
                else
                {
                    _emailAlertExecutes[0].TS = DateTime.Now;
                    _emailAlertExecutes[0].UTS = DateTime.Now;
                    await _backupRepository.UpdateAsync(_emailAlertExecutes);
                }


                // Refreshes the checkboxes and date label from the mask just saved into
                // _globalConfigurations.
                getNextExecution();
                await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = "¡Se guardó exitosamente!",
                        Theme = new Office2016TouchTheme(),
                        Header = "Información",
                        Owner = (topWindow ?? Application.Current.MainWindow)
                    });
                }));
            }
            catch (Exception ex)
            {
                // Marks both the stored tracking record and the telemetry event as failed; they
                // are still written below.
                TrackingConfiguration.Success = "0";
                eventProperty.Success = false;
                await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = "No fue posible actualizar la información.",
                        Theme = new Office2016TouchTheme(),
                        Header = "Información",
                        Owner = (topWindow ?? Application.Current.MainWindow)
                    });
                }));
            }
            await _backupRepository.UpdateAsync(lTrackingUpdates);
            _trackingUtil.TrackEvent(eventProperty);
            return;
        }
        /// <summary>
        /// Sets the stored weekday mask to null, creating the global record if needed, so
        /// getNextExecution reports the schedule as not configured. Errors are swallowed.
        /// </summary>
        private async Task cleanGlobalConfiguration()
        {
            bool newRecord = false;
            try
            {
                _globalConfigurations = await _backupRepository.GetAllAsync<GlobalConfiguration>();
                if (_globalConfigurations.Count() == 0)
                {
                    _globalConfigurations.Add(new GlobalConfiguration());
                    newRecord = true;
                }
                _globalConfigurations[0].DayEmailAlert = null;
                _globalConfigurations[0].UTSEmailAlert = DateTime.Now;
                //Guardamos los cambios
                if (newRecord)
                {
                    await _backupRepository.AddAsync(_globalConfigurations);
                }
                else
                {
                    await _backupRepository.UpdateAsync(_globalConfigurations);
                }
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Reloads accounts into the bound view model collection and reapplies the rules that
        /// depend on their count: weekday controls on only with at least one account, saved days
        /// cleared at zero, add button off at five or more.
        /// </summary>
        private async Task refreshEmailAccount()
        {
            _emailAlert = await _backupRepository.GetAllAsync<EmailAlert>();
            // Clearing and refilling the same collection keeps the grid binding on one instance.
            _emailConfigurationControlViewModel.EmailAlerts.Clear();
            _emailConfigurationControlViewModel.EmailAlerts.AddRange(_emailAlert);
            bool hubieraCuentas = _emailConfigurationControlViewModel.EmailAlerts.Count > 0;
            week1.IsEnabled = hubieraCuentas;
            week2.IsEnabled = hubieraCuentas;
            week3.IsEnabled = hubieraCuentas;
            week4.IsEnabled = hubieraCuentas;
            week5.IsEnabled = hubieraCuentas;
            week6.IsEnabled = hubieraCuentas;
            week7.IsEnabled = hubieraCuentas;
            BtnDayUpdate.IsEnabled = hubieraCuentas;
            // Once no account exists, the stored days are cleared so an old schedule does not
            // remain.
            if (hubieraCuentas == false)
            {
                await cleanGlobalConfiguration();
            }
            if (_emailConfigurationControlViewModel.EmailAlerts.Count >= _maxAccounts)
            {
                BtnAddEmailAccount.IsEnabled = false;
            }
            else
            {
                BtnAddEmailAccount.IsEnabled = true;
            }
        }
        /// <summary>
        /// Shows the status text returned for the backup service and colours it red when that text
        /// is "Detenido", black otherwise; failures are logged, not rethrown.
        /// </summary>
        private async Task Status_service()
        {
            try
            {
                this.StatusServ.Text = ExtensionClass.StatusService("ServRespaldosNubeCal");
                if (this.StatusServ.Text.Equals("Detenido"))
                {
                    this.StatusServ.Foreground = Brushes.Red;
                }
                else
                {
                    this.StatusServ.Foreground = Brushes.Black;
                }
            }
            catch (Exception ex)
            {
                string message = "Exception ExecuteCommand";
                await _trackingUtil.WriteAsync(new Tracking(TrackingType.Exception, message, ex.ToString()));
            }
        }
        /// <summary>
        /// Sends a test email to the account's address, allowing at most one per address every 60
        /// seconds. The first request for an address records the time before sending, so a failed
        /// first attempt still blocks retries for a minute. Each successful send updates the time.
        /// Errors are tracked, logged and shown as a dialog.
        /// </summary>
        private async Task Send_EmailTest(EmailAlert emailAlert)
        {
            Window topWindow = Application.Current
                 .Windows
                 .Cast<Window>()
                 .FirstOrDefault(win => win.Topmost);
            try
            {
                if (_emailTests.ContainsKey(emailAlert.Email))
                {
                    // Example: last send 45.3 seconds ago gives 60 - 45.3 = 14.7, shown as 14
                    // seconds after truncation to int.
                    double LastSendDifference = (DateTime.Now - _emailTests[emailAlert.Email]).TotalSeconds;
                    if (LastSendDifference < 60)
                    {
                        await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            RadWindow.Alert(new DialogParameters
                            {
                                Content = string.Format("Debe esperar {0} segundo para hacer otra prueba de envío", (int)(60 - LastSendDifference)),
                                Theme = new Office2016TouchTheme(),
                                Header = "Información",
                                Owner = (topWindow ?? Application.Current.MainWindow)
                            });
                        }));
                        return;
                    }

                }
                else
                {
                    _emailTests.Add(emailAlert.Email, DateTime.Now);
                }

                await _backupManger.SendEmailTest(emailAlert.Email);
                // Records the time after the send finished, so the 60 seconds run from completion.
                _emailTests[emailAlert.Email] = DateTime.Now;
                await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = "¡Correo enviado!",
                        Theme = new Office2016TouchTheme(),
                        Header = "Información",
                        Owner = (topWindow ?? Application.Current.MainWindow)
                    });
                }));
            }
            catch (Exception ex)
            {
                _trackingUtil.TrackException(ex);
                await _trackingUtil.WriteAsync(new Tracking(TrackingType.Exception, ex.Message, ex.ToString()));
                await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = "Ocurrió un error al envíar el correo",
                        Theme = new Office2016TouchTheme(),
                        Header = "Información",
                        Owner = (topWindow ?? Application.Current.MainWindow)
                    });
                }));
            }
        }
        /// <summary>
        /// Keeps the last row among the newly added items as the selection; with no added items the
        /// buttons stay disabled and the selection is a blank EmailAlert.
        /// </summary>
        private void RadGridView_SelectionChanged(object sender, SelectionChangeEventArgs e)
        {
            var addedItems = e.AddedItems;
            _emailAlertSelected = new EmailAlert();
            BtnUpdateEmailAccount.IsEnabled = false;
            BtnRemoveEmailAccount.IsEnabled = false;
            foreach (EmailAlert row in addedItems)
            {
                _emailAlertSelected = row;
                BtnUpdateEmailAccount.IsEnabled = true;
                BtnRemoveEmailAccount.IsEnabled = true;
            }

        }
        /// <summary>
        /// Builds a 7-character string from the checkboxes, week1 first as the most significant
        /// bit, and returns its value from 0 to 127. Each checkbox must have a non-null IsChecked,
        /// since .Value is read directly.
        /// </summary>
        private int getSelectedDays()
        {
            string binario = "";
            // 6543210
            if (week1.IsChecked.Value)
            {
                binario = binario + "1";//lunes
            }
            else
            {
                binario = binario + "0";
            }
            if (week2.IsChecked.Value)
            {
                binario = binario + "1";//martes
            }
            else
            {
                binario = binario + "0";
            }
            if (week3.IsChecked.Value)
            {
                binario = binario + "1";//miercoles
            }
            else
            {
                binario = binario + "0";
            }
            if (week4.IsChecked.Value)
            {
                binario = binario + "1";//jueves
            }
            else
            {
                binario = binario + "0";
            }
            if (week5.IsChecked.Value)
            {
                binario = binario + "1";//viernes
            }
            else
            {
                binario = binario + "0";
            }
            if (week6.IsChecked.Value)
            {
                binario = binario + "1";//sábado
            }
            else
            {
                binario = binario + "0";
            }
            if (week7.IsChecked.Value)
            {
                binario = binario + "1";//domingo
            }
            else
            {
                binario = binario + "0";
            }
            // Example: "0100001" (week2 and week7) gives 32 + 1 = 33.
            return binary_to_decimal(binario);
        }
        /// <summary>
        /// Shows the stored mask in the checkboxes and writes the next send date, or shows "No
        /// configurado." in red when there is no global record, no mask, a zero mask or no account.
        /// </summary>
        private void getNextExecution()
        {
            //Si no hay correos, un día no hay a donde enviar
            if (_globalConfigurations.Count()==0 || _globalConfigurations[0].DayEmailAlert == null || _globalConfigurations[0].DayEmailAlert == 0 || _emailConfigurationControlViewModel.EmailAlerts.Count==0)
            {
                // Unchecks all weekday boxes before reporting that nothing is scheduled.
                this.show_SelectedDays(0);
                tbSendDate.Text = "No configurado.";
                tbSendDate.Foreground = Brushes.Red;
                return;
            }

            show_SelectedDays((int)_globalConfigurations[0].DayEmailAlert);
            // Padded to 7 digits so each position matches one checkbox; masks from getSelectedDays
            // never exceed 127, so the string stays 7 long.
            string binario = Convert.ToString((int)_globalConfigurations[0].DayEmailAlert, 2);
            binario = binario.PadLeft(7, '0');
            // DayOfWeek counts Sunday as 0 and Saturday as 6, and is used directly as the rotation
            // offset into the mask string.
            int posicion_hoy = (int)DateTime.Now.DayOfWeek;
            // Rotates the string to start at today's position; example on a Wednesday (3) with
            // mask 64 ("1000000"): "0000" + "100" = "0000100".
            string document = binario.Substring(posicion_hoy) + binario.Substring(0, posicion_hoy);
            // The first '1' in the rotated string plus one gives the days to add; in the example 4
            // + 1 = 5, so the date shown is five days after today. A nonzero mask always contains
            // a '1', so the offset is at least 1.
            int posicion_next = document.IndexOf('1') + 1;
            // Day/month/year format, independent of the current culture's pattern.
            tbSendDate.Text = DateTime.Now.AddDays(posicion_next).ToString("dd/MM/yyyy");
            tbSendDate.Foreground = Brushes.Black;

        }
        /// <summary>
        /// Inverse of getSelectedDays: each binary digit of the padded mask sets one checkbox, the
        /// leftmost (64) driving week1. Example: 68 gives "1000100", checking week1 and week5; 0
        /// unchecks all seven.
        /// </summary>
        private void show_SelectedDays(int dias = 0)
        {
            string binario = Convert.ToString(dias, 2);
            binario = binario.PadLeft(7, '0');
            week1.IsChecked = Convert.ToBoolean(Convert.ToInt32(binario.Substring(0, 1)));
            week2.IsChecked = Convert.ToBoolean(Convert.ToInt32(binario.Substring(1, 1)));
            week3.IsChecked = Convert.ToBoolean(Convert.ToInt32(binario.Substring(2, 1)));
            week4.IsChecked = Convert.ToBoolean(Convert.ToInt32(binario.Substring(3, 1)));
            week5.IsChecked = Convert.ToBoolean(Convert.ToInt32(binario.Substring(4, 1)));
            week6.IsChecked = Convert.ToBoolean(Convert.ToInt32(binario.Substring(5, 1)));
            week7.IsChecked = Convert.ToBoolean(Convert.ToInt32(binario.Substring(6, 1)));
        }
        /// <summary>
        /// Reads a string of binary digits as an integer: the string is reversed so index i is the
        /// 2^i place, and every '1' adds that power. Any other character counts as 0, and an empty
        /// string gives 0.
        /// </summary>
        private static int binary_to_decimal(string input)
        { 
            char[] arr = input.ToCharArray();//convert string into array
            Array.Reverse(arr);//reverse the array
            int sum = 0;
            // Example: "1000100" reversed is "0010001"; '1' at i = 2 and i = 6 adds 4 + 64 = 68.
            for (int i = 0; i < arr.Length; i++)
            {
                if (arr[i] == '1')//if char is '1' then evalute as (2 ^ i) and add to sum
                {
                    sum += (Convert.ToInt32(Math.Pow(2, i)));
                }
            }
            return sum;
        }
        /// <summary>
        /// Closing is delegated to the container window passed into the constructor.
        /// </summary>
        private void close(object sender, RoutedEventArgs e)
        {
            _windowContainer.Close();          
        }
    }
}
