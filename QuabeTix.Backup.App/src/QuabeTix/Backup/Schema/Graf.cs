/*
 * Plain data class with only settable properties: a Brush, four strings, a decimal Amount and an
 * int margin.
 */
using System.Windows.Media;

namespace QuabeTix.Backup.Schema
{
    public class Graf
    {
        public Brush SliceColor { get; set; }
        public string Title { get; set; }
        public string TitleWithMB { get; set; }
        public decimal Amount { get; set; }
        public string TotalStorage { get; set; }
        public string insidegraf { get; set; }
        public int margin { get; set; }

    }
}
