/*
 * Lets the user set, clear and validate a weekly or monthly backup schedule for one company
 * record, start, stop and check the status of a background service, and mark that company's log
 * entries as deleted. The editable records come from the scheduler view model, and related rows
 * are looked up in the main window view model's collections. Every save goes through SaveData,
 * which writes the records and tracking events through the repository and then shows a result
 * dialog. When another product sharing the record's GUID already has a schedule, Quizsave stores a
 * copy of the records and asks for confirmation. SaveAndReplaceConfig then resets the related rows
 * and saves the stored copy. Dialogs whose Closed callback is OnConfirm close this window, so most
 * completed actions end the window.
 */
using QuabeTix.Backup.App.Interface;
using QuabeTix.Backup.Core;
using QuabeTix.Backup.Schema;
using QuabeTix.Backup.Core.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Controls;
using System.Windows;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Markup;

namespace QuabeTix.Backup.App
{
    /// <summary>
    /// Interaction logic for SchedulerDetails.
    /// </summary>
    public partial class SchedulerDetails : Window
    {
        /// <summary>
        /// Flag read through getRefresh and written by setRefresh; the refresh-variant button
        /// handlers set it true only when neither update checkbox is checked, and every other
        /// handler sets it false.
        /// </summary>
        private bool refreshParent;
        private ISchedulerViewModel _schedulerViewModel;
        private IRepository _backupRepository;
        private IMainWindowViewModel _mainWindowViewModel;
        private ITrackingUtil _trackingUtil;
        private IToken _token;
        /// <summary>
        /// Copies of the records to save, made by Quizsave and kept until the confirmation dialog's
        /// callback SaveAndReplaceConfig saves them; it is null until Quizsave has run.
        /// </summary>
        private List<SchedulerDate> _registerQuizsave;
        /// <summary>
        /// Mode kept with _registerQuizsave: true saves as weekly, false as monthly, and it is
        /// passed unchanged to SaveData after confirmation.
        /// </summary>
        private bool _weekQuizsave;

        /// <summary>
        /// Constructor de la ventana
        /// </summary>
        /// <param name="schedulerViewModel">Interfaz</param>
        /// <param name="backupRepository">Interfaz</param>
        /// <param name="mainWindowViewModel">Interfaz</param>
        public SchedulerDetails(ISchedulerViewModel schedulerViewModel, IRepository backupRepository, IMainWindowViewModel mainWindowViewModel, ITrackingUtil trackingUtil, IToken token)
        {
            InitializeComponent();

            this._schedulerViewModel = schedulerViewModel;
            this._backupRepository = backupRepository;
            this._mainWindowViewModel = mainWindowViewModel;
            this._trackingUtil = trackingUtil;
            this._token = token;

            // Binding the window to the scheduler view model lets the XAML controls edit the same
            // SchedulerDate objects that the save methods later read from schedulerDates.
            this.DataContext = _schedulerViewModel;

            // The first picker shows hours and minutes for the weekly time, and the second shows
            // days, hours and minutes for the monthly value, which matches the daysmonth fields
            // SetStringDate reads.
            radTimeSpanPicker1.TimeSpanWatermarkContent = "Elije la hora";
            radTimeSpanPicker1.StringFormat = "hh':'mm";
            RadTimeSpanPicker.TimeSpanWatermarkContent = "Elije fecha";
            RadTimeSpanPicker.StringFormat = "dd':'hh':'mm";
            // Fills the status text and button states once on opening; the returned task is not
            // awaited, and a failure inside it is caught and logged there.
            Status_service();
        }

        /// <summary>
        /// Save week at week press
        /// </summary>
        private async void Save_week(object sender, RoutedEventArgs e)
        {
            // The plain weekly save button never asks the parent to refresh.
            setRefresh(false);
            await Save_week();
        }

        /// <summary>
        ///  Save week at check weekly press
        /// </summary>
        private async void Save_week_refresh(object sender, RoutedEventArgs e)
        {
            // The topmost window, if any, becomes the owner of the error dialog, with the main
            // window as fallback; it is looked up before the save so the catch block can use it.
            Window topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost == true);
            try
            {
                // For example, with both checkboxes unchecked the refresh flag becomes true; with
                // either one checked it is false.
                if (updateWindow.IsChecked == true || updateWindowMonth.IsChecked == true)
                {
                    setRefresh(false);
                }
                else
                {
                    setRefresh(true);
                }

                await Save_week();
            }
            catch (Exception)
            {
                // Any exception from Save_week, such as an empty list or no matching row making an
                // index throw, ends here and is reported through a generic error dialog on the UI
                // dispatcher.
                await Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                    var dialogParameters = new DialogParameters();
                    dialogParameters.Content = $"Ocurrió un error al guardar. Por favor intenta de nuevo.";
                    dialogParameters.Theme = new Office2016TouchTheme();
                    dialogParameters.Header = "Error";
                    dialogParameters.IconTemplate = Resources["IconTemplate"] as DataTemplate;
                    dialogParameters.Owner = topWindow ?? Application.Current.MainWindow;
                    RadWindow.Alert(dialogParameters);
                }));
            }

        }

        /// <summary>
        /// Builds the text shown for a schedule from the first record only. A monthly value wins
        /// over a weekly one, and "Programar" comes back exactly when both time spans are zero.
        /// When herencia is true, a marker is added to non-empty text.
        /// </summary>
        private string SetStringDate(List<SchedulerDate> scheduler, bool herencia)
        {
            string resultado = "";
            // A non-zero daysmonth is formatted as day, hour and minute, and the weekly fields are
            // then ignored.
            if (scheduler[0].daysmonth != new TimeSpan(0))
            {
                // Only a zero minute is padded: 15 days 8:00 gives "Día 15 8:00", but 15 days 8:05
                // gives "Día 15 8:5".
                string minutes = scheduler[0].daysmonth.Minutes.ToString() == "0" ? "00" : scheduler[0].daysmonth.Minutes.ToString();
                resultado = $"Día {scheduler[0].daysmonth.Days} {scheduler[0].daysmonth.Hours}:{minutes}";
            }
            else if (scheduler[0].hourweek != new TimeSpan(0))
            {
                // The seven flags are compared with the exact string "True" in order from week1 to
                // week7, and each set flag appends its abbreviation.
                string days = "";
                if (scheduler[0].week1 == "True") { days += " L "; }
                if (scheduler[0].week2 == "True") { days += "MA "; }
                if (scheduler[0].week3 == "True") { days += "MI "; }
                if (scheduler[0].week4 == "True") { days += "J "; }
                if (scheduler[0].week5 == "True") { days += "V "; }
                if (scheduler[0].week6 == "True") { days += "S "; }
                if (scheduler[0].week7 == "True") { days += "D"; }

                string minutes = scheduler[0].hourweek.Minutes.ToString() == "0" ? "00" : scheduler[0].hourweek.Minutes.ToString();
                // Example: week1 and week3 set with hourweek 7:30 gives days " L MI ", so the text
                // is "( L MI ) 7:30". This branch is never empty, even when no day is set.
                resultado = $"({days}) " + string.Format("{0}:{1}", scheduler[0].hourweek.Hours, minutes);
            }

            if (herencia && resultado != "")
            {
                resultado += " - Herencia";
            }
            // Both branches above produce text whenever either span is non-zero, so this condition
            // holds only when both are zero.
            if (resultado == "" && scheduler[0].daysmonth == new TimeSpan(0) && scheduler[0].hourweek == new TimeSpan(0))
            {
                return "Programar";
            }
            return resultado;
        }

        /// <summary>
        /// Guardado de registros
        /// </summary>
        /// <param name="register">lista con registros a guardar</param>
        /// <param name="week">si es por semana o por mes</param>
        /// <param name="successMessage">mensaje al guardar éxito</param>
        private async Task SaveData(List<SchedulerDate> register, bool week, string successMessage = null)
        {
            // Saves a schedule for every record in register using the first record's values. In
            // weekly mode the monthly span is cleared; otherwise the weekly span and day flags are
            // cleared. The records are written, and a tracking entry per record is then stored and
            // sent, marked as success or failure depending on the write. A dialog follows, and on
            // success it closes the window. register must contain at least one element.
            TimeSpan valuezero = new TimeSpan(0);
            Window topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost == true);
            // Clearing the other mode's fields keeps a record from holding both a weekly and a
            // monthly schedule, which SetStringDate would otherwise show as monthly.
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
            // The timestamp is set on the first record, and the loop below copies it to all
            // others, so every record in the batch carries the same UTS.
            register[0].UTS = DateTime.Now;

            // Records after the first receive the first record's schedule fields and timestamp, so
            // one edit applies to the whole list. Index 0 is skipped because it is the source.
            for (int register_count = register.Count(), reg = 0; reg < register_count; reg++)
            {
                if (reg > 0)
                {
                    register[reg].daysmonth = register[0].daysmonth;
                    register[reg].hourweek = register[0].hourweek;
                    register[reg].week1 = register[0].week1;
                    register[reg].week2 = register[0].week2;
                    register[reg].week3 = register[0].week3;
                    register[reg].week4 = register[0].week4;
                    register[reg].week5 = register[0].week5;
                    register[reg].week6 = register[0].week6;
                    register[reg].week7 = register[0].week7;
                    register[reg].UTS = register[0].UTS;
                }
            }
            // The continuation runs once the repository update has finished, whether it succeeded
            // or threw; a.Exception tells the two cases apart.
            await this._backupRepository.UpdateAsync(register)
                .ContinueWith(async (a) =>
                {
                    List<TrackingConfiguration> eventsList = new List<TrackingConfiguration>();
                    string action = "Scheduler Updating";
                    List<TrackingAction> eventProperties = new List<TrackingAction>();

                    // Builds one TrackingConfiguration for storage and one TrackingAction for the
                    // tracking utility per record, before the outcome is known; the Success fields
                    // are filled in afterwards.
                    foreach (var registervalue in register)
                    {
                        // A record whose tracking data cannot be built is skipped silently, and
                        // the rest of the batch is still tracked.
                        try
                        {
                            List<SchedulerDate> registro=new List<SchedulerDate>();
                            registro.Add(registervalue);
                            // SetStringDate receives a one-element list because it only reads
                            // index 0; herencia is false, so the detail never carries the marker.
                            TrackingConfiguration BackupConfigurationRegister = new TrackingConfiguration()
                            {
                                ID = registervalue.GUID,
                                Alias = registervalue.Alias,
                                Name = registervalue.Name,
                                TS = DateTime.Now,
                                Action = "Save schedulerDate",
                                Detail = SetStringDate(registro,false),
                                ProductName = registervalue.ProductName
                            };
                            eventsList.Add(BackupConfigurationRegister);

                            // The user name and ID come from the token, and the company fields are
                            // copied from the configuration entry so both records describe the
                            // same save.
                            var trackAction = new TrackingAction()
                            {
                                Timestamp = BackupConfigurationRegister.TS,
                                Action = action,
                                Detail = BackupConfigurationRegister.Detail,
                                User = this._token.GetUsername(),
                                UserNameId = this._token.GetUserNameId(),
                                CompanyName = BackupConfigurationRegister.Name,
                                CompanyProduct = BackupConfigurationRegister.ProductName,
                                CompanyAlias = BackupConfigurationRegister.Alias

                            };
                            eventProperties.Add(trackAction);
                        }
                        catch
                        {

                        }
                    }
                    // On success, the stored events get Success "1" and the sent actions get true.
                    // Failures while storing or sending tracking are swallowed, so the success
                    // dialog still appears.
                    if (a.Exception == null)
                    {
                        try
                        {
                            foreach (var evento in eventsList)
                            {
                                evento.Success = "1";
                            }
                            await this._backupRepository.UpdateAsync(eventsList);
                            foreach (var eventProps in eventProperties)
                            {
                                eventProps.Success = true;
                                this._trackingUtil.TrackEvent(eventProps);
                            }
                        }
                        catch { }

                        // Callers such as Erase_week pass their own text; without it the default
                        // success message is shown.
                        if (String.IsNullOrEmpty(successMessage))
                        {
                            successMessage = "¡Se guardó exitosamente!";
                        }
                        // Telerik dialogs must be created on the UI thread, so the alert goes
                        // through the dispatcher; its Closed callback OnConfirm closes this window
                        // after the user dismisses it.
                        await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            RadWindow.Alert(new DialogParameters()
                            {
                                Content = $"{successMessage}",
                                Theme = new Office2016TouchTheme(),
                                Header = "Información",
                                Owner = topWindow ?? Application.Current.MainWindow,
                                Closed = OnConfirm,
                            });

                        }));
                    }
                    else
                    {
                        // On failure, the events are stored with Success "0" and an error comment
                        // before the error dialog is shown; this dialog has no Closed callback, so
                        // the window stays open for a retry.
                        try
                        {
                            foreach (var evento in eventsList)
                            {
                                evento.Success = "0";
                                evento.Comment = "Ocurrió un error al guardar.";
                            }
                            await this._backupRepository.UpdateAsync(eventsList);
                            foreach (var eventProps in eventProperties)
                            {
                                eventProps.Success = false;
                                eventProps.Comments = "Ocurrió un error al guardar.";
                                this._trackingUtil.TrackEvent(eventProps);
                            }
                        }
                        catch { }

                        await Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                            var dialogParameters = new DialogParameters();
                            dialogParameters.Content = $"Ocurrió un error al guardar.  Por favor intenta de nuevo.";
                            dialogParameters.Theme = new Office2016TouchTheme();
                            dialogParameters.Header = "Error";
                            dialogParameters.IconTemplate = Resources["IconTemplate"] as DataTemplate;
                            dialogParameters.Owner = topWindow ?? Application.Current.MainWindow;
                            RadWindow.Alert(dialogParameters);
                        }));
                    }

                });
        }

        /// <summary>
        /// Elimina la configuración
        /// </summary>
        /// <param name="register">lista con registros a eliminar</param>
        private async Task ResetRow(List<SchedulerDate> register)
        {
            // Clears the schedule of every given record, both spans and all day flags, then writes
            // them in one repository update. It is used to remove a related product's schedule
            // before the confirmed one is saved.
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
                // lastupdate receives the local time as a culture-formatted string, while UTS
                // receives the DateTime value.
                p.lastupdate = DateTime.Now.ToString();
                p.UTS = DateTime.Now;
            });

            // An empty list reaches the repository unchanged; callers check Count before calling
            // in some cases but not all.
            await this._backupRepository.UpdateAsync(register);
        }

        /// <summary>
        /// Accion que ejecuta si se quiere establecer la herencia
        /// </summary>
        private async void SaveAndReplaceConfig(object sender, WindowClosedEventArgs e)
        {
            // Closed callback of the confirmation dialog raised by Quizsave. Nothing happens
            // unless the user confirms. It then finds the edited record in the main grid again,
            // resets schedules on rows linked by GUID as the product requires, saves the copy
            // stored by Quizsave, and closes the window.
            Window topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost == true);
            var result = e.DialogResult;
            if (result == true)
            {
                // Only index 0 of this copy is used, as the key for finding the same record in the
                // main window's list.
                var listscheduler = new List<SchedulerDate>(this._schedulerViewModel.schedulerDates);
                var schedulerDates = new List<SchedulerDate>();

                schedulerDates = this._mainWindowViewModel.SchedulerDates.ToList();

                //consultamos producto existente para la base de datos
                var querygeneral = schedulerDates.Where(x => x.Name== listscheduler[0].Name && x.Alias == listscheduler[0].Alias && x.DirectoryBase == listscheduler[0].DirectoryBase && listscheduler[0].ProductName.Equals(x.ProductName)).ToList();
                // querygeneral is the matching row found by name, alias, directory and product
                // name; the branches below each test its product name, and a product matching none
                // of them leaves the window open with nothing saved.
                if (querygeneral[0].ProductName == "BriteVex® Factura Electrónica")
                {
                    await SaveData(this._registerQuizsave, this._weekQuizsave);
                    this.Close();
                }
                if (querygeneral[0].ProductName == "BriteVex® AdminPAQ")
                {
                    var schedulerconta = new List<SchedulerDate>();
                    schedulerconta = schedulerDates.Where(x => x.Alias == querygeneral[0].Alias && x.ProductName == "BriteVex® Contabilidad / Bancos").ToList();

                    if (schedulerconta.Count() > 0)
                    {
                        await ResetRow(schedulerconta);
                    }
                    if (schedulerconta.Count() > 0 && schedulerconta[0].GUID.ToString() != "00000000-0000-0000-0000-000000000000")
                    {
                        //si el padre es mediano o grande
                        var relacionadosguid = new List<SchedulerDate>();
                        relacionadosguid = schedulerDates.Where(x => x.GUID == schedulerconta[0].GUID).ToList();
                        await ResetRow(relacionadosguid);
                    }

                    // Saves the copy taken before the dialog opened, not the live view model
                    // records, with the mode that was chosen at that time.
                    await SaveData(this._registerQuizsave, this._weekQuizsave);
                    this.Close();

                }
                // Here every row sharing the record's own GUID is reset, which includes the record
                // itself, before the stored copy is written with the new schedule.
                if (querygeneral[0].ProductName == "BriteVex® Contabilidad / Bancos")
                {
                    var schedulerconta = new List<SchedulerDate>();

                    if (querygeneral[0].GUID.ToString() != "00000000-0000-0000-0000-000000000000")
                    {
                        //si el padre es mediano o grande
                        var relacionadosguid = new List<SchedulerDate>();
                        relacionadosguid = schedulerDates.Where(x => x.GUID == querygeneral[0].GUID).ToList();
                        await ResetRow(relacionadosguid);
                    }

                    await SaveData(this._registerQuizsave, this._weekQuizsave);
                    this.Close();

                }
                //comercial / nominas / portal
                if (querygeneral[0].ProductName == "BriteVex® Comercial Premium" || querygeneral[0].ProductName == "BriteVex® Nóminas")
                {
                    // For these two products, all rows sharing the record's GUID are reset without
                    // the GUID check used in the branch above, then the stored copy is saved.
                    var relacionadosguid = new List<SchedulerDate>();
                    relacionadosguid = schedulerDates.Where(x => x.GUID == querygeneral[0].GUID).ToList();
                    await ResetRow(relacionadosguid);

                    await SaveData(this._registerQuizsave, this._weekQuizsave);
                    this.Close();

                }
            }
        }

        /// <summary>
        /// Crea una copia y lo guarda para guardar todas las configuraciones
        /// </summary>
        /// <param name="register">lista con los registros a guardar</param>
        /// <param name="productpadre">Producto padre</param>
        /// <param name="week">si es por mes o por semana</param>
        private void Quizsave(List<SchedulerDate> register, string productpadre, bool week)
        {
            // Stores a copy of each record made with clone() and the chosen mode, so
            // SaveAndReplaceConfig can save them after the asynchronous confirmation dialog. The
            // fields are overwritten on every call.
            this._registerQuizsave = new List<SchedulerDate>();
            foreach (var registervalue in register)
            {
                this._registerQuizsave.Add(registervalue.clone());
            }
            this._weekQuizsave = week;

            // productpadre names the related product that already has a schedule. When it differs
            // from this record's product, the user is asked to confirm that the configuration will
            // apply to the whole set.
            if (register[0].ProductName != productpadre)
            {
                Window topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost == true);
                DialogParameters parameters = new DialogParameters();
                parameters.Content = "Tienes interfaz establecida de " + productpadre + "." + Environment.NewLine + "Se establecerá esta configuración para toda la interfaz.";

                // The save happens only in SaveAndReplaceConfig, after the user answers the
                // dialog; Quizsave itself returns immediately.
                parameters.Closed = SaveAndReplaceConfig;
                parameters.Theme = new Office2016TouchTheme();
                parameters.Header = "Confirmación";
                parameters.Owner = topWindow ?? Application.Current.MainWindow;

                RadWindow.Confirm(parameters);
            }
            else
            {
                // If the product names match, the save runs synchronously by blocking on the task
                // instead of asking for confirmation.
                SaveData(register, week).Wait();
            }
        }

        /// <summary>
        /// Validates the weekly schedule on the first record. It returns false and shows an error
        /// alert when hourweek is zero or no day flag equals "True". Example: hourweek 9:00 with
        /// only week5 "True" passes.
        /// </summary>
        public bool validweek(List<SchedulerDate> listscheduler)
        {
            TimeSpan valuezero = new TimeSpan(0);
            bool valormensajeday = true;
            Window topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost == true);

            // The flags are strings, so null or any text other than "True" counts as an unchecked
            // day.
            string[] days = { listscheduler[0].week1, listscheduler[0].week2, listscheduler[0].week3, listscheduler[0].week4, listscheduler[0].week5, listscheduler[0].week6, listscheduler[0].week7 };
            foreach (var item in days)
            {
                if (item == "True")
                {
                    valormensajeday = false;
                    break;
                }
            }

            // valormensajeday stays true only if the loop found no set day.
            if (listscheduler[0].hourweek == valuezero || valormensajeday)
            {
                RadWindow.Alert(new DialogParameters()
                {
                    Content = $"Ingrese mínimo un día para ejecución, hora y minuto válido.",
                    Theme = new Office2016TouchTheme(),
                    Header = "Error",
                    Owner = topWindow ?? Application.Current.MainWindow,
                });

                return false;
            }
            return true;
        }

        /// <summary>
        /// Validates the monthly schedule: a zero daysmonth shows an error alert and returns false;
        /// any other span passes.
        /// </summary>
        public bool validmouth(List<SchedulerDate> listscheduler)
        {
            Window topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost == true);
            if (listscheduler[0].daysmonth == new TimeSpan(0))
            {
                RadWindow.Alert(new DialogParameters()
                {
                    Content = $"Ingrese una fecha válida.",
                    Theme = new Office2016TouchTheme(),
                    Header = "Error",
                    Owner = topWindow ?? Application.Current.MainWindow,
                });

                return false;
            }
            return true;
        }

        /// <summary>
        /// Weekly save. It validates the first edited record, copies the name into an empty alias,
        /// finds the same record in the main list, and then branches on its product name. Some
        /// products save directly. Others first check whether a row sharing the GUID under another
        /// product already has a schedule; if so they ask via Quizsave, and otherwise they save.
        /// </summary>
        private async Task Save_week()
        {
            TimeSpan valuezero = new TimeSpan(0);
            bool validweekreturn = true;
            bool comnompadre = false;
            var listscheduler = new List<SchedulerDate>(this._schedulerViewModel.schedulerDates);
            // Validation runs and may show its alert before the product lookup, but its result
            // only guards the saves below.
            validweekreturn = validweek(listscheduler);

            //si no se ingreso Alias, guarda el nombre en apodo
            string Alias = listscheduler[0].Alias;
            var schedulerDates = new List<SchedulerDate>();

            schedulerDates = this._mainWindowViewModel.SchedulerDates.ToList();
            // Alias is filled before the lookup, so an empty alias matches rows stored with the
            // name as alias.
            if (listscheduler[0].Alias == "") { listscheduler[0].Alias = listscheduler[0].Name; }


            //consultamos producto existente para la base de datos
            var querygeneral = schedulerDates.Where(x => x.Name == listscheduler[0].Name && x.Alias == listscheduler[0].Alias && x.DirectoryBase== listscheduler[0].DirectoryBase && listscheduler[0].ProductName.Equals(x.ProductName) ).ToList();

            //Si es BD Generales
            if (querygeneral[0].ProductName == "BriteVex® BD Generales")
            {
                // For the first three product branches, a valid weekly schedule is saved directly
                // with no check on related rows.
                if (validweekreturn)
                {
                    await SaveData(listscheduler, true);
                }
            }
            //Si es factura electrónica
            if (querygeneral[0].ProductName == "BriteVex® Factura Electrónica")
            {
                if (validweekreturn)
                {
                    await SaveData(listscheduler, true);
                }
            }
            //Si es admin paq
            if (querygeneral[0].ProductName == "BriteVex® AdminPAQ")
            {
                if (validweekreturn)
                {
                    await SaveData(listscheduler, true);
                }
            }

            //Si es contabilidad
            if (querygeneral[0].ProductName == "BriteVex® Contabilidad / Bancos")
            {
                if (validweekreturn)
                {
                    //busca si tiene padre
                    bool valorpreguntar = false;
                    var fatherlist = new List<SchedulerDate>();
                    var relacionadosguid = new List<SchedulerDate>();

                    if (!valorpreguntar)
                    {
                        // Related rows are searched only when the GUID differs from the literal
                        // tested here; they share the GUID but belong to another product.
                        if (querygeneral[0].GUID.ToString() != "00000000-0000-0000-0000-000000000000")
                        {
                            //relacionadosguid contiene los productos relacionados
                            relacionadosguid = schedulerDates.Where(x => x.GUID == querygeneral[0].GUID && x.ProductName != querygeneral[0].ProductName).ToList();
                        }

                        if (relacionadosguid.Count() > 0)
                        {
                            foreach (var item in relacionadosguid)
                            {
                                // The first related row with either span non-zero triggers the
                                // confirmation through Quizsave, and the loop stops, so at most
                                // one dialog opens.
                                if (item.hourweek != valuezero || item.daysmonth != valuezero)
                                {
                                    valorpreguntar = true;
                                    Quizsave(querygeneral, item.ProductName, true);
                                    break;
                                }
                            }
                        }
                    }

                    // With no scheduled related row, the edited records are saved immediately.
                    if (!valorpreguntar)
                    {
                        await SaveData(listscheduler, true);
                    }
                }

            }

            //si va a guardar grande o mediano
            if ((querygeneral[0].ProductName == "BriteVex® Comercial Premium" || querygeneral[0].ProductName == "BriteVex® Nóminas") && validweekreturn != false)
            {
                // Branch for the two products named in the condition, entered only when weekly
                // validation passed.
                var padrecomnom = false;
                var relationshipfather = false;

                var fatherlist = new List<SchedulerDate>();
                var relacionadosguid = new List<SchedulerDate>();
                // With the GUID equal to the literal tested, nothing related is searched and the
                // record is saved directly in the else branch.
                if (querygeneral[0].GUID.ToString() != "00000000-0000-0000-0000-000000000000")
                {
                    fatherlist = schedulerDates.Where(x => x.GUID == querygeneral[0].GUID && x.ProductName != querygeneral[0].ProductName).ToList();

                    // Quizsave is called for every related row under another product that has any
                    // schedule, and padrecomnom then blocks the direct save below.
                    fatherlist.ToList().ForEach(p =>
                    {
                        if (p.hourweek != valuezero || p.daysmonth != valuezero)
                        {
                            padrecomnom = true;
                            Quizsave(querygeneral, p.ProductName, true);
                        }
                    });


                    // When no related row has a schedule, both inner paths end in the same direct
                    // save.
                    if (!padrecomnom)
                    {

                        var padrecontabilidad = new List<SchedulerDate>();
                        padrecontabilidad = schedulerDates.Where(x => x.GUID == querygeneral[0].GUID && x.ProductName == "BriteVex® Contabilidad / Bancos").ToList();
                        if (padrecontabilidad.Count() > 0)
                        {
                            var relacionadosgui = new List<SchedulerDate>();
                            if (!relationshipfather && !padrecomnom)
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

        /// <summary>
        /// Monthly counterpart of Save_week, with the same lookup and product branches. It is
        /// validated by validmouth and saves with week set to false, so weekly fields are cleared
        /// instead of the monthly one.
        /// </summary>
        private async Task Save_month()
        {
            TimeSpan valuezero = new TimeSpan(0);
            bool validweekreturn = true;
            bool comnompadre = false;
            var listscheduler = new List<SchedulerDate>(this._schedulerViewModel.schedulerDates);
            // validmouth shows its alert only when daysmonth is zero; the day flags are not
            // checked in this mode.
            validweekreturn = validmouth(listscheduler);

            //si no se ingreso Alias, guarda el nombre en apodo
            string Alias = listscheduler[0].Alias;
            var updateguid = listscheduler[0].GUID;
            var schedulerDates = new List<SchedulerDate>();

            schedulerDates = this._mainWindowViewModel.SchedulerDates.ToList();
            if (listscheduler[0].Alias == "") { listscheduler[0].Alias = listscheduler[0].Name; }


            //consultamos producto existente para la base de datos
            var querygeneral = schedulerDates.Where(x => x.Name == listscheduler[0].Name && x.Alias == listscheduler[0].Alias && x.DirectoryBase == listscheduler[0].DirectoryBase && listscheduler[0].ProductName.Equals(x.ProductName)).ToList();

            //Si es BD Generales
            if (querygeneral[0].ProductName == "BriteVex® BD Generales")
            {
                if (validweekreturn)
                {
                    await SaveData(listscheduler, false);
                }
            }
            //Si es factura electrónica
            if (querygeneral[0].ProductName == "BriteVex® Factura Electrónica")
            {
                if (validweekreturn)
                {
                    await SaveData(listscheduler, false);
                }
            }
            //Si es admin paq
            if (querygeneral[0].ProductName == "BriteVex® AdminPAQ")
            {
                if (validweekreturn)
                {
                    await SaveData(listscheduler, false);
                }
            }

            //Si es contabilidad
            if (querygeneral[0].ProductName == "BriteVex® Contabilidad / Bancos")
            {
                if (validweekreturn)
                {
                    //busca si tiene padre
                    bool valorpreguntar = false;
                    var fatherlist = new List<SchedulerDate>();
                    var relacionadosguid = new List<SchedulerDate>();

                    // Same GUID filter as the weekly path: rows sharing the GUID under another
                    // product name.
                    if (querygeneral[0].GUID.ToString() != "00000000-0000-0000-0000-000000000000")
                    {
                        //relacionadosguid contiene los productos relacionados
                        relacionadosguid = schedulerDates.Where(x => x.GUID == querygeneral[0].GUID && x.ProductName != querygeneral[0].ProductName).ToList();
                    }

                    if (relacionadosguid.Count() > 0)
                    {
                        foreach (var item in relacionadosguid)
                        {

                            // Either span being non-zero counts as a schedule, so a related weekly
                            // schedule also triggers the confirmation for a monthly save.
                            if (item.hourweek != valuezero || item.daysmonth != valuezero)
                            {
                                valorpreguntar = true;
                                Quizsave(querygeneral, item.ProductName, false);
                                break;
                            }
                        }
                    }

                    // Reached only when no related row had a schedule, or none existed.
                    if (!valorpreguntar)
                        await SaveData(listscheduler, false);
                }

            }

            //si va a guardar grande o mediano
            if ((querygeneral[0].ProductName == "BriteVex® Comercial Premium" || querygeneral[0].ProductName == "BriteVex® Nóminas") && validweekreturn != false)
            {
                var padrecomnom = false;
                var relationshipfather = false;

                var fatherlist = new List<SchedulerDate>();
                var relacionadosguid = new List<SchedulerDate>();
                if (querygeneral[0].GUID.ToString() != "00000000-0000-0000-0000-000000000000")
                {
                    fatherlist = schedulerDates.Where(x => x.GUID == querygeneral[0].GUID && x.ProductName != querygeneral[0].ProductName).ToList();

                    // As in the weekly path, each scheduled related row calls Quizsave with
                    // monthly mode.
                    fatherlist.ToList().ForEach(p =>
                    {
                        if (p.hourweek != valuezero || p.daysmonth != valuezero)
                        {
                            padrecomnom = true;
                            Quizsave(querygeneral, p.ProductName, false);
                        }
                    });

                    if (!padrecomnom)
                    {
                        var padrecontabilidad = new List<SchedulerDate>();
                        padrecontabilidad = schedulerDates.Where(x => x.GUID == querygeneral[0].GUID && x.ProductName == "BriteVex® Contabilidad / Bancos").ToList();
                        if (padrecontabilidad.Count() > 0)
                        {
                            if (!padrecomnom)
                            {
                                await SaveData(listscheduler, false);
                            }
                        }
                        else
                        {
                            await SaveData(listscheduler, false);
                        }
                    }

                }
                else
                {
                    // Records whose GUID equals the literal tested are saved without any
                    // related-row check.
                    await SaveData(listscheduler, false);
                }
            }
        }

        /// <summary>
        /// The plain monthly save button never asks the parent to refresh.
        /// </summary>
        private async void Save_month(object sender, RoutedEventArgs e)
        {
            setRefresh(false);
            await Save_month();
        }

        /// <summary>
        /// Same refresh rule and error handling as Save_week_refresh, applied to the monthly save.
        /// </summary>
        private async void Save_month_refresh(object sender, RoutedEventArgs e)
        {
            Window topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost == true);
            try
            {
                // For example, with updateWindowMonth checked the refresh flag is false even
                // though this is the monthly path.
                if (updateWindow.IsChecked == true || updateWindowMonth.IsChecked == true)
                {
                    setRefresh(false);
                }
                else
                {
                    setRefresh(true);
                }
                await Save_month();
            }
            catch (Exception)
            {
                await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    var dialogParameters = new DialogParameters();
                    dialogParameters.Content = $"Ocurrió un error al guardar.  Por favor intenta de nuevo.";
                    dialogParameters.Theme = new Office2016TouchTheme();
                    dialogParameters.Header = "Error";
                    dialogParameters.IconTemplate = Resources["IconTemplate"] as DataTemplate;
                    dialogParameters.Owner = topWindow ?? Application.Current.MainWindow;
                    RadWindow.Alert(dialogParameters);
                }));
            }
        }

        /// <summary>
        /// Start service
        /// </summary>
        private async void Start_service(object sender, RoutedEventArgs e)
        {
            // Starts the service named in the call on a worker thread so the busy indicator stays
            // responsive, then reloads the status shown.
            try
            {
                // The busy indicator must be shown before the await; it is cleared on both the
                // success and the error path.
                LoaderBehaivor(true, "En proceso...");
                await Task.Run(() =>
                {
                    ExtensionClass.StartService("ServRespaldosNubeCal");
                });
                LoaderBehaivor(false, "Terminado");
                await Status_service();
            }
            catch (Exception ex)
            {
                LoaderBehaivor(false, "Terminado");
                await this._trackingUtil.WriteAsync(new Tracking(TrackingType.Exception, ex.Message, ex.ToString()));
                // The error is logged first, then shown with a readable message.
                RadWindow.Alert(new DialogParameters()
                {
                    Content = $"Error al iniciar el servicio",
                    Theme = new Office2016TouchTheme(),
                    Header = "Error",
                    Owner = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost == true) ?? Application.Current.MainWindow,
                });
            }
        }
        /// <summary>
        /// Stop service
        /// </summary>
        private async void Stop_service(object sender, RoutedEventArgs e)
        {
            // Same pattern as Start_service but stops the service; failures are logged through the
            // tracking utility and then reported.
            try
            {
                LoaderBehaivor(true, "En proceso...");
                await Task.Run(() =>
                {
                    ExtensionClass.StopService("ServRespaldosNubeCal");
                });
                LoaderBehaivor(false, "Terminado");
                await Status_service();

            }
            catch (Exception ex)
            {
                LoaderBehaivor(false, "Terminado");
                await this._trackingUtil.WriteAsync(new Tracking(TrackingType.Exception, ex.Message, ex.ToString()));
                RadWindow.Alert(new DialogParameters()
                {
                    Content = $"Error al detener el servicio",
                    Theme = new Office2016TouchTheme(),
                    Header = "Error",
                    Owner = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost == true) ?? Application.Current.MainWindow,
                });
            }
        }
        /// <summary>
        /// Check status service
        /// </summary>
        private async void Status_service(object sender, RoutedEventArgs e)
        {
            // Button handler that only reloads the status display.
            await Status_service();
        }

        /// <summary>
        /// Consultar estado de servicio
        /// </summary>
        private async Task Status_service()
        {
            // Reads the service status text and adjusts the controls. "Detenido" disables Stop,
            // colors the texts red and shows that word as the next run. "En ejecución" disables
            // Start and shows the first scheduler execution's next time. Any other text leaves
            // both buttons enabled and the next-run texts unchanged.
            try
            {
                StatusServ.Text = ExtensionClass.StatusService("ServRespaldosNubeCal");
                // Reset defaults first, so a status that matches neither branch still leaves black
                // text and both buttons enabled.
                BtnStop.IsEnabled = true;
                BtnStart.IsEnabled = true;
                StatusServ.Foreground = Brushes.Black;
                schedulerNext.Foreground = Brushes.Black;
                schedulerNextM.Foreground = Brushes.Black;
                if (StatusServ.Text.Equals("Detenido"))
                {
                    BtnStop.IsEnabled = false;
                    BtnStart.IsEnabled = true;
                    StatusServ.Foreground = Brushes.Red;
                    schedulerNext.Foreground = Brushes.Red;
                    schedulerNextM.Foreground = Brushes.Red;

                    schedulerNext.Text = "Detenido";
                    schedulerNextM.Text = "Detenido";
                }
                else if (StatusServ.Text.Equals("En ejecución"))
                {
                    BtnStop.IsEnabled = true;
                    BtnStart.IsEnabled = false;
                    // Assumes schedulerexecute has an element; if it is empty, the exception is
                    // logged by the catch below and nothing is shown.
                    schedulerNext.Text = _schedulerViewModel.schedulerexecute[0].nexts;
                    schedulerNextM.Text = _schedulerViewModel.schedulerexecute[0].nexts;
                }
            }
            catch (Exception ex)
            {
                // Errors are written to the tracking log only; no dialog is shown here.
                string action = $"Exception ExecuteCommand";

                await this._trackingUtil.WriteAsync(new Tracking(TrackingType.Exception, action, ex.ToString()));
            }
        }

        /// <summary>
        /// Borra todas las bitácoras de las empresas seleccionadas
        /// </summary>
        private async void Erase_Log(object sender, WindowClosedEventArgs e)
        {
            // Closed callback of the confirmation from Erase_log_pre. When confirmed, it prefixes
            // the comment of every log entry with the current record's alias and RFC, writes them
            // in one update, and shows a dialog that closes the window.
            Window topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost == true);
            var result = e.DialogResult;
            if (result == true)
            {
                List<SchedulerDate> getscheduler = new List<SchedulerDate>(this._schedulerViewModel.schedulerDates);
                string Alias = getscheduler[0].Alias;
                string RFC = getscheduler[0].RFC;

                List<BitacoraScheduler> querydb = null;

                //Busca en el grid general esos bitacora
                querydb = _mainWindowViewModel.BitacoraSchedulers.Where(q => q.Alias == Alias && q.RFC == RFC).ToList();

                // Entries are kept and only marked by the comment prefix; Erase_log_pre excludes
                // entries whose comment already contains it when counting what is left.
                foreach (var registerbitacora in querydb)
                {
                    //marcamos como borrada
                    registerbitacora.Comment = "--borrado-- "+ registerbitacora.Comment;
                }
                // The whole filtered list is written in one repository update.
                await this._backupRepository.UpdateAsync(querydb);
                await Application.Current.Dispatcher.BeginInvoke(new Action(() => {

                    //message resultado
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = $"Bitácora borrada para: "+Environment.NewLine + "RFC: " + RFC+" con ALIAS: "+Alias,
                        Theme = new Office2016TouchTheme(),
                        Header = "Calendarizador",
                        Owner = topWindow ?? Application.Current.MainWindow,
                        Closed = OnConfirm,
                    });
                }));
            }
        }
        /// <summary>
        /// Validación previa a borrar toda bitácora de los rfc seleccionados
        /// </summary>
        private async Task Erase_log_pre()
        {
            // Checks whether the current record has unmarked log entries. An empty scheduler list
            // returns silently, no entries shows an information alert, and otherwise a
            // confirmation dialog opens whose Closed callback Erase_Log does the marking.
            Window topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost == true);
            List<SchedulerDate> getscheduler = new List<SchedulerDate>(this._schedulerViewModel.schedulerDates);
            if (getscheduler.Count == 0)
            {
                return;
            }
            string Alias = getscheduler[0].Alias;
            string RFC = getscheduler[0].RFC;
            List<BitacoraScheduler> querydb = null;

            //consultar bitacora
            querydb = _mainWindowViewModel.BitacoraSchedulers.Where(q => q.Alias == Alias && q.RFC == RFC && !q.Comment.Contains("--borrado--")).ToList();
            // Comment must be non-null for the Contains test above, since Contains is called on
            // each entry's comment.
            if (querydb.Count() == 0)
            {
                await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = $"No tiene registros.",
                        Theme = new Office2016TouchTheme(),
                        Header = "Calendarizador",
                        Owner = topWindow ?? Application.Current.MainWindow
                    });
                }));
            }
            else
            {
                DialogParameters parameters = new DialogParameters();
                parameters.Content = "¿Deseas borrar la bitácora de:" + Environment.NewLine + "RFC: " + RFC + " con ALIAS: " + Alias + "?";
                parameters.Theme = new Office2016TouchTheme();
                // Erase_Log runs on close for both buttons and acts only when DialogResult is
                // true.
                parameters.Closed = Erase_Log;
                parameters.Header = "Información";
                parameters.OkButtonContent = "Sí";
                parameters.CancelButtonContent = "Cancelar";
                parameters.Owner = topWindow ?? Application.Current.MainWindow;


                RadWindow.Confirm(parameters);
            }
        }

        /// <summary>
        /// Borra la bitácora de todas las empresas seleccionadas
        /// </summary>
        private async void Erase_Log(object sender, RoutedEventArgs e)
        {
            // Deleting log entries never asks the parent to refresh.
            setRefresh(false);
            await Erase_log_pre();
        }

        /// <summary>
        /// Elimina la configuración
        /// </summary>
        private async Task Erase_week()
        {
            // Clears the current record's schedule in both modes. It finds the row in the main
            // list by GUID, alias, RFC, name, product and directory, and shows an alert and
            // returns when nothing is scheduled. Otherwise it clears both spans and day flags and
            // saves through SaveData with a custom message.
            Window topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost == true);
            List<SchedulerDate> getscheduler = new List<SchedulerDate>(this._schedulerViewModel.schedulerDates);

            var updateguid = getscheduler[0].GUID;
            string Alias = getscheduler[0].Alias;
            string RFC = getscheduler[0].RFC;
            string Name = getscheduler[0].Name;
            string productname = getscheduler[0].ProductName;
            string directorybase = getscheduler[0].DirectoryBase;
            TimeSpan valuezero = new TimeSpan(0);
            List<SchedulerDate> querydb = null;

            // The first match is used and updated directly in the main view model's collection, so
            // the grid's object changes before the repository write; no match makes querydb[0]
            // throw.
            querydb = this._mainWindowViewModel.SchedulerDates.Where(q => q.GUID == updateguid && q.Alias == Alias && q.RFC == RFC && q.Name.Equals(Name) && q.ProductName == productname && q.DirectoryBase.Equals(directorybase)).ToList();

            //scheduler no tiene configuración
            if (querydb[0].hourweek == valuezero && querydb[0].daysmonth == valuezero)
            {
                // The dialog's Closed callback closes the window even though nothing was changed.
                await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    //message resultado
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = $"No tiene configuración.",
                        Theme = new Office2016TouchTheme(),
                        Header = "Calendarizador",
                        Owner = topWindow ?? Application.Current.MainWindow,
                        Closed = OnConfirm,
                    });

                }));
                return;
            }

            //scheduler con configuración
            querydb[0].hourweek = new TimeSpan(0);
            querydb[0].daysmonth = new TimeSpan(0);
            querydb[0].week1 = null;
            querydb[0].week2 = null;
            querydb[0].week3 = null;
            querydb[0].week4 = null;
            querydb[0].week5 = null;
            querydb[0].week6 = null;
            querydb[0].week7 = null;
            querydb[0].UTS = DateTime.Now;
            // week is true so SaveData clears daysmonth again, which is already zero here, and
            // leaves the cleared weekly fields as they are.
            await SaveData(querydb, true, "Se borró la configuración correctamente.");

        }

        /// <summary>
        /// Same refresh rule and error dialog as the save handlers, wrapped around clearing the
        /// schedule.
        /// </summary>
        private async void Erase_week_refresh(object sender, RoutedEventArgs e)
        {
            Window topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost == true);
            try
            {
                // For example, with both checkboxes unchecked the refresh flag becomes true before
                // the schedule is cleared.
                if (updateWindow.IsChecked == true || updateWindowMonth.IsChecked == true)
                {
                    setRefresh(false);
                }
                else
                {
                    setRefresh(true);
                }
                await Erase_week();
            }
            catch (Exception)
            {
                await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    var dialogParameters = new DialogParameters();
                    dialogParameters.Content = $"Ocurrió un error al guardar.  Por favor intenta de nuevo.";
                    dialogParameters.Theme = new Office2016TouchTheme();
                    dialogParameters.Header = "Error";
                    dialogParameters.IconTemplate = Resources["IconTemplate"] as DataTemplate;
                    dialogParameters.Owner = topWindow ?? Application.Current.MainWindow;
                    RadWindow.Alert(dialogParameters);
                }));
            }
        }
        /// <summary>
        /// Es la acción confirm de las ventanas
        /// </summary>
        private async void OnConfirm(object sender, WindowClosedEventArgs e)
        {
            // Used as the Closed callback of result dialogs, so dismissing them closes this
            // window.
            this.Close();
        }



        /// <summary>
        /// If true the parent windows refresh register
        /// </summary>
        public bool getRefresh
        {
            // Returns the flag last set by setRefresh; it starts false.
            get
            {
                return this.refreshParent;
            }
        }

        /// <summary>
        /// Called by the button handlers before each action so the flag matches the last action
        /// taken.
        /// </summary>
        public void setRefresh(bool rp)
        {
            this.refreshParent = rp;
        }

        /// <summary>
        /// Loader for consult database
        /// </summary>
        /// <param name="showIt">Boolean trigger the loader</param>
        /// <param name="message">Message for display on the loader</param>
        /// <param name="refreshModel">Boolean for refresh model</param>
        private void LoaderBehaivor(bool showIt, string message, bool refreshModel = true)
        {
            // Shows or hides the busy indicator with the given message; refreshModel is accepted
            // but not read.
            try
            {
                this.radBusyIndicator.BusyContent = message;
                this.radBusyIndicator.IsBusy = showIt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Cancel button press
        /// </summary>
        private void OnCancel(object sender, RoutedEventArgs e)
        {
            // Closes without saving; changes already bound into the view model records stay in
            // those objects.
            this.Close();
        }
    }
}
