/*
 * Builds a configuration window whose tabs come from whichever sub-view-models are present (backup
 * limit, scheduled backups, email alerts), collapsing the tab of any that is null. Scheduled
 * backups get three tabs built in code (weekly, monthly, execution log), and the first scheduler
 * date's SchedulerDateUseConfiguration flag, "1" or "0", decides whether the weekly and monthly
 * tabs are enabled. The toggle handlers rewrite that flag and enable or disable those two tabs by
 * matching their header text. Each child control is handed this window as IConfigurationWindows,
 * which exposes LoaderBehaivor for the busy indicator and setRefresh for a flag read back through
 * getRefresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using QuabeTix.Backup.App.Interface;
using QuabeTix.Backup.Schema;
using QuabeTix.Backup.Core;
using Telerik.Windows.Controls;
using System.ComponentModel.DataAnnotations;

namespace QuabeTix.Backup.App
{
    /// <summary>
    /// Lógica de interacción para ConfigurationWindows.xaml
    /// </summary>    
    public partial class ConfigurationWindows : Window, IConfigurationWindows
    {        
        /// <summary>
        /// Starts false and changes only through setRefresh; getRefresh reads it.
        /// </summary>
        private bool refreshParent = false;
        private IConfigurationWindowsViewModel _configurationWindowsViewModel;
        private IRepository _backupRepository;
        private IBackupManager _backupManger;
        private IMainWindowViewModel _mainWindowViewModel;
        private ITrackingUtil _trackingUtil;
        private IToken _token;
        /// <summary>
        /// Headers of the tabs that follow the activation toggle. The execution-log header is never
        /// added, so that tab stays enabled whatever the toggle does.
        /// </summary>
        private List<string> _tabRPActivate;
        /// <summary>
        /// Assigned only in the constructor, and only when a scheduler view-model exists; both
        /// scheduler button handlers invoke it.
        /// </summary>
        private SaveSchedulerData _schedulerWeekDetailsSave;

        private delegate void SaveSchedulerData();

        public ConfigurationWindows(IConfigurationWindowsViewModel configurationWindowsViewModel
            , IRepository backupRepository
            , IBackupManager backupManger
            , IMainWindowViewModel mainWindowViewModel
            , ITrackingUtil trackingUtil
            , IToken token)
        {
            InitializeComponent();
            this._configurationWindowsViewModel = configurationWindowsViewModel;
            this._backupRepository = backupRepository;
            this._backupManger = backupManger;
            this._mainWindowViewModel = mainWindowViewModel;
            this._trackingUtil = trackingUtil;
            this._token = token;
            this._tabRPActivate = new List<string>();

            // Without a backup-limit view-model its tab is collapsed and the tab control is
            // switched to index 1.
            if (configurationWindowsViewModel.backupLimitWindowViewModel != null)
            {
                BackupLimitContol backupLimit = new BackupLimitContol(configurationWindowsViewModel.backupLimitWindowViewModel, this, _backupRepository, _mainWindowViewModel, _trackingUtil, _token);
                TbLimiteRespaldos.Content = backupLimit;
            } else
            {
                TbLimiteRespaldos.Visibility = Visibility.Collapsed;
                radTabControl.SelectedIndex = 1;
            }

            if (configurationWindowsViewModel.schedulerViewModel != null) {
                // Reads schedulerDates[0], so the scheduler view-model must hold at least one
                // date. For example, "1" enables the weekly and monthly tabs and "0" creates them
                // disabled.
                bool onTabs = (configurationWindowsViewModel.schedulerViewModel.schedulerDates[0].SchedulerDateUseConfiguration == "1");

                SchedulerWeekDetails userControlSchedulerWeekDetails = new SchedulerWeekDetails(configurationWindowsViewModel.schedulerViewModel, this, _backupRepository, _mainWindowViewModel, _trackingUtil, _token);
                RadTabItem item = new RadTabItem();
                item.Header = "Frecuencia Semanal";
                // Recording the header lets the toggle handlers find this tab again by text.
                _tabRPActivate.Add(item.Header.ToString());
                item.IsEnabled = onTabs;
                item.Content = userControlSchedulerWeekDetails;
                radTabRespaldosProgramadosControl.Items.Add(item);
                // The delegate captures the weekly control, so the button handlers can reach it
                // without a field of its own.
                this._schedulerWeekDetailsSave = delegate ()
                {
                    userControlSchedulerWeekDetails.Erase_week_refresh();
                };

                SchedulerMonthDetails userControlSchedulerMonthDetails = new SchedulerMonthDetails(configurationWindowsViewModel.schedulerViewModel, this, _backupRepository, _mainWindowViewModel, _trackingUtil, _token);
                RadTabItem itemMonth = new RadTabItem();
                itemMonth.Header = "Frecuencia Mensual";
                _tabRPActivate.Add(itemMonth.Header.ToString());
                itemMonth.IsEnabled = onTabs;
                itemMonth.Content = userControlSchedulerMonthDetails;
                radTabRespaldosProgramadosControl.Items.Add(itemMonth);

                // The log control also receives the weekly and monthly controls.
                SchedulerServicesDetails userControlSchedulerServicesDetails = new SchedulerServicesDetails(configurationWindowsViewModel.schedulerViewModel, this, _backupRepository, _mainWindowViewModel, _trackingUtil, _token, userControlSchedulerWeekDetails, userControlSchedulerMonthDetails);
                RadTabItem itemServices = new RadTabItem();
                itemServices.Header = "Bitácora de Ejecución";
                itemServices.Content = userControlSchedulerServicesDetails;
                radTabRespaldosProgramadosControl.Items.Add(itemServices);

                // With a global configuration the remove button is hidden; otherwise it is shown
                // and its enabled state follows the toggle.
                if (configurationWindowsViewModel.schedulerViewModel.globalConfiguration)
                {
                    this.btnRPRemoveConfiguration.Visibility = Visibility.Hidden;
                }
                else
                {
                    this.btnRPRemoveConfiguration.Visibility = Visibility.Visible;
                }

                // The save button starts disabled; afterwards the toggle handlers enable it only
                // while the configuration is switched off.
                this.btnRPSaveConfiguration.IsEnabled = false;
                btnRPActivateConfiguration.IsChecked = (configurationWindowsViewModel.schedulerViewModel.schedulerDates[0].SchedulerDateUseConfiguration == "1");
                btnRPRemoveConfiguration.IsEnabled = btnRPActivateConfiguration.IsChecked.Value;
            } else
            {
                TbRespaldosProgramados.Visibility = Visibility.Collapsed;
            }

            if (configurationWindowsViewModel.emailConfigurationControlViewModel != null)
            {
                EmailConfigurationControl emailConfiguration = new EmailConfigurationControl(configurationWindowsViewModel.emailConfigurationControlViewModel, this, _backupRepository, _backupManger, _mainWindowViewModel, _trackingUtil, _token);
                TbEmailAlert.Content = emailConfiguration;
            } else
            {
                TbEmailAlert.Visibility = Visibility.Collapsed;
            }

            // Set last. LoaderBehaivor may later replace it with the main window view-model.
            DataContext = _configurationWindowsViewModel;
        }

        /// <summary>
        /// Switches the configuration on: writes "1" to the first scheduler date, disables save,
        /// enables remove and re-enables the tabs named in _tabRPActivate.
        /// </summary>
        private void RadRPToggleSwitchButton_Checked(object sender, RoutedEventArgs e)
        {
            var list = this._configurationWindowsViewModel.schedulerViewModel.schedulerDates.ToList();
            list[0].SchedulerDateUseConfiguration = "1";
            this.btnRPSaveConfiguration.IsEnabled = false;
            this.btnRPRemoveConfiguration.IsEnabled = true;

            foreach (RadTabItem tab in this.radTabRespaldosProgramadosControl.Items)
            {
                if (this._tabRPActivate.Contains(tab.Header as string)) {
                    tab.IsEnabled = true;
                }
            }

            TimeSpan timer = new TimeSpan();
            // A default TimeSpan is zero, so a daysmonth of 00:00:00 selects index 1 and any other
            // value selects index 2.
            if (this._configurationWindowsViewModel.schedulerViewModel.schedulerDates[0].daysmonth != timer)
            {                
                this.radTabRespaldosProgramadosControl.SelectedIndex = 2;
            } else
            {
                this.radTabRespaldosProgramadosControl.SelectedIndex = 1;
            }
        }

        /// <summary>
        /// Reverse of the Checked handler: writes "0", enables save, disables remove and disables
        /// the tabs named in _tabRPActivate.
        /// </summary>
        private void RadRPToggleSwitchButton_Unchecked(object sender, RoutedEventArgs e)
        {            
            var list = this._configurationWindowsViewModel.schedulerViewModel.schedulerDates.ToList();
            list[0].SchedulerDateUseConfiguration = "0";
            this.btnRPSaveConfiguration.IsEnabled = true;
            this.btnRPRemoveConfiguration.IsEnabled = false;
            
            foreach (RadTabItem tab in this.radTabRespaldosProgramadosControl.Items)
            {
                if (this._tabRPActivate.Contains(tab.Header as string))
                {
                    tab.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// This handler and Save_SchedulerDetail_refresh both run the weekly control's
        /// Erase_week_refresh through the stored delegate.
        /// </summary>
        private void Erase_SchedulerDetail_refresh(object sender, RoutedEventArgs e)
        {
            this._schedulerWeekDetailsSave();
        } 

        private void Save_SchedulerDetail_refresh(object sender, RoutedEventArgs e)
        {
            this._schedulerWeekDetailsSave();
        }

        public bool getRefresh
        {
            get
            {
                return refreshParent;
            }
        }

        public void setRefresh(bool rp)
        {            
            this.refreshParent = rp;
        }

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// An empty message becomes "Actualizando..."; a null message is passed on unchanged
        /// because it does not equal "". The message goes to the main window view-model and showIt
        /// drives the busy indicator.
        /// </summary>
        public void LoaderBehaivor(bool showIt, string message, bool refreshModel = true)
        {
            try
            {
                if (message == "")
                {
                    message = "Actualizando...";
                }                

                this._mainWindowViewModel.LoadingMessage = message;
                radBusyIndicator.IsBusy = showIt;                

                if (refreshModel)
                {
                    // Clearing DataContext before assigning it makes bindings re-evaluate even
                    // when the same object is set again. Afterwards the window is bound to the
                    // main window view-model, not the configuration view-model.
                    this.DataContext = null;
                    this.DataContext = this._mainWindowViewModel;
                }
            }
            catch (Exception ex)
            {
                // Any exception is tracked and written as a tracking event before it is rethrown
                // to the caller.
                _trackingUtil.TrackException(ex);
                _trackingUtil.WriteAsync(new QuabeTix.Backup.Schema.Tracking(TrackingType.Event, ex.Message, ex.ToString()));
                throw ex;
            }
        }

        /// <summary>
        /// Explicit interface member, so callers holding IConfigurationWindows close the window
        /// through Window.Close.
        /// </summary>
        void IConfigurationWindows.Close()
        {
            base.Close();
        }
    }
}
