/*
 * Code-behind for a WPF user control that edits a backup schedule, either for one company row or
 * for the global configuration. It validates the schedule, asks through Telerik dialogs when a
 * change affects other rows, persists the result through IRepository and records tracking entries.
 * A save click runs Save_month, which validates the monthly day and time and chooses a path by
 * mode, product and rows sharing a GUID. That path ends in SaveData, which reduces the rows to one
 * schedule kind and hands them to the company or global validation step. The Telerik confirm
 * dialogs report their answer through a Closed callback, so field pairs carry the pending rows
 * from the method that opens a dialog to that callback and must be set before the dialog opens.
 * Success alerts close the hosting window through OnConfirm once they are dismissed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Telerik.Windows.Controls;
using QuabeTix.Backup.App.Interface;
using QuabeTix.Backup.Core;
using QuabeTix.Backup.Schema;
using Telerik.Windows.Controls.Map;

namespace QuabeTix.Backup.App
{
    /// <summary>
    /// Lógica de interacción para SchedulerMonthDetails.xaml
    /// </summary>
    public partial class SchedulerMonthDetails : UserControl
    {
        /// <summary>
        /// The edited rows come from this view model's schedulerDates, and its globalConfiguration
        /// flag decides whether SaveData takes the company path or the global path.
        /// </summary>
        private ISchedulerViewModel _schedulerViewModel;
        /// <summary>
        /// All persistence goes through this repository: scheduler rows, tracking rows, the global
        /// configuration and log entries.
        /// </summary>
        private IRepository _backupRepository;
        /// <summary>
        /// Supplies the full SchedulerDates and BitacoraSchedulers lists that are searched for rows
        /// related to the edited one. It also supplies the global configuration that is read when a
        /// custom setting is switched off.
        /// </summary>
        private IMainWindowViewModel _mainWindowViewModel;
        private ITrackingUtil _trackingUtil;
        private IToken _token;
        /// <summary>
        /// Holds the copies taken by Quizsave, and the schedule kind passed with them is held in
        /// _weekQuizsave. SaveAndReplaceConfig reads both only after the user confirms, so both are
        /// written before the confirm dialog opens.
        /// </summary>
        private List<SchedulerDate> _registerQuizsave;
        private bool _weekQuizsave = false;
        /// <summary>
        /// Toggle state of the first row when the control was built.
        /// SaveCompanySchedulerDataValidations compares the new state with it to detect a custom
        /// configuration being switched off.
        /// </summary>
        private bool _origDataToggle = false;
        /// <summary>
        /// Window container that is closed after saves and that receives the refresh flag forwarded
        /// by setRefresh.
        /// </summary>
        private IConfigurationWindows _windowContainer;


        public SchedulerMonthDetails(
            ISchedulerViewModel schedulerViewModel,
            IConfigurationWindows windowContainer,
            IRepository backupRepository,
            IMainWindowViewModel mainWindowViewModel,
            ITrackingUtil trackingUtil,
            IToken token)
        {
            InitializeComponent();
            _schedulerViewModel = schedulerViewModel;
            _backupRepository = backupRepository;
            _mainWindowViewModel = mainWindowViewModel;
            _trackingUtil = trackingUtil;
            _token = token;

            this._windowContainer = windowContainer;

            // Bindings declared in the XAML resolve against the scheduler view model.
            this.DataContext = _schedulerViewModel;
            RadTimeSpanPicker.TimeSpanWatermarkContent = "Elije fecha";

            // The format string shows days, hours and minutes separated by colons, matching the
            // monthly span that is stored as a TimeSpan whose Days part is the day of the month.
            RadTimeSpanPicker.StringFormat = "dd':'hh':'mm";

            this.btnRemoveConfiguration.Visibility = Visibility.Hidden;
            // Only the exact string "1" counts as on for this baseline. The first row must exist,
            // or indexing throws while the control is being built.
            _origDataToggle = _schedulerViewModel.schedulerDates[0].SchedulerDateUseConfiguration == "1";
        }
        /// <summary>
        /// Builds the short schedule label from scheduler[0] only. A non-zero monthly span wins
        /// over a weekly one, a weekday flag counts only when it equals the string "True", and
        /// herencia appends a suffix to a non-empty label. Both tracking paths call this with
        /// herencia false to fill Detail.
        /// </summary>
        private string SetStringDate(List<SchedulerDate> scheduler, bool herencia)
        {
            string txt = "";

            if (scheduler[0].daysmonth != new TimeSpan(0))
            {
                // A minute value of 0 becomes "00", and other values are printed without padding,
                // as are hours. With RoundMinutes keeping minutes at multiples of ten, 12 days
                // 7:40 gives "Día 12 7:40" and 12 days 7:00 gives "Día 12 7:00".
                var minutes = scheduler[0].daysmonth.Minutes.ToString() == "0" ? "00" : scheduler[0].daysmonth.Minutes.ToString();
                txt = string.Format("Día {0} {1}:{2}", scheduler[0].daysmonth.Days, scheduler[0].daysmonth.Hours, minutes);
            }
            else if (scheduler[0].hourweek != new TimeSpan(0))
            {
                // Each set weekday adds its letter followed by a space, and the first letter also
                // gets a leading space.
                string days = "";
                if (scheduler[0].week1 == "True")
                {
                    days += " L ";
                }
                if (scheduler[0].week2 == "True")
                {
                    days += "MA ";
                }
                if (scheduler[0].week3 == "True")
                {
                    days += "MI ";
                }
                if (scheduler[0].week4 == "True")
                {
                    days += "J ";
                }
                if (scheduler[0].week5 == "True")
                {
                    days += "V ";
                }
                if (scheduler[0].week6 == "True")
                {
                    days += "S ";
                }
                if (scheduler[0].week7 == "True")
                {
                    days += "D";
                }
                var minutes = scheduler[0].hourweek.Minutes.ToString() == "0" ? "00" : scheduler[0].hourweek.Minutes.ToString();
                // With the first and fifth weekday flags set and a weekly time of 8:30, days is "
                // L V " and the label is "( L V ) 8:30".
                txt = "(" + days + ") " + string.Format("{0}:{1}", scheduler[0].hourweek.Hours, minutes);
            }

            if (herencia && txt != "")
            {
                txt = txt + " - Herencia";
            }

            // txt is empty only when both spans are zero. A row with no schedule therefore gets
            // the placeholder "Programar" and never the herencia suffix.
            if (txt == "" && scheduler[0].daysmonth == new TimeSpan(0) && scheduler[0].hourweek == new TimeSpan(0))
            {
                return "Programar";
            }

            return txt;
        }
        /// <summary>
        /// Writes the rows, then runs a continuation whether or not the write failed. The
        /// continuation builds one TrackingConfiguration and one TrackingAction per row, marks them
        /// by the outcome, stores the tracking rows, sends the events and shows a success or error
        /// alert. omitSuccessResponse suppresses only the success alert;
        /// SaveGlobalSchedulerDataProcess passes true so that only the global save that follows
        /// shows an alert and closes the window.
        /// </summary>
        private async Task SaveCompanySchedulerData(List<SchedulerDate> register, string successMessage = null, bool omitSuccessResponse = false)
        {
            // Read before any await, so the dialogs are owned by the window that was topmost when
            // saving began. When no window is topmost, the main window is used.
            Window topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
            // ContinueWith receives the finished task instead of rethrowing its exception, so the
            // branch below is chosen from a.Exception. Unwrap makes the awaited task complete only
            // after the async continuation, including posting the alert, has completed.
            await _backupRepository.UpdateAsync(register).ContinueWith(async a =>
            {
                List<TrackingConfiguration> lTrackingUpdates = new List<TrackingConfiguration>();
                var lEventType = "Scheduler Updating";
                List<TrackingAction> eventProperties = new List<TrackingAction>();
                // If building the tracking objects throws for one row, that row is left out of the
                // tracking lists and the loop goes on with the others.
                foreach (SchedulerDate reg in register)
                {
                    try
                    {
                        List<SchedulerDate> lregister = new List<SchedulerDate>();
                        lregister.Add(reg);
                        var lTrackingConfiguration = new TrackingConfiguration
                        {
                            TS = DateTime.Now,
                            Action = "Save schedulerDate",
                            Detail = SetStringDate(lregister, false),
                            ProductName = reg.ProductName,
                            ID = reg.GUID,
                            Alias = reg.Alias,
                            Name = reg.Name
                        };
                        lTrackingUpdates.Add(lTrackingConfiguration);
                        TrackingAction trackingAction = new TrackingAction() { Timestamp = lTrackingConfiguration.TS, Action = lEventType, Detail = lTrackingConfiguration.Detail, User = _token.GetUsername(), UserNameId = _token.GetUserNameId(), CompanyName = lTrackingConfiguration.Name, CompanyProduct = lTrackingConfiguration.ProductName, CompanyAlias = lTrackingConfiguration.Alias };
                        eventProperties.Add(trackingAction);
                    }
                    catch (Exception Ex)
                    {

                    }
                }

                // a.Exception is non-null when UpdateAsync faulted, which selects the failure
                // branch.
                if (a.Exception == null)
                {
                    try
                    {
                        foreach (TrackingConfiguration track in lTrackingUpdates)
                        {
                            track.Success = "1";
                        }
                        // Errors while storing tracking rows or sending events are swallowed by
                        // the empty catch, so they do not stop the success alert below.
                        await _backupRepository.UpdateAsync(lTrackingUpdates);

                        foreach (TrackingAction eventProp in eventProperties)
                        {
                            eventProp.Success = true;
                            _trackingUtil.TrackEvent(eventProp, null);
                        }
                    }
                    catch { }

                    // An empty or null message falls back to the default success text.
                    if (string.IsNullOrEmpty(successMessage))
                    {
                        successMessage = "¡Se guardó exitosamente!";
                    }
                    if (!omitSuccessResponse)
                    {
                        // A ContinueWith without a scheduler argument is not bound to the UI
                        // thread, so the alert is posted through the Dispatcher. Its Closed
                        // handler, OnConfirm, closes the hosting window once the alert is
                        // dismissed.
                        await Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                        {
                            RadWindow.Alert(new DialogParameters()
                            {
                                Content = successMessage,
                                Theme = new Office2016TouchTheme(),
                                Header = "Información",
                                Owner = topWindow ?? Application.Current.MainWindow,
                                Closed = OnConfirm
                            });
                        }));
                    }
                }
                else
                {
                    // Every tracking row and event is marked as failed with the same comment
                    // before being stored and sent.
                    try
                    {
                        foreach (TrackingConfiguration track in lTrackingUpdates)
                        {
                            track.Success = "0";
                            track.Comment = "Ocurrió un error al guardar.";
                        }
                        await _backupRepository.UpdateAsync(lTrackingUpdates);
                        foreach (TrackingAction eventProp in eventProperties)
                        {
                            eventProp.Success = false;
                            eventProp.Comments = "Ocurrió un error al guardar.";
                            _trackingUtil.TrackEvent(eventProp, null);
                        }
                    }
                    catch { }

                    // The error alert has no Closed handler, so the window stays open for another
                    // attempt.
                    await Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        RadWindow.Alert(new DialogParameters()
                        {
                            Content = "Ocurrió un error al guardar.  Por favor intenta de nuevo.",
                            Theme = new Office2016TouchTheme(),
                            Header = "Error",
                            IconTemplate = Resources["IconTemplate"] as System.Windows.DataTemplate,
                            Owner = topWindow ?? Application.Current.MainWindow
                        });
                    }));
                }
            }).Unwrap();
        }
        /// <summary>
        /// Decides whether a company save needs the user's confirmation. It saves at once only when
        /// a monthly day is set and the toggle was not switched from on to off. In every other case
        /// it stores the rows and the message in fields and opens a confirm dialog, whose Closed
        /// handler finishes the save.
        /// </summary>
        private async Task SaveCompanySchedulerDataValidations(List<SchedulerDate> register, string successMessage = null)
        {
            TimeSpan valuezero = new TimeSpan(0);
            Window topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);

            // Any value other than "0" counts as on here, while the baseline in _origDataToggle
            // counted only "1" as on.
            bool newDataUseConfigurationBool = register[0].SchedulerDateUseConfiguration != "0";

            // Of the four combinations of old and new state, only on-to-off fails this test. Old
            // on with new on passes and may save directly, while old on with new off always goes
            // to the dialog.
            if (newDataUseConfigurationBool == _origDataToggle || (!_origDataToggle && newDataUseConfigurationBool))
            {
                // A zero monthly span, as left when Erase_week clears the schedule, also falls
                // through to the confirm dialog.
                if (register[0].daysmonth != valuezero)
                {
                    await SaveCompanySchedulerData(register, successMessage, false);
                    return;
                }
            }

            var msg1 = "Se dejarán de generar los respaldos programados automáticamente para la empresa.";

            // When a custom setting is switched off and the global flag equals "1", the dialog
            // uses the message about joining the global configuration instead of the default one.
            if (!newDataUseConfigurationBool)
            {
                var globalConfiguration = await _mainWindowViewModel.GetGlobalConfigurations();
                if (globalConfiguration.GlobalScheduledBackupsActive == "1")
                {
                    msg1 = "Ha desactivado una configuración personalizada, se agregará la empresa a la configuración global existente.";
                }
            }

            // These fields carry the rows and the message to SaveCompanySchedulerDataProcess,
            // which runs only after the dialog closes, so they are written before Confirm is
            // called.
            _registerCompanyquiz = register;
            _successMessageCompanyquiz = successMessage;

            RadWindow.Confirm(new DialogParameters()
            {
                Content = msg1,
                Theme = new Office2016TouchTheme(),
                Closed = SaveCompanySchedulerDataProcess,
                Header = "Información",
                OkButtonContent = "Confirmar",
                CancelButtonContent = "Cancelar",
                Owner = topWindow ?? Application.Current.MainWindow
            });
        }


        private List<SchedulerDate> _registerCompanyquiz;
        private string _successMessageCompanyquiz;

        /// <summary>
        /// Saves only when OK was pressed; Cancel or closing the dialog leaves the data unsaved.
        /// The method is async void as an event handler, so its exceptions are not returned to any
        /// awaiting caller.
        /// </summary>
        private async void SaveCompanySchedulerDataProcess(object sender, WindowClosedEventArgs e)
        {
            if (e.DialogResult == true)
            {
                await SaveCompanySchedulerData(this._registerCompanyquiz, this._successMessageCompanyquiz);
            }

        }

        /// <summary>
        /// Persists the global schedule built from register[0] and records one tracking entry per
        /// row in register. When no global row exists, the configuration is inserted; otherwise the
        /// existing one is updated. A failure in the global write, or in posting the success alert,
        /// is caught by the outer try and leads to the failure tracking and the error alert.
        /// </summary>
        private async Task SaveGlobalSchedulerData(List<SchedulerDate> register, string successMessage = null, bool omitSuccessResponse = false)
        {
            TimeSpan valuezero = new TimeSpan(0);
            Window topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);

            var globalConfiguration = new GlobalConfiguration(register[0]);
            var globalRegisters = new List<GlobalConfiguration>();
            globalRegisters.Add(globalConfiguration);
            // The existing global rows are read before the try, so an error here propagates to the
            // caller instead of showing the error alert.
            var globalRegisterss = await _backupRepository.GetAllAsync<GlobalConfiguration>();

            List<TrackingConfiguration> lTrackingUpdates = new List<TrackingConfiguration>();
            var lEventType = "Scheduler Updating";
            List<TrackingAction> eventProperties = new List<TrackingAction>();
            try
            {

                foreach (SchedulerDate reg in register)
                {
                    try
                    {
                        List<SchedulerDate> lregister = new List<SchedulerDate>();
                        lregister.Add(reg);

                        var stringDate = SetStringDate(lregister, false);
                        // A row whose toggle is not "1" is tracked with a fixed disabled text
                        // instead of its schedule label.
                        if (reg.SchedulerDateUseConfiguration != "1")
                        {
                            stringDate = "Configuración global deshabilitada";
                        }
                        var lTrackingConfiguration = new TrackingConfiguration
                        {
                            TS = DateTime.Now,
                            Action = "Save schedulerDate",
                            Detail = stringDate,
                            ProductName = reg.ProductName,
                            ID = reg.GUID,
                            Alias = reg.Alias,
                            Name = reg.Name
                        };
                        lTrackingUpdates.Add(lTrackingConfiguration);
                        TrackingAction trackingAction = new TrackingAction() { Timestamp = lTrackingConfiguration.TS, Action = lEventType, Detail = lTrackingConfiguration.Detail, User = _token.GetUsername(), UserNameId = _token.GetUserNameId(), CompanyName = lTrackingConfiguration.Name, CompanyProduct = lTrackingConfiguration.ProductName, CompanyAlias = lTrackingConfiguration.Alias };
                        eventProperties.Add(trackingAction);
                    }
                    catch (Exception Ex)
                    {

                    }
                }

                // The email alert settings of the first stored global row are copied onto the new
                // object before updating, so a schedule save keeps them.
                if (globalRegisterss != null && globalRegisterss.Count > 0)
                {
                    globalConfiguration.DayEmailAlert = globalRegisterss[0].DayEmailAlert;
                    globalConfiguration.UTSEmailAlert = globalRegisterss[0].UTSEmailAlert;
                    await _backupRepository.UpdateAsync(globalRegisters);
                }
                else
                {
                    // With no stored global row, the new configuration is inserted instead of
                    // updated.
                    await _backupRepository.AddAsync(globalRegisters);
                }

                try
                {
                    foreach (TrackingConfiguration track in lTrackingUpdates)
                    {
                        track.Success = "1";
                    }
                    await _backupRepository.UpdateAsync(lTrackingUpdates);
                    foreach (TrackingAction eventProp in eventProperties)
                    {
                        eventProp.Success = true;
                        _trackingUtil.TrackEvent(eventProp, null);
                    }
                }
                catch { }

                if (string.IsNullOrEmpty(successMessage))
                {
                    successMessage = "¡Se guardó exitosamente!";
                }
                // Same success alert as the company path; dismissing it closes the hosting window
                // through OnConfirm.
                await Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                {
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = successMessage,
                        Theme = new Office2016TouchTheme(),
                        Header = "Información",
                        Owner = topWindow ?? Application.Current.MainWindow,
                        Closed = OnConfirm
                    });
                }));

            }

            catch(Exception)
            {
                try
                {
                    foreach (TrackingConfiguration track in lTrackingUpdates)
                    {
                        track.Success = "0";
                        track.Comment = "Ocurrió un error al guardar.";
                    }
                    await _backupRepository.UpdateAsync(lTrackingUpdates);
                    foreach (TrackingAction eventProp in eventProperties)
                    {
                        eventProp.Success = false;
                        eventProp.Comments = "Ocurrió un error al guardar.";
                        _trackingUtil.TrackEvent(eventProp, null);
                    }
                }
                catch { }

                await Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                {
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = "Ocurrió un error al guardar. Por favor intenta de nuevo.",
                        Theme = new Office2016TouchTheme(),
                        Header = "Error",
                        IconTemplate = Resources["IconTemplate"] as System.Windows.DataTemplate,
                        Owner = topWindow ?? Application.Current.MainWindow
                    });
                }));


            }
        }
        /// <summary>
        /// Saves the global schedule at once when the edited row's toggle is "0", or when no row in
        /// the main list has a custom toggle of "1". Otherwise it asks whether the change should
        /// also replace those custom settings.
        /// </summary>
        private async Task SaveGlobalSchedulerDataValidations(List<SchedulerDate> register, string successMessage = null)
        {
            Window topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
            if (register[0].SchedulerDateUseConfiguration == "0" || this._mainWindowViewModel.SchedulerDates.Count(x => x.SchedulerDateUseConfiguration == "1") == 0)
            {
                await SaveGlobalSchedulerData(register, successMessage);
                return;
            }

            // Written before Confirm so that SaveGlobalSchedulerDataProcess finds the pending rows
            // and the message when the dialog closes.
            _registerGlobalquiz = register;
            _successMessageGlobalquiz = successMessage;
            RadWindow.Confirm(new DialogParameters()
            {
                Content = "¿Deseas aplicar el cambio a todas las empresas/BDD, incluyendo a las previamente personalizadas?",
                Theme = new Office2016TouchTheme(),
                Closed = SaveGlobalSchedulerDataProcess,
                Header = "Información",
                OkButtonContent = "Sí",
                CancelButtonContent = "No",
                Owner = topWindow ?? Application.Current.MainWindow
            });
        }

        private List<SchedulerDate> _registerGlobalquiz;
        private string _successMessageGlobalquiz;

        /// <summary>
        /// Answering yes clears the schedule of every row whose toggle is "1", sets those toggles
        /// to "0" and saves those rows without a success alert. The global save then runs for
        /// either answer, so No keeps the custom rows but still applies the global change.
        /// </summary>
        private async void SaveGlobalSchedulerDataProcess(object sender, WindowClosedEventArgs e)
        {
            if (e.DialogResult == true)
            {
                var registerss=this._mainWindowViewModel.SchedulerDates.Where(x => x.SchedulerDateUseConfiguration == "1").ToList();
                foreach(SchedulerDate schedulerdate in registerss)
                {
                    this.ResetSchedulerDate(schedulerdate);
                    schedulerdate.SchedulerDateUseConfiguration = "0";
                }
                await this.SaveCompanySchedulerData(registerss, null, true);
            }
            await this.SaveGlobalSchedulerData(this._registerGlobalquiz, this._successMessageGlobalquiz);
        }
        /// <summary>
        /// Reduces register to one schedule kind before saving. Row 0 is the source: week true
        /// clears its monthly span and keeps the weekly fields, while false clears its weekly span
        /// and weekday flags. Row 0's schedule and UTS timestamp are then copied onto every other
        /// row, so all rows leave with the same schedule.
        /// </summary>
        private async Task SaveData(List<SchedulerDate> register, bool week, string successMessage = null)
        {
            TimeSpan valuezero = new TimeSpan(0);
            // For a monthly save of 12 days 7:40 with a leftover weekly 8:30, the false branch
            // zeroes the weekly part, and a second row in register also receives 12 days 7:40 with
            // no weekly time.
            if (week)
            {
                register[0].daysmonth = valuezero;
            }
            else
            {
                register[0].hourweek = valuezero;
                register[0].week1 = null;
                register[0].week2 = null;
                register[0].week3 = null;
                register[0].week4 = null;
                register[0].week5 = null;
                register[0].week6 = null;
                register[0].week7 = null;
            }
            register[0].UTS = DateTime.Now;

            // The loop starts at 0 but skips index 0, because that is the source row.
            for (int i = 0, j = (register.Count()); i < j; i++)
            {
                if (i > 0)
                {
                    register[i].daysmonth = register[0].daysmonth;
                    register[i].hourweek = register[0].hourweek;
                    register[i].week1 = register[0].week1;
                    register[i].week2 = register[0].week2;
                    register[i].week3 = register[0].week3;
                    register[i].week4 = register[0].week4;
                    register[i].week5 = register[0].week5;
                    register[i].week6 = register[0].week6;
                    register[i].week7 = register[0].week7;
                    register[i].UTS = register[0].UTS;
                }
            }

            // The view model's mode flag picks the validation step; both steps may either save at
            // once or defer the save to a dialog callback.
            if (!_schedulerViewModel.globalConfiguration)
            {
                await SaveCompanySchedulerDataValidations(register, successMessage);
            }
            else
            {
                await SaveGlobalSchedulerDataValidations(register, successMessage);
            }

        }
        /// <summary>
        /// Clears one row's schedule in memory and stamps lastupdate and UTS; nothing is persisted
        /// here.
        /// </summary>
        private void ResetSchedulerDate(SchedulerDate register)
        {
            TimeSpan valuezero = new TimeSpan(0);
            register.hourweek = valuezero;
            register.daysmonth = valuezero;
            register.week1 = null;
            register.week2 = null;
            register.week3 = null;
            register.week4 = null;
            register.week5 = null;
            register.week6 = null;
            register.week7 = null;
            register.lastupdate = DateTime.Now.ToString();
            register.UTS = DateTime.Now;
        }
        /// <summary>
        /// Clears the schedule of every row in the list, stamps lastupdate and UTS, and persists
        /// all of them in one UpdateAsync call.
        /// </summary>
        private async Task ResetRow(List<SchedulerDate> register)
        {

            TimeSpan valuezero = new TimeSpan(0);
            register.ToList().ForEach(p => {
                p.hourweek = valuezero;
                p.daysmonth = valuezero;
                p.week1 = null;
                p.week2 = null;
                p.week3 = null;
                p.week4 = null;
                p.week5 = null;
                p.week6 = null;
                p.week7 = null;
                p.lastupdate = DateTime.Now.ToString();
                p.UTS = DateTime.Now;
            });
            await _backupRepository.UpdateAsync(register);

        }

        /// <summary>
        /// Runs after the Quizsave confirm closes and does nothing unless OK was pressed. It saves
        /// the rows held in _registerQuizsave with the kind in _weekQuizsave and closes the window.
        /// In company mode it first clears and persists the rows linked to the edited one, chosen
        /// by product, so the linked rows no longer carry their own schedule.
        /// </summary>
        private async void SaveAndReplaceConfig(object sender, WindowClosedEventArgs e)
        {
            Window topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
            if (e.DialogResult == true)
            {
                // Snapshots of the edited rows and of the full list, used to find the matching row
                // and its linked rows.
                List<SchedulerDate> listscheduler = new List<SchedulerDate>(_schedulerViewModel.schedulerDates);
                List<SchedulerDate> schedulerDates = new List<SchedulerDate>();
                schedulerDates = this._mainWindowViewModel.SchedulerDates.ToList();

                // In global mode no linked rows are cleared, and the pending rows are saved
                // directly.
                if (_schedulerViewModel.globalConfiguration)
                {
                    await SaveData(this._registerQuizsave, this._weekQuizsave);
                    _windowContainer.Close();

                }
                else
                {
                    // The related row is found by Name, Alias and ProductName, and querygeneral[0] assumes
                    // at least one match.
                    List<SchedulerDate> querygeneral = schedulerDates.Where(x => x.Name == listscheduler[0].Name
                                                                        && x.Alias == listscheduler[0].Alias
                                                                        && listscheduler[0].ProductName.Equals(x.ProductName)).ToList();


                    // The product branches are separate ifs, but each compares the same value with
                    // a different name, so at most one runs. When none matches, nothing is saved
                    // and the window stays open.
                    if (querygeneral[0].ProductName == "BriteVex® Factura Electrónica")
                    {
                        await SaveData(this._registerQuizsave, this._weekQuizsave);
                        _windowContainer.Close();
                    }


                    // For this product, rows with the same Alias under the product tested in the
                    // next branch are cleared first. When that first row's GUID differs from the
                    // text of Guid.Empty, every row sharing its GUID is cleared as well.
                    if (querygeneral[0].ProductName == "BriteVex® AdminPAQ")
                    {
                        List<SchedulerDate> schedulerconta = new List<SchedulerDate>();
                        schedulerconta = schedulerDates.Where(x => x.Alias == querygeneral[0].Alias
                                                                        && x.ProductName == "BriteVex® Contabilidad / Bancos").ToList();

                        if (schedulerconta.Count() > 0)
                        {
                            await ResetRow(schedulerconta);
                        }
                        if (schedulerconta.Count() > 0 && schedulerconta[0].GUID.ToString() != "00000000-0000-0000-0000-000000000000")
                        {
                            List<SchedulerDate> relacionadosguidconta = new List<SchedulerDate>();
                            relacionadosguidconta = schedulerDates.Where(x => x.GUID == schedulerconta[0].GUID).ToList();
                            await ResetRow(relacionadosguidconta);
                        }
                        // Clearing is awaited before SaveData starts, so the clearing write and
                        // the save do not overlap.
                        await SaveData(this._registerQuizsave, this._weekQuizsave);
                        _windowContainer.Close();
                    }
                    // Rows sharing this row's GUID, this row included, are cleared when the GUID
                    // differs from the text of Guid.Empty.
                    if (querygeneral[0].ProductName == "BriteVex® Contabilidad / Bancos")
                    {
                        List<SchedulerDate> relacionadosguid = new List<SchedulerDate>();
                        if (querygeneral[0].GUID.ToString() != "00000000-0000-0000-0000-000000000000")
                        {
                            relacionadosguid = schedulerDates.Where(x => x.GUID == querygeneral[0].GUID).ToList();
                            await ResetRow(relacionadosguid);
                        }
                        await SaveData(this._registerQuizsave, this._weekQuizsave);
                        _windowContainer.Close();
                    }

                    // For either of these products, every row sharing the GUID, this row included,
                    // is cleared before the save.
                    if (querygeneral[0].ProductName == "BriteVex® Comercial Premium" || querygeneral[0].ProductName == "BriteVex® Nóminas")
                    {
                        List<SchedulerDate> relacionadosguid = new List<SchedulerDate>();
                        relacionadosguid = schedulerDates.Where(x => x.GUID == querygeneral[0].GUID).ToList();
                        await ResetRow(relacionadosguid);

                        await SaveData(this._registerQuizsave, this._weekQuizsave);
                        _windowContainer.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Keeps copies of register and the schedule kind for SaveAndReplaceConfig. When the first
        /// row's product differs from productpadre, it asks the user to apply this schedule to the
        /// whole linked set. Save_month calls it with the product of a related row that already has
        /// a schedule.
        /// </summary>
        private void Quizsave(List<SchedulerDate> register, string productpadre, bool week)
        {

            // A new list is built on each call, so a second call before the dialog closes replaces
            // the pending copies.
            _registerQuizsave = new List<SchedulerDate>();
            foreach (SchedulerDate reg in register)
            {
                _registerQuizsave.Add(reg.clone());
            }
            _weekQuizsave = week;

            if (register[0].ProductName != productpadre)
            {

                Window topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
                RadWindow.Confirm(new DialogParameters()
                {
                    Content = "Tienes interfaz establecida de " + productpadre + "." + System.Environment.NewLine + "Se establecerá esta configuración para toda la interfaz.",
                    Closed = SaveAndReplaceConfig,
                    Theme = new Office2016TouchTheme(),
                    Header = "Confirmación",
                    Owner = topWindow ?? Application.Current.MainWindow
                });
                // Returns right after opening the dialog; the save happens later in
                // SaveAndReplaceConfig, and only on OK.
                return;
            }
            SaveData(register, week).Wait();
        }

        /// <summary>
        /// Returns false and shows an alert when the weekly time is zero or no weekday flag equals
        /// "True". One "True" among the seven flags is enough to pass.
        /// </summary>
        public bool validweek(List<SchedulerDate> listscheduler)
        {
            TimeSpan valuezero = new TimeSpan(0);
            bool weekbol = true;
            Window topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
            string[] weeks = { listscheduler[0].week1, listscheduler[0].week2, listscheduler[0].week3, listscheduler[0].week4, listscheduler[0].week5, listscheduler[0].week6, listscheduler[0].week7 };
            foreach (string week in weeks)
            {
                if (week == "True")
                {
                    weekbol = false;
                    break;
                }
            }
            if (listscheduler[0].hourweek == valuezero || weekbol == true)
            {
                RadWindow.Alert(new DialogParameters()
                {
                    Content = "Ingrese mínimo un día para ejecución, hora y minuto válido.",
                    Theme = new Office2016TouchTheme(),
                    Header = "Error",
                    Owner = topWindow ?? Application.Current.MainWindow
                });
                return false;
            }
            return true;

        }
        /// <summary>
        /// Requires both a non-zero monthly span in the first row and a value in the picker. On
        /// failure it shows an alert and returns false.
        /// </summary>
        public bool validmouth(List<SchedulerDate> listscheduler)
        {
            Window topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
            TimeSpan valuezero = new TimeSpan(0);
            if (listscheduler[0].daysmonth == valuezero || RadTimeSpanPicker.Value == null)
            {
                RadWindow.Alert(new DialogParameters()
                {
                    Content = "Ingrese una fecha válida.",
                    Theme = new Office2016TouchTheme(),
                    Header = "Error",
                    Owner = topWindow ?? Application.Current.MainWindow
                });
                return false;
            }
            return true;

        }



        /// <summary>
        /// Validates the first edited row with validmouth and then, by mode and product, either
        /// saves the rows as a monthly schedule through SaveData or hands over to Quizsave. It
        /// hands over when a row sharing the GUID under another product already has a schedule. A
        /// failed validation shows its alert, but the lookups below still run; every save and every
        /// Quizsave call is gated on the result.
        /// </summary>
        private async Task Save_month()
        {
            TimeSpan valuezero = new TimeSpan(0);
            bool validweekreturn = true;
            bool _schedulerquiz = false;
            List<SchedulerDate> listscheduler = new List<SchedulerDate>(_schedulerViewModel.schedulerDates);
            validweekreturn = validmouth(listscheduler);
            string searchalias = listscheduler[0].Alias;
            Guid searchguid = listscheduler[0].GUID;
            List<SchedulerDate> schedulerDates = new List<SchedulerDate>();
            schedulerDates = this._mainWindowViewModel.SchedulerDates.ToList();
            // An empty Alias is replaced with Name before the lookup, so the match below searches
            // with the name as the alias.
            if (listscheduler[0].Alias == "")
            {
                listscheduler[0].Alias = listscheduler[0].Name;
            }
            if (_schedulerViewModel.globalConfiguration)
            {
                if (validweekreturn)
                {
                    await SaveData(listscheduler, false, null);
                }
            }
            else
            {
                // Matches on Name, Alias, DirectoryBase and ProductName, and querygeneral[0]
                // expects at least one match.
                List<SchedulerDate> querygeneral = schedulerDates.Where(x => x.Name == listscheduler[0].Name
                                                                    && x.Alias == listscheduler[0].Alias
                                                                    && x.DirectoryBase == listscheduler[0].DirectoryBase
                                                                    && listscheduler[0].ProductName.Equals(x.ProductName)).ToList();

                // This product and the next two save directly, with no related-row checks.
                if (querygeneral[0].ProductName == "BriteVex® BD Generales")
                {
                    if (validweekreturn)
                    {
                        await SaveData(listscheduler, false, null);
                    }

                }

                if (querygeneral[0].ProductName == "BriteVex® Factura Electrónica")
                {
                    if (validweekreturn)
                    {
                        await SaveData(listscheduler, false, null);
                    }

                }


                if (querygeneral[0].ProductName == "BriteVex® AdminPAQ")
                {
                    if (validweekreturn)
                    {
                        await SaveData(listscheduler, false, null);
                    }
                }

                if (querygeneral[0].ProductName == "BriteVex® Contabilidad / Bancos")
                {
                    if (validweekreturn)
                    {
                        _schedulerquiz = false;
                        List<SchedulerDate> schedulerconta = new List<SchedulerDate>();
                        List<SchedulerDate> relacionadosguid = new List<SchedulerDate>();
                        // Related rows are searched only when the GUID differs from the text of
                        // Guid.Empty, and the search excludes this row's own product.
                        if (querygeneral[0].GUID.ToString() != "00000000-0000-0000-0000-000000000000")
                        {
                            relacionadosguid = schedulerDates.Where(x => x.GUID == querygeneral[0].GUID
                                                                  && x.ProductName != querygeneral[0].ProductName).ToList();

                        }
                        if (relacionadosguid.Count() > 0)
                        {
                            // The first related row with any weekly or monthly schedule triggers
                            // Quizsave and ends the loop. For example, a related row with a weekly
                            // 8:30 and a zero monthly span counts. The flag then skips the direct
                            // save.
                            foreach (var sun_contabilidad in relacionadosguid)
                            {

                                if (sun_contabilidad.hourweek != valuezero || sun_contabilidad.daysmonth != valuezero)
                                {
                                    _schedulerquiz = true;
                                    Quizsave(querygeneral, sun_contabilidad.ProductName, false);
                                    break;
                                }

                            }

                        }
                        if (!_schedulerquiz)
                        {
                            await SaveData(listscheduler, false, null);
                        }
                    }
                }

                bool padrecomnom = false;
                // Unlike the branch above, every related row that has a schedule calls Quizsave.
                // Each call replaces the pending copies and opens its own dialog.
                if (querygeneral[0].ProductName == "BriteVex® Comercial Premium" || querygeneral[0].ProductName == "BriteVex® Nóminas")
                {

                    if (validweekreturn != false)
                    {
                        _schedulerquiz = false;
                        List<SchedulerDate> relacionadosguid = new List<SchedulerDate>();
                        List<SchedulerDate> relacionadosguidcontabilidad = new List<SchedulerDate>();
                        if (querygeneral[0].GUID.ToString() != "00000000-0000-0000-0000-000000000000")
                        {
                            relacionadosguid = schedulerDates.Where(x => x.GUID == querygeneral[0].GUID
                                                                  && x.ProductName != querygeneral[0].ProductName).ToList();
                            relacionadosguid.ToList().ForEach(p => {
                                if (p.hourweek != valuezero || p.daysmonth != valuezero)
                                {
                                    padrecomnom = true;
                                    Quizsave(querygeneral, p.ProductName, false);
                                }
                            });
                            if (padrecomnom) //si el padre es comercial
                            {
                                relacionadosguidcontabilidad = schedulerDates.Where(x => x.GUID == querygeneral[0].GUID
                                                                    && x.ProductName == "BriteVex® Contabilidad / Bancos").ToList();
                                // When a linked row had a schedule, the direct save also runs here
                                // if no row with this GUID belongs to the product named in the
                                // filter.
                                if (relacionadosguidcontabilidad.Count() == 0)
                                {
                                    await SaveData(listscheduler, false, null);
                                }

                            }
                            else
                            {
                                await SaveData(listscheduler, false, null);
                            }

                        }
                        else
                        {
                            // When the GUID equals the text of Guid.Empty, the related-row search
                            // is skipped and the rows are saved directly.
                            await SaveData(listscheduler, false, null);
                        }

                    }
                }
            }


        }

        // ACTUALIZAR
        private async void Save_month(object sender, RoutedEventArgs e)
        {
            // Turns the container's refresh flag off before saving.
            this.setRefresh(false);
            await Save_month();
        }
        private async void Save_month_refresh(object sender, RoutedEventArgs e)
        {
            Window topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
            try
            {
                // The refresh flag is set to the opposite of the updateWindowMonth check box:
                // checked means no refresh.
                if (updateWindowMonth.IsChecked == true)
                {
                    this.setRefresh(false);
                }
                else
                {
                    this.setRefresh(true);
                }
                // Exceptions that reach this await, such as querygeneral[0] finding no match, show
                // the generic error alert. Dialog callbacks run after this call has returned, so
                // their failures are not caught here.
                await Save_month();
            }
            catch (Exception Ex)
            {
                await Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                {
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = "Ocurrió un error al guardar.  Por favor intenta de nuevo.",
                        Theme = new Office2016TouchTheme(),
                        Header = "Error",
                        IconTemplate = Resources["IconTemplate"] as System.Windows.DataTemplate,
                        Owner = topWindow ?? Application.Current.MainWindow
                    });
                }));
            }

        }





        //BORRAR REGISTRO

        private async void Erase_Log(object sender, WindowClosedEventArgs e)
        {

            Window topWindow;

            // Only OK proceeds; any other result leaves the log untouched.
            if (e.DialogResult == true)
            {
                topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);

                var listscheduler = new List<SchedulerDate>(_schedulerViewModel.schedulerDates);

                // buscamos Alias y RFC para eliminar su bitacora
                var Alias = listscheduler[0].Alias;
                var RFC = listscheduler[0].RFC;

                List<BitacoraScheduler> _bitacorasche = null;
                // This is a soft delete: every entry with the same Alias and RFC gets the prefix
                // added to its Comment and is updated in place, not removed.
                _bitacorasche = this._mainWindowViewModel.BitacoraSchedulers.Where(q => q.Alias == Alias && q.RFC == RFC).ToList();

                foreach (BitacoraScheduler bitacora in _bitacorasche)
                {
                    bitacora.Comment = "--borrado-- " + bitacora.Comment;

                }
                // All matching entries are written in one UpdateAsync call. Dismissing the
                // confirmation alert below closes the hosting window.
                await this._backupRepository.UpdateAsync(_bitacorasche);

                await Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                {
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = "Bitácora borrada para: " + System.Environment.NewLine + "RFC: " + RFC + " con ALIAS: " + Alias,
                        Theme = new Office2016TouchTheme(),
                        Header = "Calendarizador",
                        Owner = topWindow ?? Application.Current.MainWindow,
                        Closed = OnConfirm
                    });
                }));

            }

        }

        /// <summary>
        /// Counts the log entries for the row's Alias and RFC that do not yet carry the prefix.
        /// With none, it reports that there are no records; otherwise it asks for confirmation and
        /// Erase_Log does the marking.
        /// </summary>
        private async Task Erase_log_pre()
        {
            Window topWindow;
            topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);

            var listscheduler = new List<SchedulerDate>(_schedulerViewModel.schedulerDates);


            // buscamos Alias y RFC para eliminar su bitacora
            var Alias = listscheduler[0].Alias;
            var RFC = listscheduler[0].RFC;

            List<BitacoraScheduler> _bitacorasche = null;
            _bitacorasche = this._mainWindowViewModel.BitacoraSchedulers.Where(q => q.Alias == Alias && q.RFC == RFC && !q.Comment.Contains("--borrado--")).ToList();



            if (_bitacorasche.Count() == 0)
            {
                await Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                {
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = "No tiene registros.",
                        Theme = new Office2016TouchTheme(),
                        Header = "Calendarizador",
                        Owner = topWindow ?? Application.Current.MainWindow
                    });
                }));
            }
            else
            {
                DialogParameters parametrossi = new DialogParameters();
                parametrossi.Content = "¿Deseas borrar la bitácora de:" + System.Environment.NewLine + "RFC: " + RFC + " con ALIAS: " + Alias + "?";
                parametrossi.Theme = new Office2016TouchTheme();
                // Assigning Erase_Log to Closed selects the overload that takes
                // WindowClosedEventArgs.
                parametrossi.Closed = Erase_Log;
                parametrossi.Header = "Información";
                parametrossi.OkButtonContent = "Sí";
                parametrossi.CancelButtonContent = "Cancelar";
                parametrossi.Owner = topWindow ?? Application.Current.MainWindow;
                RadWindow.Confirm(parametrossi);
            }
        }

        private async void Erase_Log(object sender, RoutedEventArgs e)
        {
            // The button handler turns refresh off and then starts the count-and-confirm step.
            this.setRefresh(false);
            await this.Erase_log_pre();
            
        }


        //BORRAR CONFIGURACION
        private async Task Erase_week()
        {

            Window topWindow;
            topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);

            // Clears the stored schedule of the edited row. It finds the main-list rows that match
            // all six keys, works on clones of them and, when a schedule exists, zeroes the first
            // clone and saves through SaveData with week true.
            List<SchedulerDate> listscheduler = new List<SchedulerDate>(_schedulerViewModel.schedulerDates);
            Guid updateguid = listscheduler[0].GUID;
            string Alias = listscheduler[0].Alias;
            string RFC = listscheduler[0].RFC;
            string Name = listscheduler[0].Name;
            string productname = listscheduler[0].ProductName;
            string directorybase = listscheduler[0].DirectoryBase;
            TimeSpan valuezero = new TimeSpan(0);
            List<SchedulerDate> schedulerDates = null;
            List<SchedulerDate> schedulerDates2 = new List<SchedulerDate>();
            schedulerDates = this._mainWindowViewModel.SchedulerDates.Where(q => q.GUID == updateguid &&
                                                                       q.Alias == Alias &&
                                                                       q.RFC == RFC &&
                                                                       q.Name.Equals(Name) &&
                                                                       q.ProductName == productname &&
                                                                       q.DirectoryBase.Equals(directorybase)).ToList();

            foreach (SchedulerDate regs in schedulerDates)
            {
                SchedulerDate data = regs.clone();

                schedulerDates2.Add(data);
            }
            // Only the first match is checked. An empty match list makes this index throw, and
            // Erase_week_refresh turns that into the error alert.
            if (schedulerDates2[0].hourweek == valuezero && schedulerDates2[0].daysmonth == valuezero)
            {
                await Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                {
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = "No tiene configuración.",
                        Theme = new Office2016TouchTheme(),
                        Header = "Calendarizador",
                        Owner = topWindow ?? Application.Current.MainWindow,
                        Closed = OnConfirm
                    });
                }));

            }
            else
            {
                schedulerDates2[0].hourweek = new TimeSpan(0);
                schedulerDates2[0].daysmonth = new TimeSpan(0);
                schedulerDates2[0].week1 = null;
                schedulerDates2[0].week2 = null;
                schedulerDates2[0].week3 = null;
                schedulerDates2[0].week4 = null;
                schedulerDates2[0].week5 = null;
                schedulerDates2[0].week6 = null;
                schedulerDates2[0].week7 = null;
                schedulerDates2[0].UTS = DateTime.Now;
                // With week true, SaveData keeps the now-zero weekly fields, clears the monthly
                // span and copies row 0 onto the other clones. In company mode, the zero monthly
                // span always leads to the confirm dialog before the save.
                await SaveData(schedulerDates2, true, "Se borró la configuración correctamente.");
            }
        }
        private async void Erase_week_refresh(object sender, RoutedEventArgs e)
        {
            Window topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
            try
            {
                // Same refresh rule as Save_month_refresh: checked means no refresh.
                if (updateWindowMonth.IsChecked == true)
                {
                    this.setRefresh(false);
                }
                else
                {
                    this.setRefresh(true);
                }
                await this.Erase_week();
            }
            catch (Exception Ex)
            {
                // Only exceptions raised while Erase_week is awaited reach this alert; a save
                // finished later by a dialog callback reports its own errors.
                await Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                {
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = "Ocurrió un error al guardar.  Por favor intenta de nuevo.",
                        Theme = new Office2016TouchTheme(),
                        Header = "Error",
                        IconTemplate = Resources["IconTemplate"] as System.Windows.DataTemplate,
                        Owner = topWindow ?? Application.Current.MainWindow
                    });
                }));
            }
        }



        /// <summary>
        /// Used as the Closed handler of success alerts, so dismissing one closes the hosting
        /// window.
        /// </summary>
        private async void OnConfirm(object sender, WindowClosedEventArgs e)
        {
            _windowContainer.Close();
        }

        public void setRefresh(bool rp)
        {
            // Forwards the flag to the window container, which the two refresh handlers set from
            // the check box before saving or erasing.
            this._windowContainer.setRefresh(rp);
        }

        public void SetSchedulerNext(string text, System.Windows.Media.Brush color)
        {
            //programa la proxima vez
            this.schedulerNextM.Text = text;
            this.schedulerNextM.Foreground = color;
        }
        private void LoaderBehaivor(bool showIt, string message, bool refreshModel = true)
        {
        }

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            _windowContainer.Close();
        }

        /// <summary>
        /// Normalizes the picker value when focus leaves; an empty picker is left as it is.
        /// Otherwise the day cap is the Maximum of the first component, or 0 when that component is
        /// not a StepTimeSpanComponentBase, and the rounded value is written back.
        /// </summary>
        private void RadTimeSpanPicker_LostFocus(object sender, RoutedEventArgs e)
        {
            if ((sender as RadTimeSpanPicker)?.Value == null)
            {
                return;
            }
            var resultValue = (sender as RadTimeSpanPicker)?.Value.Value ?? default(TimeSpan);
            // With a cap of 0, RoundMinutes clamps any positive day count to 0; for example, 12
            // days 7:47 becomes 0 days 7:40.
            var maxDayValue = ((sender as RadTimeSpanPicker)?.TimeSpanComponents[0] as StepTimeSpanComponentBase)?.Maximum ?? 0;
            (sender as RadTimeSpanPicker).Value = RoundMinutes(resultValue, maxDayValue);
        }

        /// <summary>
        /// Clamps the day to the picker's maximum and rounds the minutes down to a multiple of
        /// ten. Example: 12 days 7:47 with maximum 28 gives 12 days 7:40, and 40
        /// days with maximum 28 gives 28 days. Seconds are always dropped. If building the
        /// TimeSpan throws, the input is returned unchanged.
        /// </summary>
        private TimeSpan RoundMinutes(TimeSpan time, decimal maxDay)
        {
            try
            {
                var minutes = 00;
                var days = time.Days;
                // A fractional Maximum is truncated by the cast: with 28.5, a value of 29 days
                // exceeds it and becomes 28, while 28 days stays unchanged.
                if (time.Days > maxDay)
                {                    
                    days = (int)maxDay;
                }

                // Rounds the minutes down to a multiple of ten. For 47 this is 40, and for 7 it is
                // 0.
                minutes = time.Minutes / 10 * 10;
                var newTimespan = new TimeSpan(days, time.Hours, minutes, 0);
                return newTimespan;
            }
            catch
            {
                return time;
            }
        }
    }
}
