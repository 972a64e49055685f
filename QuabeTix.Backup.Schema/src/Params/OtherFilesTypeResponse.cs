/*
 * Selects a count or data form for an other-files response; Count is the zero default.
 */
namespace QuabeTix.Backup.Schema.Params
{
    public enum OtherFilesTypeResponse
    {
        Count,
        Data
    }
}
