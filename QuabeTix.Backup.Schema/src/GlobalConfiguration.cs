/*
 * Holds the global backup configuration and converts it to and from the per-item SchedulerDate
 * form. The SchedulerDate constructor copies the schedule and derives the two "1"/"0" activation
 * strings from it. toSchedulerDate maps those strings back into the UseConfiguration fields of a
 * SchedulerDate labelled as the global configuration. The flags are strings, not booleans, so
 * callers compare them against "1" and "0". Both constructors set IDT to 1 and leave the
 * email-alert fields and Version null.
 */
using System;
using System.Runtime.Serialization;

namespace QuabeTix.Backup.Schema
{
    public class GlobalConfiguration : BaseEntity
    {
        [DataMember]
        public int IDT { get; set; }
        [DataMember]
        public DateTime TS { get; set; }

        // Generate Limited Number of Backup
        [DataMember]
        public string GlobalBackupLimitNumerActive { get; set; }

        [DataMember]
        public int? BackupsLimitNumber { get; set; }

        // Generate Scheduler Automatic Backups
        [DataMember]
        public string GlobalScheduledBackupsActive { get; set; }

        // User Platform Scheduler                      
        [DataMember]
        public TimeSpan daysmonth { get; set; } // Days in month                           
        [DataMember]
        public TimeSpan hourweek { get; set; } // Hour Create Backup

        [DataMember]
        public string week1 { get; set; }
        [DataMember]
        public string week2 { get; set; }
        [DataMember]
        public string week3 { get; set; }
        [DataMember]
        public string week4 { get; set; }
        [DataMember]
        public string week5 { get; set; }
        [DataMember]
        public string week6 { get; set; }
        [DataMember]
        public string week7 { get; set; }
        [DataMember]
        public DateTime UTSscheduler { get; set; } // Schedule Update
        [DataMember]
        public DateTime? UTSEmailAlert { get; set; } // Schedule Email Alert

        [DataMember]
        public int? DayEmailAlert { get; set; }

        [DataMember]
        public string Version { get; set; }
        /// <summary>
        /// Default state: zero TimeSpans mean no schedule, there are no week entries, both features
        /// are "0" with a limit of 0, and UTSscheduler is the current local time.
        /// </summary>
        public GlobalConfiguration()
        {
            TimeSpan TimeSpan = new TimeSpan(0);
            this.IDT = 1;
            this.TS = DateTime.Now;
            this.daysmonth = TimeSpan;
            this.hourweek = TimeSpan;
            this.week1 = null;
            this.week2 = null;
            this.week3 = null;
            this.week4 = null;
            this.week5 = null;
            this.week6 = null;
            this.week7 = null;
            this.UTSscheduler = DateTime.Now;

            this.GlobalScheduledBackupsActive = "0";
            this.BackupsLimitNumber = 0;
            this.GlobalBackupLimitNumerActive = "0";
            this.DayEmailAlert = null;
            this.UTSEmailAlert = null;
            this.Version = null;
        }
        /// <summary>
        /// Reads schedulerDate without a null check, so a null argument throws
        /// NullReferenceException. TS is set to now, while UTSscheduler takes the source's UTS.
        /// </summary>
        public GlobalConfiguration(SchedulerDate schedulerDate)
        {
            TimeSpan TimeSpan = new TimeSpan(0);
            this.IDT = 1;
            this.TS = DateTime.Now;
            this.daysmonth = schedulerDate.daysmonth;
            this.hourweek = schedulerDate.hourweek;
            this.week1 = schedulerDate.week1;
            this.week2 = schedulerDate.week2;
            this.week3 = schedulerDate.week3;
            this.week4 = schedulerDate.week4;
            this.week5 = schedulerDate.week5;
            this.week6 = schedulerDate.week6;
            this.week7 = schedulerDate.week7;

            this.GlobalScheduledBackupsActive = "0";

            this.UTSscheduler = schedulerDate.UTS;
            this.BackupsLimitNumber = schedulerDate.BackupsLimitNumber;

            // This is a lifted comparison: a null limit compares false, so null, 0 or a negative
            // limit gives "0", and a limit of 5 gives "1".
            this.GlobalBackupLimitNumerActive = (schedulerDate.BackupsLimitNumber > 0) ? "1" : "0";

            // Scheduling counts as active when either TimeSpan differs from zero. For example,
            // daysmonth zero with hourweek 02:00 gives "1", and both zero gives "0". This
            // assignment replaces the "0" set earlier.
            this.GlobalScheduledBackupsActive = (this.daysmonth != TimeSpan || this.hourweek != TimeSpan) ? "1" : "0";

            this.DayEmailAlert = null;
            this.UTSEmailAlert = null;
            this.Version = null;
        }

        /// <summary>
        /// GUID is Guid.Empty, and Alias, RFC, DirectoryBase and lastupdate are null, so the result
        /// identifies no company. ID and the size fields are left at their defaults.
        /// </summary>
        public SchedulerDate toSchedulerDate()
        {
            return new SchedulerDate()
            {
                GUID = Guid.Empty,
                Alias = null,
                Name = "Configuración Global",
                ProductName = "Configuración Global",
                RFC = null,
                DirectoryBase = null,
                daysmonth = this.daysmonth,
                hourweek = this.hourweek,
                week1 = this.week1,
                week2 = this.week2,
                week3 = this.week3,
                week4 = this.week4,
                week5 = this.week5,
                week6 = this.week6,
                week7 = this.week7,
                UTS = this.UTSscheduler,
                lastupdate = null,
                BackupsLimitNumber = this.BackupsLimitNumber,
                BackupsLimitNumberUseConfiguration = this.GlobalBackupLimitNumerActive,
                SchedulerDateUseConfiguration = this.GlobalScheduledBackupsActive,
            };
        }
    }
}
