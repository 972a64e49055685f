/*
 * Shows the application log through IApplicationLogViewModel and reloads it on Loaded and on the
 * refresh button. While RefreshAsync runs, the view model's LoaderVisibility is raised. When it
 * ends, the flag is lowered and, on failure, the error is logged through ITrackingUtil and shown
 * in a message box. After every such change, DataContext is reassigned so that all bindings read
 * the view model again.
 */
using QuabeTix.Backup.App.Interface;
using QuabeTix.Backup.App.ViewModel;
using QuabeTix.Backup.Core;
using QuabeTix.Backup.Schema;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using QuabeTix.Backup.Core.Utils;
using System;
using System.Threading;
using System.ServiceProcess;
using Telerik.Windows.Data;

namespace QuabeTix.Backup.App
{
    /// <summary>
    /// Interaction logic for ApplicationLogControl.xaml
    /// </summary>
    public partial class ApplicationLogControl : UserControl
    {
        private IApplicationLogViewModel _applicationLogViewModel;
        private ITrackingUtil _trackingUtil;

        public ApplicationLogControl(IApplicationLogViewModel applicationLogViewModel, ITrackingUtil trackingUtil)
        {
            InitializeComponent();
            _applicationLogViewModel = applicationLogViewModel;
            _trackingUtil = trackingUtil;
            refreshModel();
        }

        /// <summary>
        /// Setting DataContext to null and then back makes every binding re-read the view model's
        /// current values, even though the object is the same one.
        /// </summary>
        private void refreshModel()
        {
            this.DataContext = null;
            this.DataContext = _applicationLogViewModel;
        }

        private async Task refreshContext()
        {

            // Passing false makes LoaderVisibility true, so the loader shows while the refresh
            // runs.
            LoaderBehaivor(false, "Estado: Respaldando ..");

            // The continuation is scheduled on the captured UI synchronization context, so it may
            // touch the control and show a MessageBox.
            await _applicationLogViewModel.RefreshAsync().ContinueWith(async (a) =>
            {
                // a.Exception is null when RefreshAsync completed without faulting.
                if (a.Exception == null)
                {
                    LoaderBehaivor(true, "Estado: Completado");
                }
                else
                {
                    LoaderBehaivor(true, "Estado: Completado con error");
                    await _trackingUtil.WriteAsync(new Schema.Tracking(TrackingType.ERROR, a.Exception.Message, a.Exception.ToString()));
                    // a.Exception is an AggregateException wrapper, so its InnerException carries
                    // the message of the exception RefreshAsync threw.
                    MessageBox.Show(a.Exception.InnerException.Message);

                }

                refreshModel();

            }, CancellationToken.None, TaskContinuationOptions.LongRunning, TaskScheduler.FromCurrentSynchronizationContext());
        }

        private void LoaderBehaivor(bool showIt, string message, bool isRefreshModel = true)
        {
            // The flag is the inverse of showIt: false makes LoaderVisibility true, and true hides
            // it.
            _applicationLogViewModel.LoaderVisibility = !showIt;

            if (isRefreshModel)
            {
                refreshModel();
            }

        }

        private async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            await refreshContext();
        }

        private async void RadButton_Click_Refresh(object sender, RoutedEventArgs e)
        {
            await refreshContext();
        }
    }
}
