/*
 * Pairs a local path with a remote file name, a remote name and size text.
 */
namespace QuabeTix.Backup.Schema
{
    public class MyFilesToRemove
    {
        public int Id { get; set; }
        public string LocalPath { get; set; }
        public string RemoteFileName { get; set; }
        public string RemoteName { get; set; }
        public string size { get; set; }
    }
}
