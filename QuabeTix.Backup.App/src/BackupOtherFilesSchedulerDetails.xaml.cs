/*
 * Lets the user set, clear and save a weekly or monthly run schedule for one or several file
 * paths, start and stop a Windows service by name, and view or erase a per-path log. The save and
 * erase handlers validate the view model's MyFilesScheduler entries. When PathsFiles is not empty,
 * they build one record per path, copying the last schedule's times onto each. They pass the
 * records to SaveData, which normalizes them, writes them through the repository, records tracking
 * entries and shows the result. The service buttons run start or stop off the UI thread and then
 * call Status_service, which sets the button states and next-run labels from the service status
 * and the view model's schedulerexecute list. Log entries are only marked, never deleted: erasing
 * prefixes their Comment with a marker that the log listings filter out.
 */
using QuabeTix.Backup.App.Interface;
using QuabeTix.Backup.Core;
using QuabeTix.Backup.Core.Utils;
using QuabeTix.Backup.Schema;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceProcess;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace QuabeTix.Backup.App
{
    /// <summary>
    /// Interaction logic for BackupOtherFilesSchedulerDetails.xaml
    /// </summary>
    public partial class BackupOtherFilesSchedulerDetails : Window
    {
        private Guid ID;
        /// <summary>
        /// Exposed through getRefresh and setRefresh. The log-erase button sets it to false, and
        /// nothing in this window sets it to true.
        /// </summary>
        private Boolean refreshParent;
        private ISchedulerOtherFilesViewModel _schedulerOtherFilesViewModel;
        private IRepository _backupRepository;
        private IMainWindowViewModel _mainWindowViewModel;
        private ITrackingUtil _trackingUtil;
        private IToken _token;

        public BackupOtherFilesSchedulerDetails(ISchedulerOtherFilesViewModel schedulerotherfiles, IRepository backupRepository, IMainWindowViewModel mainWindowViewModel, ITrackingUtil trackingUtil, IToken token)
        {
            this.InitializeComponent();
            _schedulerOtherFilesViewModel = schedulerotherfiles;
            _backupRepository = backupRepository;
            _mainWindowViewModel = mainWindowViewModel;
            _trackingUtil = trackingUtil;
            _token = token;

            DataContext = _schedulerOtherFilesViewModel;

            // The first picker formats hours and minutes only, while the second formats days,
            // hours and minutes; each gets its own placeholder text.
            radTimeSpanPicker1.TimeSpanWatermarkContent = "Elije la hora";
            radTimeSpanPicker1.StringFormat = "hh':'mm";
            RadTimeSpanPicker.TimeSpanWatermarkContent = "Elije fecha";
            RadTimeSpanPicker.StringFormat = "dd':'hh':'mm";

            // The service status is read synchronously up to any log write, so the buttons and the
            // next-run labels are set before the window is shown. The status method touches
            // controls, so it must run on the UI thread.
            _ = Status_service();
        }

        /// <summary>
        /// With one or more selected paths, each path gets its own record. The record keeps that
        /// path's ID, count, path, date, Respaldo, MultipleFiles and limit fields, but takes the
        /// hour and day flags from the last MyFilesScheduler entry, so one schedule is applied to
        /// every path. Each record is validated and saved on its own. The first invalid record ends
        /// the loop, records saved before it stay saved, and the window closes after the loop in
        /// either case.
        /// </summary>
        private async Task Save_week()
        {
            Boolean establecer = false;
            if (_schedulerOtherFilesViewModel.PathsFiles.Count() > 0)
            {
                foreach (var origin in _schedulerOtherFilesViewModel.PathsFiles)
                {
                    var schedule = _schedulerOtherFilesViewModel.MyFilesScheduler.LastOrDefault();
                    var register = new MyFilesScheduler
                    {
                        ID = origin.ID,
                        CountFilesInside = origin.CountFilesInside,
                        PathFile = origin.PathFile,
                        Hourweek = schedule.Hourweek,
                        Week1 = schedule.Week1,
                        Week2 = schedule.Week2,
                        Week3 = schedule.Week3,
                        Week4 = schedule.Week4,
                        Week5 = schedule.Week5,
                        Week6 = schedule.Week6,
                        Week7 = schedule.Week7,
                        Daysmonth = schedule.Daysmonth,
                        Date = origin.Date,
                        Respaldo = origin.Respaldo,
                        LastUpdate = DateTime.Now.ToString(),
                        UTS = DateTime.Now,
                        MultipleFiles = origin.MultipleFiles,
                        BackupsLimitNumber = origin.BackupsLimitNumber,
                    };
                    var registerVal = new List<MyFilesScheduler>();
                    registerVal.Add(register);
                    // validweek shows its own error alert, so a failed check needs no further
                    // message here.
                    establecer = validweek(registerVal);
                    if (!establecer)
                    {
                        break;
                    }
                    else
                    {
                        // week true makes SaveData zero Daysmonth; skipClose true keeps the window
                        // open until every path has been handled.
                        await SaveData(registerVal, true, true, "¡Se guardó exitosamente!");
                    }
                }

                Close();
            }
            else
            {
                // With no selected paths, the view model's own list is validated and saved.
                // skipClose is false, so SaveData closes the window itself.
                var register = _schedulerOtherFilesViewModel.MyFilesScheduler.ToList();
                establecer = validweek(register);
                if (establecer)
                {
                    await SaveData(register, true, false, "¡Se guardó exitosamente!");
                }
            }
        }

        /// <summary>
        /// Mirrors Save_week, using validmouth and week false. SaveData therefore clears the weekly
        /// hour and all day flags and keeps only Daysmonth.
        /// </summary>
        private async Task Save_month()
        {
            Boolean establecer = false;
            if (_schedulerOtherFilesViewModel.PathsFiles.Count() > 0)
            {
                foreach (var origin in _schedulerOtherFilesViewModel.PathsFiles)
                {
                    var schedule = _schedulerOtherFilesViewModel.MyFilesScheduler.LastOrDefault();
                    var register = new MyFilesScheduler
                    {
                        ID = origin.ID,
                        CountFilesInside = origin.CountFilesInside,
                        PathFile = origin.PathFile,
                        Hourweek = schedule.Hourweek,
                        Week1 = schedule.Week1,
                        Week2 = schedule.Week2,
                        Week3 = schedule.Week3,
                        Week4 = schedule.Week4,
                        Week5 = schedule.Week5,
                        Week6 = schedule.Week6,
                        Week7 = schedule.Week7,
                        Daysmonth = schedule.Daysmonth,
                        Date = origin.Date,
                        Respaldo = origin.Respaldo,
                        LastUpdate = DateTime.Now.ToString(),
                        UTS = DateTime.Now,
                        MultipleFiles = origin.MultipleFiles,
                        BackupsLimitNumber = origin.BackupsLimitNumber,
                    };
                    var registerVal = new List<MyFilesScheduler>();
                    registerVal.Add(register);
                    establecer = validmouth(registerVal);
                    if (!establecer)
                    {
                        break;
                    }
                    else
                    {
                        // week false tells SaveData to drop the weekly fields from this
                        // single-path record.
                        await SaveData(registerVal, false, true, "¡Se guardó exitosamente!");
                    }
                }

                Close();
            }
            else
            {
                var register = _schedulerOtherFilesViewModel.MyFilesScheduler.ToList();
                establecer = validmouth(register);
                if (establecer)
                {
                    await SaveData(register, false, false, "¡Se guardó exitosamente!");
                }
            }
        }

        private async void Save_week(object sender, RoutedEventArgs e)
        {
            await Save_week();
        }

        /// <summary>
        /// Builds the readable schedule text stored as the tracking detail. A non-zero Daysmonth
        /// gives a day-of-month form. Otherwise a non-zero Hourweek gives the chosen day letters
        /// plus the time. If both are zero, the result is the placeholder text.
        /// </summary>
        private String SetStringScheduler(MyFilesScheduler registro)
        {
            TimeSpan Now;
            Now = new TimeSpan();
            TimeSpan init = new TimeSpan(0);
            var daysText = string.Empty;
            var nexttext = string.Empty;

            // The monthly value is checked first, so it wins if a record carries both kinds of
            // schedule.
            if (registro.Daysmonth != init)
            {
                // Only a zero minute is padded. 3 days 9 hours 0 minutes gives "Día 3 9:00", while
                // 3 days 9 hours 5 minutes gives "Día 3 9:5".
                var minValue = registro.Daysmonth.Minutes.ToString() == "0" ? "00" : registro.Daysmonth.Minutes.ToString();
                nexttext = string.Format("Día {0} {1}:{2}", registro.Daysmonth.Days, registro.Daysmonth.Hours, minValue);
            }
            // SCHEDULER ONLY WEEK
            else if (registro.Hourweek != init)
            {
                // Day flags are strings, and only the exact text "True" counts, so null or "False"
                // adds nothing. Every letter carries a trailing space except the last.
                if (registro.Week1 == "True")
                {
                    daysText += " L ";
                }

                if (registro.Week2 == "True")
                {
                    daysText += "MA ";
                }

                if (registro.Week3 == "True")
                {
                    daysText += "MI ";
                }

                if (registro.Week4 == "True")
                {
                    daysText += "J ";
                }

                if (registro.Week5 == "True")
                {
                    daysText += "V ";
                }

                if (registro.Week6 == "True")
                {
                    daysText += "S ";
                }

                if (registro.Week7 == "True")
                {
                    daysText += "D";
                }

                var minValue = registro.Hourweek.Minutes.ToString() == "0" ? "00" : registro.Hourweek.Minutes.ToString();
                // Example: Week1 and Week3 set with Hourweek 7:30 build " L MI ", giving "( L MI )
                // 7:30".
                nexttext = "(" + daysText + ") " + string.Format("{0}:{1}", registro.Hourweek.Hours, minValue);
            }
            else
            {
                nexttext = "Programar";
            }

            return nexttext;
        }

        /// <summary>
        /// Normalizes the first record for the chosen schedule kind. It then either shows an error,
        /// when Date is missing, or writes the list, tracks one configuration record and one event
        /// per entry, and shows a success or error alert. skipClose lets the multi-path callers
        /// keep the window open between saves; successMessage lets the erase path reuse this method
        /// with its own wording.
        /// </summary>
        private async Task SaveData(List<MyFilesScheduler> register, Boolean week, Boolean skipClose = false, string successMessage = "¡Se guardó exitosamente!")
        {
            TimeSpan init = new TimeSpan(0);

            // The dialog owner is looked up before Close runs below. The main window is the
            // fallback when no window is topmost.
            var topWindow = Application.Current.Windows
                .Cast<Window>()
                .FirstOrDefault(win => win.Topmost);

            // Only the first entry is normalized; the looped saves pass single-entry lists. Weekly
            // saves drop the monthly value, and monthly saves drop the weekly time and all seven
            // day flags, so a saved record holds one kind of schedule.
            if (week)
                register[0].Daysmonth = init;
            else
            {
                register[0].Hourweek = init;
                register[0].Week1 = null;
                register[0].Week2 = null;
                register[0].Week3 = null;
                register[0].Week4 = null;
                register[0].Week5 = null;
                register[0].Week6 = null;
                register[0].Week7 = null;
            }

            // With skipClose false, the window closes before the write, so the outcome appears in
            // a dialog owned by another window.
            if (!skipClose) Close();

            // A record without Date is not written; only the error alert is shown.
            if (register[0].Date == null)
            {
                await App.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    DialogParameters parameters = new DialogParameters();
                    parameters.Content = "Ocurrió un error al guardar.";
                    parameters.Theme = new Office2016TouchTheme();
                    parameters.Header = "Error";
                    parameters.IconTemplate = this.Resources["IconTemplate"] as DataTemplate;
                    parameters.Owner = topWindow ?? Application.Current.MainWindow;

                    RadWindow.Alert(
                        parameters
                    );
                }));
            }
            else
            {
                // The continuation runs whether the update succeeds or faults; a.Exception tells
                // the two apart. The continuation is an async lambda, so SaveData resumes once it
                // reaches its first incomplete await, and the later tracking writes and alerts may
                // finish after SaveData returns.
                await _backupRepository.UpdateAsync<MyFilesScheduler>(register)
                .ContinueWith(async a =>
                {
                    // One configuration record and one event are built per entry before the
                    // outcome is known. Their Success and comment fields are filled in by the
                    // branch that follows.
                    var backupsConfigTrackingList = new List<TrackingConfiguration>();

                    String action = "Scheduler Updating";
                    var eventPropertiesList = new List<TrackingAction>();

                    foreach (var registerItem in register)
                    {
                        // A failure while building one entry's records skips only that entry; the
                        // other entries are still tracked.
                        try
                        {
                            // The tracking record gets the scheduler entry's ID through the
                            // BaseEntity cast below. Its Detail is the readable schedule text from
                            // SetStringScheduler.
                            TrackingConfiguration configTracking = new TrackingConfiguration()
                            {
                                ProductName = "FILES",
                                TS = DateTime.Now,
                                Action = "Save schedulerDate",
                                Detail = SetStringScheduler(registerItem),
                                Alias = null,
                                Name = registerItem.PathFile
                            };

                            ((BaseEntity)configTracking).ID = registerItem.ID;

                            backupsConfigTrackingList.Add(configTracking);

                            TrackingAction eventProperties = new TrackingAction()
                            {
                                Timestamp = configTracking.TS,
                                Action = action,
                                Detail = configTracking.Detail,

                                User = _token.GetUsername(),
                                UserNameId = _token.GetUserNameId(),

                                CompanyName = configTracking.Name,
                                CompanyProduct = configTracking.ProductName,
                                CompanyAlias = configTracking.Alias
                            };

                            eventPropertiesList.Add(eventProperties);
                        }
                        catch
                        {

                        }
                    }



                    // Success path: tracking is marked successful, the success alert is queued,
                    // and the view model takes the saved record.
                    if (a.Exception == null)
                    {
                        #region Backups Tracking.
                        // Tracking errors are swallowed so they cannot block the success alert or
                        // the view model update that follow.
                        try
                        {
                            // Success is a string on the configuration record ("1" or "0") but a
                            // bool on the event.
                            foreach (var backupsConfigTracking in backupsConfigTrackingList) backupsConfigTracking.Success = "1";

                            await _backupRepository.UpdateAsync<TrackingConfiguration>(backupsConfigTrackingList);

                            foreach (var eventProperties in eventPropertiesList)
                            {
                                eventProperties.Success = true;
                                _trackingUtil.TrackEvent(eventProperties);
                            }
                        }
                        catch
                        {

                        }
                        #endregion

                        // The alert is queued on the dispatcher. Dismissing it calls OnConfirm,
                        // which closes this window.
                        await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            RadWindow.Alert(
                                new DialogParameters()
                                {
                                    Content = successMessage,
                                    Theme = new Office2016TouchTheme(),
                                    Header = "Información",
                                    Owner = topWindow ?? Application.Current.MainWindow,
                                    Closed = OnConfirm
                                }
                            );
                        }));

                        // Replaces the first view model entry with the saved record, so later
                        // erase and log actions read the normalized values.
                        _schedulerOtherFilesViewModel.MyFilesScheduler[0] = register[0];
                    }
                    else
                    {
                        #region Backups Tracking.
                        // Failure path: the same tracking records are written with Success "0" and
                        // the error comment, and events go out with Success false.
                        try
                        {
                            foreach (var backupsConfigTracking in backupsConfigTrackingList)
                            {
                                backupsConfigTracking.Success = "0";
                                backupsConfigTracking.Comment = "Ocurrió un error al guardar.";
                            }

                            await _backupRepository.UpdateAsync<TrackingConfiguration>(backupsConfigTrackingList);

                            foreach (var eventProperties in eventPropertiesList)
                            {
                                eventProperties.Success = false;
                                eventProperties.Comments = "Ocurrió un error al guardar.";
                                _trackingUtil.TrackEvent(eventProperties);
                            }
                        }
                        catch
                        {

                        }
                        #endregion

                        // The error alert uses the window's IconTemplate resource, like the
                        // missing-Date alert above.
                        await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            DialogParameters parameters = new DialogParameters();
                            parameters.Content = "Ocurrió un error al guardar.";
                            parameters.Theme = new Office2016TouchTheme();
                            parameters.Header = "Error";
                            parameters.IconTemplate = this.Resources["IconTemplate"] as DataTemplate;
                            parameters.Owner = topWindow ?? Application.Current.MainWindow;

                            RadWindow.Alert(
                                parameters
                                );
                        }));
                    }
                });
            }
            
        }

        /// <summary>
        /// Checks only the first entry. It returns true when Hourweek is non-zero and at least one
        /// of the seven day flags is exactly "True"; otherwise it shows an alert and returns false.
        /// </summary>
        public Boolean validweek(List<MyFilesScheduler> listscheduler)
        {
            TimeSpan init = new TimeSpan(0);
            // success starts true and means "no day chosen" until a set day flips it. Hourweek
            // 8:00 with all flags null fails, while Hourweek 8:00 with Week5 "True" passes.
            Boolean success = true;

            var topWindow = Application.Current.Windows
                .Cast<Window>()
                .FirstOrDefault(win => win.Topmost);

            string[] days = new string[] { listscheduler[0].Week1, listscheduler[0].Week2, listscheduler[0].Week3,
                listscheduler[0].Week4, listscheduler[0].Week5, listscheduler[0].Week6, listscheduler[0].Week7 };

            foreach (String day in days)
            {
                if (day == "True")
                {
                    success = false;
                    break;
                }
            }

            // Either missing part, a zero time or no chosen day, gives the same alert.
            if (listscheduler[0].Hourweek == init || success == true)
            {
                RadWindow.Alert(
                    new DialogParameters()
                    {
                        Content = "Ingrese mínimo un día para ejecución, hora y minuto válido.",
                        Theme = new Office2016TouchTheme(),
                        Header = "Error",
                        Owner = topWindow ?? Application.Current.MainWindow
                    }
                );
                return false;
            }
            return true;
        }

        /// <summary>
        /// Accepts the first entry when Daysmonth is non-zero. A zero TimeSpan means no day was
        /// picked and produces the alert and false.
        /// </summary>
        public Boolean validmouth(List<MyFilesScheduler> listscheduler)
        {
            var topWindow = Application.Current.Windows
                .Cast<Window>()
                .FirstOrDefault(win => win.Topmost);

            TimeSpan init = new TimeSpan(0);
            if (listscheduler[0].Daysmonth == init)
            {
                RadWindow.Alert(
                    new DialogParameters()
                    {
                        Content = "Ingrese una fecha válida.",
                        Theme = new Office2016TouchTheme(),
                        Header = "Error",
                        Owner = topWindow ?? Application.Current.MainWindow
                    }
                );
                return false;
            }
            return true;
        }

        private async void Save_month(object sender, RoutedEventArgs e)
        {
            await Save_month();
        }

        /// <summary>
        /// StartService runs on a pool thread so the busy indicator can show. After logging, the
        /// error is shown with a readable message.
        /// </summary>
        private async void Start_service(object sender, RoutedEventArgs e)
        {
            try
            {
                LoaderBehaivor(true, "En proceso...");
                await Task.Run(() =>
                {
                    QuabeTix.Backup.Core.Utils.ExtensionClass.StartService("ServRespaldosNubeCalOF");
                });
                LoaderBehaivor(false, "Terminado");
                // Re-reads the status so the buttons and labels show the new service state.
                await Status_service();
            }
            catch (Exception ex)
            {
                LoaderBehaivor(false, "Terminado");
                await _trackingUtil.WriteAsync(new Tracking(TrackingType.Error, ex.Message, ex.ToString()));
                RadWindow.Alert(new DialogParameters()
                {
                    Content = "Error al iniciar el servicio",
                    Theme = new Office2016TouchTheme(),
                    Header = "Error",
                    Owner = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost) ?? Application.Current.MainWindow
                });
            }
        }

        /// <summary>
        /// Mirrors Start_service. The busy indicator is always cleared, and the error is logged
        /// before it is shown.
        /// </summary>
        private async void Stop_service(object sender, RoutedEventArgs e)
        {
            try
            {

                LoaderBehaivor(true, "En proceso...");
                await Task.Run(() =>
                {
                    QuabeTix.Backup.Core.Utils.ExtensionClass.StopService("ServRespaldosNubeCalOF");
                });
                LoaderBehaivor(false, "Terminado");
                // As after starting, refreshes the buttons and labels from the new state.
                await Status_service();
            }
            catch (Exception ex)
            {
                LoaderBehaivor(false, "Terminado");
                await _trackingUtil.WriteAsync(new Tracking(TrackingType.Error, ex.Message, ex.ToString()));
                RadWindow.Alert(new DialogParameters()
                {
                    Content = "Error al detener el servicio",
                    Theme = new Office2016TouchTheme(),
                    Header = "Error",
                    Owner = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost) ?? Application.Current.MainWindow
                });
            }
        }

        private async void Status_service(object sender, RoutedEventArgs e)
        {
            await Status_service();
        }

        /// <summary>
        /// Sets the start and stop buttons, the status colour and both next-run labels from the
        /// named service's state. The two labels always receive the same text.
        /// </summary>
        private async Task Status_service()
        {
            try
            {
                // Looks the service up among the installed services by name. If it is absent, the
                // window treats it like a stopped service, though StatusServ's text is left
                // unchanged.
                ServiceController sc = ServiceController.GetServices()
               .FirstOrDefault(s => s.ServiceName == "ServRespaldosNubeCalOF");

                if (sc == null)
                {
                    BtnStop.IsEnabled = false;
                    BtnStart.IsEnabled = true;
                    StatusServ.Foreground = System.Windows.Media.Brushes.Red;
                    schedulerNext.Foreground = System.Windows.Media.Brushes.Red;
                    schedulerNextM.Foreground = System.Windows.Media.Brushes.Red;
                    schedulerNext.Text = "Detenido";
                    schedulerNextM.Text = "Detenido";
                }
                else
                {
                    // Both buttons start enabled and black. Any status text other than the two
                    // matched below keeps that state and leaves the next-run labels as they were.
                    StatusServ.Text = ExtensionClass.StatusService("ServRespaldosNubeCalOF");
                    BtnStop.IsEnabled = true;
                    BtnStart.IsEnabled = true;
                    StatusServ.Foreground = System.Windows.Media.Brushes.Black;
                    schedulerNext.Foreground = System.Windows.Media.Brushes.Black;
                    schedulerNextM.Foreground = System.Windows.Media.Brushes.Black;
                    if (StatusServ.Text.Equals("Detenido"))
                    {
                        BtnStop.IsEnabled = false;
                        BtnStart.IsEnabled = true;
                        StatusServ.Foreground = System.Windows.Media.Brushes.Red;
                        schedulerNext.Foreground = System.Windows.Media.Brushes.Red;
                        schedulerNextM.Foreground = System.Windows.Media.Brushes.Red;
                        schedulerNext.Text = "Detenido";
                        schedulerNextM.Text = "Detenido";
                    }
                    else if (StatusServ.Text.Equals("En ejecución"))
                    {
                        BtnStop.IsEnabled = true;
                        BtnStart.IsEnabled = false;
                        // A running service with no schedulerexecute entry shows as stopped and
                        // leaves both buttons disabled. Otherwise both labels show the first
                        // entry's nexts text.
                        if (_schedulerOtherFilesViewModel.schedulerexecute.Count() != 0)
                        {
                            schedulerNext.Text = _schedulerOtherFilesViewModel.schedulerexecute[0].nexts;
                            schedulerNextM.Text = _schedulerOtherFilesViewModel.schedulerexecute[0].nexts;
                        }
                        else
                        {
                            BtnStop.IsEnabled = false;
                            StatusServ.Foreground = System.Windows.Media.Brushes.Red;
                            schedulerNext.Foreground = System.Windows.Media.Brushes.Red;
                            schedulerNextM.Foreground = System.Windows.Media.Brushes.Red;
                            schedulerNext.Text = "Detenido";
                            schedulerNextM.Text = "Detenido";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged; the controls keep whatever state they had.
                string action = "Exception ExecuteCommand";
                await _trackingUtil.WriteAsync(new Tracking(TrackingType.Error, action, ex.ToString()));
            }
        }

        /// <summary>
        /// Closed handler of the confirmation dialog; only an accepted dialog (DialogResult true)
        /// erases. Entries are marked by prefixing "--borrado-- " to their Comment instead of being
        /// deleted, and the log listings skip marked entries.
        /// </summary>
        private async void Erase_Log(object sender, WindowClosedEventArgs e)
        {
            if (e.DialogResult == true)
            {
                var topWindow = Application.Current.Windows
                .Cast<Window>()
                .FirstOrDefault(win => win.Topmost);
                var path = _schedulerOtherFilesViewModel.MyFilesScheduler.ToList();
                var pathfile = path[0].PathFile;
                // This query takes every entry for the path from the main view model, including
                // entries already marked, which receive the prefix again.
                var bitacorass = _mainWindowViewModel.BitacoraSchedulerOtherFiles.Where(q => q.PathFile == pathfile).ToList();
                foreach (var bults in bitacorass)
                {
                    bults.Comment = "--borrado-- " + bults.Comment;
                }
                await _backupRepository.UpdateAsync<BitacoraSchedulerOtherFiles>(bitacorass);
                // The log reload starts before the alert is queued and is awaited afterwards, so
                // the two proceed together.
                var eraseResponse = Update_Log();
                await App.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    RadWindow.Alert(
                        new DialogParameters()
                        {
                            Content = "Bitácora borrada para el archivo " + pathfile,
                            Theme = new Office2016TouchTheme(),
                            Header = "Calendarizador",
                            Owner = topWindow ?? Application.Current.MainWindow
                        }
                    );
                }));
                await eraseResponse;
            }
        }

        /// <summary>
        /// Refreshes the main view model's log first, so the count uses current data. It then
        /// counts unmarked entries for the first scheduler entry's path. With none it shows an
        /// information alert; otherwise it shows a Sí/Cancelar confirmation whose Closed handler is
        /// the Erase_Log overload above.
        /// </summary>
        private async Task Erase_log_pre()
        {

            var topWindow = Application.Current.Windows
                .Cast<Window>()
                .FirstOrDefault(win => win.Topmost);
            var path = _schedulerOtherFilesViewModel.MyFilesScheduler.ToList();

            var pathfile = path[0].PathFile;
            var bitacora = new List<BitacoraSchedulerOtherFiles>();
            await _mainWindowViewModel.RefreshBitacoraSchedulersOtherFiles();
            bitacora = _mainWindowViewModel.BitacoraSchedulerOtherFiles.Where(q => q.PathFile == pathfile && !q.Comment.Contains("--borrado--")).ToList();

            if (bitacora.Count() == 0)
            {
                await App.Current.Dispatcher.BeginInvoke(new Action(() =>
                {

                    RadWindow.Alert(
                        new DialogParameters()
                        {
                            Content = "No tiene registros.",
                            Theme = new Office2016TouchTheme(),
                            Header = "Calendarizador",
                            Owner = topWindow ?? Application.Current.MainWindow
                        }
                    );
                }));
            }
            else
            {
                RadWindow.Confirm(new DialogParameters()
                {
                    Content = "¿Deseas borrar la bitácora del archivo " + pathfile + "?",
                    Theme = new Office2016TouchTheme(),
                    Closed = Erase_Log,
                    Header = "Información",
                    OkButtonContent = "Sí",
                    CancelButtonContent = "Cancelar",
                    Owner = topWindow ?? Application.Current.MainWindow
                });
            }
        }


        /// <summary>
        /// Clears refreshParent before the erase confirmation is shown.
        /// </summary>
        private async void Erase_Log(object sender, RoutedEventArgs e)
        {
            setRefresh(false);
            await Erase_log_pre();
        }

        /// <summary>
        /// Clears the schedule rather than deleting the record: both TimeSpans become zero and all
        /// day flags null, and the result is sent through SaveData as a weekly save. With selected
        /// paths, each path gets its own cleared record saved without closing, and the window
        /// closes once after the loop.
        /// </summary>
        private async Task Erase_week()
        {

            TimeSpan init = new TimeSpan(0);
            var topWindow = Application.Current.Windows
                .Cast<Window>()
                .FirstOrDefault(win => win.Topmost);
            var register = _schedulerOtherFilesViewModel.MyFilesScheduler.ToList();
            if (_schedulerOtherFilesViewModel.PathsFiles.Count() > 0)
            {
                register = _schedulerOtherFilesViewModel.PathsFiles.ToList();
                foreach (var origin in _schedulerOtherFilesViewModel.PathsFiles)
                {
                    var schedule = _schedulerOtherFilesViewModel.MyFilesScheduler.LastOrDefault();
                    var resgistro = new MyFilesScheduler
                    {
                        ID = origin.ID,
                        CountFilesInside = origin.CountFilesInside,
                        PathFile = origin.PathFile,
                        Hourweek = init,
                        Daysmonth = init,
                        Week1 = null,
                        Week2 = null,
                        Week3 = null,
                        Week4 = null,
                        Week5 = null,
                        Week6 = null,
                        Week7 = null,
                        Date = origin.Date,
                        Respaldo = origin.Respaldo,
                        MultipleFiles = origin.MultipleFiles,
                        BackupsLimitNumber = origin.BackupsLimitNumber,
                        LastUpdate = DateTime.Now.ToString(),
                        UTS = DateTime.Now,
                    };
                    var registerVal = new List<MyFilesScheduler>();
                    registerVal.Add(resgistro);
                    await SaveData(registerVal, true, true, "Se borró la configuración correctamente.");
                }
                Close();

                
            }
            else if ((register[0].Hourweek == init) && (register[0].Daysmonth == init))
            {
                await App.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    RadWindow.Alert(
                        new DialogParameters()
                        {
                            Content = "No tiene configuración.",
                            Theme = new Office2016TouchTheme(),
                            Header = "Calendarizador",
                            Owner = topWindow ?? Application.Current.MainWindow,
                            Closed = OnConfirm
                        }
                    );
                }));
            }
            else
            {
                // Zeroing both values makes SetStringScheduler record the placeholder text as the
                // tracking detail for this save.
                register[0].Hourweek = init;
                register[0].Daysmonth = init;
                register[0].Week1 = null;
                register[0].Week2 = null;
                register[0].Week3 = null;
                register[0].Week4 = null;
                register[0].Week5 = null;
                register[0].Week6 = null;
                register[0].Week7 = null;
                await SaveData(register, true, false, "Se borró la configuración correctamente.");
            }
            
        }

        private async void Erase_week(object sender, RoutedEventArgs e)
        {
            await Erase_week();
        }

        /// <summary>
        /// Shared Closed handler for the save success alert and the "no configuration" alert.
        /// </summary>
        private async void OnConfirm(object sender, WindowClosedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Lets the window's caller read the flag after the window closes.
        /// </summary>
        public Boolean getRefresh
        {
            get { return refreshParent; }
        }

        public void setRefresh(Boolean rp)
        {
            refreshParent = rp;
        }

        /// <summary>
        /// Shows or hides the busy overlay with its message. It touches a control, so the service
        /// handlers call it on the UI thread before and after their Task.Run.
        /// </summary>
        private void LoaderBehaivor(bool showIt, string message, bool refreshModel = true)
        {
            try
            {
                radBusyIndicator.BusyContent = message;
                radBusyIndicator.IsBusy = showIt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private async void Erase_Log_refresh(object sender, RoutedEventArgs e)
        {
            await Update_Log();
        }

        /// <summary>
        /// Rebuilds the view model's bitacora list. It clears the list first, loads every entry,
        /// keeps those whose PathFile equals the first scheduler entry's path and whose Comment
        /// lacks the erase marker, and orders them newest first. If loading, filtering or parsing
        /// throws, the list stays empty and the exception reaches the caller.
        /// </summary>
        private async Task Update_Log()
        {
            _schedulerOtherFilesViewModel.bitacora.Clear();
            var bitacorita = new List<BitacoraSchedulerOtherFiles>();
            try
            {
                var BitacoraData = await _backupRepository.GetAllAsync<BitacoraSchedulerOtherFiles>();
                bitacorita = BitacoraData;
                // Ordering parses each Date string with Convert.ToDateTime, so a Date that does
                // not parse makes the whole reload throw.
                bitacorita = bitacorita.Where(x => x.PathFile.Equals(_schedulerOtherFilesViewModel.MyFilesScheduler[0].PathFile) && !x.Comment.Contains("--borrado--")).OrderByDescending(o => Convert.ToDateTime(o.Date)).ToList();
                _schedulerOtherFilesViewModel.bitacora.AddRange(bitacorita);
            }
            catch (Exception ex)
            {

                throw ex;
            }

        }
    }
}
