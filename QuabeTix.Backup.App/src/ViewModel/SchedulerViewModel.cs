/*
 * Data holder implementing ISchedulerViewModel with auto-properties only and no change
 * notification. Its three collections start as null, so callers must assign them before adding
 * items. On a new instance the ints start at 0 and GUID at Guid.Empty.
 */
using QuabeTix.Backup.App.Interface;
using QuabeTix.Backup.Schema;
using System;
using System.Collections.ObjectModel;

namespace QuabeTix.Backup.App.ViewModel
{
    public class SchedulerViewModel : ISchedulerViewModel
    {
        public ObservableCollection<SchedulerDate> schedulerDates { get; set; }
        public ObservableCollection<BitacoraScheduler> bitacora { get; set; }
        public ObservableCollection<SchedulerExecute> schedulerexecute { get; set; }
        public int daysmonth { get; set; }
        public Guid GUID { get; set; }
        public string Alias { get; set; }
        public string Datescheduler { get; set; }
        public int hourpermonth { get; set; }
        public int minutepermonth { get; set; }
        public string showadd { get; set; }
        /// <summary>
        /// globalConfiguration starts false, and nothing in this class sets it.
        /// </summary>
        public bool globalConfiguration { get; set; }

        public bool showaddgrid { get; set; }

        /// <summary>
        /// The four layout strings start as null.
        /// </summary>
        public string TagTitleResource { get; set; }
        public string MarginName { get; set; }
        public string AliasHeader { get; set; }
        public string TagTitleElement { get; set; }
    }
}
