/*
 * Shows the action-tracking log in a grid bound to the log view model, refreshed on first load, by
 * the refresh button and when the period drop-down closes. Each refresh validates the token, reads
 * tracking records for the chosen number of days and deserializes them from JSON. It then sorts
 * them newest first, fills in company data for deleted-company records from the main view model's
 * scheduler dates, translates action names into Spanish and replaces the view model's list.
 * Refresh errors are logged through the tracking utility and shown in a Telerik alert owned by the
 * topmost window.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using QuabeTix.Backup.Core;
using QuabeTix.Backup.Core.Constants;
using QuabeTix.Backup.Core.Utils;
using QuabeTix.Backup.Schema;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using System.Text.RegularExpressions;
using QuabeTix.Backup.App.Interface;
using System.Windows.Threading;

namespace QuabeTix.Backup.App
{
    /// <summary>
    /// Interaction logic for LogUserControl.xaml
    /// </summary>
    public partial class LogUserControl : UserControl
    {

        /// <summary>
        /// Set to false on the first Loaded event so the initial refresh runs once, since Loaded
        /// can fire again when the control is shown again.
        /// </summary>
        private bool firstLoad = true;
        IToken _token;
        ILogUserControlViewModel _logUserControlViewModel;
        IMainWindowViewModel _mainWindowViewModel;
        ITrackingUtil _trackingUtil;

        public LogUserControl(ILogUserControlViewModel logUserControlViewModel, IMainWindowViewModel mainWindowViewModel, ITrackingUtil trackingUtil, IToken token)
        {

            InitializeComponent();
            this._logUserControlViewModel = logUserControlViewModel;
            this._mainWindowViewModel = mainWindowViewModel;
            this._trackingUtil = trackingUtil;
            this._token = token;

            this.DataContext = _logUserControlViewModel;

            // Kept disabled until the first load's refresh finishes, so a click cannot start a
            // second refresh alongside it.
            btn_Refresh.IsEnabled = false;

        }

        /// <summary>
        /// Controls the loader's behavior.
        /// </summary>
        /// 
        private void LoaderBehaivor(bool showIt, string message, bool refreshModel = true)
        {
            try
            {
                // An empty message falls back to a default text; a null message is passed through
                // unchanged.
                if (message == "" )
                {
                    message = "Actualizando...";
                }
                _logUserControlViewModel.LoadingMessage = message;
                radBusyIndicator.IsBusy = showIt;
            }
            catch (Exception e)
            {
                // Failures are logged, with the log write started but not awaited, before the
                // exception is rethrown to the caller.
                _trackingUtil.TrackException(e);
                _trackingUtil.WriteAsync(new Tracking(TrackingType.LogError, e.Message, e.ToString()));
                throw e;
            }
        }

        private List<ActionTracking> prepareTrackingActiondata(List<ActionTracking> originalActionTracking)
        {
            // The records are updated in place below, so the caller gets this newest-first list
            // with company data and Spanish action names filled in.
            var actionTracking = originalActionTracking.OrderByDescending(x => x.Timestamp).ToList();
            List<SchedulerDate> FilterScheduleDates = null;
            // Without scheduler dates the filter list is empty, so no deleted company can be
            // matched.
            if (_mainWindowViewModel.SchedulerDates != null)
            {
                FilterScheduleDates = _mainWindowViewModel.SchedulerDates.ToList();
            }
            else
            {
                FilterScheduleDates = new List<SchedulerDate>();
            }

            // Caches each alias/RFC key that found a match, so later records for the same deleted
            // company skip the search; keys with no match are not cached and are searched again.
            Dictionary<string, SchedulerDate> foundScheduleDates = new Dictionary<string, SchedulerDate>();

            foreach (ActionTracking oneRecord in actionTracking)
            {
                var aliasRfc = "";
                // Checked before the switch below renames the action, because after translation
                // this text would no longer match.
                if (oneRecord.Action == "Remove Backup Company")
                {
                    if (string.IsNullOrEmpty(oneRecord.CompanyAlias)){//It was a company deleted ==> try to find it
                        // Strips a trailing stamp of eight digits, T, six digits, an underscore
                        // and any text. For Detail "ACME12345678T123456_full" the match
                        // "12345678T123456_full" is removed, leaving "ACME"; without a match the
                        // whole Detail is the key.
                        Regex reg = new Regex("[0-9]{8}T[0-9]{6}_.+$", RegexOptions.Compiled | RegexOptions.IgnoreCase);
                        Match m = reg.Match(oneRecord.Detail);
                        aliasRfc = m.Success ? oneRecord.Detail.Replace(m.Value, "") : oneRecord.Detail;

                        // Only this exact key is expanded before the lookup; every other key is
                        // used as stripped.
                        if (aliasRfc == "BDG_CompacWAdmin")
                        {
                            aliasRfc = aliasRfc.Replace("CompacWAdmin", "CompacWAdmin RepositorioAdminPAQ");
                        }
                        if (!foundScheduleDates.ContainsKey(aliasRfc))
                        {
                            // A scheduler date matches when its product name contains the record's
                            // product, ignoring case, and either its Alias differs from its RFC
                            // and Alias+RFC with special characters removed equals the key, or
                            // Alias equals RFC and the key contains an underscore followed by the
                            // alias. The first match supplies the alias and name.
                            List<SchedulerDate> coincidenceDates = FilterScheduleDates.Where(
                                x => ((x.Alias != x.RFC && ExtensionClass.RemoveSpecialCharacters(x.Alias + x.RFC) == aliasRfc) ||
                                    (x.Alias == x.RFC && aliasRfc.Contains("_" + x.Alias))) &&
                                    (x.ProductName.IndexOf(oneRecord.CompanyProduct, StringComparison.OrdinalIgnoreCase) != -1)).ToList();
                            if (coincidenceDates.Count > 0)
                            {
                                var foundScheduleDate = coincidenceDates.First();
                                oneRecord.CompanyAlias = foundScheduleDate.Alias;
                                oneRecord.CompanyName = foundScheduleDate.Name;
                                foundScheduleDates.Add(aliasRfc, foundScheduleDate);
                            }
                        }
                        else
                        {
                            var foundScheduleDate = foundScheduleDates[aliasRfc];
                            oneRecord.CompanyAlias = foundScheduleDate.Alias;
                            oneRecord.CompanyName = foundScheduleDate.Name;
                        }
                    }
                }

                // Maps known English action names to Spanish display text; any other action keeps
                // its original text.
                switch (oneRecord.Action)
                {
                    case "BackupLimitNumber Updating":
                        oneRecord.Action = "Actualización del límite de respaldos";
                        break;
                    case "Scheduler Updating":
                        oneRecord.Action = "Actualización de respaldos programados";
                        break;
                    case "Save Company Backup":
                        oneRecord.Action = "Respaldar empresa";
                        break;
                    case "Remove Backup Company":
                        oneRecord.Action = "Eliminar respaldos de la empresa";
                        break;
                    case "Save Backup File":
                        oneRecord.Action = "Respaldar archivo";
                        break;
                    case "Remove Backup File":
                        oneRecord.Action = "Eliminar respaldos de archivo";
                        break;
                    case "EmailAlert Updating":
                        oneRecord.Action = "Actualización de correo de alerta";
                        break;
                    case "EmailAlert Day Updating":
                        oneRecord.Action = "Actualización de día del correo de alerta";
                        break;
                    case "Send Email Alert":
                        oneRecord.Action = "Envío de correo de alerta";
                        break;
                }
            }

            return actionTracking;
        }

        public async Task RefreshDataContext()
        {
            Window topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
            try
            {
                // Validated before the loader is shown, so a failure leaves the grid untouched and
                // surfaces as a message asking the user to sign in again.
                await _token.ValidateToken();
            }
            catch (Exception e)
            {
                throw new Exception("Por favor autentícate con tu usuario " + Environment.NewLine + "de QuabeTix e inténtalo de nuevo.", e);
            }

            try
            {
                LoaderBehaivor(true, "Obteniendo Información de Movimientos");
                List<ActionTracking> actionTracking = null;
                // Any failure while reading or deserializing, including having no selected item,
                // is ignored and leaves actionTracking null, so the grid keeps its current rows.
                try
                {
                    RadComboBoxItem myValue = rdb_Period.SelectedItem as RadComboBoxItem;
                    int period;
                    // The period comes from the selected item's text: a content of "7 días"
                    // becomes "7s" after removing " día", then "7" after removing every "s"; "1
                    // día" gives 1. Text that still fails to parse falls back to one day.
                    if (!Int32.TryParse(myValue.Content.ToString().Replace(" día", "").Replace("s", ""), out period))
                    {
                        period = 1;
                    }
                    string data = await this._trackingUtil.ReadTrackingActionAsync("ActionTracking", period);
                    actionTracking = JsonConvert.DeserializeObject<List<ActionTracking>>(data);
                }
                catch (Exception)
                {
                }
                if (actionTracking != null)
                {
                    // The Loaded handler clears the DataContext on logout, so it is restored here
                    // before the list is cleared and refilled.
                    if ((object)this.DataContext == null)
                    {
                        this.DataContext = _logUserControlViewModel;
                    }
                    ((ILogUserControlViewModel)this.DataContext).ActionTracking.Clear();
                    // The old rows are cleared first, then replaced with the sorted, translated
                    // records.
                    List<ActionTracking> viewActionTrackings = prepareTrackingActiondata(actionTracking);
                    ((ILogUserControlViewModel)this.DataContext).ActionTracking.AddRange(viewActionTrackings);
                }
            }
            catch (Exception e)
            {
                // The loader is hidden before the error is logged and rethrown with a generic
                // Spanish message; the original exception stays as the inner exception.
                LoaderBehaivor(false, "Estado: Completado");
                _trackingUtil.TrackException(e);
                await _trackingUtil.WriteAsync(new Tracking(TrackingType.LogError, e.Message, e.ToString()));
                throw new Exception("Error en la recuperación de datos", e);
            }
            LoaderBehaivor(false, "Estado: Completado");
        }

        private async void RadButton_Clic_Refresh(object sender, RoutedEventArgs e)
        {
            // Disabled while the refresh runs; the finally block re-enables it whether the refresh
            // succeeded or failed.
            btn_Refresh.IsEnabled = false;
            // Captured before awaiting so the error dialog can be owned by the topmost window,
            // falling back to the main window.
            Window topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
            try
            {
                await RefreshDataContext();
            }
            catch (Exception ex)
            {
                _trackingUtil.TrackException(ex);
                await _trackingUtil.WriteAsync(new Tracking(TrackingType.LogError, ex.Message, ex.ToString()));
                // The alert is built and shown on the application dispatcher, and that call is
                // awaited before the finally block runs.
                await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    DialogParameters errorDialog = new DialogParameters();
                    errorDialog.Content = ex.Message.ToString().MessageRepleace();
                    errorDialog.Theme = new Telerik.Windows.Controls.Office2016TouchTheme();
                    errorDialog.Header = "Error";
                    errorDialog.IconTemplate = this.Resources["IconTemplate"] as DataTemplate;
                    errorDialog.Owner = topWindow ?? Application.Current.MainWindow;
                    RadWindow.Alert(errorDialog);
                    return;
                }), new object[0]);
            }
            finally
            {
                btn_Refresh.IsEnabled = true;
            }

        }

        private async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Window topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);

            try
            {
                if (firstLoad)
                {
                    firstLoad = false;
                    await RefreshDataContext();
                    // Enabled only after the first refresh succeeds; on failure the catch block
                    // enables it instead.
                    btn_Refresh.IsEnabled = true;
                }
                // A second refresh runs whenever a token exists but products are not loaded, which
                // can follow the first refresh within the same Loaded event.
                if (_token.AccessToken != null && _mainWindowViewModel.Products == null)
                {
                    await RefreshDataContext();
                }
                // After logout the DataContext is cleared so the grid shows nothing;
                // RefreshDataContext rebinds it on the next refresh.
                if (_mainWindowViewModel.logout)
                {
                    this.DataContext = null;
                }
            }
            catch (Exception ex)
            {
                // Unlike the other handlers, this one shows the error without logging it;
                // RefreshDataContext logs data-read failures itself, but not token failures.
                await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    DialogParameters errorDialog = new DialogParameters();
                    errorDialog.Content = ex.Message.ToString().MessageRepleace();
                    errorDialog.Theme = new Telerik.Windows.Controls.Office2016TouchTheme();
                    errorDialog.Header = "Error";
                    errorDialog.IconTemplate = this.Resources["IconTemplate"] as DataTemplate;
                    errorDialog.Owner = topWindow ?? Application.Current.MainWindow;
                    RadWindow.Alert(errorDialog);
                    return;
                }), new object[0]);
                // Re-enabled even after a failed first load so the user can retry.
                btn_Refresh.IsEnabled = true;
            }
        }

        private async void RadComboBox_period_DropDownClosed(object sender, EventArgs e)
        {
            Window topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);

            try
            {
                // Runs on every drop-down close, even when the selection did not change, and the
                // refresh button stays enabled meanwhile.
                await RefreshDataContext();
            }
            catch (Exception ex)
            {
                _trackingUtil.TrackException(ex);
                await _trackingUtil.WriteAsync(new Tracking(TrackingType.LogError, ex.Message, ex.ToString()));
                await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    DialogParameters errorDialog = new DialogParameters();
                    errorDialog.Content = ex.Message.ToString().MessageRepleace();
                    errorDialog.Theme = new Telerik.Windows.Controls.Office2016TouchTheme();
                    errorDialog.Header = "Error";
                    errorDialog.IconTemplate = this.Resources["IconTemplate"] as DataTemplate;
                    errorDialog.Owner = topWindow ?? Application.Current.MainWindow;
                    RadWindow.Alert(errorDialog);
                    return;
                }), new object[0]);
            }
        }

        private void RadGridView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Fits the grid to the control's height less a fixed 74 units; for example, a height
            // of 500 gives the grid 426.
            RadGridView gridView = (RadGridView)sender;
            double newHeight = this.ActualHeight;
            gridView.Height = newHeight - 74;
        }
    }
}
