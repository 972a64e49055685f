/*
 * Shared base for view models: it raises PropertyChanged for a loading indicator and its message,
 * so bound views show or hide a loader while work runs.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace QuabeTix.Backup.App.ViewModel
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        private bool _loaderVisibility { get; set; }
        public bool LoaderVisibility {
            get { return _loaderVisibility; }
            set
            {
                // Setting the same value again returns early, so no PropertyChanged event fires
                // for it.
                if (_loaderVisibility == value)                
                    return;                    
                _loaderVisibility = value;
                RaisePropertyChanged("LoaderVisibility");
            }
        }
        private string _loadingMessage { get; set; }
        public string LoadingMessage
        {
            get { return _loadingMessage; }
            set
            {
                if (_loadingMessage == value)                
                    return;                
                _loadingMessage = value;
                RaisePropertyChanged("LoadingMessage");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the name when it is left out. The setters above pass it
        /// explicitly.
        /// </summary>
        protected void RaisePropertyChanged([CallerMemberName] string propertyName = "")
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }        
    }
}
