/*
 * Shows products and their companies from a view model, refreshes that data when the window first
 * renders and when the refresh button is clicked, and saves edited companies through a repository.
 * Each long operation puts the view model into a busy state (grid disabled, loader shown, status
 * message) through LoaderBehaivor and then back to idle. The continuations run on the UI
 * synchronization context because they touch bindings and dialogs. Errors are written to the
 * tracking utility as ERROR entries, and refresh and save errors are also shown to the user in a
 * Telerik alert.
 */
using System;
using System.Windows;
using Telerik.Windows.Controls;
using System.Linq;
using QuabeTix.Backup.Core;
using QuabeTix.Backup.Schema;
using System.Threading.Tasks;
namespace QuabeTix.Backup.App
{
    public partial class MainWindow : Window
    {    
        /// <summary>
        /// The view model is both the DataContext and the source of the products that Save_Click
        /// sends to the repository.
        /// </summary>
        private IMainWindowViewModel _mainWindowViewModel;
        private IRepository _backupRepository;
        private ITrackingUtil _trackingUtil;
        /// <summary>
        /// Sets the idle state before assigning the DataContext, so the first binding pass sees the
        /// grid enabled and the loader hidden. The status text is preset to the updating message.
        /// </summary>
        public MainWindow(IMainWindowViewModel mainWindowViewModel, IRepository backupRepository, ITrackingUtil trackingUtil)
        {
            InitializeComponent();
            try
            {
                _mainWindowViewModel = mainWindowViewModel;
                _backupRepository = backupRepository;
                _trackingUtil = trackingUtil;
                _mainWindowViewModel.LoaderVisibility = false;
                _mainWindowViewModel.IsProductGridEnabled = true;
                _mainWindowViewModel.LoadingMessage = "Estado: Actualizando datos ..";
                DataContext = _mainWindowViewModel;

            }
            catch (AggregateException aggregateException)
            { 
                // Failures here are only logged. The logging task is not awaited because a
                // constructor cannot await.
                _trackingUtil.WriteAsync(new Schema.Tracking(TrackingType.ERROR, aggregateException.Message, aggregateException.ToString()));
            }
            catch (Exception exception)
            {
                _trackingUtil.WriteAsync(new Schema.Tracking(TrackingType.ERROR, exception.Message, exception.ToString()));
            }            
        }
        
        /// <summary>
        /// A showIt of true means idle (grid enabled, loader hidden) and false means busy. Clearing
        /// and then reassigning the DataContext makes every binding read the view model again,
        /// because assigning the same object would raise no change.
        /// </summary>
        private void LoaderBehaivor(bool showIt, string message)
        {
            _mainWindowViewModel.IsProductGridEnabled = showIt;
            _mainWindowViewModel.LoaderVisibility = !showIt;
            _mainWindowViewModel.LoadingMessage = message;
            DataContext = null;
            DataContext = _mainWindowViewModel;
        }

        /// <summary>
        /// Refreshes the view model, then restores the idle state on the UI thread whether or not
        /// the refresh faulted. A fault is shown in an alert and logged rather than rethrown.
        /// </summary>
        private async Task RefreshDataContext()
        {
            await _mainWindowViewModel.Refresh().ContinueWith(async i =>
            {
                // Exception is null when the refresh ran to completion or was canceled, so only
                // faults take the alert path.
                if (i.Exception == null)
                {
                    LoaderBehaivor(true, "Estado: Completado");
                }
                else
                {
                    LoaderBehaivor(true, "Estado: Completado");
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = "Ocurrió un error al refrescar la información de las empresas",
                        Theme = new Office2016TouchTheme(),
                        Header = "Error"
                    });
                    await _trackingUtil.WriteAsync(new Schema.Tracking(TrackingType.ERROR, i.Exception.Message, i.Exception.ToString()));
                }
            }, System.Threading.CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Starts the first refresh once the window has rendered. Because this override is async
        /// void, no caller observes its failures, so they must be caught and logged here.
        /// </summary>
        protected async override void OnContentRendered(EventArgs e)
        {
            try
            {
                base.OnContentRendered(e);
                await RefreshDataContext();
            }
            catch (AggregateException aggregateException)
            {
                await _trackingUtil.WriteAsync(new Schema.Tracking(TrackingType.ERROR, aggregateException.Message, aggregateException.ToString()));
            }
            catch (Exception exception)
            {
                await _trackingUtil.WriteAsync(new Schema.Tracking(TrackingType.ERROR, exception.Message, exception.ToString()));
            }
        }

        private async void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Enters the busy state before refreshing. The continuation then returns to idle
                // on the UI thread once the refresh task ends.
                LoaderBehaivor(false, "Estado: Actualizando datos ..");
               await RefreshDataContext().ContinueWith(a => { LoaderBehaivor(true, "Estado: Completado"); }, System.Threading.CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
            }
            catch (AggregateException aggregateException)
            {
                await _trackingUtil.WriteAsync(new Schema.Tracking(TrackingType.ERROR, aggregateException.Message, aggregateException.ToString()));
                RadWindow.Alert(new DialogParameters()
                {
                    Content = "Ocurrió un error al refrescar la información",
                    Theme = new Office2016TouchTheme(),
                    Header = "Error"
                });
            }
            catch (Exception exception)
            {
                await _trackingUtil.WriteAsync(new Schema.Tracking(TrackingType.ERROR, exception.Message, exception.ToString()));
                RadWindow.Alert(new DialogParameters()
                {
                    Content = "Ocurrió un error al refrescar la información",
                    Theme = new Office2016TouchTheme(),
                    Header = "Error"
                });
            }
        }

        private async void Save_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Shows the loader and disables the grid so the products cannot be edited while
                // they are being saved.
                LoaderBehaivor(false, "Estado: Guardando ..");
                // The changes from every product's companies are flattened into one list and
                // passed in a single update. The continuation ends the busy state even when the
                // update faults, and then rethrows that fault so the catch blocks below handle a
                // failed save.
                await _backupRepository.UpdateAsync(_mainWindowViewModel.Products.SelectMany(p => p.Companies).ToList()).ContinueWith(a => { LoaderBehaivor(true, "Estado: Completado"); a.GetAwaiter().GetResult(); }, System.Threading.CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
            }
            catch (AggregateException aggregateException)
            {
                await _trackingUtil.WriteAsync(new Schema.Tracking(TrackingType.ERROR, aggregateException.Message, aggregateException.ToString()));
                RadWindow.Alert(new DialogParameters()
                {
                    Content = "Ocurrió un error al guardar la información",
                    Theme = new Office2016TouchTheme(),
                    Header = "Error"
                });
            }
            catch (Exception exception)
            {
                await _trackingUtil.WriteAsync(new Schema.Tracking(TrackingType.ERROR, exception.Message, exception.ToString()));
                RadWindow.Alert(new DialogParameters()
                {
                    Content = "Ocurrió un error al guardar la información",
                    Theme = new Office2016TouchTheme(),
                    Header = "Error"
                });
            }
        }

        private async void Backup_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
