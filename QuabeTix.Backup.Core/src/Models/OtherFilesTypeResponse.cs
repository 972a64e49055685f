namespace QuabeTix.Backup.Core.Models
{
    /// <summary>
    /// What the cloud file listing returns; the name is sent as the request's responseType.
    /// </summary>
    public enum OtherFilesTypeResponse
    {
        data,
        count,
        Filesystem
    }
}
