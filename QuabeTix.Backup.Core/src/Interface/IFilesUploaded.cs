/*
 * Declares an internal class with no members, fields or base type.
 */
namespace QuabeTix.Backup.Core.Interface
{
    class IFilesUploaded
    {
    }
}
