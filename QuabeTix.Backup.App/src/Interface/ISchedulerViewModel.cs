/*
 * Contract for a scheduler view model laid out like ISchedulerOtherFilesViewModel, but over
 * SchedulerDate, BitacoraScheduler and SchedulerExecute collections. It adds a globalConfiguration
 * flag and strings for the title resource, margin, alias header and title element.
 */
using QuabeTix.Backup.Schema;
using System;
using System.Collections.ObjectModel;

namespace QuabeTix.Backup.App.Interface
{
    public interface ISchedulerViewModel
    {
        public Guid GUID { get; set; }
        public string Alias { get; set; }
        public string Datescheduler { get; set; }
        /// <summary>
        /// These monthly values are plain ints, so the contract accepts any int value; no range is
        /// enforced at this level.
        /// </summary>
        public int daysmonth { get; set; }
        public int hourpermonth { get; set; }
        public int minutepermonth { get; set; }
        public ObservableCollection<SchedulerDate> schedulerDates { get; set; }
        public ObservableCollection<BitacoraScheduler> bitacora { get; set; }
        public ObservableCollection<SchedulerExecute> schedulerexecute { get; set; }
        public string showadd { get; set; }
        public bool globalConfiguration { get; set; }
        public bool showaddgrid { get; set; }

        public string TagTitleResource { get; set; }
        public string MarginName { get; set; }
        public string AliasHeader { get; set; }
        public string TagTitleElement { get; set; }
    }
}
