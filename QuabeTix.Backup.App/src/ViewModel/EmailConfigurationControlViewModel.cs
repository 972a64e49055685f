/*
 * Holds the email alerts list for the email settings view. It starts with an empty list, the
 * loader hidden and an empty message. The loader properties here are plain, so changing them
 * raises no notification.
 */
using QuabeTix.Backup.App.Interface;
using QuabeTix.Backup.Core;
using QuabeTix.Backup.Schema;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using Telerik.Windows.Controls;

namespace QuabeTix.Backup.App.ViewModel
{
    public class EmailConfigurationControlViewModel : IEmailConfigurationControlViewModel
    {
        #region Properties
        public ObservableCollection<EmailAlert> EmailAlerts { get; set; }
        public bool LoaderVisibility { get; set; }
        public string LoadingMessage { get; set; }
        #endregion

        public EmailConfigurationControlViewModel()
        {
            EmailAlerts = new ObservableCollection<EmailAlert>();
            LoaderVisibility = false;
            LoadingMessage = "";
        }
    }
}
