/*
 * Contract for a view model showing ActionTracking entries, with loader visibility and message
 * declared directly rather than inherited from IBaseViewModel.
 */
using QuabeTix.Backup.Schema;
using System.Collections.ObjectModel;

namespace QuabeTix.Backup.App.Interface
{
    public interface ILogUserControlViewModel
    {
        ObservableCollection<ActionTracking> ActionTracking { get; set; }
        public bool LoaderVisibility { get; set; }
        public string LoadingMessage { get; set; }
    }
}
