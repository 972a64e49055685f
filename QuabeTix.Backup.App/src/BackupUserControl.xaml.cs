/*
 * Builds the schedule and backup-limit labels shown for each company in a WPF backup view. The
 * constructor stores the services it receives, binds the view to the main window view model, and
 * starts with the backup and refresh buttons disabled. Each product-specific scheduler method
 * filters the stored SchedulerDate entries down to those belonging to one company, writes the
 * resulting labels onto that company object and returns them as a tuple. All of them get the
 * schedule text from SetStringDate and choose between the entry's own limit and the global
 * configuration in the same way. ContabilidadScheduler and NominasScheduler can also show the
 * schedule of related entries that share the company's GUID.
 */
namespace QuabeTix.Backup.App
{
	using QuabeTix.Backup.Core;
	using System;
	using System.Collections.Generic;
	using Schema = Backup.Schema;
	using System.Linq;
	using System.Windows.Controls;
	using Telerik.Windows.Controls;
	using System.Windows;
	using Path = System.IO.Path;
	using QuabeTix.Backup.Core.Utils;
	using Microsoft.Extensions.Logging;
	using Company = QuabeTix.Backup.Schema.Company;
	using Process = System.Diagnostics.Process;
	using QuabeTix.Backup.App.Interface;
	using Microsoft.ApplicationInsights;
	using Newtonsoft.Json.Linq;
	using Newtonsoft.Json;
	using System.Collections;
	using QuabeTix.Backup.Schema;

	public partial class BackupUserControl : UserControl
	{
		IAWSManager _awsManger;
		IToken _token;
		IMainWindowViewModel _mainWindowViewModel;
		IBackupManager _backupManager;
		IRepository _backupRepository;
		ITrackingUtil _trackingUtil;
		IInterfaceViewModel _interfaceViewModel;
		private GlobalConfiguration _globalConfiguration;
		public ChangeViewDelegate changeViewDelegate;
		private BackupErrorsProcessV2 _backupErrorsProcessV2;

		private bool firstLoad = true;
		private bool firstRefresh = true;

		/// <summary>
		/// Both action buttons start disabled, and the view binds to the main window view model
		/// from the outset.
		/// </summary>
		public BackupUserControl(IInterfaceViewModel interfaceViewModel, IMainWindowViewModel mainWindowViewModel, IRepository backupRepository, IBackupManager backupManager, ITrackingUtil trackingUtil, IAWSManager awsManager, IToken token)
		{
			this.InitializeComponent();

			this._mainWindowViewModel = mainWindowViewModel;
			this._backupRepository = backupRepository;
			this._backupManager = backupManager;
			this._trackingUtil = trackingUtil;
			this._interfaceViewModel = interfaceViewModel;
			this._awsManger = awsManager;
			this._token = token;

			this.DataContext = this._mainWindowViewModel;

			this.btn_Backup.IsEnabled = false;
			this.btn_Refresh.IsEnabled = false;
		}

		/// <summary>
		/// Shows or hides the busy indicator with the given text. When refreshModel is true, the
		/// DataContext is cleared and then set back to the same view model. WPF re-evaluates
		/// bindings only when the DataContext value actually changes, so assigning the same
		/// instance alone would leave stale values on screen.
		/// </summary>
		private void LoaderBehaivor(bool showIt, string message = "Actualizando...", bool refreshModel = true)
		{
			try
			{
				this.radBusyIndicator.BusyContent = message;
				this.radBusyIndicator.IsBusy = showIt;
				if (refreshModel)
				{
					this.DataContext = null;
					this.DataContext = this._mainWindowViewModel;
				}
			}
			catch(Exception ex)
			{
				// A failure is reported both to exception tracking and as an App tracking record,
				// then rethrown so the caller still sees it.
				this._trackingUtil.TrackException(ex);
				this._trackingUtil.WriteAsync(new Tracking(TrackingType.App, ex.Message, ex.ToString()));

				throw ex;
			}
			
		}

		/// <summary>
		/// Turns the first schedule entry into a display label. The list must hold at least one
		/// entry, since scheduler[0] is read without a guard; every caller here checks for that
		/// first. A monthly value takes precedence over a weekly one. A suffix then says whether
		/// the label came from inheritance, the entry's own settings or the global ones.
		/// </summary>
		public string SetStringDate(List<SchedulerDate> scheduler, bool herencia)
		{
			List<SchedulerDate> scheduloop;
			// The entry's own schedule is used when it opts into its own configuration ("1") or
			// when global scheduling is off ("0"). Otherwise a single entry built from the global
			// configuration replaces it.
			if (scheduler[0].SchedulerDateUseConfiguration == "1" || this._globalConfiguration.GlobalScheduledBackupsActive == "0")
			{
				scheduloop = scheduler;
			}
			else
			{
				scheduloop = new List<SchedulerDate>() { this._globalConfiguration.toSchedulerDate() };
			}

			string result = "";
			TimeSpan timecero = new TimeSpan(0, 00, 00);
			// daysmonth is read as a day number in its Days part plus a time of day. Example: 15
			// days, 9 hours and 5 minutes gives "Día 15 9:5", because only a zero minute is
			// written as "00".
			if (scheduloop[0].daysmonth != timecero)
			{
				string minute = scheduloop[0].daysmonth.Minutes.ToString() == "0" ? "00" : scheduloop[0].daysmonth.Minutes.ToString();
				result = string.Format("Día {0} {1}:{2}", scheduloop[0].daysmonth.Days, scheduloop[0].daysmonth.Hours, minute);
			}
			else if (scheduloop[0].hourweek != timecero)
			{
				// week1 to week7 are string flags compared with "True", and each set flag appends
				// its day label in fixed order. Example: week1 and week3 set, with hourweek at
				// 8:30, gives "( L MI ) 8:30".
				string dayweek = "";
				if (scheduloop[0].week1 == "True")
				{
					dayweek += " L ";
				}
				if (scheduloop[0].week2 == "True")
				{
					dayweek += "MA ";
				}
				if (scheduloop[0].week3 == "True")
				{
					dayweek += "MI ";
				}
				if (scheduloop[0].week4 == "True")
				{
					dayweek += "J ";
				}
				if (scheduloop[0].week5 == "True")
				{
					dayweek += "V ";
				}
				if (scheduloop[0].week6 == "True")
				{
					dayweek += "S ";
				}
				if (scheduloop[0].week7 == "True")
				{
					dayweek += "D";
				}
				string minute = scheduloop[0].hourweek.Minutes.ToString() == "0" ? "00" : scheduloop[0].hourweek.Minutes.ToString();
				result = "(" + dayweek + ") " + string.Format("{0}:{1}", scheduloop[0].hourweek.Hours, minute);
			}
			// Inherited labels get " - Herencia". Any other label gets a source suffix with no
			// leading space, e.g. "( L MI ) 8:30- Config. Personalizada". The source test repeats
			// the one used to pick scheduloop.
			if (herencia && result != "")
			{
				result += " - Herencia";
			}
			else if (result != "")
			{
				result += scheduler[0].SchedulerDateUseConfiguration == "1" || this._globalConfiguration.GlobalScheduledBackupsActive == "0" ? "- Config. Personalizada" : "- Config. Global";
			}
			// The result is empty only when both the monthly and weekly values are zero, so such
			// entries show "Programar".
			if (result == "" && scheduloop[0].daysmonth == timecero && scheduloop[0].hourweek == timecero)
			{
				return "Programar";
			}
			return result;
		}

		/// <summary>
		/// Matches entries by name, product, base directory and RFC, and uses the alias as a
		/// criterion only when the company has one; without an alias, entries with any alias match.
		/// The company object is changed in place: ADDInterface is reset to "0", and timeexecute
		/// and backupsLimitNumber are written before being returned.
		/// </summary>
		public (string timeExecute, string backupsLimitNumber) FacturaScheduler(Company company, List<SchedulerDate> schedulerDates, string nameproduct)
		{
			List<SchedulerDate> listscheduler = new List<SchedulerDate>();
			TimeSpan timecero = new TimeSpan(0, 0, 0);
			company.ADDInterface = "0";


			if (String.IsNullOrEmpty(company.Alias))
			{
				listscheduler = schedulerDates.Where(x => x.Name == company.Name && x.ProductName == nameproduct && x.DirectoryBase.Equals(company.DirectoryBase) && x.RFC.ToString() == company.RFC.ToString()).ToList();
				
			}
			else
			{
				listscheduler = schedulerDates.Where(x => x.Name == company.Name && x.ProductName == nameproduct && x.Alias.Equals(company.Alias) && x.DirectoryBase.Equals(company.DirectoryBase) && x.RFC.ToString() == company.RFC.ToString()).ToList();
				
				
			}


			// A company with no matching entry shows "Programar" here and "Configurar" for its
			// limit below.
			company.timeexecute = listscheduler.Count > 0 ? SetStringDate(listscheduler, false) : "Programar";


			if (listscheduler.Count > 0)
			{
				
				// When the first match opts into its own configuration, a positive limit is
				// formatted to two digits (5 becomes "05 - Config. Personalizada"). A missing or
				// non-positive limit gives "Configurar" rather than the global value. Otherwise,
				// the global limit is used only when its active flag is neither null nor "0".
				if (listscheduler[0].BackupsLimitNumberUseConfiguration == "1")
				{
					company.backupsLimitNumber = listscheduler[0].BackupsLimitNumber != null && listscheduler[0].BackupsLimitNumber > 0 ? string.Format("{0:D2} - Config. Personalizada", listscheduler[0].BackupsLimitNumber.Value) : "Configurar";
				}
				else
				{
					company.backupsLimitNumber = this._globalConfiguration.GlobalBackupLimitNumerActive != null && this._globalConfiguration.GlobalBackupLimitNumerActive != "0" ? string.Format("{0:D2} - Config. Global", this._globalConfiguration.BackupsLimitNumber.Value) : "Configurar";
				}
			}
			else
			{
				company.backupsLimitNumber = "Configurar";
			}
			return (company.timeexecute, company.backupsLimitNumber);

		}

		/// <summary>
		/// Its body is identical to FacturaScheduler, so a change to the matching or labelling
		/// rules must be made in both methods to keep them consistent.
		/// </summary>
		public (string timeExecute, string backupsLimitNumber) AdminPAQScheduler(Company company, List<SchedulerDate> schedulerDates, string nameproduct)
		{
			List<SchedulerDate> listscheduler = new List<SchedulerDate>();
			TimeSpan timecero = new TimeSpan(0, 0, 0);
			company.ADDInterface = "0";

			if (String.IsNullOrEmpty(company.Alias))
			{
				listscheduler = schedulerDates.Where(x => x.Name == company.Name && x.ProductName == nameproduct && x.DirectoryBase.Equals(company.DirectoryBase) && x.RFC.ToString() == company.RFC.ToString()).ToList();
			}
			else
			{
				listscheduler = schedulerDates.Where(x => x.Name == company.Name && x.ProductName == nameproduct && x.Alias.Equals(company.Alias) && x.DirectoryBase.Equals(company.DirectoryBase) && x.RFC.ToString() == company.RFC.ToString()).ToList();
				
			}

			company.timeexecute = listscheduler.Count > 0 ? SetStringDate(listscheduler, false) : "Programar";


			if (listscheduler.Count > 0)
			{
				if(listscheduler[0].BackupsLimitNumberUseConfiguration == "1")
				{
					company.backupsLimitNumber = listscheduler[0].BackupsLimitNumber != null && listscheduler[0].BackupsLimitNumber > 0 ? string.Format("{0:D2} - Config. Personalizada", listscheduler[0].BackupsLimitNumber.Value) : "Configurar";
				}
				else
				{
					company.backupsLimitNumber = this._globalConfiguration.GlobalBackupLimitNumerActive != null && this._globalConfiguration.GlobalBackupLimitNumerActive != "0" ? string.Format("{0:D2} - Config. Global", this._globalConfiguration.BackupsLimitNumber.Value) : "Configurar";
				}
			}
			else
			{
				company.backupsLimitNumber = "Configurar";
			}
			return (company.timeexecute, company.backupsLimitNumber);
		}

		/// <summary>
		/// Resolves labels for a company identified by GUIDDSL, and falls back to matching by RFC
		/// and alias when GUIDDSL is empty. When no own entry matches, timeexecute is not assigned
		/// here and keeps the value the company already had. The final ToString requires that value
		/// to be non-null.
		/// </summary>
		public (string timeExecute, string backupsLimitNumber) ContabilidadScheduler(Company company, List<SchedulerDate> schedulerDates, string nameproduct, IEnumerable<Company> companies)
		{
			TimeSpan timecero = new TimeSpan(0, 0, 0);
			List<SchedulerDate> listschedulerind = new List<SchedulerDate>();
			List<SchedulerDate> listschedulerhered = new List<SchedulerDate>();
			List<SchedulerDate> listschedulergroup = new List<SchedulerDate>();

			if (!String.IsNullOrEmpty(company.GUIDDSL))
			{
				// count is the number of companies sharing this GUID, compared case-insensitively,
				// and it gates the inheritance lookup below. new Guid throws FormatException when
				// GUIDDSL is not in a GUID format.
				int count = companies.Count(q => company.GUIDDSL.ToLower() == q.GUIDDSL.ToLower());
				Guid guidcompany = new Guid(company.GUIDDSL);
				listschedulerind = schedulerDates.Where(x => x.GUID.Equals(guidcompany) && x.Alias == company.Alias && x.ProductName == nameproduct && x.RFC.ToString() == company.RFC.ToString()).ToList();

				if (listschedulerind.Count() > 0)
				{

					company.timeexecute = SetStringDate(listschedulerind, false);

					if (listschedulerind[0].BackupsLimitNumberUseConfiguration == "1")
					{
						company.backupsLimitNumber = listschedulerind[0].BackupsLimitNumber != null && listschedulerind[0].BackupsLimitNumber > 0 ? string.Format("{0:D2} - Config. Personalizada", listschedulerind[0].BackupsLimitNumber.Value) : "Configurar";
					}
					else
					{
						company.backupsLimitNumber = this._globalConfiguration.GlobalBackupLimitNumerActive != null && this._globalConfiguration.GlobalBackupLimitNumerActive != "0" ? string.Format("{0:D2} - Config. Global", this._globalConfiguration.BackupsLimitNumber.Value) : "Configurar";
					}
				}
				else
				{
					company.backupsLimitNumber = "Configurar";
				}

				if (count > 0 && listschedulerind.Count > 0)
				{
					// Inheritance is tried only when the own entry's weekly and monthly values
					// are both zero.
					if (listschedulerind[0].hourweek == timecero)
					{
						if (listschedulerind[0].daysmonth == timecero)
						{
							// Candidates share the GUID and RFC but have a different alias, and
							// they may belong to any product. Each candidate with a non-zero
							// schedule overwrites timeexecute with an inherited label, so the last
							// one in list order wins. The limit label stays the one derived from
							// the own entry.
							listschedulerhered = schedulerDates.Where(x => x.GUID.ToString().ToLower() == company.GUIDDSL.ToLower() && x.Alias.ToString() != company.Alias.ToString() && x.RFC.ToString() == company.RFC.ToString()).ToList();

							foreach (SchedulerDate herencia in listschedulerhered)
							{
								if (herencia.hourweek != timecero || herencia.daysmonth != timecero)
								{
									List<SchedulerDate> x = new List<SchedulerDate>();
									// Fetching by ID gives SetStringDate a list that contains at
									// least herencia itself, so its scheduler[0] read has an
									// element.
									x = schedulerDates.Where(x => x.ID == herencia.ID).ToList();
									company.timeexecute = SetStringDate(x, true);

								}
							}


							if (company.timeexecute.Contains("Progra"))
							{
								Console.WriteLine("puede que tenga factura ");
							}

						}
					}
				}

			}
			else
			{
				// Without a GUID, an empty alias is temporarily replaced by the company name for
				// matching by RFC, alias and product. It is restored afterwards, so the company's
				// stored alias is unchanged.
				string alias = company.Alias;
				company.Alias = company.Alias.ToString() == "" ? company.Name : company.Alias;
				listschedulerind = schedulerDates.Where(x => x.RFC.ToString() == company.RFC.ToString() && x.Alias.ToString() == company.Alias.ToString() && x.ProductName == nameproduct).ToList();

				if (listschedulerind.Count() > 0)
				{
					company.timeexecute = SetStringDate(listschedulerind, false);



					if (listschedulerind[0].BackupsLimitNumberUseConfiguration == "1")
					{
						company.backupsLimitNumber = listschedulerind[0].BackupsLimitNumber != null && listschedulerind[0].BackupsLimitNumber > 0 ? string.Format("{0:D2} - Config. Personalizada", listschedulerind[0].BackupsLimitNumber.Value) : "Configurar";
					}
					else
					{
						company.backupsLimitNumber = this._globalConfiguration.GlobalBackupLimitNumerActive != null && this._globalConfiguration.GlobalBackupLimitNumerActive != "0" ? string.Format("{0:D2} - Config. Global", this._globalConfiguration.BackupsLimitNumber.Value) : "Configurar";
					}
				}

				company.Alias = alias;
			}
			return (company.timeexecute.ToString(), company.backupsLimitNumber);
		}


		/// <summary>
		/// Picks the schedule label in priority order. First comes an entry of the first fixed
		/// product with the same GUID and RFC, then one of the second fixed product; each is used,
		/// as inherited, only if its schedule is non-zero. After that comes the company's own
		/// entry. The limit label comes from the company's own entry or stays "Configurar".
		/// </summary>
		public (string timeExecute, string backupsLimitNumber) NominasScheduler(Company company, List<SchedulerDate> schedulerDates, string nameproduct, IEnumerable<Company> companies)
		{
			
			TimeSpan timecero = new TimeSpan(0, 0, 0);
			List<SchedulerDate> listschedulerind = new List<SchedulerDate>();
			List<SchedulerDate> listschedulerhered = new List<SchedulerDate>();

			// The limit starts as "Configurar" and is replaced only when an own entry is found
			// below.
			company.backupsLimitNumber = "Configurar";

			if (!String.IsNullOrEmpty(company.GUIDDSL))
			{
				Guid guidcompany = new Guid(company.GUIDDSL);
				var listschedulercontab = new List<SchedulerDate>();
				listschedulercontab = schedulerDates.Where(x => {
					if (x.Alias.Equals(company.Alias))
					{
						if (x.GUID.Equals(guidcompany) && x.ProductName.Equals(nameproduct))
						{
							return x.RFC.ToString() == company.RFC.ToString();
						}
					}
					return false;  
				}).ToList();


				if (listschedulercontab.Count() > 0)
				{
					if (listschedulercontab[0].BackupsLimitNumberUseConfiguration == "1")
					{
						company.backupsLimitNumber = listschedulercontab[0].BackupsLimitNumber != null && listschedulercontab[0].BackupsLimitNumber > 0 ? string.Format("{0:D2} - Config. Personalizada", listschedulercontab[0].BackupsLimitNumber.Value) : "Configurar";
					}
					else
					{
						company.backupsLimitNumber = this._globalConfiguration.GlobalBackupLimitNumerActive != null && this._globalConfiguration.GlobalBackupLimitNumerActive != "0" ? string.Format("{0:D2} - Config. Global", this._globalConfiguration.BackupsLimitNumber.Value) : "Configurar";
					}
				}


				var listschedulernom = new List<SchedulerDate>();
				// This lookup ignores the alias and the requested product, so any entry of that
				// fixed product under the same GUID and RFC counts. Only its first match is
				// examined.
				listschedulernom = schedulerDates.Where(x => x.GUID.Equals(guidcompany) && x.ProductName.Equals("BriteVex® Comercial Premium") && x.RFC.ToString() == company.RFC.ToString()).ToList();
				if (listschedulernom.Count() > 0)
				{
					if (listschedulernom[0].hourweek != timecero || listschedulernom[0].daysmonth != timecero)
					{
						company.timeexecute = SetStringDate(listschedulernom,true);
						return (company.timeexecute, company.backupsLimitNumber);
						
					}
				}

				var listschedulerconta = new List<SchedulerDate>();
				listschedulerconta = schedulerDates.Where(x => x.GUID.Equals(guidcompany) && x.ProductName.Equals("BriteVex® Contabilidad / Bancos") && x.RFC.ToString() == company.RFC.ToString()).ToList();
				if (listschedulerconta.Count() > 0)
				{
					if (listschedulerconta[0].hourweek != timecero || listschedulerconta[0].daysmonth != timecero)
					{
						company.timeexecute = SetStringDate(listschedulerconta, true);
						return (company.timeexecute, company.backupsLimitNumber);
						
					}
				}


				// Reached only when neither fixed product supplied a non-zero schedule. The limit
				// computed above is recalculated the same way, and the own schedule is shown
				// without the inheritance suffix.
				if (listschedulercontab.Count() > 0)
				{
					
					if(listschedulercontab[0].BackupsLimitNumberUseConfiguration == "1")
					{
						company.backupsLimitNumber = listschedulercontab[0].BackupsLimitNumber != null && listschedulercontab[0].BackupsLimitNumber > 0 ? string.Format("{0:D2} - Config. Personalizada", listschedulercontab[0].BackupsLimitNumber.Value) : "Configurar";
					}
					else
					{
						company.backupsLimitNumber = this._globalConfiguration.GlobalBackupLimitNumerActive != null && this._globalConfiguration.GlobalBackupLimitNumerActive != "0" ? string.Format("{0:D2} - Config. Global", this._globalConfiguration.BackupsLimitNumber.Value) : "Configurar";
					}

					company.timeexecute = SetStringDate(listschedulercontab, false);
					return (company.timeexecute, company.backupsLimitNumber);
				}


			}
			else
			{
				// Unlike in ContabilidadScheduler, the name substituted for an empty alias is not
				// restored, so it stays on the company after the call.
				company.Alias = company.Alias.ToString() == "" ? company.Name : company.Alias;
				listschedulerind = schedulerDates.Where(x => x.RFC.ToString() == company.RFC.ToString() && x.Alias.ToString() == company.Alias.ToString() && x.ProductName.Equals(nameproduct)).ToList();
				if (listschedulerind.Count() > 0)
				{
					company.timeexecute = SetStringDate(listschedulerind, false);


					if (listschedulerind[0].BackupsLimitNumberUseConfiguration == "1")
					{
						company.backupsLimitNumber = listschedulerind[0].BackupsLimitNumber != null && listschedulerind[0].BackupsLimitNumber > 0 ? string.Format("{0:D2} - Config. Personalizada", listschedulerind[0].BackupsLimitNumber.Value) : "Configurar";
					}
					else
					{
						company.backupsLimitNumber = this._globalConfiguration.GlobalBackupLimitNumerActive != null && this._globalConfiguration.GlobalBackupLimitNumerActive != "0" ? string.Format("{0:D2} - Config. Global", this._globalConfiguration.BackupsLimitNumber.Value) : "Configurar";
					}
					return (company.timeexecute, company.backupsLimitNumber);
				}
			}

			// Reached when no entry applied. timeexecute keeps its prior value and must be
			// non-null for ToString, and the limit is reported as "Configurar".
			return (company.timeexecute.ToString(), "Configurar");
		}
	}
}
