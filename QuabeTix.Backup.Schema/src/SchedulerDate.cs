/*
 * Per-item backup schedule. It carries identity text, the daysmonth/hourweek TimeSpans, seven week
 * strings, an optional backup limit with "use configuration" strings, an update timestamp and
 * optional database sizes. GlobalConfiguration builds one of these from its own settings and
 * accepts one back, and clone copies an instance field by field.
 */
using System;

namespace QuabeTix.Backup.Schema
{
    public class SchedulerDate :BaseEntity
    {
        public Guid GUID { get; set; }
        public string Alias { get; set; }
        public string Name { get; set; }
        public string ProductName { get; set; }
        public string RFC { get; set; }
        public string DirectoryBase { get; set; } // Only infomative not Update field.        
        public TimeSpan daysmonth { get; set; } // Days of the month in which the Backup will generate
        public TimeSpan hourweek { get; set; } // Hour in which the backup will generate
        public string week1 { get; set; }
        public string week2 { get; set; }
        public string week3 { get; set; }
        public string week4 { get; set; }
        public string week5 { get; set; }
        public string week6 { get; set; }
        public string week7 { get; set; }
        public string lastupdate { get; set; }
        /// <summary>
        /// A null limit, or one not above zero, makes the GlobalConfiguration constructor set its
        /// limit flag to "0".
        /// </summary>
        public int? BackupsLimitNumber { get; set; }
        public string BackupsLimitNumberUseConfiguration { get; set; }
        public string SchedulerDateUseConfiguration { get; set; }
        public DateTime UTS { get; set; }
        public decimal? SizeCompanyDB { get; set; }
        public decimal? SizeADDDB { get; set; }

        /// <summary>
        /// Each property listed, including the inherited ID, goes to a new object. Strings are
        /// immutable, and TimeSpan, DateTime and the nullable numbers are values, so edits to the
        /// copy never reach the original.
        /// </summary>
        public SchedulerDate clone()
        {
            return new SchedulerDate()
            {
                ID = this.ID,
                GUID = this.GUID,
                Alias = this.Alias,
                Name = this.Name,
                ProductName = this.ProductName,
                RFC = this.RFC,
                DirectoryBase = this.DirectoryBase,
                daysmonth = this.daysmonth,
                hourweek = this.hourweek,
                week1 = this.week1,
                week2 = this.week2,
                week3 = this.week3,
                week4 = this.week4,
                week5 = this.week5,
                week6 = this.week6,
                week7 = this.week7,
                lastupdate = this.lastupdate,
                BackupsLimitNumber = this.BackupsLimitNumber,
                BackupsLimitNumberUseConfiguration = this.BackupsLimitNumberUseConfiguration,
                SchedulerDateUseConfiguration = this.SchedulerDateUseConfiguration,
                UTS = this.UTS,
                SizeADDDB = this.SizeADDDB,
                SizeCompanyDB = this.SizeCompanyDB,

            };
        }
    }
}
