/*
 * Names two running-action categories; UploadFile is zero, the default value.
 */
namespace QuabeTix.Backup.Schema
{
    public enum RunningActionsCategories
    {
        UploadFile,
        SaveFile
    }
}
