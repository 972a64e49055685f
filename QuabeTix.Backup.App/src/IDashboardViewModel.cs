/*
 * Contract for a view model exposing CloudBackupCompany, DataCloud, Graf and DataUser collections
 * for binding, with an async Refresh and a logout flag.
 */
using QuabeTix.Backup.App.Interface;
using QuabeTix.Backup.Schema;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace QuabeTix.Backup.App
{
    public interface IDashboardViewModel : IBaseViewModel
    {
        ObservableCollection<CloudBackupCompany> CloudBackupCompanys { get; set; }
        ObservableCollection<DataCloud> DataClouds { get; set; }
        ObservableCollection<Graf> Grafs { get; set; }
        ObservableCollection<DataUser> datauser { get; set; }

        Task Refresh();
        bool logout { get; set; }

    }
}
