/*
 * Loads the cloud "other files" structure for the signed-in identity and shows it as a list.
 * Refresh reads the identity from the access token and asks the AWS manager for that identity's
 * data. It then replaces StructOtherFiles and creates a fresh breadcrumb control. There is no
 * error handling, so failures go to the caller.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using QuabeTix.Backup.App.Interface;
using QuabeTix.Backup.Core;
using QuabeTix.Backup.Schema;
using Telerik.Windows.Controls;

namespace QuabeTix.Backup.App.ViewModel
{
    public class BackupOtherFilesListViewModel : BaseViewModel, IBackupOtherFilesListViewModel
    {
        #region Properties
           public ObservableCollection<StructOtherFiles> StructOtherFiles { get; set; }

        public RadBreadcrumb breadcrumbi { get; set; }
        public bool logout { get; set; }
        #endregion Properties
        #region Injection
        private IAWSManager _aWSManager;
        private IToken _token;

        public BackupOtherFilesListViewModel(IAWSManager aWSManager, IToken token)
        {
            _aWSManager = aWSManager;
            _token = token;
            logout = false;
        }
        #endregion Injection

        #region Interface Methods

        /// <summary>
        /// The old collection and breadcrumb are replaced, not updated in place. Any state held in
        /// the previous breadcrumb is lost on each Refresh.
        /// </summary>
        public async Task Refresh()
        {
            Guid identity = _token.AccessToken.IdentityID;
            List<StructOtherFiles> response22 = await _aWSManager.GetDataOtherFiles(identity);

            StructOtherFiles = new ObservableCollection<StructOtherFiles>(response22);
            breadcrumbi = new RadBreadcrumb();


        }


        #endregion Interface Methods
    }
}
