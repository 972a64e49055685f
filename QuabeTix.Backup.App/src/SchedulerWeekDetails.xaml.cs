/*
 * Backs a WPF scheduler dialog. It edits a weekly run time (days of the week plus an hour) for one
 * company database or for the global configuration, validates it, and writes it through the
 * repository together with tracking records and events. Save and erase buttons go through
 * Save_week or Erase_week into SaveData, which aligns the rows and hands them to a company or
 * global validation step; that step may ask the user before the actual save methods run. Telerik
 * confirmation dialogs report their answer through a Closed callback, so pending rows and messages
 * wait in private fields between the prompt and its handler. Rows linked by a shared GUID across
 * products are cleared before a new schedule replaces theirs, a successful save closes the hosting
 * window through OnConfirm, and a separate path marks a company's log entries as erased by
 * prefixing their comments.
 */
using QuabeTix.Backup.App.Interface;
using QuabeTix.Backup.Core;
using QuabeTix.Backup.Schema;
using Microsoft.Extensions.DependencyInjection;
using Telerik.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace QuabeTix.Backup.App
{
    /// <summary>
    /// Interaction logic for SchedulerWeekDetails.xaml
    /// </summary>
    public partial class SchedulerWeekDetails : UserControl
    {

        /// <summary>
        /// Bound as DataContext; its schedulerDates list holds the row or rows being edited, and
        /// element 0 is the row read and validated throughout this class.
        /// </summary>
        private ISchedulerViewModel _schedulerViewModel;
        private IRepository _backupRepository;
        private IMainWindowViewModel _mainWindowViewModel;
        private ITrackingUtil _trackingUtil;
        private IToken _token;
        /// <summary>
        /// Rows returned by clone() in Quizsave, plus the week flag in the next field, kept until
        /// the user answers the linked-product confirmation; SaveAndReplaceConfig saves from these
        /// rather than from the live rows it resets.
        /// </summary>
        private List<SchedulerDate> _registerQuizsave;
        private bool _weekQuizsave;
        /// <summary>
        /// Whether the edited row used its own configuration ("1") when the control was built;
        /// SaveCompanySchedulerDataValidations compares the current flag against it to detect the
        /// user turning a custom configuration off.
        /// </summary>
        private bool _origDataToggle;
        private IConfigurationWindows _windowContainer;
        /// <summary>
        /// Rows and success message waiting on the "apply to all companies" question;
        /// SaveGlobalSchedulerDataProcess reads them after the dialog closes, since its Closed
        /// callback receives only the sender and the dialog result.
        /// </summary>
        private List<SchedulerDate> _registerGlobalquiz;
        private string _successMessageGlobalquiz;
        /// <summary>
        /// The same hand-off for the company-side confirmation, read by
        /// SaveCompanySchedulerDataProcess.
        /// </summary>
        private List<SchedulerDate> _registerCompanyquiz;
        private string _successMessageCompanyquiz;

        /// <summary>
        /// Requires schedulerViewModel.schedulerDates to hold at least one row, because element 0
        /// is read here to capture the original toggle; an empty list throws.
        /// </summary>
        public SchedulerWeekDetails(ISchedulerViewModel schedulerViewModel, IConfigurationWindows windowContainer, IRepository backupRepository, IMainWindowViewModel mainWindowViewModel, ITrackingUtil trackingUtil, IToken token)
        {

            InitializeComponent();
            _schedulerViewModel = schedulerViewModel;
            _backupRepository = backupRepository;
            _mainWindowViewModel = mainWindowViewModel;
            _trackingUtil = trackingUtil;
            _token = token;
            _windowContainer = windowContainer;
            // Save_week reads days and hour straight from schedulerDates rather than from the
            // controls, so those rows must be filled through bindings that resolve against this
            // DataContext.
            DataContext = _schedulerViewModel;
            radTimeSpanPicker1.TimeSpanWatermarkContent = "Elije la hora".ToString();
            // Hours and minutes only, matching RoundMinutes, which drops seconds and days.
            radTimeSpanPicker1.StringFormat = "hh':'mm";
            btnRemoveConfiguration.Visibility = Visibility.Hidden;
            _origDataToggle = _schedulerViewModel.schedulerDates[0].SchedulerDateUseConfiguration == "1";

        }

        /// <summary>
        /// Plain save button: always tells the container not to refresh, then runs the shared
        /// Save_week.
        /// </summary>
        private async void Save_week(object sender, RoutedEventArgs e)
        {
            setRefresh(false);
            await Save_week();
        }

        /// <summary>
        /// Save button tied to the updateWindow checkbox: a checked box sends false to setRefresh
        /// and an unchecked one sends true, then Save_week runs. Any exception it throws, such as
        /// an empty row lookup, ends in a generic error alert instead of leaving the async void
        /// handler.
        /// </summary>
        private async void Save_week_refresh(object sender, RoutedEventArgs e)
        {
            // The topmost window, when there is one, owns the alert so it appears above the
            // scheduler dialog; otherwise the main window is the owner. The same owner choice
            // repeats for every dialog in this class.
            Window topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
            try
            {
                if (updateWindow.IsChecked == true)
                {
                    setRefresh(false);
                }
                else
                {
                    setRefresh(true);
                }
                await Save_week();
            }
            catch (Exception ex)
            {
                await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = "Ocurrió un error al guardar. Por favor intenta de nuevo.",
                        Theme = new Telerik.Windows.Controls.Office2016TouchTheme(),
                        Header = "Error",
                        IconTemplate = Resources["IconTemplate"] as DataTemplate,
                        Owner = topWindow ?? Application.Current.MainWindow
                    });
                }));
            }
        }

        /// <summary>
        /// Builds the readable schedule summary stored in tracking records, reading only
        /// scheduler[0]. A non-zero monthly value wins over a weekly one, and with neither set the
        /// result is "Programar". herencia adds its suffix only to a non-empty summary.
        /// </summary>
        private string SetStringDate(List<SchedulerDate> scheduler, bool herencia)
        {
            string localdate = "";
            TimeSpan validateTime = new TimeSpan(0);
            if (scheduler[0].daysmonth != validateTime)
            {
                // Minutes are not padded except for zero: 8 hours 0 minutes prints "8:00", while 8
                // hours 5 minutes prints "8:5". Example: daysmonth 15.08:00 yields "Día 15 8:00".
                string minutes = scheduler[0].daysmonth.Minutes.ToString() == "0" ? "00" : scheduler[0].daysmonth.Minutes.ToString();
                localdate = string.Format("Día {0} {1}:{2}", scheduler[0].daysmonth.Days, scheduler[0].daysmonth.Hours, minutes);
            }
            else if (scheduler[0].hourweek != validateTime)
            {
                string weekselect = "";
                // Each day flag must be exactly the string "True"; null or any other text leaves
                // the day out. Example: week1 and week3 set with hourweek 09:30 gives "( L MI )
                // 9:30".
                if (scheduler[0].week1 == "True") { weekselect += " L "; }
                if (scheduler[0].week2 == "True") { weekselect += "MA "; }
                if (scheduler[0].week3 == "True") { weekselect += "MI "; }
                if (scheduler[0].week4 == "True") { weekselect += "J "; }
                if (scheduler[0].week5 == "True") { weekselect += "V "; }
                if (scheduler[0].week6 == "True") { weekselect += "S "; }
                if (scheduler[0].week7 == "True") { weekselect += "D"; }
                string minutes = scheduler[0].hourweek.Minutes.ToString() == "0" ? "00" : scheduler[0].hourweek.Minutes.ToString();
                localdate = "(" + weekselect + ") " + string.Format("{0}:{1}", scheduler[0].hourweek.Hours, minutes);
            }
            if (herencia && localdate != "")
            {
                localdate += " - Herencia";
            }
            // With both spans zero, neither branch above wrote anything, so a cleared row is
            // reported as "Programar" instead of an empty string.
            if (localdate == "" && scheduler[0].daysmonth == validateTime && scheduler[0].hourweek == validateTime)
            {
                return "Programar";
            }
            return localdate;
        }

        /// <summary>
        /// Persists company rows, then records one TrackingConfiguration and one TrackingAction per
        /// row with the outcome. On success it shows an alert, unless omitSuccessResponse is set,
        /// and closing that alert closes the hosting window; on failure it shows an error and
        /// leaves the window open. Tracking errors are swallowed, so they never change which alert
        /// appears.
        /// </summary>
        private async System.Threading.Tasks.Task SaveCompanySchedulerData(List<SchedulerDate> register, string successMessage = null, bool omitSuccessResponse = false)
        {
            // Read on the calling thread before the save starts, so the continuation can use the
            // owner without touching Application.Current.Windows itself.
            Window topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
            // ContinueWith runs even when UpdateAsync faults, so the code checks a.Exception
            // instead of a catch block. Unwrap makes the outer await also wait for the async
            // lambda inside it, so callers resume only after tracking and the alerts finish.
            await System.Threading.Tasks.TaskExtensions.Unwrap(_backupRepository.UpdateAsync(register).ContinueWith(async (a) =>
            {
                // Built before the save result is checked, so both outcomes log the same entries;
                // a row whose tracking data throws is skipped by the empty catch and simply has no
                // entry.
                var lTrackingUpdates = new List<TrackingConfiguration>();
                var _operation = "Scheduler Updating";
                var eventProperties = new List<TrackingAction>();
                foreach (SchedulerDate m in register)
                {
                    try
                    {
                        // SetStringDate reads only element 0, so each row is wrapped in its own
                        // one-item list to get its own summary.
                        var t = new List<SchedulerDate>();
                        t.Add(m);
                        var x = new TrackingConfiguration
                        {
                            ID = m.GUID,
                            TS = DateTime.Now,
                            Action = "Save schedulerDate",
                            Detail = SetStringDate(t, false),
                            ProductName = m.ProductName,
                            Alias = m.Alias,
                            Name = m.Name
                        };
                        lTrackingUpdates.Add(x);
                        var trackingAction = new TrackingAction
                        {
                            Timestamp = x.TS,
                            Action = _operation,
                            Detail = x.Detail,
                            User = _token.GetUsername(),
                            UserNameId = _token.GetUserNameId(),
                            CompanyName = x.Name,
                            CompanyProduct = x.ProductName,
                            CompanyAlias = x.Alias
                        };
                        eventProperties.Add(trackingAction);
                    }
                    catch { }
                }
                // a.Exception is non-null when UpdateAsync faulted; that task alone decides which
                // branch runs.
                if (a.Exception == null)
                {
                    try
                    {
                        foreach (TrackingConfiguration ItemL in lTrackingUpdates)
                        {
                            ItemL.Success = "1";
                        }
                        // Tracking rows go through the same repository after the schedule. An
                        // error here or in TrackEvent is swallowed, and the success alert still
                        // shows.
                        await _backupRepository.UpdateAsync(lTrackingUpdates);
                        foreach (TrackingAction e in eventProperties)
                        {
                            e.Success = true;
                            _trackingUtil.TrackEvent(e);
                        }
                    }
                    catch { }
                    // A null or empty message falls back to the default text, so callers such as
                    // Erase_week can supply their own wording.
                    if (string.IsNullOrEmpty(successMessage))
                    {
                        successMessage = "¡Se guardó exitosamente!";
                    }
                    // SaveGlobalSchedulerDataProcess passes true when it silently resets custom
                    // company rows, leaving the only alert, and the window close, to the global
                    // save that follows.
                    if (!omitSuccessResponse)
                    {
                        // ContinueWith is given no scheduler, so the continuation can run off the
                        // UI thread and dialog work is dispatched to it; awaiting the
                        // DispatcherOperation waits until the Alert call has returned.
                        await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            RadWindow.Alert(new DialogParameters
                            {
                                Content = successMessage,
                                Theme = new Telerik.Windows.Controls.Office2016TouchTheme(),
                                Header = "Información",
                                Owner = topWindow ?? Application.Current.MainWindow,
                                Closed = OnConfirm
                            });
                        }));
                    }
                }
                else
                {
                    // Every tracking row is stored with Success "0" and the same comment, and the
                    // events carry Success false, so the logs show the attempt even though the
                    // schedule write failed.
                    try
                    {
                        foreach (TrackingConfiguration ItemL in lTrackingUpdates)
                        {
                            ItemL.Success = "0";
                            ItemL.Comment = "Ocurrió un error al guardar.";
                        }
                        await _backupRepository.UpdateAsync(lTrackingUpdates);
                        foreach (TrackingAction e in eventProperties)
                        {
                            e.Success = false;
                            e.Comments = "Ocurrió un error al guardar.";
                            _trackingUtil.TrackEvent(e);
                        }
                    }
                    catch { }
                    // No Closed handler here, so the window stays open and the user can retry.
                    await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = "Ocurrió un error al guardar.  Por favor intenta de nuevo.",
                            Theme = new Telerik.Windows.Controls.Office2016TouchTheme(),
                            Header = "Error",
                            IconTemplate = Resources["IconTemplate"] as DataTemplate,
                            Owner = topWindow ?? Application.Current.MainWindow
                        });
                    }));
                }
            }));
        }

        /// <summary>
        /// Decides whether a company save needs confirmation first. It saves at once only when the
        /// user did not switch a custom configuration off and a weekly hour is set. Clearing the
        /// hour, as Erase_week does, or turning the custom toggle off goes through a confirmation
        /// dialog, and SaveCompanySchedulerDataProcess handles the answer.
        /// </summary>
        private async System.Threading.Tasks.Task SaveCompanySchedulerDataValidations(List<SchedulerDate> register, string successMessage = null)
        {
            TimeSpan validateTime = new TimeSpan(0);
            Window topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
            // Any value other than "0", including null, counts as on.
            bool useToggle = register[0].SchedulerDateUseConfiguration == "0" ? false : true;
            // Outcomes: originally on and still on, originally off and still off, and originally
            // off and now on take the direct path; only originally on and now off falls through to
            // the prompt.
            if (useToggle == _origDataToggle || (!_origDataToggle && useToggle))
            {
                // A zero hourweek means no weekly run remains, for example after Erase_week, so
                // even an unchanged toggle asks before scheduled backups stop.
                if (register[0].hourweek != validateTime)
                {
                    await SaveCompanySchedulerData(register, successMessage);
                    return;
                }
            }
            string msg1 = "Se dejarán de generar los respaldos programados automáticamente para la empresa.";
            // When the custom configuration is being turned off and the global schedule is active
            // ("1"), the message says the company joins the global configuration instead of saying
            // backups stop.
            if (!useToggle) {
                GlobalConfiguration globalConfigurations = await _mainWindowViewModel.GetGlobalConfigurations();
                if (globalConfigurations.GlobalScheduledBackupsActive == "1")
                {
                    msg1 = "Ha desactivado una configuración personalizada, se agregará la empresa a la configuración global existente.";
                }
            }
            // Kept for SaveCompanySchedulerDataProcess, because the Closed callback of this
            // Confirm carries only the dialog result.
            _registerCompanyquiz = register;
            _successMessageCompanyquiz = successMessage;
            RadWindow.Confirm(new DialogParameters
            {
                Content = msg1,
                Theme = new Telerik.Windows.Controls.Office2016TouchTheme(),
                Closed = SaveCompanySchedulerDataProcess,
                Header = "Información",
                OkButtonContent = "Confirmar",
                CancelButtonContent = "Cancelar",
                Owner = topWindow ?? Application.Current.MainWindow
            });

        }

        /// <summary>
        /// Only an OK answer (DialogResult true) saves; cancelling, or closing the dialog with a
        /// null result, leaves everything unsaved.
        /// </summary>
        private async void SaveCompanySchedulerDataProcess(object sender, WindowClosedEventArgs e)
        {
            if (e.DialogResult == true)
            {
                await SaveCompanySchedulerData(_registerCompanyquiz, _successMessageCompanyquiz);
            }
        }

        /// <summary>
        /// Saves the global schedule built from register[0] and logs each row. When a global record
        /// already exists, its two email-alert values are copied into the new object before Update,
        /// so they carry over; with no record yet, the object is added instead. A repository error
        /// inside the try turns into failure tracking and an error alert, while the success alert
        /// closes the window through OnConfirm.
        /// </summary>
        private async System.Threading.Tasks.Task SaveGlobalSchedulerData(List<SchedulerDate> register, string successMessage = null, bool omitSuccessResponse = false)
        {
            TimeSpan validateTime = new TimeSpan(0);
            Window topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
            GlobalConfiguration globalConfiguration = new GlobalConfiguration(register[0]);
            var globalRegisters = new List<GlobalConfiguration>();
            globalRegisters.Add(globalConfiguration);
            // Runs before the try block, so an error here is not handled in this method and
            // reaches the awaiting caller; Save_week_refresh and Erase_week_refresh turn it into
            // their generic error alert.
            var conf = await _backupRepository.GetAllAsync<GlobalConfiguration>();
            var lTrackingUpdates = new List<TrackingConfiguration>();
            var _operation = "Scheduler Updating";
            var eventProperties = new List<TrackingAction>();
            try
            {
                foreach (SchedulerDate m in register)
                {
                    try
                    {
                        var t = new List<SchedulerDate>();
                        t.Add(m);
                        string stringdate = SetStringDate(t, false);
                        // A row whose flag is not "1" is logged as global configuration disabled
                        // instead of with its schedule summary.
                        if (m.SchedulerDateUseConfiguration != "1")
                        {
                            stringdate = "Configuración global deshabilitada";
                        }
                        var x = new TrackingConfiguration
                        {
                            ID = m.GUID,
                            TS = DateTime.Now,
                            Action = "Save schedulerDate",
                            Detail = stringdate,
                            ProductName =  m.ProductName,
                            Alias = m.Alias,
                            Name = m.Name
                        };
                        lTrackingUpdates.Add(x);
                        var trackingAction = new TrackingAction
                        {
                            Timestamp = x.TS,
                            Action = _operation,
                            Detail = x.Detail,
                            User = _token.GetUsername(),
                            UserNameId = _token.GetUserNameId(),
                            CompanyName = x.Name,
                            CompanyProduct = x.ProductName,
                            CompanyAlias = x.Alias
                        };
                        eventProperties.Add(trackingAction);
                    }
                    catch { }
                }
                // Only conf[0] supplies the alert values; it decides between Update and Add.
                if (conf != null && conf.Count > 0)
                {
                    globalConfiguration.DayEmailAlert = conf[0].DayEmailAlert;
                    globalConfiguration.UTSEmailAlert = conf[0].UTSEmailAlert;
                     await _backupRepository.UpdateAsync(globalRegisters);
                }
                else
                {
                    await _backupRepository.AddAsync(globalRegisters);
                }
                // Same tracking-then-alert pattern as SaveCompanySchedulerData, but it runs inline
                // after an awaited save, so no continuation or Unwrap is needed.
                try
                {
                    foreach (TrackingConfiguration ItemL in lTrackingUpdates)
                    {
                        ItemL.Success = "1";
                    }
                    await _backupRepository.UpdateAsync(lTrackingUpdates);
                    foreach (TrackingAction e in eventProperties)
                    {
                        e.Success = true;
                        _trackingUtil.TrackEvent(e);
                    }
                }
                catch { }      
                if (string.IsNullOrEmpty(successMessage))
                {
                    successMessage = "¡Se guardó exitosamente!";
                }
                await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = successMessage,
                        Theme = new Telerik.Windows.Controls.Office2016TouchTheme(),
                        Header = "Información",
                        Owner = topWindow ?? Application.Current.MainWindow,
                        Closed = OnConfirm
                    });
                }));
            }
            catch (Exception ex)
            {
                // Reached for errors from Update, Add, or the dispatch of the success alert; every
                // tracking entry collected above is marked Success "0".
                try
                {
                    foreach (TrackingConfiguration ItemL in lTrackingUpdates)
                    {
                        ItemL.Success = "0";
                        ItemL.Comment = "Ocurrió un error al guardar.";
                    }
                    await _backupRepository.UpdateAsync(lTrackingUpdates);
                    foreach (TrackingAction e in eventProperties)
                    {
                        e.Success = false;
                        e.Comments = "Ocurrió un error al guardar.";
                        _trackingUtil.TrackEvent(e);
                    }
                }
                catch { }
                await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = "Ocurrió un error al guardar. Por favor intenta de nuevo.",
                        Theme = new Telerik.Windows.Controls.Office2016TouchTheme(),
                        Header = "Error",
                        IconTemplate = Resources["IconTemplate"] as DataTemplate,
                        Owner = topWindow ?? Application.Current.MainWindow
                    });
                }));
            }
        }

        /// <summary>
        /// A global save asks first only when the edited global toggle is not "0" and at least one
        /// company row in the main view model has its own configuration ("1"); otherwise it saves
        /// directly. Example: with two company rows flagged "1" and the toggle on, the user is
        /// asked; with the toggle "0" the global record is saved without asking.
        /// </summary>
        private async System.Threading.Tasks.Task SaveGlobalSchedulerDataValidations(List<SchedulerDate> register, string successMessage = null)
        {
            Window topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
            if (register[0].SchedulerDateUseConfiguration == "0" || _mainWindowViewModel.SchedulerDates.Count(x => x.SchedulerDateUseConfiguration == "1") == 0)
            {
                await SaveGlobalSchedulerData(register, successMessage);
                return;
            }
            _registerGlobalquiz = register;
            _successMessageGlobalquiz = successMessage;
            RadWindow.Confirm(new DialogParameters
            {
                Content = "¿Deseas aplicar el cambio a todas las empresas/BDD, incluyendo a las previamente personalizadas?",
                Theme = new Telerik.Windows.Controls.Office2016TouchTheme(),
                Closed = SaveGlobalSchedulerDataProcess,
                Header = "Información",
                OkButtonContent = "Sí",
                CancelButtonContent = "No",
                Owner = topWindow ?? Application.Current.MainWindow
            });
        }

        /// <summary>
        /// Yes clears every custom company row in place, switches it to "0", and saves those rows
        /// without an alert before the global save. No skips the reset but still saves the global
        /// configuration, so both answers save it and only the company rows differ.
        /// </summary>
        private async void SaveGlobalSchedulerDataProcess(object sender, WindowClosedEventArgs e)
        {
            if (e.DialogResult == true)
            {
                // These are the main view model's own objects, so the in-memory list shows the
                // reset before the repository write finishes.
                List<SchedulerDate> customSchedulerDates = _mainWindowViewModel.SchedulerDates.Where(x => x.SchedulerDateUseConfiguration == "1").ToList();
                foreach (SchedulerDate times in customSchedulerDates)
                {
                     ResetSchedulerDate(times);
                     times.SchedulerDateUseConfiguration = "0";
                }
                await SaveCompanySchedulerData(customSchedulerDates, null, true);
            }
            await SaveGlobalSchedulerData(_registerGlobalquiz, _successMessageGlobalquiz);     
        }

        /// <summary>
        /// Puts the rows into one schedule mode with one timestamp, then routes them to company or
        /// global validation. week true keeps the weekly fields and zeroes daysmonth; false keeps
        /// daysmonth and clears the hour and day flags. Row 0 is the source: every later row is
        /// overwritten with its schedule fields and UTS. An empty list throws at register[0].
        /// </summary>
        private async System.Threading.Tasks.Task SaveData(List<SchedulerDate> register, bool week, string successMessage = null)
        {
            TimeSpan valuezero = new TimeSpan(0);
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
            // Si se actualiza hora, todos registros deben tener la misma hora
            int contreg = register.Count();
            // Example: three rows where row 0 holds Monday at 09:30. Rows 1 and 2 receive the same
            // day flags, hour, zero daysmonth and row 0's UTS, whatever they held before.
            for (int i = 0; i < contreg; i++)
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

            // The view model's globalConfiguration flag picks the path: company saves go through
            // the toggle check, global saves through the "apply to all" check.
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
        /// Clears one row's schedule in memory only; the caller must persist it, as
        /// SaveGlobalSchedulerDataProcess does through SaveCompanySchedulerData.
        /// </summary>
        private void ResetSchedulerDate(SchedulerDate register){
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
            // lastupdate receives the local time as text in the current culture's format, while
            // UTS keeps it as a DateTime.
            register.lastupdate = DateTime.Now.ToString();
            register.UTS = DateTime.Now;
        }

        /// <summary>
        /// Clears the schedule of every row given and writes them in a single UpdateAsync call.
        /// ToList builds a new list for ForEach but holds the same row objects, so the changes land
        /// on the caller's rows and those rows are what gets sent.
        /// </summary>
        private async System.Threading.Tasks.Task ResetRow(List<SchedulerDate> register)
        {
            TimeSpan valuezero = new TimeSpan(0);
            register.ToList().ForEach(p =>
            {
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
        /// Handles the answer to Quizsave's linked-product prompt. On OK it clears the schedules of
        /// rows linked to the edited one, according to its product, then saves the rows kept in
        /// _registerQuizsave and closes the window; the clearing is written before the new
        /// schedule. Cancelling, or a product that no branch below names, saves nothing.
        /// </summary>
        private async void SaveAndReplaceConfig(object sender, WindowClosedEventArgs e)
        {
            Window topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
            if (e.DialogResult == true)
            {
                List<SchedulerDate> listscheduler = new List<SchedulerDate>(_schedulerViewModel.schedulerDates);
                List<SchedulerDate> schedulerDates = new List<SchedulerDate>();
                // The main view model's full schedule list, searched for rows linked by alias or
                // GUID.
                schedulerDates = _mainWindowViewModel.SchedulerDates.ToList<SchedulerDate>();
                // Global edits skip the product lookup and save the kept rows at once.
                if (_schedulerViewModel.globalConfiguration)
                {
                    await SaveData(_registerQuizsave, _weekQuizsave);
                    _windowContainer.Close();
                    return;
                }

                // Matches on Name, Alias and ProductName; Save_week also matches DirectoryBase.
                // querygeneral[0] throws when no row matches.
                var querygeneral = schedulerDates.Where(x => x.Name == listscheduler[0].Name && x.Alias == listscheduler[0].Alias && listscheduler[0].ProductName.Equals(x.ProductName)).ToList();

                if (querygeneral[0].ProductName == "BriteVex® Factura Electrónica")
                {
                    await SaveData(_registerQuizsave, _weekQuizsave);
                    _windowContainer.Close();
                    return;
                }

                // For this product the link is found by alias: rows with the same Alias under the
                // product name compared below are cleared, then any rows sharing the GUID of the
                // first of them.
                if (querygeneral[0].ProductName == "BriteVex® AdminPAQ")
                {
                    var schedulerconta = new List<SchedulerDate>();
                    schedulerconta = schedulerDates.Where(x => x.Alias == querygeneral[0].Alias && x.ProductName == "BriteVex® Contabilidad / Bancos").ToList();
                    if (schedulerconta.Count() > 0)
                    {
                        await ResetRow(schedulerconta);
                    }
                    // Only the first alias match's GUID is followed, and only when its string
                    // differs from the literal compared here; that GUID lookup also returns the
                    // row just cleared, which is written again.
                    if (schedulerconta.Count() > 0 && schedulerconta[0].GUID.ToString() != "00000000-0000-0000-0000-000000000000")
                    {
                        var relacionadosguid = new List<SchedulerDate>();
                        relacionadosguid = schedulerDates.Where(x => x.GUID == schedulerconta[0].GUID).ToList();
                        await ResetRow(relacionadosguid);
                    }
                    await SaveData(_registerQuizsave, _weekQuizsave);
                    _windowContainer.Close();
                    return;
                }

                // Rows sharing this row's GUID, the edited row among them, are cleared and written
                // first, so the kept rows saved afterwards are the last values written.
                if (querygeneral[0].ProductName == "BriteVex® Contabilidad / Bancos")
                {
                    var relacionados = new List<SchedulerDate>();
                    if (querygeneral[0].GUID.ToString() != "00000000-0000-0000-0000-000000000000")
                    {
                        var relacionadosguid = new List<SchedulerDate>();
                        relacionadosguid = schedulerDates.Where(x => x.GUID == querygeneral[0].GUID).ToList();
                        await ResetRow(relacionadosguid);
                    }
                    await SaveData(_registerQuizsave, _weekQuizsave);
                    _windowContainer.Close();
                    return;
                }
                // For these two products every row sharing the GUID is cleared, including the
                // edited row, before the kept rows are saved.
                if (querygeneral[0].ProductName == "BriteVex® Comercial Premium" || querygeneral[0].ProductName == "BriteVex® Nóminas")
                {
                    var relacionadosguid = new List<SchedulerDate>();
                    relacionadosguid = schedulerDates.Where(x => x.GUID == querygeneral[0].GUID).ToList();
                    await ResetRow(relacionadosguid);
                    relacionadosguid.ToList().ForEach(p => { if (p.ProductName == "BriteVex® Contabilidad / Bancos") { }; });
                    await SaveData(_registerQuizsave, _weekQuizsave);
                    _windowContainer.Close();
                    return;
                }
            }
        }

        /// <summary>
        /// Stores clone() copies of the rows and the week flag in fields for SaveAndReplaceConfig.
        /// When the edited row's product differs from productpadre, the user is asked to confirm;
        /// only when they match does it save at once, waiting synchronously on SaveData.
        /// </summary>
        private void Quizsave(List<SchedulerDate> register, string productpadre, bool week)
        {
            _registerQuizsave = new List<SchedulerDate>();
            foreach (SchedulerDate m in register)
            {
                _registerQuizsave.Add(m.clone());
            }
            _weekQuizsave = week;
            // In the calls from Save_week, productpadre comes from a row filtered to a different
            // product name, so this test is true there and the confirmation is always shown.
            if (register[0].ProductName != productpadre)
            {
                Window topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
                RadWindow.Confirm(new DialogParameters
                {
                    Content = "Tienes interfaz establecida de " + productpadre + "." + Environment.NewLine + "Se establecerá esta configuración para toda la interfaz.",
                    Closed = SaveAndReplaceConfig,
                    Theme = new Telerik.Windows.Controls.Office2016TouchTheme(),
                    Header = "Confirmación",
                    Owner = topWindow ?? Application.Current.MainWindow
                });
                return;
            }
            SaveData(register, week).Wait();
        }

        /// <summary>
        /// Checks row 0 of a weekly schedule and the time picker. It returns false, after showing
        /// an error alert, when the hour is zero, no day flag equals "True", or the picker is
        /// empty. Example: Monday flag "True", hourweek 08:00 and a picker value give true.
        /// </summary>
        public bool validweek(List<SchedulerDate> listscheduler)
        {
            TimeSpan valuezero = new TimeSpan(0);
            Window topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
            // The local name is inverted: it starts true for "no day chosen" and turns false once
            // a day flag is "True", which is why true in the test below means invalid.
            bool validweek = true;
            string[] boolweeks = new string[] { listscheduler[0].week1, listscheduler[0].week2, listscheduler[0].week3, listscheduler[0].week4, listscheduler[0].week5, listscheduler[0].week6, listscheduler[0].week7 };
            foreach (string week in boolweeks)
            {
                if (week == "True")
                {
                    validweek = false;
                    break;
                }
            }
            // An hourweek of exactly 00:00 counts as unset here, so a run at 00:00 fails
            // validation.
            if (listscheduler[0].hourweek == valuezero || validweek || !radTimeSpanPicker1.Value.HasValue)
            {
                //Mostrar mensaje de error
                RadWindow.Alert(new DialogParameters
                {
                    Content = "Ingrese mínimo un día para ejecución, hora y minuto válido.",
                    Theme = new Telerik.Windows.Controls.Office2016TouchTheme(),
                    Header = "Error",
                    Owner = topWindow ?? Application.Current.MainWindow
                });
                return false;
            }
            return true;
        }

        /// <summary>
        /// Entry point for saving a weekly schedule. Validation shows its own alert, and its result
        /// gates each SaveData call below. Global edits save directly. Company edits find the
        /// matching row in the main view model and branch by product name, where products linked by
        /// a shared GUID may first need the user to confirm replacing another product's schedule
        /// through Quizsave.
        /// </summary>
        private async System.Threading.Tasks.Task Save_week()
        {
            TimeSpan valuezero = new TimeSpan(0);
            bool validweekreturn = true;
            bool pretarget = false;
            List<SchedulerDate> listscheduler = _schedulerViewModel.schedulerDates.ToList<SchedulerDate>();
            validweekreturn = validweek(listscheduler);
            string buscaralias = listscheduler[0].Alias;
            List<SchedulerDate> schedulerDates = new List<SchedulerDate>();
            schedulerDates = _mainWindowViewModel.SchedulerDates.ToList<SchedulerDate>();
            // An empty alias is replaced with the company name on the edited row itself, before
            // the lookup below compares aliases, so the saved row carries the name as its alias.
            if (listscheduler[0].Alias == "") { listscheduler[0].Alias = listscheduler[0].Name; };
            if (_schedulerViewModel.globalConfiguration)
            {
                if (validweekreturn)
                {
                    await SaveData(listscheduler, true);
                }
                return;
            }
            // Matches on Name, Alias, DirectoryBase and ProductName; querygeneral[0] throws when
            // nothing matches, and Save_week_refresh turns that into its error alert.
            var querygeneral = schedulerDates.Where(x => x.Name == listscheduler[0].Name && x.Alias == listscheduler[0].Alias && x.DirectoryBase == listscheduler[0].DirectoryBase && listscheduler[0].ProductName.Equals(x.ProductName)).ToList();
            // The product tests are separate ifs rather than else-if, but each compares the same
            // ProductName against a different string, so at most one branch runs.
            if (querygeneral[0].ProductName == "BriteVex® BD Generales")
            {
                if (validweekreturn)
                {
                    await SaveData(listscheduler, true);
                }
            }
            if (querygeneral[0].ProductName == "BriteVex® Factura Electrónica")
            {
                if (validweekreturn)
                {
                    await SaveData(listscheduler, true);
                }
            }
            if (querygeneral[0].ProductName == "BriteVex® AdminPAQ")
            {
                if (validweekreturn)
                {
                    await SaveData(listscheduler, true);
                }
            }
            // A row of this product asks for confirmation only when another product's row with the
            // same GUID already has a weekly or monthly time; the first such row decides the
            // prompt and stops the loop. Without one, the row is saved straight away.
            if (querygeneral[0].ProductName == "BriteVex® Contabilidad / Bancos")
            {
                if (validweekreturn)
                {
                    bool pregunta = false;
                    var Schedulerconta = new List<SchedulerDate>();
                    var querycountaguid = new List<SchedulerDate>();
                    if (!pregunta)
                    {
                        if (querygeneral[0].GUID.ToString() != "00000000-0000-0000-0000-000000000000")
                        {
                            querycountaguid = schedulerDates.Where(x => x.GUID == querygeneral[0].GUID && x.ProductName != querygeneral[0].ProductName).ToList();
                        }
                        if (querycountaguid.Count() > 0)
                        {
                            foreach (SchedulerDate paso in querycountaguid)
                            {
                                if (paso.hourweek != valuezero || paso.daysmonth != valuezero)
                                {
                                    pregunta = true;
                                    Quizsave(querygeneral, paso.ProductName, true);
                                    break;
                                }
                            }
                        }
                    }
                    if (!pregunta)
                    {
                        await SaveData(listscheduler, true);
                    }
                }
            }
            // For these two products, every scheduled row sharing the GUID under another product
            // name calls Quizsave, not just the first, and any such call keeps the direct save
            // from running. If none is scheduled, the row is saved directly.
            if (querygeneral[0].ProductName == "BriteVex® Comercial Premium" || querygeneral[0].ProductName == "BriteVex® Nóminas")
            {
                if (validweekreturn)
                {
                    bool padrecomnom = false;
                    bool preguntacomnom = false;
                    var querycomnominaguid = new List<SchedulerDate>();
                    var queryconta = new List<SchedulerDate>();
                    // When the GUID string equals the literal compared here, no linked rows are
                    // looked up and the row is saved directly.
                    if (querygeneral[0].GUID.ToString() != "00000000-0000-0000-0000-000000000000")
                    {
                        querycomnominaguid = schedulerDates.Where(x => x.GUID == querygeneral[0].GUID && x.ProductName != querygeneral[0].ProductName).ToList();
                        querycomnominaguid.ToList().ForEach(p =>
                        {
                            if (p.hourweek != valuezero || p.daysmonth != valuezero)
                            {
                                padrecomnom = true;
                                Quizsave(querygeneral, p.ProductName, true);
                            }
                        });
                        if (!padrecomnom)
                        {
                            queryconta = schedulerDates.Where(x => x.GUID == querygeneral[0].GUID && x.ProductName == "BriteVex® Contabilidad / Bancos").ToList();
                            if (queryconta.Count() > 0)
                            {
                                var relacionadosguid = new List<SchedulerDate>();
                                if (!preguntacomnom && !padrecomnom)
                                {
                                    await SaveData(listscheduler, true);
                                }
                            } 
                            else
                            {
                                await SaveData(listscheduler, true);
                            }
                        }
                    }
                    else
                    {
                        await SaveData(listscheduler, true);
                    }
                }
            }
        }

        /// <summary>
        /// Confirmation handler for erasing the log. On OK it prefixes "--borrado-- " to the
        /// Comment of every log entry with the row's Alias and RFC, writes them back and shows an
        /// alert whose closing closes the window. Entries are relabelled, not removed. This filter
        /// does not skip entries that already carry the marker, so those receive it again.
        /// </summary>
        private async void Erase_Log(object sender, WindowClosedEventArgs e)
        {
            if (e.DialogResult == true)
            {
                Window topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
                List<SchedulerDate> listscheduler = _schedulerViewModel.schedulerDates.ToList<SchedulerDate>();
                string Alias = listscheduler[0].Alias;
                string RFC = listscheduler[0].RFC;
                List<BitacoraScheduler> bitacoraSchedulers_retu = null;
                bitacoraSchedulers_retu = _mainWindowViewModel.BitacoraSchedulers.Where(q => q.Alias == Alias && q.RFC == RFC).ToList();
                foreach(BitacoraScheduler query in bitacoraSchedulers_retu) {
                    query.Comment = "--borrado-- " + query.Comment;
                }
                await _backupRepository.UpdateAsync(bitacoraSchedulers_retu);
                await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = "Bitácora borrada para: " + Environment.NewLine + "RFC: " + RFC + " con ALIAS: " + Alias,
                        Theme = new Telerik.Windows.Controls.Office2016TouchTheme(),
                        Header = "Calendarizador",
                        Owner = topWindow ?? Application.Current.MainWindow,
                        Closed = OnConfirm
                    });
                }));
            }
        }

        /// <summary>
        /// Looks for entries with this Alias and RFC whose Comment lacks the marker. With none it
        /// only reports that there are no records; otherwise it asks for confirmation, handled by
        /// the Erase_Log overload that takes WindowClosedEventArgs.
        /// </summary>
        private async System.Threading.Tasks.Task Erase_log_pre()
        {
            Window topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
            List<SchedulerDate> listscheduler = _schedulerViewModel.schedulerDates.ToList<SchedulerDate>();
            string Alias = listscheduler[0].Alias;
            string RFC = listscheduler[0].RFC;
            List<BitacoraScheduler> bitacoraSchedulers_retu = null;
            bitacoraSchedulers_retu = _mainWindowViewModel.BitacoraSchedulers.Where(q => q.Alias == Alias && q.RFC == RFC && !q.Comment.Contains("--borrado--")).ToList();
            if (bitacoraSchedulers_retu.Count() == 0)
            {
                await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = "No tiene registros.",
                        Theme = new Telerik.Windows.Controls.Office2016TouchTheme(),
                        Header = "Calendarizador",
                        Owner = topWindow ?? Application.Current.MainWindow
                    });
                }));
            }
            else
            {
                RadWindow.Confirm(new DialogParameters
                {
                    Content = "¿Deseas borrar la bitácora de:" + Environment.NewLine + "RFC: " + RFC + " con ALIAS: " + Alias + "?",
                    Theme = new Telerik.Windows.Controls.Office2016TouchTheme(),
                    Closed = Erase_Log,
                    Header = "Información",
                    OkButtonContent = "Sí",
                    CancelButtonContent = "Cancelar",
                    Owner = topWindow ?? Application.Current.MainWindow
                });
            }
        }

        /// <summary>
        /// Button handler: turns refresh off, then starts the check in Erase_log_pre.
        /// </summary>
        private async void Erase_Log(object sender, RoutedEventArgs e)
        {
            setRefresh(false);
            await Erase_log_pre();
        }

        /// <summary>
        /// Clears the edited schedule and saves it with its own success message. Global edits use
        /// the scheduler view model's rows; company edits select main view model rows matching
        /// GUID, Alias, RFC, Name, product and DirectoryBase. The changes are made on clones,
        /// SaveData copies row 0's cleared fields to the rest, and an empty selection throws at
        /// listupdatecompanies[0].
        /// </summary>
        private async System.Threading.Tasks.Task Erase_week()
        {
            Window topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
            List<SchedulerDate> listscheduler = _schedulerViewModel.schedulerDates.ToList<SchedulerDate>();
            Guid updateguid = listscheduler[0].GUID;
            string Alias = listscheduler[0].Alias;
            string RFC = listscheduler[0].RFC;
            string Name = listscheduler[0].Name;
            string productname = listscheduler[0].ProductName;
            string directorybase = listscheduler[0].DirectoryBase;
            TimeSpan value = new TimeSpan(0);
            var query = new List<SchedulerDate>();
            List<SchedulerDate> listupdatecompanies = new List<SchedulerDate>();
            if (_schedulerViewModel.globalConfiguration)
            {
                query = listscheduler;
            }
            else
            {
                query = _mainWindowViewModel.SchedulerDates.Where(q => q.GUID == updateguid && q.Alias == Alias && q.RFC == RFC && q.Name.Equals(Name) && q.ProductName == productname && q.DirectoryBase.Equals(directorybase)).ToList();
            }
            foreach (SchedulerDate item in query) {
                SchedulerDate clonado = item.clone();
                listupdatecompanies.Add(clonado);
            }
            listupdatecompanies[0].hourweek = new TimeSpan(0);
            listupdatecompanies[0].daysmonth = new TimeSpan(0);
            listupdatecompanies[0].week1 = null;
            listupdatecompanies[0].week2 = null;
            listupdatecompanies[0].week3 = null;
            listupdatecompanies[0].week4 = null;
            listupdatecompanies[0].week5 = null;
            listupdatecompanies[0].week6 = null;
            listupdatecompanies[0].week7 = null;
            listupdatecompanies[0].UTS = DateTime.Now;
            // week true also zeroes daysmonth; with hourweek now zero, a company save always goes
            // through the confirmation in SaveCompanySchedulerDataValidations.
            await SaveData(listupdatecompanies, true, "Se borró la configuración correctamente.");
        }

        /// <summary>
        /// Same checkbox-to-refresh mapping as Save_week_refresh; exceptions from Erase_week end in
        /// the generic error alert.
        /// </summary>
        public async System.Threading.Tasks.Task Erase_week_refresh()
        {
            Window topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
            try
            {
                if (updateWindow.IsChecked == true)
                {
                    setRefresh(false);
                }
                else
                {
                    setRefresh(true);
                }
                await Erase_week();
            }
            catch (Exception ex)
            {
                await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    RadWindow.Alert(new DialogParameters
                    {
                        Content = "Ocurrió un error al guardar.  Por favor intenta de nuevo.",
                        Theme = new Telerik.Windows.Controls.Office2016TouchTheme(),
                        Header = "Error",
                        IconTemplate = Resources["IconTemplate"] as DataTemplate,
                        Owner = topWindow ?? Application.Current.MainWindow
                    });
                }));
            }
        }

        private async void Erase_week_refresh(object sender, RoutedEventArgs e)
        {
            await Erase_week_refresh();
        }

        /// <summary>
        /// Closed callback for success alerts: dismissing the alert closes the hosting
        /// configuration window.
        /// </summary>
        private async void OnConfirm(object sender, WindowClosedEventArgs e)
        {
            _windowContainer.Close();
        }

        /// <summary>
        /// Forwards the refresh choice to the window container; the save and erase handlers set it
        /// before any save starts.
        /// </summary>
        public void setRefresh(bool rp)
        {
            _windowContainer.setRefresh(rp);
        }

        public void SetSchedulerNext(string text, Brush color)
        {
            schedulerNext.Text = text;
            schedulerNext.Foreground = color;
        }

        private void LoaderBehaivor(bool showIt, string message, bool refreshModel = true)
        {
        }

        private void OnCancel(object sender, RoutedEventArgs e){
            _windowContainer.Close();
        }  

        private void radTimeSpanPicker1_LostFocus(object sender, RoutedEventArgs e)
        {
            // An empty picker has no value to round, so leaving the field blank changes nothing.
            if (!((Telerik.Windows.Controls.RadTimeSpanPicker)sender).Value.HasValue)
            {
                return;
            }
            // The truncated value is written back to the same picker, so the field shows it at
            // once; for example 09:47 becomes 09:40.
            var radtime = ((Telerik.Windows.Controls.RadTimeSpanPicker)sender).Value.Value;
            ((Telerik.Windows.Controls.RadTimeSpanPicker)sender).Value = RoundMinutes(radtime);
        }

        private TimeSpan RoundMinutes(TimeSpan time)
        {
            int minutenew = 0;
            try
            {
                // Truncates rather than rounds: it keeps the tens of Minutes. Example: 47 becomes
                // 40, 09 becomes 0 and 5 becomes 0.
                // Seconds and days are dropped, so 1.02:35 becomes 02:30.
                minutenew = (time.Minutes / 10) * 10;
                // Hours come from time.Hours, which is 0 to 23, and minutes here are 0 to 50, so
                // the new value stays within a single day.
                TimeSpan timenew = new TimeSpan(time.Hours, minutenew, 0);
                return timenew;
            }
            catch
            {
                return time;
            }
        }
    }
}
