/*
 * Size record for a file path: the count of files inside, the size as a float, a comment, an
 * optional multiple-files flag and an optional backup limit.
 */
using System;

namespace QuabeTix.Backup.Schema
{
    public class MyFilesSizes
    {
        public Guid ID { get; set; }
        public string PathFile { get; set; }
        public int CountFilesInside { get; set; }
        public float SizeFile { get; set; }
        public string Comment { get; set; }
        public bool? MultipleFiles { get; set; }
        public int? BackupsLimitNumber { get; set; }
    }
}
