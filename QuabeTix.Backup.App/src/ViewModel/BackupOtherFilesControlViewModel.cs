/*
 * Loads the locally stored file schedules, their log entries and their execution records through
 * the repository, and turns each schedule into a display row with readable schedule and
 * backup-limit text. Refresh runs the three loads in order: GetMyFiles, then
 * GetBitacoraSchedulerOtherFiles, then GetSchedulerOtherFilesExecutes. It puts each result in a
 * new ObservableCollection, then passes the schedules to setvalues to build the MyFiles rows.
 * setvalues builds each row's texts with SetStringScheduler and SetStringBackupLimit. The
 * collection properties are plain auto-properties, so swapping them raises no PropertyChanged.
 */
using QuabeTix.Backup.App.Interface;
using QuabeTix.Backup.Core;
using QuabeTix.Backup.Core.Utils;
using QuabeTix.Backup.Schema;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace QuabeTix.Backup.App.ViewModel
{
    public class BackupOtherFilesControlViewModel : BaseViewModel, IBackupOtherFilesControlViewModel
    {
        #region Properties
        public ObservableCollection<MyFilesScheduler> misschedulers { get; set; }
        public ObservableCollection<MyFilesScheduler> MyFilesScheduler { get; set; }
        public bool logout { get; set; }
        /// <summary>
        /// Display rows that setvalues builds from MyFilesSchedulers on each Refresh, one row per
        /// schedule in the same order.
        /// </summary>
        public ObservableCollection<MyFiles> Myfiles { get; set; }
        /// <summary>
        /// Every MyFilesScheduler record from the repository, replaced on each Refresh.
        /// </summary>
        public ObservableCollection<MyFilesScheduler> MyFilesSchedulers { get; set; }
        /// <summary>
        /// This explicit interface implementation has its own backing value, so code that goes
        /// through IBackupOtherFilesControlViewModel does not see the public misschedulers property
        /// above.
        /// </summary>
        ObservableCollection<MyFilesScheduler> IBackupOtherFilesControlViewModel.misschedulers { get; set; }


        /// <summary>
        /// Log entries from the repository, newest first, replaced on each Refresh.
        /// </summary>
        public ObservableCollection<BitacoraSchedulerOtherFiles> BitacoraSchedulerOtherFiles { get; set; }
        public ObservableCollection<SchedulerOtherFilesExecute> SchedulerOtherFilesExecute { get; set; }
        #endregion Properties
        #region Injection
        private IAWSManager _aWSManager;
        private ITrackingUtil _trackingUtil;
        private IRepository _repository;
        private IToken _token;

        public BackupOtherFilesControlViewModel(IAWSManager aWSManager, ITrackingUtil trackingUtil, IToken token
            , IRepository repository)
        {
            _aWSManager = aWSManager;
            _trackingUtil = trackingUtil;
            _repository = repository;
            _token = token;
            logout = false;
        }
        #endregion Injection

        #region Interface Methods

        /// <summary>
        /// The loads are awaited one after another, and setvalues runs only after MyFilesSchedulers
        /// has been assigned, because the rows are built from that collection.
        /// </summary>
        public async Task Refresh()
        {
            try
            {
                Guid identity = _token.AccessToken.IdentityID;
                List<MyFilesScheduler> data2 = new List<MyFilesScheduler>();
                 
                List<MyFilesScheduler> listmyschedulefile= await GetMyFiles();
                MyFilesSchedulers = new ObservableCollection<MyFilesScheduler>(listmyschedulefile);

                List<BitacoraSchedulerOtherFiles> bitacoraschedulerotherfiles= await GetBitacoraSchedulerOtherFiles();
                BitacoraSchedulerOtherFiles = new ObservableCollection<BitacoraSchedulerOtherFiles>(bitacoraschedulerotherfiles);

                List<SchedulerOtherFilesExecute> schedulerotherfilesexecute= await GetSchedulerOtherFilesExecutes();
                SchedulerOtherFilesExecute= new ObservableCollection<SchedulerOtherFilesExecute>(schedulerotherfilesexecute);


                // ToList copies the collection into a new list, so setvalues works on a snapshot
                // of the schedules just loaded.
                List<MyFiles> _MyFiles = await setvalues(MyFilesSchedulers.ToList());
                Myfiles = new ObservableCollection<MyFiles>(_MyFiles);
                List<MyFilesScheduler> getallmyfilesschedelerlist = await _repository.GetAllAsync<MyFilesScheduler>();

                data2 = getallmyfilesschedelerlist;

                Console.WriteLine(MyFilesSchedulers);

            }
            catch (Exception ex)
            {
                // A failure in any step goes to the caller. Properties assigned before the failing
                // step keep their new values, and later ones keep their old values.
                throw ex;
            }

        }

        /// <summary>
        /// Returns the repository's full MyFilesScheduler list with no filtering. A repository
        /// failure goes to the caller.
        /// </summary>
        public async Task<List<MyFilesScheduler>> GetMyFiles() {
            List<MyFilesScheduler> myfilelist = new List<MyFilesScheduler>();

            try
            {
                List<MyFilesScheduler> getallmyfilesschedelerlist = await _repository.GetAllAsync<MyFilesScheduler>();

                myfilelist = getallmyfilesschedelerlist;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return myfilelist;
        }
        public async Task<List<BitacoraSchedulerOtherFiles>> GetBitacoraSchedulerOtherFiles() {
            List<BitacoraSchedulerOtherFiles> bitacoralist = new List<BitacoraSchedulerOtherFiles>();
            try
            {
                List<BitacoraSchedulerOtherFiles> bitacora = await _repository.GetAllAsync<BitacoraSchedulerOtherFiles>();
                bitacoralist = bitacora;
                // Sorts by Date converted with Convert.ToDateTime, newest first. A Date that
                // cannot be converted throws, and the whole load fails.
                bitacoralist = bitacoralist.OrderByDescending(o => Convert.ToDateTime(o.Date)).ToList();

            }
            catch (Exception ex)
            {
                throw ex;
            }
            return bitacoralist;
        }
        /// <summary>
        /// Returns every SchedulerOtherFilesExecute record from the repository, unsorted.
        /// </summary>
        public async Task<List<SchedulerOtherFilesExecute>> GetSchedulerOtherFilesExecutes() {
            List<SchedulerOtherFilesExecute> schedulerotherfilesexecutelist = new List<SchedulerOtherFilesExecute>();
            try
            {
                List<SchedulerOtherFilesExecute> myfilesscheduler = await _repository.GetAllAsync<SchedulerOtherFilesExecute>();
                schedulerotherfilesexecutelist = myfilesscheduler;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return schedulerotherfilesexecutelist;
        }

        /// <summary>
        /// Makes one MyFiles row per schedule, in input order. Each row holds the path and its
        /// CalculateMD5 result, a null MultipleFiles read as false, the file count, the date text,
        /// the backed-up flag, and the schedule and limit texts. An empty input gives an empty
        /// list.
        /// </summary>
        public async Task<List<MyFiles>> setvalues(List<MyFilesScheduler> myschedulersfiles) { 
            List<MyFiles> myfileslist=new List<MyFiles>();

            foreach (MyFilesScheduler missche in myschedulersfiles)
            {
                string actualizar;
                string eliminar;
                string updatedDate;

                actualizar = await SetStringScheduler(missche);
                eliminar = SetStringBackupLimit(missche);
                updatedDate = missche.Date.ToString();

                myfileslist.Add(new MyFiles()
                {
                    Archivo = missche.PathFile,
                    MD5 = missche.PathFile.CalculateMD5(),
                    MultipleFiles = missche.MultipleFiles ?? false,
                    CountFilesInside = missche.CountFilesInside,
                    Fecha = updatedDate,
                    Respaldado = missche.Respaldo,
                    Actualizar = actualizar,
                    Eliminar = eliminar
                });
            }

            return myfileslist;

        }

        /// <summary>
        /// A monthly schedule (non-zero Daysmonth) wins over a weekly one (non-zero Hourweek). When
        /// both are zero, the text is "Programar". For example, Daysmonth of 15 days, 9 hours and 0
        /// minutes gives "Día 15 9:00".
        /// </summary>
        public async Task<string> SetStringScheduler(MyFilesScheduler registro) {
            TimeSpan defaulttimespan = new TimeSpan(0);

            string days = string.Empty;
            string update = string.Empty;

            if (registro.Daysmonth != defaulttimespan)
            {
                // Only a zero minute becomes "00". Other minutes print as they are, so 7 gives "7"
                // and 45 gives "45".
                string minutes = registro.Daysmonth.Minutes.ToString() == "0" ? "00" : registro.Daysmonth.Minutes.ToString();
                update = string.Format("Día {0} {1}:{2}", registro.Daysmonth.Days, registro.Daysmonth.Hours, minutes);
            }
            else if (registro.Hourweek != defaulttimespan)
            {
                // Each WeekN flag counts only when it is exactly the string "True",
                // case-sensitive. With Week1 and Week3 set and Hourweek 18:30, days becomes " L MI
                // " and the result is "( L MI ) 18:30".
                if (registro.Week1 == "True")
                {
                    days += " L ";
                }

                if (registro.Week2 == "True")
                {
                    days += "MA ";
                }

                if (registro.Week3 == "True")
                {
                    days += "MI ";
                }

                if (registro.Week4 == "True")
                {
                    days += "J ";
                }

                if (registro.Week5 == "True")
                {
                    days += "V ";
                }

                if (registro.Week6 == "True")
                {
                    days += "S ";
                }

                if (registro.Week7 == "True")
                {
                    days += "D";
                }
                string minutes = registro.Hourweek.Minutes.ToString() == "0" ? "00" : registro.Hourweek.Minutes.ToString();
                update = string.Format("({0}) {1}:{2}", days, registro.Hourweek.Hours, minutes);
            }
            else
            {
                update = "Programar";
            }

            return update;
        }
        /// <summary>
        /// A positive BackupsLimitNumber becomes its plain number text, so 5 gives "5". Zero or a
        /// negative number gives "Programar".
        /// </summary>
        public string SetStringBackupLimit(MyFilesScheduler registro) {
            string delete = string.Empty;

            if (registro.BackupsLimitNumber > 0)
            {
                delete = string.Format("{0}", registro.BackupsLimitNumber);
            }
            else
            {
                delete = "Programar";
            }


            return delete;
        }
        #endregion Interface Methods

    }
}
