/*
 * Contract for a view model exposing a bindable list of CloudBackupCompany items and a logout
 * flag.
 */
using QuabeTix.Backup.App.Interface;
using QuabeTix.Backup.Schema;
using System.Collections.ObjectModel;

namespace QuabeTix.Backup.App
{
    public interface ICloudBackupViewModel : IBaseViewModel
    {
        ObservableCollection<CloudBackupCompany> CloudBackupCompanys { get; set; }
        bool logout { get; set; }

    }
}
