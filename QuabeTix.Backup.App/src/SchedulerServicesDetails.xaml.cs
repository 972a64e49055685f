/*
 * Starts, stops and reports the state of the Windows service "ServRespaldosNubeCal", and lets the
 * user view and soft-delete scheduler log entries. Service calls run on a worker thread through
 * Task.Run. After each call the status is read again, which sets the start and stop buttons and
 * passes the next-run text and color to the optional week and month detail controls. Log entries
 * are filtered by the Alias and RFC of the first scheduler date, or taken unfiltered when both are
 * null. Erasing goes through Erase_log_pre, which refreshes the log list and asks for confirmation
 * before Erase_Log writes anything.
 */
using QuabeTix.Backup.App.Interface;
using QuabeTix.Backup.Core;
using QuabeTix.Backup.Core.Utils;
using QuabeTix.Backup.Schema;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows.Controls;
using System.ServiceProcess;
using System.Collections.Generic;

namespace QuabeTix.Backup.App
{
	/// <summary>
	/// Interaction logic for SchedulerServicesDetails.xaml
	/// </summary>
	public partial class SchedulerServicesDetails : UserControl
	{
		private ISchedulerViewModel _schedulerViewModel;
		private IRepository _backupRepository;
		private IMainWindowViewModel _mainWindowViewModel;
		private ITrackingUtil _trackingUtil;
		private IToken _token;
		private IConfigurationWindows _windowContainer;
		/// <summary>
		/// Either detail control may be null, and status updates skip whichever one is missing.
		/// </summary>
		private SchedulerWeekDetails _schedulerWeekDetails;
		private SchedulerMonthDetails _schedulerMonthDetails;
		public SchedulerServicesDetails (ISchedulerViewModel schedulerViewModel, IConfigurationWindows windowContainer,IRepository backupRepository, IMainWindowViewModel mainWindowViewModel , ITrackingUtil trackingUtil, IToken token, SchedulerWeekDetails schedulerWeekDetails = null, SchedulerMonthDetails schedulerMonthDetails=null )
		{
			InitializeComponent();
			this._schedulerViewModel = schedulerViewModel;
			this._backupRepository = backupRepository;
			this._mainWindowViewModel = mainWindowViewModel;
			this._trackingUtil = trackingUtil;
			this._token = token;
			this._windowContainer = windowContainer;
			this._schedulerWeekDetails = schedulerWeekDetails;
			this._schedulerMonthDetails = schedulerMonthDetails;
			// XAML bindings in this control resolve against the scheduler view model.
			this.DataContext = this._schedulerViewModel;
			// Starts the first status read without blocking the UI thread. Status_service catches
			// its own exceptions, so the discarded task does not surface them.
			_ = Status_service();
		}

		private async void Start_service(object sender, RoutedEventArgs e)
		{
			try
			{
				LoaderBehaivor(true, "En proceso...");
				
				// The service call blocks, so it runs on a thread-pool thread to keep the UI
				// responsive, and the status is read again afterwards so the buttons match the new
				// state.
				await Task.Run(() => { "ServRespaldosNubeCal".StartService(); });
				LoaderBehaivor(false, "Terminado");
				await Status_service();
			}
			catch (Exception ex)
			{
				LoaderBehaivor(false, "Terminado");
				await this._trackingUtil.WriteAsync(new Tracking(TrackingType.Exception, ex.Message, ex.ToString()));
				// The error is logged first, then shown with a readable message.
				RadWindow.Alert(new DialogParameters()
				{
					Content = "Error al iniciar el servicio",
					Theme = new Office2016TouchTheme(),
					Header = "Error",
					Owner = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost) ?? Application.Current.MainWindow
				});
			}
		}

		private async void Stop_service(object sender, RoutedEventArgs e)
		{
			try
			{
				LoaderBehaivor(true, "En proceso...");

				// Same pattern as Start_service, with the stop call made off the UI thread.
				await Task.Run(() => { "ServRespaldosNubeCal".StopService(); });
				LoaderBehaivor(false, "Terminado");
				await Status_service();
			}
			catch (Exception ex)
			{
				LoaderBehaivor(false, "Terminado");
				await _trackingUtil.WriteAsync(new Tracking(TrackingType.Exception, ex.Message, ex.ToString()));
				// If no top-most window is open, the alert falls back to the main window as its
				// owner.
				RadWindow.Alert(new DialogParameters()
				{
					Content = "Error al detener el servicio",
					Theme = new Office2016TouchTheme(),
					Header = "Error",
					Owner = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost) ?? Application.Current.MainWindow
				});
			}
		}

		/// <summary>
		/// Wraps the refresh so it can be wired to a control event.
		/// </summary>
		private async void Status_service(object sender, RoutedEventArgs e)
		{
			await Status_service();
		}

		/// <summary>
		/// Reads the status text and enables both buttons by default, then narrows them for the two
		/// known states. Any other text leaves both buttons enabled, the color black and the
		/// next-run text empty.
		/// </summary>
		private async Task Status_service()
		{
			
			try
			{
				StatusServ.Text = "ServRespaldosNubeCal".StatusService();
				BtnStop.IsEnabled = true;
				BtnStart.IsEnabled = true;
				StatusServ.Foreground = Brushes.Black;
				var fontcolor = Brushes.Black;
				var nexts = "";
				// For example, "Detenido" disables Stop, turns the text red and sends "Detenido"
				// in red to the detail controls.
				if (StatusServ.Text.Equals("Detenido"))
				{
					BtnStop.IsEnabled = false;
					BtnStart.IsEnabled = true;
					StatusServ.Foreground = Brushes.Red;
					fontcolor = Brushes.Red;
					nexts = "Detenido";
				}
				else if (StatusServ.Text.Equals("En ejecución"))
				{
					BtnStop.IsEnabled = true;
					BtnStart.IsEnabled = false;
					// With an empty execution list the indexer throws, the catch below logs it,
					// and the detail controls are not updated.
					nexts = _schedulerViewModel.schedulerexecute[0].nexts;
					
				}
				// Both detail controls receive the same text and color.
				if (_schedulerWeekDetails != null)
				{
					_schedulerWeekDetails.SetSchedulerNext(nexts, fontcolor);
				}
				
				if (_schedulerMonthDetails != null)
				{
					_schedulerMonthDetails.SetSchedulerNext(nexts, fontcolor);
				}
			}
			catch(Exception e)
			{
				// A fixed message plus the full exception text is logged, and nothing is rethrown,
				// so the constructor and the click handlers carry on.
				string exceptionMssg = "Exception ExecuteCommand";
				await _trackingUtil.WriteAsync(new Tracking(TrackingType.Exception, exceptionMssg, e.ToString()));
			}
		}

		/// <summary>
		/// Closed callback of the confirmation dialog, and only OK (DialogResult true) proceeds. It
		/// filters the main view model's log list, which Erase_log_pre has just refreshed.
		/// </summary>
		private async void Erase_Log(object sender, WindowClosedEventArgs e)
		{
			if (e.DialogResult == true)
			{
				var topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
				List<SchedulerDate> val =  _schedulerViewModel.schedulerDates.ToList();
				var Alias = val[0].Alias;
				var RFC = val[0].RFC;
				List<BitacoraScheduler> delete = null;
				// When either value is set, both must match exactly, so an Alias with a null RFC
				// matches only entries whose RFC is also null.
				if (Alias != null || RFC != null)
				{
					delete = _mainWindowViewModel.BitacoraSchedulers.Where(q => (q.Alias == Alias) && (q.RFC == RFC) && (!q.Comment.Contains("--borrado--"))).ToList();
				}
				else
				{
					delete = _mainWindowViewModel.BitacoraSchedulers.Where(q => !q.Comment.Contains("--borrado--")).ToList();
				}
				
				foreach (BitacoraScheduler logBusqueda in delete)
				{
					// Entries are kept but marked, so a comment "x" becomes "--borrado-- x", and
					// every filter in this class then excludes it.
					logBusqueda.Comment = "--borrado-- " + logBusqueda.Comment;
				}
				await _backupRepository.UpdateAsync<BitacoraScheduler>(delete);
				
				// The reload starts before the alert is queued and is awaited only at the end, so
				// it runs while the alert is shown.
				var updateLogResponse = Update_Log();
				if (Alias != null || RFC != null)
				{
					await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
					{
						RadWindow.Alert(new DialogParameters
						{

							Content = "Bitácora borrada para: " + Environment.NewLine + "RFC: " + RFC + " con ALIAS: " + Alias,
							Theme = new Office2016TouchTheme(),
							Header = "Calendarizador",
							Owner = topWindow ?? Application.Current.MainWindow
						});
					}));
				}
				else
				{
					await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
					{
						RadWindow.Alert(new DialogParameters
						{

							Content = "Bitácora borrada",
							Theme = new Office2016TouchTheme(),
							Header = "Calendarizador",
							Owner = topWindow ?? Application.Current.MainWindow
						});
					}));
				}
				
				// Awaited last, so an exception from the reload surfaces after the alert has been
				// queued.
				await updateLogResponse;
			}

		}

		/// <summary>
		/// Returns without any message when there are no scheduler dates. Otherwise it shows "No
		/// tiene registros." when nothing matches, or a confirmation dialog whose Closed handler is
		/// the WindowClosedEventArgs overload of Erase_Log.
		/// </summary>
		private async Task Erase_log_pre()
		{
			var topWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(win => win.Topmost);
			List<SchedulerDate> val = _schedulerViewModel.schedulerDates.ToList();
			if (val.Count == 0)
			{
				return;
			}
			var Alias = val[0].Alias;
			var RFC = val[0].RFC;
			
			// The refresh comes before filtering, so the count and the list that Erase_Log reuses
			// reflect current data.
			await this._mainWindowViewModel.RefreshBitacoraSchedulers();

			List<BitacoraScheduler> listado = null;
			if (Alias != null || RFC != null)
			{
				listado = _mainWindowViewModel.BitacoraSchedulers.Where(q => (q.Alias == Alias) && (q.RFC == RFC) && (!q.Comment.Contains("--borrado--"))).ToList();
			}
			else
			{
				listado = _mainWindowViewModel.BitacoraSchedulers.Where(q => !q.Comment.Contains("--borrado--")).ToList();
			}
			
			if (listado.Count() == 0)
			{
				await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
				{
					RadWindow.Alert(new DialogParameters
					{

						Content = "No tiene registros.",
						Theme = new Office2016TouchTheme(),
						Header = "Calendarizador",
						Owner = topWindow ?? Application.Current.MainWindow
					});
				}));
			}
			else
			{
				if (Alias != null || RFC != null)
				{
					DialogParameters parametro = new DialogParameters
					{
						Content = "¿Deseas borrar la bitácora de:" + Environment.NewLine + "RFC: " + RFC + " con ALIAS: " + Alias + "?",
						Theme = new Office2016TouchTheme(),
						Closed = Erase_Log,
						Header = "Información",
						OkButtonContent = "Sí",
						CancelButtonContent = "Cancelar",
						Owner = topWindow ?? Application.Current.MainWindow
					};
					RadWindow.Confirm(parametro);
				}
				else
				{
					RadWindow.Confirm(new DialogParameters
					{
						Content = "¿Deseas borrar la bitácora?",
						Theme = new Office2016TouchTheme(),
						Closed = Erase_Log,
						Header = "Información",
						OkButtonContent = "Sí",
						CancelButtonContent = "Cancelar",
						Owner = topWindow ?? Application.Current.MainWindow
					});
				}
			}
		}
		/// <summary>
		/// Button handler that clears the container's refresh flag and then starts the erase flow.
		/// </summary>
		private async void Erase_Log(object sender, RoutedEventArgs e)
		{
			setRefresh(false);
			await this.Erase_log_pre();

		}

		private async void OnConfirm(object sender, WindowClosedEventArgs e)
		{
			_windowContainer.Close();
		}

		/// <summary>
		/// Forwards the flag to the window container.
		/// </summary>
		public void setRefresh(bool rp) {
			this._windowContainer.setRefresh(rp);
		}

		private void LoaderBehaivor(bool showIt, string message, bool refreshModel = true)
		{
		}

		private void OnCancel(object sender, RoutedEventArgs e)
		{
			_windowContainer.Close();
		}

		private async void Erase_Log_refresh(object sender, RoutedEventArgs e)
		{
			await Update_Log();
		}

		/// <summary>
		/// Rebuilds the view model's log list from a fresh repository read rather than from the
		/// main view model's cached list.
		/// </summary>
		private async Task Update_Log()
		{
			// The list is cleared before the read, so if the read or the filter fails, it stays
			// empty.
			_schedulerViewModel.bitacora.Clear();
			List<BitacoraScheduler> listado = new List<BitacoraScheduler>();
			try
			{
				List<SchedulerDate> val = _schedulerViewModel.schedulerDates.ToList();
				var Alias = val[0].Alias;
				var RFC = val[0].RFC;
				listado = await _backupRepository.GetAllAsync<BitacoraScheduler>();
				if (Alias != null || RFC != null)
				{
					listado = listado.Where(q => (q.Alias == Alias) && (q.RFC == RFC) && (!q.Comment.Contains("--borrado--"))).ToList();
				}
				else {
					listado = listado.Where(q => (!q.Comment.Contains("--borrado--"))).ToList();
				}
				
				_schedulerViewModel.bitacora.AddRange(listado);
			}
			catch (Exception e)
			{
				// The caught exception is thrown again, so the caller's await sees the failure.
				throw e;
			}
			
		}
	}
}
