/*
 * View model for the application log that keeps the injected tracking utility and exposes Logs, a
 * settable collection of Tracking entries that stays null until something assigns it.
 */
using QuabeTix.Backup.App.Interface;
using QuabeTix.Backup.Core;
using QuabeTix.Backup.Schema;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace QuabeTix.Backup.App.ViewModel
{
    public class ApplicationLogViewModel : BaseViewModel, IApplicationLogViewModel
    {
        private ITrackingUtil _trackingUtil;

        public ApplicationLogViewModel(ITrackingUtil trackinUtil)
        {
            _trackingUtil = trackinUtil;
        }

        public ObservableCollection<Tracking> Logs { get; set; }

        public async Task RefreshAsync()
        {
        }
    }
}
