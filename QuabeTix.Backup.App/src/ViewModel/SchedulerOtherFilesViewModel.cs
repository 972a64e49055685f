/*
 * Data holder implementing ISchedulerOtherFilesViewModel with auto-properties only. It does not
 * implement change notification, so bound views see no updates when a property is reassigned.
 * Every collection starts as null until a caller assigns one.
 */
using QuabeTix.Backup.App.Interface;
using QuabeTix.Backup.Schema;
using System;
using System.Collections.ObjectModel;

namespace QuabeTix.Backup.App.ViewModel
{
    public class SchedulerOtherFilesViewModel : ISchedulerOtherFilesViewModel
    {
        public ObservableCollection<MyFilesScheduler> MyFilesScheduler { get; set; }
        public ObservableCollection<BitacoraSchedulerOtherFiles> bitacora { get; set; }
        public ObservableCollection<SchedulerOtherFilesExecute> schedulerexecute { get; set; }
        /// <summary>
        /// On a new instance, daysmonth, hourpermonth and minutepermonth start at 0 and GUID starts
        /// at Guid.Empty.
        /// </summary>
        public int daysmonth { get; set; }
        public Guid GUID { get; set; }
        public string Alias { get; set; }
        public string Datescheduler { get; set; }
        public int hourpermonth { get; set; }
        public int minutepermonth { get; set; }
        /// <summary>
        /// showadd is a string and showaddgrid is a bool; both keep their defaults, null and false,
        /// until set.
        /// </summary>
        public string showadd { get; set; }

        public bool showaddgrid { get; set; }

        public ObservableCollection<MyFilesScheduler> PathsFiles { get; set; }
    }
}
