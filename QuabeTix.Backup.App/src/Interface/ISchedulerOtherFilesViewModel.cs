/*
 * Contract for a view model that schedules other files. It holds an identity and alias, a date
 * string, and monthly day, hour and minute values. Its collections cover schedulers, paths,
 * Bitacora records and executions.
 */
using QuabeTix.Backup.Schema;
using System;
using System.Collections.ObjectModel;

namespace QuabeTix.Backup.App.Interface
{
    public interface ISchedulerOtherFilesViewModel
    {
        public Guid GUID { get; set; }
        public string Alias { get; set; }
        public string Datescheduler { get; set; }
        public int daysmonth { get; set; }
        /// <summary>
        /// daysmonth, hourpermonth and minutepermonth are plain ints, so the contract itself
        /// accepts any int value.
        /// </summary>
        public int hourpermonth { get; set; }
        public int minutepermonth { get; set; }
        public ObservableCollection<MyFilesScheduler> MyFilesScheduler { get; set; }
        /// <summary>
        /// PathsFiles uses the same MyFilesScheduler element type as MyFilesScheduler, so both
        /// lists hold the same kind of entry.
        /// </summary>
        public ObservableCollection<MyFilesScheduler> PathsFiles { get; set; }
        public ObservableCollection<BitacoraSchedulerOtherFiles> bitacora { get; set; }
        public ObservableCollection<SchedulerOtherFilesExecute> schedulerexecute { get; set; }
        public string showadd { get; set; }
        public bool showaddgrid { get; set; }
    }
}
