/*
 * Holds the cloud backup companies list for binding, and starts with logout set to false.
 */
using QuabeTix.Backup.App.Interface;
using QuabeTix.Backup.Schema;
using System.Collections.ObjectModel;

namespace QuabeTix.Backup.App.ViewModel
{
    public class CloudBackupViewModel : BaseViewModel, ICloudBackupViewModel
    {
        public CloudBackupViewModel()
        {
            logout = false;
        }
        public ObservableCollection<CloudBackupCompany> CloudBackupCompanys { get; set; }

        public bool logout { get; set; }
    }
}
