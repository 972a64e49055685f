/*
 * Groups the title and the sub-view-models for the backup-limit, scheduler and email settings
 * shown in one configuration window.
 */
using QuabeTix.Backup.App.Interface;

namespace QuabeTix.Backup.App.ViewModel
{
    public class ConfigurationWindowsViewModel : IConfigurationWindowsViewModel
    {
        public string title { get; set; }
        public IBackupLimitWindowsViewModel backupLimitWindowViewModel { get; set ; }
        public ISchedulerViewModel schedulerViewModel { get; set ; }
        public IEmailConfigurationControlViewModel emailConfigurationControlViewModel { get; set ; }
    }
}
