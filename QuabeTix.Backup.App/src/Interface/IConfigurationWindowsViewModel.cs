/*
 * Contract for a configuration window's view model that groups the backup limit, scheduler and
 * email configuration view models under one title.
 */
using QuabeTix.Backup.Schema;

namespace QuabeTix.Backup.App.Interface
{
    public interface IConfigurationWindowsViewModel
    {
        IBackupLimitWindowsViewModel backupLimitWindowViewModel { get; set; }
        ISchedulerViewModel schedulerViewModel { get; set; }

        IEmailConfigurationControlViewModel emailConfigurationControlViewModel { get; set; }

        public string title { get; set; }

    }
}
