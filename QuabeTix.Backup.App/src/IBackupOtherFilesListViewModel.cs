/*
 * Contract for a view model exposing StructOtherFiles items and a breadcrumb control, with an
 * async Refresh and a logout flag.
 */
using QuabeTix.Backup.App.Interface;
using QuabeTix.Backup.Schema;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Telerik.Windows.Controls;

namespace QuabeTix.Backup.App
{
    public interface IBackupOtherFilesListViewModel : IBaseViewModel
    {
        ObservableCollection<StructOtherFiles> StructOtherFiles { get; set; }

        /// <summary>
        /// Holds a Telerik RadBreadcrumb control instance instead of bound data, so implementers
        /// depend on Telerik's WPF controls.
        /// </summary>
        RadBreadcrumb breadcrumbi { get; set; }

        Task Refresh();
        bool logout { get; set; }

    }
}
