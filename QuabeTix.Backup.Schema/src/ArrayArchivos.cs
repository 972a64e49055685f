namespace QuabeTix.Backup.Schema
{
    /// <summary>
    /// One node of the cloud file tree: a folder (IsFile "0") or a file (IsFile "1"), linked to
    /// its folder by ParentID (0 at the root). Size is text with two decimals.
    /// </summary>
    public class ArrayArchivos
    {
        public int ID { get; set; }
        public int ParentID { get; set; }
        public string Name { get; set; }
        public string Date { get; set; }
        public string IsFile { get; set; }
        public string size { get; set; }
        public string ImageSource { get; set; }
    }
}
