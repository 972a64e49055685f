/*
 * Holds the action tracking log for display. It starts with an empty log, the loader hidden and a
 * null loading message. Nothing here raises change notifications.
 */
using QuabeTix.Backup.App.Interface;
using QuabeTix.Backup.Schema;
using System.Collections.ObjectModel;


namespace QuabeTix.Backup.App.ViewModel
{
    public class LogUserControlViewModel : ILogUserControlViewModel
    {
        #region Properties
        private ObservableCollection<ActionTracking> _actionTracking;
        public bool LoaderVisibility { get; set; }
        public string LoadingMessage { get; set; }
        public ObservableCollection<ActionTracking> ActionTracking {
            get { return _actionTracking; }
            set { _actionTracking = value; }
        }
        #endregion

        #region Constructor
        public LogUserControlViewModel()
        {
            _actionTracking = new ObservableCollection<ActionTracking>();
            LoaderVisibility = false;
            LoadingMessage = null;
        }
        #endregion
    }
}
