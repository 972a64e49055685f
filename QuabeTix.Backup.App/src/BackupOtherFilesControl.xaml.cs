/*
 * Code-behind for a WPF user control that lists local files and folders chosen for backup and
 * keeps a grid in step with a shared view model. Through it the user can add, remove, schedule,
 * set backup limits for and upload those entries. Most handlers follow one shape: validate the
 * token, show the loader through LoaderBehaivor, change data through the repository or the upload
 * manager, call the view model's Refresh, then rebind GridFiles. The grid is fed from two sources:
 * the view model's Myfiles collection and the local FileList, which setvalues rebuilds from
 * MyFilesSchedulers after the schedule and limit dialogs close. Most handlers catch their own
 * errors and show them as RadWindow alerts, owned by the topmost window or by the main window when
 * none is topmost.
 */
using QuabeTix.Backup.App.Interface;
using QuabeTix.Backup.Core;
using QuabeTix.Backup.Core.Utils;
using QuabeTix.Backup.Schema;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.FileDialogs;

namespace QuabeTix.Backup.App
{
    /// <summary>
    /// Interaction logic for BackupOtherFilesControl.xaml
    /// </summary>
    public partial class BackupOtherFilesControl : UserControl
    {
        /// <summary>
        /// Only its logout flag is read here; it decides whether a later Loaded pass refreshes and
        /// whether the grid is cleared.
        /// </summary>
        private IMainWindowViewModel _mainWindowViewModel;
        private ITrackingUtil _trackingUtil;
        /// <summary>
        /// Shared state for the whole control: it is the DataContext, carries the loader message
        /// and visibility, and holds the MyFilesSchedulers, Myfiles, bitacora and execute
        /// collections that each Refresh call reloads.
        /// </summary>
        private IBackupOtherFilesControlViewModel _backupOtherFilesControlViewModel;
        /// <summary>
        /// Loaded and every button handler await ValidateToken before doing any other work; the
        /// checkbox handlers do not.
        /// </summary>
        private IToken _token;
        /// <summary>
        /// Used only by the upload handler.
        /// </summary>
        private IAWSManager _awsManger;
        /// <summary>
        /// Records are added, deleted and updated through it, and it is also handed to the schedule
        /// and limit dialogs.
        /// </summary>
        private IRepository _repository;

        #region Controles Grid
        /// <summary>
        /// Rows shown in the grid on first load and after the dialogs close. setvalues clears and
        /// refills this same instance, and the delete and add handlers edit it in place; being a
        /// plain List, it raises no change notification, so a bound grid shows such edits only
        /// after ItemsSource is reset.
        /// </summary>
        private List<Schema.MyFiles> FileList = new List<Schema.MyFiles>();
        #endregion

        //Controls for validate if the form is first load
        private bool firstLoad = true;

        #region  Constructor
        /// <summary>
        /// Receives its collaborators by injection and makes the control's view model the
        /// DataContext, so XAML bindings such as the loader message and visibility resolve against
        /// it from the start.
        /// </summary>
        public BackupOtherFilesControl(IBackupOtherFilesControlViewModel backupOtherFilesControlViewModel, IMainWindowViewModel mainWindowViewModel, ITrackingUtil trackingUtil, IAWSManager awsManager, IToken token, IRepository repository)
        {
            InitializeComponent();
            _mainWindowViewModel = mainWindowViewModel;
            _trackingUtil = trackingUtil;
            _backupOtherFilesControlViewModel = backupOtherFilesControlViewModel;
            _awsManger = awsManager;
            _repository = repository;
            _token = token;
            this.DataContext = _backupOtherFilesControlViewModel;
        }
        #endregion

        #region Events

        /// <summary>
        /// Runs on every Loaded event. Only the first pass binds FileList, shows the loader around
        /// refreshData and sets firstLoad to false; later passes refresh without the loader, and
        /// only while the user is not logged out. Being async void, it keeps its errors inside its
        /// own catch.
        /// </summary>
        public async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            //Obtener ventana superior que está bloqueando la operación actual.
            Window topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
            try
            {
                await _token.ValidateToken();
                // firstLoad only turns false when this whole block succeeds, so a failed token
                // check here makes the next Loaded event run the first-load path again.
                if (firstLoad)
                {
                    await _token.ValidateToken();

                    // ItemsSource is cleared first because assigning the reference it already
                    // holds raises no property change, and the grid would not re-read the list.
                    GridFiles.ItemsSource = null;
                    GridFiles.ItemsSource = FileList;

                    // refreshData catches its own errors, so the hide call after it runs even when
                    // the refresh fails.
                    LoaderBehaivor(true, "Actualizando... ", true);
                    await refreshData();
                    LoaderBehaivor(false, "Actualizando... ", true);

                    firstLoad = false;
                    explorer.IsEnabled = true;
                }else if (!_mainWindowViewModel.logout)
                {
                    explorer.IsEnabled = true;
                    await refreshData();
                }
                
            }
            catch (Exception ex)
            {
                // The explorer stays disabled after a failure until a later Loaded pass or a
                // Refresh click enables it again.
                explorer.IsEnabled = false;
                // The alert is queued through the dispatcher and shows the raw exception message.
                await Application.Current.Dispatcher.BeginInvoke(new Action(() => RadWindow.Alert(new DialogParameters
                {
                    Content = ex.Message,
                    Theme = new Office2016TouchTheme(),
                    Header = "Error",
                    IconTemplate = Resources["IconTemplate"] as DataTemplate,
                    Owner = topWindow ?? Application.Current.MainWindow
                })));
            }

            // Checked after the try as well, so a logged-out session ends with an empty grid
            // whether or not the token check failed.
            if (_mainWindowViewModel.logout) 
            {
                GridFiles.ItemsSource = null;
            }


        }

        /// <summary>
        /// Builds one display row per MyFilesSchedulers record into the shared FileList and returns
        /// that same instance. RemoveAll with an always-true predicate empties the list in place,
        /// so anything holding a reference to FileList sees the new contents. Duplicate records for
        /// one path give duplicate rows.
        /// </summary>
        public async Task<List<Schema.MyFiles>> setvalues()
        {
            // The ToList copy keeps the loop from enumerating the view model's live collection.
            var values = _backupOtherFilesControlViewModel.MyFilesSchedulers.ToList();
            FileList.RemoveAll(i => true);

            foreach (var missche in values)
            {
                var row = await SetStringScheduler(missche);

                var scheduler = row;
                var eliminar = SetStringBackupLimit(missche);

                String Fecha = missche.Date.ToString();

                // Example: a record with zero Daysmonth, zero Hourweek and BackupsLimitNumber 3
                // gives Actualizar "Programar" and Eliminar "3". A null MultipleFiles is shown as
                // false, and MD5 is recomputed from the path on every rebuild.
                FileList.Add(new Schema.MyFiles { Archivo = missche.PathFile, MD5 = missche.PathFile.CalculateMD5(), CountFilesInside = missche.CountFilesInside, Fecha = Fecha, Respaldado = missche.Respaldo, Actualizar = scheduler, Eliminar = eliminar, MultipleFiles = missche.MultipleFiles ?? false });
            }
            return FileList;
        }

        /// <summary>
        /// Reloads the view model, then rebinds GridFiles to Myfiles. The continuation runs on the
        /// scheduler of the caller's synchronization context, so this must be called from the UI
        /// thread: the grid is touched inside it, and FromCurrentSynchronizationContext throws when
        /// no context exists, which the catch would then show as an alert.
        /// </summary>
        public async Task refreshData()
        {
            //Obtener ventana superior que está bloqueando la operación actual.
            Window topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
            try
            {
               
               // Errors thrown inside the continuation, such as a failing tracking write, surface
               // through the unwrapped task and reach the catch. A canceled Refresh has a null
               // Exception and takes the rebinding branch.
               await _backupOtherFilesControlViewModel.Refresh()
                    .ContinueWith(async (i) =>
                    {   
                        // A faulted Refresh is reported here rather than thrown. The continuation
                        // is unwrapped, so the await ends only after this reporting is done.
                        if (i.Exception != null)
                        {   
                            String msg = "Ocurrió un error al obtener la información. ";
                            // i.Exception is the AggregateException of the Refresh task, so the
                            // phrase is looked for in its first inner exception. Lower-casing
                            // makes the match ignore capitalisation, so "Licencia Vencida" also
                            // selects the second message.
                            if (i.Exception.InnerException.Message.ToLower().Contains("licencia vencida"))
                            {
                                msg = "Licencia vencida o no válida";
                            }
                            // The full exception text goes to the tracking log, while the user
                            // only sees the short message chosen above.
                            await _trackingUtil.WriteAsync(new Tracking(TrackingType.Exception, i.Exception.Message, i.Exception.ToString()));
                            await Application.Current.Dispatcher.BeginInvoke(new Action(() => RadWindow.Alert(new DialogParameters
                            {
                                Content = msg,
                                Theme = new Office2016TouchTheme(),
                                Header = "Error",
                                IconTemplate = Resources["IconTemplate"] as DataTemplate,
                                Owner = topWindow ?? Application.Current.MainWindow
                            })));
                        }
                        else
                        {
                            // Reset to null first for the same reason as on first load, in case
                            // Myfiles is already the bound instance.
                            GridFiles.ItemsSource = null;
                            GridFiles.ItemsSource = _backupOtherFilesControlViewModel.Myfiles;
                        }
                    }, System.Threading.CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext()).Unwrap();
            }
            catch (Exception ex)
            {
                await Application.Current.Dispatcher.BeginInvoke(new Action(() => RadWindow.Alert(new DialogParameters
                {
                    Content = ex.Message,
                    Theme = new Office2016TouchTheme(),
                    Header = "Error",
                    IconTemplate = Resources["IconTemplate"] as DataTemplate,
                    Owner = topWindow ?? Application.Current.MainWindow
                })));
            }
        }

        /// <summary>
        /// Removes every selected row. Each path is dropped from FileList, and all
        /// MyFilesSchedulers records with that exact path are deleted in the repository, so
        /// duplicate records for a path go together. The view model is then reloaded and the grid
        /// rebound to Myfiles.
        /// </summary>
        private async void RadButton_Click_Delete(object sender, RoutedEventArgs e)
        {
            //Obtener ventana superior que está bloqueando la operación actual.
            Window topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);


            try
            {
                await _token.ValidateToken();

                var selectedItems = this.GridFiles.SelectedItems;
                // An empty selection only shows an information alert and deletes nothing.
                if (selectedItems.Count > 0)
                {
                    LoaderBehaivor(true, "Actualizando...", true);
                    //Eliminando de la lista mostrada
                    foreach (MyFiles myFiles in selectedItems)
                    {
                        MyFiles myFilesOut = new MyFiles();
                        myFilesOut.Archivo = myFiles.Archivo;
                        FileList.RemoveAll(i => i.Archivo == myFiles.Archivo);

                        // Matching uses exact, case-sensitive PathFile equality against the view
                        // model's cached records, so a record added since the last Refresh would
                        // not be found here.
                        var IDsForDelete = _backupOtherFilesControlViewModel.MyFilesSchedulers.Where(x => x.PathFile == myFiles.Archivo).Select(p => p.ID).ToList();
                        await _repository.DeleteAsync<MyFilesScheduler>(IDsForDelete);
                    }

                    // Refresh runs on a thread-pool thread, which keeps the UI responsive; the
                    // grid is only touched after the await returns to the UI context.
                    await Task.Run(async () => { await _backupOtherFilesControlViewModel.Refresh(); });

                    GridFiles.ItemsSource = _backupOtherFilesControlViewModel.Myfiles;
                 


                }
                else
                {
                    await Application.Current.Dispatcher.BeginInvoke(new Action(() => RadWindow.Alert(new DialogParameters
                    {
                        Content = "Seleccione un registro para quitar.",
                        Theme = new Office2016TouchTheme(),
                        Header = "Información",
                        Owner = topWindow ?? Application.Current.MainWindow
                    })));
                }

                // This is reached on both the empty-selection branch and the delete branch. On an
                // exception the catch hides the indicator instead.
                LoaderBehaivor(false, "Actualizando...", true);
            }
            catch (Exception ex)
            {
                LoaderBehaivor(false, "Actualizando...", true);
                await Application.Current.Dispatcher.BeginInvoke(new Action(() => RadWindow.Alert(new DialogParameters
                {
                    Content = ex.Message,
                    Theme = new Office2016TouchTheme(),
                    Header = "Error",
                    IconTemplate = Resources["IconTemplate"] as DataTemplate,
                    Owner = topWindow ?? Application.Current.MainWindow
                })));
            }
        }

        /// <summary>
        /// Reloads the view model off the UI thread and rebinds the grid. The button stays disabled
        /// while this runs and is re-enabled in finally, so it cannot be clicked again mid-refresh
        /// and comes back even after an error. It also re-enables the explorer that a failed Loaded
        /// pass disabled.
        /// </summary>
        private async void RadButton_Clic_Refresh(object sender, RoutedEventArgs e)
        {
            //Obtener ventana superior que está bloqueando la operación actual.
            Window topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
            btn_Refresh.IsEnabled = false;

            try
            {
                await _token.ValidateToken();

                 explorer.IsEnabled = true;
                 LoaderBehaivor(true, "Actualizando... ", true);

                await Task.Run(async () =>
                {
                    await _backupOtherFilesControlViewModel.Refresh();
                });

                GridFiles.ItemsSource = _backupOtherFilesControlViewModel.Myfiles;


                LoaderBehaivor(false, "Actualizando... ", true);


            }
            catch (Exception ex)
            {
                LoaderBehaivor(false, "Actualizando... ", true);
                // Errors go both to TrackException and to the tracking log before the alert is
                // shown.
                _trackingUtil.TrackException(ex);
                await _trackingUtil.WriteAsync(new Tracking(TrackingType.Exception, ex.Message, ex.ToString()));

                await Application.Current.Dispatcher.BeginInvoke(new Action(() => RadWindow.Alert(new DialogParameters
                {
                    Content = ex.Message,
                    Theme = new Office2016TouchTheme(),
                    Header = "Error",
                    IconTemplate = Resources["IconTemplate"] as DataTemplate,
                    Owner = topWindow ?? Application.Current.MainWindow
                })));
            }
            finally
            {
                btn_Refresh.IsEnabled = true;
            }

        }

        /// <summary>
        /// Formats a record's schedule for the Actualizar column. A non-zero Daysmonth wins over
        /// Hourweek: its Days, Hours and Minutes give a monthly slot, e.g. 15 days 8 hours gives
        /// "Día 15 8:00". Otherwise a non-zero Hourweek gives weekday codes plus the time, and with
        /// both zero the text is "Programar". Nothing inside is awaited, so the returned task is
        /// already complete.
        /// </summary>
        public async Task<String> SetStringScheduler(MyFilesScheduler registro)
        {
            TimeSpan DayMonth = new TimeSpan();
            var dateZero = new TimeSpan(0);
            string frecuency = string.Empty;
            string result = string.Empty;

            if (registro.Daysmonth != dateZero)
            {
                // Only zero minutes are padded: 0 becomes "00", but 5 stays "5", giving "8:5".
                string minutes = registro.Daysmonth.Minutes.ToString() == "0" ? "00" : registro.Daysmonth.Minutes.ToString();

                result = string.Format("Día {0} {1}:{2}", registro.Daysmonth.Days, registro.Daysmonth.Hours, minutes);
            }
            else if (registro.Hourweek != dateZero)
            {

                // Week1 to Week7 are strings, and only the exact text "True" counts. Each code
                // carries its own spacing, e.g. Week1 and Week3 set with Hourweek 9:30 gives "( L
                // MI ) 9:30".
                if (registro.Week1 == "True") { frecuency += " L "; }
                if (registro.Week2 == "True") { frecuency += "MA "; }
                if (registro.Week3 == "True") { frecuency += "MI "; }
                if (registro.Week4 == "True") { frecuency += "J "; }
                if (registro.Week5 == "True") { frecuency += "V "; }
                if (registro.Week6 == "True") { frecuency += "S "; }
                if (registro.Week7 == "True") { frecuency += "D"; }

                string minutes = registro.Hourweek.Minutes.ToString() == "0" ? "00" : registro.Hourweek.Minutes.ToString();

                result = "(" + frecuency + ") " + String.Format("{0}:{1}", registro.Hourweek.Hours, minutes);
            }
            else
            {
                result = "Programar";
            }
            return result;
        }

        /// <summary>
        /// Text for the Eliminar column: a positive BackupsLimitNumber is shown as the number, e.g.
        /// 5 gives "5"; zero or a negative value gives "Programar".
        /// </summary>
        public string SetStringBackupLimit(MyFilesScheduler registro)
        {
            string eliminar = string.Empty;

            if (registro.BackupsLimitNumber > 0)
            {
                eliminar = String.Format("{0}", registro.BackupsLimitNumber);
            }
            else
            {
                eliminar = "Programar";
            }

            return eliminar;
        }

        /// <summary>
        /// Produces the CountFilesInside value. A directory path counts every file in it and in all
        /// its subdirectories; a file path, or a path that no longer exists, gives 0. Enumeration
        /// errors, such as an unreadable subfolder, are not caught here and reach the caller's
        /// catch.
        /// </summary>
        public async Task<int> Validinsidefiles(string pathfile)
        {
            if (Directory.Exists(pathfile))
            {
                var CountFilesInside = Directory.EnumerateFiles(pathfile, "*.*", SearchOption.AllDirectories).Count();
                return  CountFilesInside;
            } else
            {
                return 0;
            }
        }

        /// <summary>
        /// Adds the paths chosen in the explorer to the backup configuration. Each path without a
        /// stored record gets a new unscheduled MyFilesScheduler and is shown at once. Paths that
        /// already have a record are shown with their stored values and raise a single warning
        /// after the loop. New records are saved together, then the view model is reloaded and the
        /// grid rebound.
        /// </summary>
        public async void btnOpenFiles_Click(object sender, RoutedEventArgs e)
        {
            //Obtener ventana superior que está bloqueando la operación actual.
            Window topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
            // Disabled so a second add cannot start while this one runs; it is re-enabled after
            // the try/catch, on success and failure alike.
            btn_ChooseFiles.IsEnabled = false;

            try
            {
                await _token.ValidateToken();

                LoaderBehaivor(true, "Actualizando...", true);

                TimeSpan datezero = new TimeSpan(0);
                string scheduler = string.Empty;
                // Existing paths are detected against this snapshot of the cached records, not a
                // fresh repository read.
                List<MyFilesScheduler> myfilesschedulers = _backupOtherFilesControlViewModel.MyFilesSchedulers.ToList();


                List<MyFilesScheduler> listmyfiles = new List<MyFilesScheduler>();


                if (explorer.SelectedFileNames != null)
                {

                    String value1 = "";
                    String value2 = "";
                    bool registroPreExistente = false;


                    foreach (var filename in explorer.SelectedFileNames) 
                    {
                        // Exact, case-sensitive comparison of the stored path with the selected
                        // name.
                        var resultqueryexistfile = myfilesschedulers
                        .Where(x => x.PathFile.Equals(filename.ToString())).ToList();

                        var CountFilesInside = 0;
                        scheduler = "";

                        // The branches split on whether any stored record has this path; the list
                        // from ToList is never null.
                        if (resultqueryexistfile != null && resultqueryexistfile.ToList().Count() == 0)
                        {
                            CountFilesInside = await Validinsidefiles(filename);

                            Guid IDs = new Guid();

                            // The new record starts unscheduled: zero Daysmonth and Hourweek make
                            // SetStringScheduler show "Programar", and Date "0" is the value the
                            // existing-record branch leaves unparsed.
                            var id = new MyFilesScheduler
                            {
                                ID = IDs,
                                PathFile = filename,
                                CountFilesInside = CountFilesInside,
                                Date = "0",
                                Daysmonth = datezero,
                                Hourweek = datezero,
                                Respaldo = "No",
                                LastUpdate = DateTime.Now.ToString(),
                                MultipleFiles = true,
                                UTS = DateTime.Now
                            };

                            listmyfiles.Add(id);

                            value1 = "Programar";
                            value2 = "Programar";

                            // The same row is added to both Myfiles and FileList, so either grid
                            // source shows it before the refresh below.
                            _backupOtherFilesControlViewModel.Myfiles.Add(new Schema.MyFiles { Archivo = filename, MD5 = filename.CalculateMD5(), Fecha = "0", Respaldado = "No", Actualizar = value1, Eliminar = value2 });
                            FileList.Add(new Schema.MyFiles { Archivo = filename, MD5 = filename.CalculateMD5(), Fecha = "0", Respaldado = "No", Actualizar = value1, Eliminar = value2 });
                        }
                        else if (resultqueryexistfile != null && resultqueryexistfile.ToList().Count() > 0)
                        {
                            registroPreExistente = true;
                            value1 = await SetStringScheduler(resultqueryexistfile[0]);
              
                            value2 = SetStringBackupLimit(resultqueryexistfile[0]);
                            
                            var Fecha = "0";
                            // Date "0" is kept as is; any other value is parsed and re-formatted
                            // with the current culture. A value DateTime.Parse rejects throws and
                            // ends the whole add in the catch: records collected so far are not
                            // saved, though their rows already appear in Myfiles and FileList.
                            if (resultqueryexistfile[0].Date != "0")
                            {
                                Fecha = DateTime.Parse(resultqueryexistfile[0].Date.ToString()).ToString();
                            }
                            // Existing paths are added to FileList only, not to Myfiles, and no
                            // record is written for them.
                            FileList.Add(new Schema.MyFiles { Archivo = filename, MD5 = filename.CalculateMD5(), Fecha = Fecha.ToString(), Respaldado = resultqueryexistfile[0].Respaldo, Actualizar = value1, Eliminar = value2 });
                        }
                    }


                    // One warning covers every pre-existing path in the selection; the new ones
                    // are still saved below.
                    if (registroPreExistente)
                    {
                        await Application.Current.Dispatcher.BeginInvoke(new Action(() => RadWindow.Alert(new DialogParameters
                        {
                            Content = "Uno de los archivos seleccionados ya se encuentra en la configuración para respaldo",
                            Theme = new Office2016TouchTheme(),
                            Header = "Error",
                            IconTemplate = Resources["IconTemplate"] as DataTemplate,
                            Owner = topWindow ?? Application.Current.MainWindow
                        })));
                    }


                    // Runs even when every selected path already existed, in which case
                    // listmyfiles is empty.
                    await _repository.AddAsync<MyFilesScheduler>(listmyfiles);

                    await Task.Run(async () => { await _backupOtherFilesControlViewModel.Refresh(); });

                    GridFiles.ItemsSource = _backupOtherFilesControlViewModel.Myfiles;

                }
                else
                {
                    // Reached only when SelectedFileNames is null; an empty but non-null selection
                    // goes through the branch above and saves nothing.
                    await Application.Current.Dispatcher.BeginInvoke(new Action(() => RadWindow.Alert(new DialogParameters
                    {
                        Content = "Seleccione un registro para agregar.",
                        Theme = new Office2016TouchTheme(),
                        Header = "Información",
                        Owner = topWindow ?? Application.Current.MainWindow
                    })));
                }
            }
            catch (Exception ex)
            {
                await Application.Current.Dispatcher.BeginInvoke(new Action(() => RadWindow.Alert(new DialogParameters
                {
                    Content = ex.Message,
                    Theme = new Office2016TouchTheme(),
                    Header = "Error",
                    IconTemplate = Resources["IconTemplate"] as DataTemplate,
                    Owner = topWindow ?? Application.Current.MainWindow
                })));
            }

            btn_ChooseFiles.IsEnabled = true;
            LoaderBehaivor(false, "Actualizando...", true);
        }

        /// <summary>
        /// Uploads each selected row through the AWS manager, one at a time in selection order,
        /// then reports success and reloads through refreshData. The first failing upload stops the
        /// loop: later files are not sent, no success alert appears and the grid is not refreshed.
        /// </summary>
        private async void RadButton_Click_Backup(object sender, RoutedEventArgs e)
        {
            //Obtener ventana superior que está bloqueando la operación actual.
            Window topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
            try
            {
                await _token.ValidateToken();

                var myfilesselected = GridFiles.SelectedItems.OfType<MyFiles>().ToList();

                if (myfilesselected.Count() > 0)
                {

                    String namemachine = Environment.MachineName;


                    foreach (Schema.MyFiles myfilebackup in myfilesselected)
                    {
                        string Path = myfilebackup.Archivo;
                        string archivo = System.IO.Path.GetFileName(myfilebackup.Archivo);

                        // Builds the remote path from the machine name and the local path: colons
                        // are dropped and backslashes become slashes. For example, machine PC01
                        // and C:\Docs\a.txt give PC01/C/Docs/a.txt, with "a.txt" as the file name.
                        Path = namemachine + "\\" + Path.Replace(":", "");
                        Path = Path.Replace('\\', '/');
                        Console.WriteLine(archivo);

                        LoaderBehaivor(true, "Realizando respaldo...", true);

                        // The row's MultipleFiles flag is passed through unchanged to the upload.
                        await _awsManger.UploadOtherFileAsync(archivo, myfilebackup.Archivo, Path, myfilebackup.MultipleFiles);

                    }



                    await Application.Current.Dispatcher.BeginInvoke(new Action(() => RadWindow.Alert(new DialogParameters
                    {
                        Content = "Se generó el respaldo con éxito.",
                        Theme = new Office2016TouchTheme(),
                        Header = "Información",
                        Owner = topWindow ?? Application.Current.MainWindow
                    })));

                    await refreshData();
                }
                else
                {
                    await Application.Current.Dispatcher.BeginInvoke(new Action(() => RadWindow.Alert(new DialogParameters
                    {
                        Content = "Seleccione un registro para respaldar.",
                        Theme = new Office2016TouchTheme(),
                        Header = "Información",
                        Owner = topWindow ?? Application.Current.MainWindow
                    })));
                }

                
            }
            catch (Exception ex)
            {
                LoaderBehaivor(false, "Realizando respaldo...", true);

                string message = string.Empty;
                // Only the English texts of missing-file and missing-path errors are replaced with
                // Spanish wording, and the rest of the message, such as the path, is kept;
                // messages in other languages are shown unchanged.
                if (ex.Message.Contains("Could not find file"))
                {
                    message = ex.Message.Replace("Could not find file", "No se encontró el archivo ó carpeta");
                }
                else if (ex.Message.Contains("Could not find a part of the path"))
                {
                    message = ex.Message.Replace("Could not find a part of the path", "No se encontró la ruta");
                }
                else
                {
                    message = ex.Message;
                }

                await Application.Current.Dispatcher.BeginInvoke(new Action(() => RadWindow.Alert(new DialogParameters
                {
                    Content = message,
                    Theme = new Office2016TouchTheme(),
                    Header = "Error",
                    IconTemplate = Resources["IconTemplate"] as DataTemplate,
                    Owner = topWindow ?? Application.Current.MainWindow
                })));

                _trackingUtil.TrackException(ex);
                _trackingUtil.WriteAsync(new Tracking(TrackingType.Exception, ex.Message, ex.ToString()));
                
            }
            // Runs after both the success and the error paths, so the loader is hidden whenever
            // the handler ends.
            LoaderBehaivor(false, "Estado: Completado", true); ;
        }

        /// <summary>
        /// Central switch for the busy indicator. It writes the message and visibility into the
        /// view model; when refreshModel is true, it then resets the DataContext to null and back
        /// so that every binding in the control re-reads the view model. Every call in this control
        /// passes true. Any failure is logged and rethrown to the caller.
        /// </summary>
        private void LoaderBehaivor(bool showIt, string message, bool refreshModel = true)
        {
            try
            {
                _backupOtherFilesControlViewModel.LoadingMessage = message;
                _backupOtherFilesControlViewModel.LoaderVisibility = showIt;

                if (refreshModel)
                {
                    this.DataContext = null;
                    this.DataContext = _backupOtherFilesControlViewModel;
                }
            }
            catch (Exception ex)
            {
                _trackingUtil.TrackException(ex);
                _trackingUtil.WriteAsync(new Tracking(TrackingType.Exception, ex.Message, ex.ToString()));

                throw ex;
            }
        }
        #endregion

        /// <summary>
        /// Reloads the view model on the calling thread, then rebuilds FileList with setvalues and
        /// rebinds the grid to it; the schedule and limit handlers call it after their dialogs
        /// close. Refresh is awaited first so that setvalues reads the freshly reloaded
        /// MyFilesSchedulers.
        /// </summary>
        public async Task refreshDataScheduler(List<MyFilesScheduler> myfiles)
        {
            await _backupOtherFilesControlViewModel.Refresh();

            // Cleared before setvalues because setvalues refills the same FileList instance that
            // may already be bound, and reassigning an identical reference would not make the grid
            // re-read it.
            GridFiles.ItemsSource = null;
            FileList = await setvalues();
            GridFiles.ItemsSource = FileList;
        }



        /// <summary>
        /// Opens the scheduling dialog for the selection. Exactly one row edits that path's own
        /// records. Two or more rows edit through a single placeholder record whose PathFile is
        /// "Varios", with the per-file records passed in PathsFiles. After the modal dialog closes,
        /// the view model is reloaded and FileList rebuilt.
        /// </summary>
        private async void RadButton_Click_Backup_schedule(object sender, RoutedEventArgs e)
        {
            //Obtener ventana superior que está bloqueando la operación actual.
            Window topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
            try
            {
                await _token.ValidateToken();

                //Calendarización individual
                if (GridFiles.SelectedItems.Count() == 1)
                {
                    // The single-row case is checked before the multi-row one, so the multi-row
                    // branch always sees at least two rows.
                    LoaderBehaivor(true, "Cargando...", true);

                    List<MyFiles> myFilesselected = GridFiles.SelectedItems.OfType<MyFiles>().ToList();

                    List<MyFilesScheduler> myFilesSchedulers = new List<MyFilesScheduler>();
                    List<BitacoraSchedulerOtherFiles> bitacoraSchedulerOtherFiles = new List<BitacoraSchedulerOtherFiles>();
                    List<SchedulerOtherFilesExecute> schedulerExecute = new List<SchedulerOtherFilesExecute>();

                    myFilesSchedulers = _backupOtherFilesControlViewModel.MyFilesSchedulers.ToList();
                    bitacoraSchedulerOtherFiles = _backupOtherFilesControlViewModel.BitacoraSchedulerOtherFiles.ToList();
                    schedulerExecute = _backupOtherFilesControlViewModel.SchedulerOtherFilesExecute.ToList();

                    // All records for the path are passed, and bitacora entries whose Comment
                    // contains "--borrado--" are left out; the execute list is passed whole,
                    // unfiltered.
                    List<MyFilesScheduler> resultquerymyScheduler = myFilesSchedulers.Where(x => x.PathFile == myFilesselected[0].Archivo).ToList();

                    List<BitacoraSchedulerOtherFiles> resultquerybitacoraScheduler = bitacoraSchedulerOtherFiles.Where(x => x.PathFile.Equals(myFilesselected[0].Archivo) && !x.Comment.Contains("--borrado--")).ToList();

                    // The collections handed to the dialog view model are new ObservableCollection
                    // instances. Adding or removing items in the dialog therefore leaves this
                    // control's lists unchanged, though the record objects themselves are shared.
                    ISchedulerOtherFilesViewModel schedulerOtherFilesViewModel = App.ServiceProvider.GetService<ISchedulerOtherFilesViewModel>();
                    ObservableCollection<MyFilesScheduler> myfilesforWindows = new ObservableCollection<MyFilesScheduler>(resultquerymyScheduler);
                    ObservableCollection<BitacoraSchedulerOtherFiles> bitacoNewWindow = new ObservableCollection<BitacoraSchedulerOtherFiles>(resultquerybitacoraScheduler);
                    ObservableCollection<SchedulerOtherFilesExecute> schedulerexecuteNewWindow = new ObservableCollection<SchedulerOtherFilesExecute>(schedulerExecute);
                    List<MyFilesScheduler> pathsFiles = new List<MyFilesScheduler>();


                    schedulerOtherFilesViewModel.MyFilesScheduler = myfilesforWindows;
                    schedulerOtherFilesViewModel.bitacora = bitacoNewWindow;
                    schedulerOtherFilesViewModel.schedulerexecute = schedulerexecuteNewWindow;
                    schedulerOtherFilesViewModel.PathsFiles = new ObservableCollection<MyFilesScheduler>(pathsFiles);
                    BackupOtherFilesSchedulerDetails dialog = new BackupOtherFilesSchedulerDetails(schedulerOtherFilesViewModel, _repository, _mainWindowViewModel, _trackingUtil, _token);
                    // ShowDialog blocks until the window closes, so the reload after it runs only
                    // once the dialog is closed.
                    dialog.ShowDialog();
                    await refreshDataScheduler(resultquerymyScheduler);
                }
                //Calendarizacion multiple archivos
                else if(GridFiles.SelectedItems.Count() > 0)
                {
                    LoaderBehaivor(true, "Cargando...", true);

                    // Placeholder standing for the whole selection in the dialog's
                    // MyFilesScheduler list.
                    MyFilesScheduler all = new MyFilesScheduler();
                    all.PathFile = "Varios";

                    List<MyFiles> myFilesselected = GridFiles.SelectedItems.OfType<MyFiles>().ToList();

                    List<MyFilesScheduler> pathsFilesNewWindow = new List<MyFilesScheduler>();
                    pathsFilesNewWindow.Add(all);

                    List<MyFilesScheduler> myFilesScheduler = new List<MyFilesScheduler>();
                    List<BitacoraSchedulerOtherFiles> bitacoraSchedulerOtherFiles = new List<BitacoraSchedulerOtherFiles>();
                    List<SchedulerOtherFilesExecute> schedulerExecute = new List<SchedulerOtherFilesExecute>();

                    ISchedulerOtherFilesViewModel schedulerOtherFilesViewModel = App.ServiceProvider.GetService<ISchedulerOtherFilesViewModel>();

                    myFilesScheduler = _backupOtherFilesControlViewModel.MyFilesSchedulers.ToList();

                    var dataSelect = GridFiles.SelectedItems.OfType<MyFiles>().ToList();

                    var resultTodataSelect = dataSelect.Select(x => x.Archivo).ToList();

                    List<MyFilesScheduler> myfilesforWindows = new List<MyFilesScheduler>();

                    foreach (MyFiles list in  GridFiles.SelectedItems.OfType<MyFiles>().ToList())
                    {
                        // LastOrDefault picks the last cached record for each path; a selected
                        // path with no record adds null to PathsFiles.
                        var querymyScheduler = myFilesScheduler
                      .Where(x => x.PathFile.Equals(list.Archivo)).LastOrDefault();

                        myfilesforWindows.Add(querymyScheduler);
                    }



                    schedulerOtherFilesViewModel.MyFilesScheduler = new ObservableCollection<MyFilesScheduler>(pathsFilesNewWindow);

                    schedulerOtherFilesViewModel.bitacora = new ObservableCollection<BitacoraSchedulerOtherFiles>
                        (bitacoraSchedulerOtherFiles.Where(x => x.PathFile.Equals(myFilesselected[0].Archivo) && !x.Comment.Contains("--borrado--")).ToList());
              
                    // Execute entries are passed unfiltered, as in the single-row branch.
                    schedulerOtherFilesViewModel.schedulerexecute = new ObservableCollection<SchedulerOtherFilesExecute>(_backupOtherFilesControlViewModel.SchedulerOtherFilesExecute.ToList());
                    schedulerOtherFilesViewModel.PathsFiles = new ObservableCollection<MyFilesScheduler>(myfilesforWindows);

                    BackupOtherFilesSchedulerDetails dialog = new BackupOtherFilesSchedulerDetails(schedulerOtherFilesViewModel, _repository, _mainWindowViewModel, _trackingUtil, _token);
                    dialog.ShowDialog();
                    await refreshDataScheduler(myfilesforWindows);
                }
                else
                {
                    await Application.Current.Dispatcher.BeginInvoke(new Action(() => RadWindow.Alert(new DialogParameters
                    {
                        Content = "Seleccione un registro para calendarizar.",
                        Theme = new Office2016TouchTheme(),
                        Header = "Información",
                        Owner = topWindow ?? Application.Current.MainWindow
                    })));
                }

                // Hides the loader after all three branches; the catch hides it as well.
                LoaderBehaivor(false, "Cargando...", true);
            }
            catch (Exception ex)
            {
                await Application.Current.Dispatcher.BeginInvoke(new Action(() => RadWindow.Alert(new DialogParameters
                {
                    Content = ex.Message,
                    Theme = new Office2016TouchTheme(),
                    Header = "Error",
                    IconTemplate = Resources["IconTemplate"] as DataTemplate,
                    Owner = topWindow ?? Application.Current.MainWindow
                })));
                LoaderBehaivor(false, "Estado: Completado", true); ;
            }

        }

        /// <summary>
        /// Both checkbox handlers pass the row bound to the checkbox to changeMyFileScheduler; the
        /// sender's DataContext is expected to be a MyFiles row.
        /// </summary>
        private async void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = (CheckBox)sender;
            object row = checkBox.DataContext;
            MyFiles myFiles = (MyFiles)row;
            await changeMyFileScheduler(myFiles);
        }

        private async void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = (CheckBox)sender;
            object row = checkBox.DataContext;
            MyFiles myFiles = (MyFiles)row;
            await changeMyFileScheduler(myFiles);
        }

        /// <summary>
        /// Persists the row's MultipleFiles flag. It reads all records from the repository rather
        /// than the view model cache, takes the first one with the same path, and writes only when
        /// the stored flag differs. An event that leaves the value unchanged therefore causes no
        /// write and no loader, and a null row or an unknown path does nothing.
        /// </summary>
        private async Task changeMyFileScheduler(MyFiles myFiles)
        {
            Window topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);

            if(myFiles == null)
            {
                return;
            }

            var myFIlesScheduler = await _repository.GetAllAsync<MyFilesScheduler>();
            var currentMyFilesScheduler = myFIlesScheduler.FirstOrDefault(x => x.PathFile == myFiles.Archivo);
            // A stored null compares unequal to either row value, so such a record is written on
            // the first event.
            if (currentMyFilesScheduler != null && currentMyFilesScheduler.MultipleFiles != myFiles.MultipleFiles)
            {
                LoaderBehaivor(true, "Actualizando...", true);
                currentMyFilesScheduler.MultipleFiles = myFiles.MultipleFiles;
                var myFileSchedulersToUpdate = new List<MyFilesScheduler>()
                {
                    currentMyFilesScheduler
                };
                await _repository.UpdateAsync<MyFilesScheduler>(myFileSchedulersToUpdate);

                LoaderBehaivor(false, "Actualizando...", true);
          
            };

        }


        /// <summary>
        /// Opens the backup-limit window with the same selection rules and dialog view model setup
        /// as the scheduling handler: one row passes its own records, two or more pass a "Varios"
        /// placeholder plus the last record per path. BackupOtherFilesLimitWindows takes no main
        /// window view model. FileList is rebuilt after the window closes.
        /// </summary>
        private async void RadButton_Click_Backup_limit(object sender, RoutedEventArgs e)
        {
            //Obtener ventana superior que está bloqueando la operación actual.
            Window topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
            try
            {
                await _token.ValidateToken();

                if (GridFiles.SelectedItems.Count() == 1)
                {
                    LoaderBehaivor(true, "Cargando...", true);

                    List<MyFiles> myFilesselected = GridFiles.SelectedItems.OfType<MyFiles>().ToList();

                    List<MyFilesScheduler> myFilesSchedulers = new List<MyFilesScheduler>();
                    List<BitacoraSchedulerOtherFiles> bitacoraSchedulerOtherFiles = new List<BitacoraSchedulerOtherFiles>();
                    List<SchedulerOtherFilesExecute> schedulerExecute = new List<SchedulerOtherFilesExecute>();

                    myFilesSchedulers = _backupOtherFilesControlViewModel.MyFilesSchedulers.ToList();
                    bitacoraSchedulerOtherFiles = _backupOtherFilesControlViewModel.BitacoraSchedulerOtherFiles.ToList();
                    schedulerExecute = _backupOtherFilesControlViewModel.SchedulerOtherFilesExecute.ToList();

                    List<MyFilesScheduler> resultquerymyScheduler = myFilesSchedulers.Where(x => x.PathFile == myFilesselected[0].Archivo).ToList();

                    List<BitacoraSchedulerOtherFiles> resultquerybitacoraScheduler = bitacoraSchedulerOtherFiles.Where(x => x.PathFile.Equals(myFilesselected[0].Archivo) && !x.Comment.Contains("--borrado--")).ToList();

                    ISchedulerOtherFilesViewModel schedulerOtherFilesViewModel = App.ServiceProvider.GetService<ISchedulerOtherFilesViewModel>();
                    ObservableCollection<MyFilesScheduler> myfilesforWindows = new ObservableCollection<MyFilesScheduler>(resultquerymyScheduler);
                    ObservableCollection<BitacoraSchedulerOtherFiles> bitacoNewWindow = new ObservableCollection<BitacoraSchedulerOtherFiles>(resultquerybitacoraScheduler);
                    ObservableCollection<SchedulerOtherFilesExecute> schedulerexecuteNewWindow = new ObservableCollection<SchedulerOtherFilesExecute>(schedulerExecute);
                    List<MyFilesScheduler> pathsFiles = new List<MyFilesScheduler>();


                    schedulerOtherFilesViewModel.MyFilesScheduler = myfilesforWindows;
                    schedulerOtherFilesViewModel.bitacora = bitacoNewWindow;
                    schedulerOtherFilesViewModel.schedulerexecute = schedulerexecuteNewWindow;
                    schedulerOtherFilesViewModel.PathsFiles = new ObservableCollection<MyFilesScheduler>(pathsFiles);
                    // Modal like the scheduling dialog; the refresh after it runs once the window
                    // closes.
                    BackupOtherFilesLimitWindows dialog = new BackupOtherFilesLimitWindows(schedulerOtherFilesViewModel, _repository, _trackingUtil, _token);
                    dialog.ShowDialog();
                    await refreshDataScheduler(resultquerymyScheduler);
                }
                else if (GridFiles.SelectedItems.Count() > 0)
                {
                    LoaderBehaivor(true, "Cargando...", true);

                    MyFilesScheduler all = new MyFilesScheduler();
                    all.PathFile = "Varios";

                    List<MyFiles> myFilesselected = GridFiles.SelectedItems.OfType<MyFiles>().ToList();

                    List<MyFilesScheduler> pathsFilesNewWindow = new List<MyFilesScheduler>();
                    pathsFilesNewWindow.Add(all);

                    List<MyFilesScheduler> myFilesScheduler = new List<MyFilesScheduler>();
                    List<BitacoraSchedulerOtherFiles> bitacoraSchedulerOtherFiles = new List<BitacoraSchedulerOtherFiles>();
                    List<SchedulerOtherFilesExecute> schedulerExecute = new List<SchedulerOtherFilesExecute>();

                    ISchedulerOtherFilesViewModel schedulerOtherFilesViewModel = App.ServiceProvider.GetService<ISchedulerOtherFilesViewModel>();

                    myFilesScheduler = _backupOtherFilesControlViewModel.MyFilesSchedulers.ToList();

                    var dataSelect = GridFiles.SelectedItems.OfType<MyFiles>().ToList();

                    var resultTodataSelect = dataSelect.Select(x => x.Archivo).ToList();

                    List<MyFilesScheduler> myfilesforWindows = new List<MyFilesScheduler>();

                    foreach (MyFiles list in GridFiles.SelectedItems.OfType<MyFiles>().ToList())
                    {
                        var querymyScheduler = myFilesScheduler
                      .Where(x => x.PathFile.Equals(list.Archivo)).LastOrDefault();

                        myfilesforWindows.Add(querymyScheduler);
                    }



                    schedulerOtherFilesViewModel.MyFilesScheduler = new ObservableCollection<MyFilesScheduler>(pathsFilesNewWindow);

                    schedulerOtherFilesViewModel.bitacora = new ObservableCollection<BitacoraSchedulerOtherFiles>
                        (bitacoraSchedulerOtherFiles.Where(x => x.PathFile.Equals(myFilesselected[0].Archivo) && !x.Comment.Contains("--borrado--")).ToList());

                    schedulerOtherFilesViewModel.schedulerexecute = new ObservableCollection<SchedulerOtherFilesExecute>(_backupOtherFilesControlViewModel.SchedulerOtherFilesExecute.ToList());
                    schedulerOtherFilesViewModel.PathsFiles = new ObservableCollection<MyFilesScheduler>(myfilesforWindows);

                    BackupOtherFilesLimitWindows dialog = new BackupOtherFilesLimitWindows(schedulerOtherFilesViewModel, _repository, _trackingUtil, _token);
                    dialog.ShowDialog();
                    await refreshDataScheduler(myfilesforWindows);
                }
                else
                {
                    // The empty-selection text is the same as in the scheduling handler.
                    await Application.Current.Dispatcher.BeginInvoke(new Action(() => RadWindow.Alert(new DialogParameters
                    {
                        Content = "Seleccione un registro para calendarizar.",
                        Theme = new Office2016TouchTheme(),
                        Header = "Información",
                        Owner = topWindow ?? Application.Current.MainWindow
                    })));
                }

                LoaderBehaivor(false, "Cargando...", true);
            }
            catch (Exception ex)
            {
                await Application.Current.Dispatcher.BeginInvoke(new Action(() => RadWindow.Alert(new DialogParameters
                {
                    Content = ex.Message,
                    Theme = new Office2016TouchTheme(),
                    Header = "Error",
                    IconTemplate = Resources["IconTemplate"] as DataTemplate,
                    Owner = topWindow ?? Application.Current.MainWindow
                })));
                LoaderBehaivor(false, "Estado: Completado", true); ;
            }

        }
    }
}
