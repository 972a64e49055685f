/*
 * Hosts a WPF view over an import view model, reloading it through the view model's asynchronous
 * refresh and sending files the user picks to an import manager. refreshData shows the loader,
 * awaits the view model's refresh, and on the UI thread logs and reports any failure before hiding
 * the loader again. The import button reads each chosen file into memory and hands it, with its
 * bare file name, to the manager one at a time.
 */
using QuabeTix.Backup.Core;
using QuabeTix.Backup.Schema;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace QuabeTix.Backup.App
{
    public partial class MigrationUserControl : UserControl
    {
        private ITrackingUtil _trackingUtil;
        private IImportXMLViewModel _importXMLViewModel;
        private IImportXMLManager _importXMLManager;

        public MigrationUserControl(IImportXMLViewModel importXMLViewModel, ITrackingUtil trackingUtil, IImportXMLManager importXMLManager)
        {
            this.InitializeComponent();
            _trackingUtil = trackingUtil;
            _importXMLManager = importXMLManager;
            _importXMLViewModel = importXMLViewModel;
        }

        /// <summary>
        /// Clearing DataContext before reassigning the same view model gives WPF a real change, so
        /// every binding is read again, including the loader flag set just above.
        /// </summary>
        private void refreshModel(bool isLoading = false)
        {
            _importXMLViewModel.LoaderVisibility = isLoading;
            this.DataContext = null;
            this.DataContext = _importXMLViewModel;
        }

        public async System.Threading.Tasks.Task refreshData()
        {
            refreshModel(true);
            // The continuation runs on the captured UI context, so the message box and the
            // DataContext reset happen on the dispatcher thread; it runs whether the refresh
            // faulted or not.
            await _importXMLViewModel.RefreshAsync().ContinueWith(async (i) =>
            {
                if (i.Exception != null)
                {
                    await _trackingUtil.WriteAsync(new Tracking(TrackingType.Error, i.Exception.Message, i.Exception.ToString()));
                    System.Windows.MessageBox.Show("Ocurrió un error al obtener la información de tus respaldos " + Environment.NewLine + "en la nube, por favor intenta de nuevo más tarde.");
                }
                refreshModel(false);
            }, System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());
        }

        private async void RadButton_Clic_Refresh(object sender, System.Windows.RoutedEventArgs e)
        {

        }

        private async void RadButton_Click_Import(object sender, System.Windows.RoutedEventArgs e)
        {
            RadOpenFileDialog openFileDialog = new RadOpenFileDialog();
            openFileDialog.Owner = this;
            openFileDialog.Multiselect = true;
            openFileDialog.InitialDirectory = "C:\\";
            openFileDialog.RestoreDirectory = false;
            openFileDialog.ShowDialog();
            if (openFileDialog.DialogResult == true)
            {
                var filePaths = openFileDialog.FileNames.ToList<string>();
                var fileNames = openFileDialog.SafeFileNames.ToList<string>();
                // FileNames and SafeFileNames are paired by index, so each full path is processed
                // with its own short name, and each file is awaited before the next one starts.
                for (var i = 0; i < filePaths.Count; i++)
                {
                    // The whole file is read into a MemoryStream, which is disposed once Process
                    // completes.
                    using (var fileStream = new System.IO.MemoryStream(System.IO.File.ReadAllBytes(filePaths[i])))
                    {
                        await _importXMLManager.Process(fileStream, fileNames[i]);
                    }
                }
            }
        }
    }
}
