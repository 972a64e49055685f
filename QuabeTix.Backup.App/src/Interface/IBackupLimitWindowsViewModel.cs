/*
 * Contract for a backup limit window's view model. It holds a numeric backup limit and scheduling
 * fields: GUID, Alias, date text, day, hour and minute per month, and a SchedulerDate collection.
 * It also holds title, margin and tag strings for layout.
 */
using QuabeTix.Backup.Schema;
using System;
using System.Collections.ObjectModel;

namespace QuabeTix.Backup.App.Interface
{
    public interface IBackupLimitWindowsViewModel
    {
        int backupLimitNumber { get; set; }
        public Guid GUID { get; set; }
        public string Alias { get; set; }
        public string Datescheduler { get; set; }
        public int daysmonth { get; set; }
        public int hourpermonth { get; set; }
        public int minutepermonth { get; set; }
        public ObservableCollection<SchedulerDate> schedulerDates { get; set; }
        public string showadd { get; set; }

        /// <summary>
        /// globalConfiguration and the tag and margin strings also appear by name on
        /// ISchedulerViewModel.
        /// </summary>
        public bool globalConfiguration { get; set; }
        public string TagTitleResource { get; set; }
        public string MarginName { get; set; }
        public string TagTitleElement { get; set; }
        public string TagInfoElement { get; set; }
    }
}
