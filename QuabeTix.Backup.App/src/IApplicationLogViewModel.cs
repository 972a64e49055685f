/*
 * Contract for a view model that exposes a bindable collection of Tracking entries and an
 * asynchronous refresh.
 */
using QuabeTix.Backup.App.Interface;
using QuabeTix.Backup.Schema;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace QuabeTix.Backup.App
{
    public interface IApplicationLogViewModel : IBaseViewModel
    {
        ObservableCollection<Tracking> Logs { get; set; }
        Task RefreshAsync();
    }
}
