/*
 * Implements IImportXMLViewModel with a RefreshAsync that completes immediately and a plain
 * LoaderVisibility flag.
 */
using QuabeTix.Backup.App.ViewModel;
using System.Threading.Tasks;

namespace QuabeTix.Backup.App
{
    public class ImportXMLViewModel : IImportXMLViewModel
    {
        public bool LoaderVisibility { get; set; }
        
        public Task RefreshAsync()
        {
            return Task.CompletedTask;
        }
    }
}
