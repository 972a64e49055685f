/*
 * Contract for a view model with several observable collections: MyFilesScheduler entries,
 * BitacoraSchedulerOtherFiles records, SchedulerOtherFilesExecute items and MyFiles records. It
 * also declares an async Refresh and a logout flag.
 */
using QuabeTix.Backup.App.Interface;
using QuabeTix.Backup.Schema;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace QuabeTix.Backup.App
{
    public interface IBackupOtherFilesControlViewModel : IBaseViewModel
    {
        ObservableCollection<MyFilesScheduler> MyFilesSchedulers { get; set; }
        /// <summary>
        /// A separate property with the same element type as MyFilesSchedulers; nothing in this
        /// contract ties the two collections together.
        /// </summary>
        ObservableCollection<MyFilesScheduler> misschedulers { get; set; }
        ObservableCollection<BitacoraSchedulerOtherFiles> BitacoraSchedulerOtherFiles { get; set; }
        ObservableCollection<SchedulerOtherFilesExecute> SchedulerOtherFilesExecute { get; set; }
        ObservableCollection<MyFiles> Myfiles { get; set; }
        Task Refresh();
        bool logout { get; set; }

    }
}
