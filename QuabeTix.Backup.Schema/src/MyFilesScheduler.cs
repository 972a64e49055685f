/*
 * Schedule record for one file path. It holds the same daysmonth/hourweek TimeSpans, seven week
 * strings, UTS and optional backup limit that SchedulerDate uses, plus comment, cloud path and
 * file-count data.
 */
using System;

namespace QuabeTix.Backup.Schema
{
    public class MyFilesScheduler : BaseEntity
    {
        public Guid ID { get; set; }
        public string PathFile { get; set; }
        public int CountFilesInside { get; set; }
        public string Date { get; set; }        
        public string Comment { get; set; }
        public TimeSpan Daysmonth { get; set; }
        public TimeSpan Hourweek { get; set; }
        public string LastUpdate { get; set; }
        public string Week1 { get; set; }
        public string Week2 { get; set; }
        public string Week3 { get; set; }
        public string Week4 { get; set; }
        public string Week5 { get; set; }
        public string Week6 { get; set; }
        public string Week7 { get; set; }
        public string Respaldo { get; set; }
        public string pathnube { get; set; }  
        /// <summary>
        /// MultipleFiles is nullable here, unlike the bool in MyFiles, so a record may leave it
        /// unset.
        /// </summary>
        public bool? MultipleFiles { get; set; }
        public DateTime UTS { get; set; }
        public int? BackupsLimitNumber { get; set; }
    }
}
