/*
 * Base contract giving view models a loader visibility flag and a loading message.
 */
namespace QuabeTix.Backup.App.Interface
{
    public interface IBaseViewModel
    {
        bool LoaderVisibility { get; set; }
        string LoadingMessage { get; set; }
    }
}
