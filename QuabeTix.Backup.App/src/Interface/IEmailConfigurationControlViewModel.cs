/*
 * Contract for an email configuration view model with a bindable list of EmailAlert items and
 * loader state.
 */
using QuabeTix.Backup.Schema;
using System.Collections.ObjectModel;

namespace QuabeTix.Backup.App.Interface
{
    public interface IEmailConfigurationControlViewModel
    {
        ObservableCollection<EmailAlert> EmailAlerts { get; set; }
        bool LoaderVisibility { get; set; }
        string LoadingMessage { get; set; }
    }
}
