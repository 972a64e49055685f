/*
 * Wraps a list of ArrayArchivos entries under the name data.
 */
using System.Collections.Generic;

namespace QuabeTix.Backup.Schema
{
    public class StructOtherFiles
    {
        public List<ArrayArchivos> data { get; set; }
    }
}
