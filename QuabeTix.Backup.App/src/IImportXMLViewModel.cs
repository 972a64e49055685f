/*
 * Contract with only a loader visibility flag and an asynchronous refresh.
 */
using QuabeTix.Backup.App.Interface;
using QuabeTix.Backup.Schema;
using System.Threading.Tasks;

namespace QuabeTix.Backup.App
{
    public interface IImportXMLViewModel
    {
        bool LoaderVisibility { get; set; }
        Task RefreshAsync();
    }
}
