/*
 * Data holder for the backup limit window, with settable properties for scheduler entries, the
 * backup limit, monthly day and time fields, labels and margin text, and no logic of its own.
 */
using System;
using System.Collections.ObjectModel;
using QuabeTix.Backup.App.Interface;
using QuabeTix.Backup.Core;
using QuabeTix.Backup.Schema;

namespace QuabeTix.Backup.App.ViewModel
{
    public class BackupLimitWindowsModel : IBackupLimitWindowsViewModel
    {
        #region properties
        /// <summary>
        /// Setting these properties raises no change notification, so a bound view only shows the
        /// values present when it reads them.
        /// </summary>
        public ObservableCollection<SchedulerDate> schedulerDates { get; set; }
        public Int32 backupLimitNumber { get; set; }

        public Int32 daysmonth { get; set; }
        public Guid GUID { get; set; }

        public String Alias { get; set; }

        public String Datescheduler { get; set; }

        public Int32 hourpermonth { get; set; }
        public Int32 minutepermonth { get; set; }

        public String showadd { get; set; }

        public Boolean globalConfiguration { get; set; }

        public String TagTitleResource { get; set; }
        public String MarginName { get; set; }

        public String TagTitleElement { get; set; }
        public String TagInfoElement { get; set; }
        #endregion
    }
}
