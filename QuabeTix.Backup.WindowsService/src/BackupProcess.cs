/*
 * Runs one scheduled backup pass. fullProcess detects the installed products, registers the
 * general databases and every installed company as SchedulerDate records, and sends any due email
 * summaries. It then picks the records whose monthly or weekly slot falls in the current
 * five-minute window, adds those due a retry, and hands them to the backup manager. _products is
 * set by fullProcess and read by GetCompaniesClone, GetProductsClone and SetInterfaces, so it must
 * be filled before any of them run, while SetInterfaces rebuilds _interfaceSchemas just before
 * BackupAsync uses it. Companies are tied to SchedulerDate records by Alias (Name when Alias is
 * empty), GUID, product name and DirectoryBase, and the SchedulerExecute record written at the end
 * stores the start time that the next pass uses to avoid selecting the same slot twice.
 */
using QuabeTix.Backup.Core;
using QuabeTix.Backup.Core.Constants;
using QuabeTix.Backup.Core.Utils;
using QuabeTix.Backup.Schema;
using Microsoft.ApplicationInsights.DataContracts;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace QuabeTix.Backup.WindowsService
{
	/// <summary>
	/// Each call to fullProcess overwrites _products and _interfaceSchemas, so the helper methods
	/// always see the values of the latest pass.
	/// </summary>
	public class BackupProcess
	{
		private ITrackingUtil _trackingUtil;
		private IBackupManager _backupManger;
		private IProductManager _productManager;
		private ISchedulerManager _schedulerManager;
		/// <summary>
		/// Installed products found by ObtainProductData; the ObservableCollection holds the same
		/// Product objects as the list fullProcess passes around, so in-place changes such as
		/// RefreshSchedules trimming GUIDDSL show through both.
		/// </summary>
		private ObservableCollection<Product> _products;
		/// <summary>
		/// One InterfaceSchema per company selected for backup, rebuilt from scratch by
		/// SetInterfaces on each pass.
		/// </summary>
		private List<InterfaceSchema> _interfaceSchemas;
		private IRepository _repository;
		private IToken _token;

		/// <summary>
		/// Only stores the collaborators; _products and _interfaceSchemas stay null until
		/// fullProcess and SetInterfaces fill them, so the private helpers cannot be used before
		/// fullProcess has run.
		/// </summary>
		public BackupProcess(ITrackingUtil trackingUtil, IBackupManager backupManager, IProductManager productManager, IToken token, ISchedulerManager schedulerManager, IRepository repository)
		{
			this._trackingUtil = trackingUtil;
			this._backupManger = backupManager;
			this._productManager = productManager;
			this._schedulerManager = schedulerManager;
			this._repository = repository;
			this._token = token;
		}
		/// <summary>
		/// Obtain Product list to get Company data.
		/// </summary>
		private async Task<List<Product>> ObtainProductData() 
		{
			// Looks up each of the five product constants in turn; a product whose lookup throws
			// is skipped, so the result holds only the products found, in insertion order, and may
			// be empty.
			List<Product> prods = new List<Product>();

			List<IProductContants> productContants = new List<IProductContants>();

			ProductContants.Contabilidad ProductContantsconta = new ProductContants.Contabilidad();
			ProductContants.Comercial ProductContantscome = new ProductContants.Comercial();
			ProductContants.Nominas ProductContantsnomi = new ProductContants.Nominas();
			ProductContants.Facturacion ProductContantsfactu = new ProductContants.Facturacion();
			ProductContants.AdminPAQ ProductContantsAdmin = new ProductContants.AdminPAQ();

			// The add order fixes the order of the returned list, and with it the order of
			// _products and of every cloned company list built from it.
			productContants.Add(ProductContantsconta);
			productContants.Add(ProductContantsnomi);
			productContants.Add(ProductContantscome);
			productContants.Add(ProductContantsfactu);
			productContants.Add(ProductContantsAdmin);

			foreach (var p in productContants)
			{
				try
				{
                    // Only the first element of the returned tuple is used; the boolean argument
                    // is passed through as it is.
                    var (product, _) = await _productManager.GetInstalledProductAsync(p, true);
                    prods.Add(product);
				}
				catch (Exception exc)
				{
					// Any failure, whatever its cause, just drops that product; nothing is logged
					// here.
					continue;
				}
			}
			return prods;
		}

		/// <summary>
		/// Keeps one SchedulerDate per general database, matched by an Alias equal to the database
		/// name and by the general-databases product name; LastOrDefault takes the last match when
		/// duplicates exist. A missing record is created, and an existing one is rewritten only
		/// when either size differs, so repeated passes leave unchanged records alone.
		/// </summary>
		private async Task setbdGeneralScheduler(DBGeneral bdgeneral) 
		{
			List<SchedulerDate> listschedulers = await _repository.GetAllAsync<SchedulerDate>();
			SchedulerDate schedulerdb;
			schedulerdb = listschedulers
				.Where(x =>
				x.Alias.Equals(bdgeneral.DataBase)
				&& x.ProductName.Equals("BriteVex® BD Generales"))
				.LastOrDefault();
			if (schedulerdb == null)
			{
				List<SchedulerDate> setschedule = new List<SchedulerDate>();
				SchedulerDate scheduler = new SchedulerDate();
				// A zero span in both daysmonth and hourweek makes ObtainSchedulerData's monthly
				// and weekly checks skip the record; with SchedulerDateUseConfiguration "0" it can
				// still be selected through the global configuration path.
				TimeSpan editorialTimeSpan = new TimeSpan(0);
				// Alias, Name, RFC and DirectoryBase all take the database name, which is the key
				// that prepareSchedulerData and the retry check later match on.
				scheduler.Alias = bdgeneral.DataBase;
				scheduler.Name = bdgeneral.DataBase;
				scheduler.RFC = bdgeneral.DataBase;
				scheduler.DirectoryBase = bdgeneral.DataBase;
				scheduler.daysmonth = editorialTimeSpan;
				scheduler.hourweek = editorialTimeSpan;
				scheduler.ProductName = "BriteVex® BD Generales";
				// Both flags start as "0"; the scheduling code lets records flagged "1" keep their
				// own schedule and treats "0" records as followers of the global configuration.
				scheduler.BackupsLimitNumberUseConfiguration = "0";
				scheduler.SchedulerDateUseConfiguration = "0";
				// UTS is the record's timestamp; ObtainSchedulerDataToRetry only retries an
				// occurrence later than it.
				scheduler.UTS = DateTime.Now;
				scheduler.SizeCompanyDB = bdgeneral.SizeCompanyDB;
				scheduler.SizeADDDB = bdgeneral.SizeADDDB;
				setschedule.Add(scheduler);
				await _repository.AddAsync<SchedulerDate>(setschedule);
			}
			else if (schedulerdb.SizeCompanyDB != bdgeneral.SizeCompanyDB || schedulerdb.SizeADDDB != bdgeneral.SizeADDDB)
			{
				// Only the two sizes are refreshed; the schedule fields are left as they are.
				schedulerdb.SizeCompanyDB = bdgeneral.SizeCompanyDB;
				schedulerdb.SizeADDDB = bdgeneral.SizeADDDB;
				List<SchedulerDate> setschedule = new List<SchedulerDate>();
				setschedule.Add(schedulerdb);
				await _repository.UpdateAsync<SchedulerDate>(setschedule);
			}
		}

		/// <summary>
		/// Lists the general databases for the detected products and upserts a scheduler record for
		/// each through setbdGeneralScheduler, one at a time and in list order.
		/// </summary>
		private async Task GetDatabaseGenerales(List<Product> products) 
		{
			List<DBGeneral> databasegenerales = new List<DBGeneral>();
            try
            {
				// The debug line names the products, or N/A when the list is null or empty; the
				// list is passed on in either case.
				if (products != null && products.Count > 0)
				{
					await _trackingUtil.WriteAsync(new Tracking(TrackingType.Debug, "GetDBGEneral " + string.Join(",", products.Select(x => x.Name))));
				}
				else 
				{
					await _trackingUtil.WriteAsync(new Tracking(TrackingType.Debug, "GetDBGEneral N/A"));
				}
				Schema.DBGeneralDescription databaseGeneralDescription = new Schema.DBGeneralDescription();
				databasegenerales = await _productManager.GetDatabasesgenerales(products);
				foreach (var bdgeneral in databasegenerales)
				{
					await setbdGeneralScheduler(bdgeneral);
				}
            }
            catch (Exception exc)
            {
				// The error goes to the static log and to telemetry and is then rethrown, so
				// fullProcess abandons its remaining gathering steps and continues with an empty
				// schedule set.
				await TrackingUtil.WriteLog(new Tracking(TrackingType.Error, exc.Message, exc.StackTrace));
				_trackingUtil.TrackException(exc);
				throw exc;
            }
		}
		/// <summary>
		/// Obtain Product "ADD" to get the configuration applied to "BD Generales".
		/// </summary>
		private async Task<Product> ObtainAddData()
		{
            // Starts from a locally built Product so that callers get a non-null value even when
            // the lookup throws; that exception is swallowed without logging.
            Product configadd = new Product("ADD");
            ProductContants.ADD ProductContantslocal = new ProductContants.ADD();
            try
            {
                configadd = await _productManager.GetProductDataADDAsync(ProductContantslocal);

            }
            catch (Exception exc)
            {
            }
            return configadd;
		}
		/// <summary>
		/// Obtain Scheduler Data from Database to set to interfaces.
		/// </summary>
		/// <param name="executescheduler">Last executions of the scheduler</param>
		/// <returns>Returns Scheduler Data</returns>
		private async Task<List<SchedulerDate>> ObtainSchedulerData(List<SchedulerExecute> executescheduler)
		{
			// Takes the scheduler records and, when a global configuration exists, appends it as
			// one more SchedulerDate at the end. The method returns the records whose slot falls
			// in the current window; when the global record itself is due, it is swapped for every
			// record that follows the global configuration.
			List<SchedulerDate> listschedulers = await _schedulerManager.GetallregistersAsyncscheduler();
			ObservableCollection<SchedulerDate> schedulerdate = new ObservableCollection<SchedulerDate>(listschedulers);
			List<GlobalConfiguration> lsgc = new List<GlobalConfiguration>();
			lsgc = await _repository.GetAllAsync<GlobalConfiguration>();
			SchedulerDate schedulerGlobal = null;
			if (lsgc != null && lsgc.Count > 0)
			{
				// Only the first GlobalConfiguration row is used; schedulerGlobal stays null when
				// there is none, which turns off the substitution at the end.
				schedulerGlobal = lsgc[0].toSchedulerDate();
				schedulerdate.Add(schedulerGlobal);
			}
			List<SchedulerDate> schedulersset = new List<SchedulerDate>();

			int day;
			// day holds the current month and, like minute and hour, is only logged; the checks
			// below use daymonth, dayweek and the current time of day.
			day = DateTime.Now.Month;
			// DayOfWeek counts Sunday as 0 and Saturday as 6; the switch below maps these onto
			// week7 and week6.
			int dayweek = (int)DateTime.Now.DayOfWeek;
			int daymonth = DateTime.Now.Day;
			int minute = DateTime.Now.Minute;
			int hour = DateTime.Now.Hour;
			// Stays empty when no SchedulerExecute record exists, which makes DateTime.Parse below
			// throw and sends both checks into their catch branches.
			string lastExecutionDB = "";

			if (executescheduler.Count>0) 
			{
				// Only the first execution record is read; fullProcess writes the same lastupdate
				// to every execution record.
				lastExecutionDB = executescheduler
				.FirstOrDefault().lastupdate;

			}
			await _trackingUtil.WriteAsync(new Tracking(TrackingType.Information, "scheduler month : " + day.ToString()));
			await _trackingUtil.WriteAsync(new Tracking(TrackingType.Information, "scheduler dayweek : " + dayweek.ToString()));
			await _trackingUtil.WriteAsync(new Tracking(TrackingType.Information, "scheduler daymonth : " + daymonth.ToString()));
			await _trackingUtil.WriteAsync(new Tracking(TrackingType.Information, "scheduler minute : " + minute.ToString()));
			await _trackingUtil.WriteAsync(new Tracking(TrackingType.Information, "scheduler hour : " + hour.ToString()));

			foreach (var sche in schedulerdate)
			{
				await _trackingUtil.WriteAsync(new Tracking(TrackingType.Information, "Company Alias : " + sche.Alias));
				await _trackingUtil.WriteAsync(new Tracking(TrackingType.Information, "Company daysmonth : " + sche.daysmonth.ToString()));
				await _trackingUtil.WriteAsync(new Tracking(TrackingType.Information, "Company hourweek : " + sche.hourweek.ToString()));

				// Monthly schedule: daysmonth packs the day of the month into its Days part and
				// the time into the rest, so ToString gives "d.hh:mm:ss". For example, 15 days
				// 08:30 becomes "15.08:30:00", which splits into the day "15" and the time
				// "08:30:00".
				if (sche.daysmonth != new TimeSpan(0)) 
				{ 

					string[] dayscheduler = sche.daysmonth.ToString().Split(".");
					// Only records whose day equals today's day of the month go on to the time
					// check.
					if (int.Parse(dayscheduler[0]) == daymonth) 
					{
						// The selection window is [min, max] on the time of day; max is five
						// minutes from now, so a slot up to five minutes ahead is taken early.
						TimeSpan min = new TimeSpan(0,0,0,0,0);
						TimeSpan max = DateTime.Now.TimeOfDay.Add(TimeSpan.FromMinutes(5));
						
						try
						{
							DateTime d = DateTime.Now;
							DateTime lastExecution = DateTime.Parse(lastExecutionDB);
							// When the last pass ran today, the window starts five minutes after
							// it, so a slot already covered is not selected again. Example: with a
							// slot at 08:30, a pass at 08:28 (previous pass 08:18) has the window
							// 08:23 to 08:33 and takes the record; the 08:38 pass starts its
							// window at 08:33 and skips it.
							if (lastExecution.Year == d.Year && lastExecution.DayOfYear == d.DayOfYear)
							{
								min = lastExecution.TimeOfDay.Add(TimeSpan.FromMinutes(5));
							}
							else
							{
								// Otherwise, and also when lastExecutionDB cannot be parsed, min
								// becomes the daysmonth value less five minutes.
								min = sche.daysmonth.Add(TimeSpan.FromMinutes(-5));
							}
						}
						catch (Exception exc)
						{
							min = sche.daysmonth.Add(TimeSpan.FromMinutes(-5));
							// A parse failure also logs the raw lastExecutionDB text as a warning.
							await _trackingUtil.WriteAsync(new Tracking(TrackingType.Warning, "lastExecutionDB parse error: " + lastExecutionDB));
						}

						await _trackingUtil.WriteAsync(new Tracking(TrackingType.Information, "configuracion men empresa : " + sche.Alias + " config min: " + min.ToString()));
						await _trackingUtil.WriteAsync(new Tracking(TrackingType.Information, "configuracion men empresa : " + sche.Alias + " config: " + sche.daysmonth.ToString()));
						await _trackingUtil.WriteAsync(new Tracking(TrackingType.Information, "configuracion men empresa : " + sche.Alias + " config max : " + max.ToString()));


						// The time part after the dot is the value compared against the window.
						TimeSpan sheduleritem = TimeSpan.Parse(dayscheduler[1]);
						if (min <= sheduleritem && sheduleritem <= max)
						{
							System.Console.WriteLine("line 169 - Se agrego sche " + sche.Alias);
							await _trackingUtil.WriteAsync(new Tracking(TrackingType.Information, "Paso validacion de tiempo minutos mes : " + sche.Alias));
							schedulersset.Add(sche);
						}
						else 
						{
							System.Console.WriteLine("line 172 - No se ejecutara la empresa con la programacion " + sche.Alias);
						} 
						min = new TimeSpan(0,0,0,0,0);
						max = new TimeSpan(0,0,0,0,0);
					}
				}
				// Set to 1 when today is ticked in the record's weekly flags, otherwise left at 0.
				int executableweek=0;
				await _trackingUtil.WriteAsync(new Tracking(TrackingType.Information, "today number is : " + dayweek.ToString()));

				if (sche.hourweek != new TimeSpan(0))
				{
					// week1 to week6 are Monday to Saturday and week7 is Sunday; only the exact
					// string "True" counts as ticked.
					switch (dayweek)
					{
						case 1:
							executableweek = sche.week1 == "True" ? 1 : 0;
							break;
						case 2:
							executableweek = sche.week2 == "True" ? 1 : 0;
							break;
						case 3:
							executableweek = sche.week3 == "True" ? 1 : 0;
							break;
						case 4:
							executableweek = sche.week4 == "True" ? 1 : 0;
							break;
						case 5:
							executableweek = sche.week5 == "True" ? 1 : 0;
							break;
						case 6:
							executableweek = sche.week6 == "True" ? 1 : 0;
							break;
						case 0:
							executableweek = sche.week7 == "True" ? 1 : 0;
							break;
						default:
							break;
					}
					if (executableweek == 1) 
					{
						// In this branch the names are swapped: max holds the lower bound of the
						// window and min the upper bound, five minutes from now. The log lines
						// below print each under the other's label.
						TimeSpan max = new TimeSpan(0, 0, 0, 0, 0);
						TimeSpan min = DateTime.Now.TimeOfDay.Add(TimeSpan.FromMinutes(5));
						
						try
						{
							DateTime d = DateTime.Now;
							DateTime lastExecution = DateTime.Parse(lastExecutionDB);
							// The rule is the same as in the monthly check: a pass earlier today
							// moves the lower bound to five minutes after it. Example: hourweek
							// 09:00, no pass today, now 08:57 gives bounds 08:55 to 09:02, so the
							// record is selected.
							if (lastExecution.Year == d.Year && lastExecution.DayOfYear == d.DayOfYear)
							{
								max = lastExecution.TimeOfDay.Add(TimeSpan.FromMinutes(5));
							}
							else
							{
								max = sche.hourweek.Add(TimeSpan.FromMinutes(-5));
							}
						}
						catch (Exception exc)
						{
							max = sche.hourweek.Add(TimeSpan.FromMinutes(-5));
							await _trackingUtil.WriteAsync(new Tracking(TrackingType.Warning, "lastExecutionDB parse error: " + lastExecutionDB));
						}

						// The whole hourweek value is compared with the two bounds.
						TimeSpan sheduleritem = sche.hourweek;

						await _trackingUtil.WriteAsync(new Tracking(TrackingType.Information, "configuracion empresa : " + sche.Alias + " config min: " + max.ToString()));
						await _trackingUtil.WriteAsync(new Tracking(TrackingType.Information, "configuracion empresa : " + sche.Alias + " config: " + sche.hourweek.ToString()));
						await _trackingUtil.WriteAsync(new Tracking(TrackingType.Information, "configuracion empresa : " + sche.Alias + " config max : " + min.ToString()));

						if (max <= sheduleritem && sheduleritem <= min)
						{
							System.Console.WriteLine("line 213 - Se agrego sche " + sche.Alias);
							await _trackingUtil.WriteAsync(new Tracking(TrackingType.Information, "Paso validacion de tiempo semana mes : " + sche.Alias));
							schedulersset.Add(sche);
						}
						else
						{
							System.Console.WriteLine("line 217 - No se ejecutara la empresa con la programacion " + sche.Alias);
						}
						max = new TimeSpan(0, 0, 0, 0, 0);
						min = new TimeSpan(0, 0, 0, 0, 0);
					}
				}
			}
			// When the global record itself was selected, its slot applies to every company that
			// follows the global configuration: those records are added and the global record is
			// removed.
			if (schedulerGlobal != null) 
			{
				// Finds the global record in the selected set by Name and ProductName.
				SchedulerDate sche = null;
			  	foreach (var sch in schedulersset)
                {
					if (sch.Name == schedulerGlobal.Name && sch.ProductName == schedulerGlobal.ProductName)
                    {
						sche = sch;
						break;
                    }
                }
				if (sche != null)
				{
					// A fresh read of the records, limited to those whose
					// SchedulerDateUseConfiguration is "0", meaning they follow the global
					// configuration.
					var schedulerdateInterfaces = await _schedulerManager.GetallregistersAsyncscheduler();
					schedulerdateInterfaces = schedulerdateInterfaces.Where(x => x.SchedulerDateUseConfiguration == "0").ToList();

					List<string> guids = new List<string>();
					// Records matching an installed company (the first match per company by alias,
					// GUID, product and directory). They are used only to find GUIDs held by a
					// company with its own schedule.
					List<Company> companies = this.GetCompaniesClone();
					List<SchedulerDate> schedulerdates = new List<SchedulerDate>();
                    foreach (var inter in companies)
                    {
						// Mirrors the Alias fallback that RefreshSchedules used when creating the
						// records, so the match keys agree.
						if (inter.Alias == "")
						{
							inter.Alias = inter.Name;
						}
						var schedulerGUID = (inter.GUIDDSL.Trim() == "" ? "00000000-0000-0000-0000-000000000000" : inter.GUIDDSL.Trim());
						var prodName = ProductsID.GetProductName(inter.ProductID.ToString().ToUpper());
						// new Guid throws on a GUIDDSL that is not a valid GUID, which ends this
						// method and the gathering phase of fullProcess.
						var guidquery = new Guid(schedulerGUID);
						var scheduler = schedulerdate.FirstOrDefault(x => x.Alias == inter.Alias && x.GUID== guidquery && x.ProductName.Equals(prodName) && x.DirectoryBase.Equals(inter.DirectoryBase));
						if (scheduler != null)
						{
							schedulerdates.Add(scheduler);
						}
					}

                    // A record with a non-zero GUID is added once per GUID. It is also skipped
                    // when an installed company with a different alias holds the same GUID on a
                    // record flagged "1". Records carrying the zero GUID are always added.
                    foreach (var companyScheduler in schedulerdateInterfaces)
                    {
						string GUIDStr = companyScheduler.GUID.ToString();
						if (GUIDStr != "00000000-0000-0000-0000-000000000000")
                        {
							if (guids.Contains(GUIDStr) || schedulerdates.Exists(x => companyScheduler.GUID == x.GUID && companyScheduler.Alias != x.Alias && x.SchedulerDateUseConfiguration == "1"))
                            {
								continue;
                            }
							guids.Add(GUIDStr);
                        }
						schedulersset.Add(companyScheduler);
                    }
                    // Removes the global record found above, so only company records are passed
                    // on.
                    schedulersset.Remove(sche);
                }
			}
			return schedulersset;
		}

		/// <summary>
		/// Builds the list of active records: every general-database record, plus, for each
		/// installed company, the first record matching its alias, GUID, product name and
		/// directory. When a global configuration exists, each record that follows it receives the
		/// global schedule in place, so the caller's SchedulerDate objects are changed.
		/// </summary>
		private async Task<List<SchedulerDate>> prepareSchedulerData(List<SchedulerDate> schedulerdate)
        {
			List<Company> listCompanies = this.GetCompaniesClone();
			List<SchedulerDate> activeSchedulerDate = new List<SchedulerDate>();
			// General-database records need no installed-company match and are always included.
			activeSchedulerDate.AddRange(schedulerdate.Where(x => x.ProductName == "BriteVex® BD Generales").ToList());
			foreach (var inter in listCompanies)
			{
				if (inter.Alias == "")
				{
					inter.Alias = inter.Name;
				}
				var schedulerGUID = (inter.GUIDDSL.Trim() == "" ? "00000000-0000-0000-0000-000000000000" : inter.GUIDDSL.Trim());
				var prodName = ProductsID.GetProductName(inter.ProductID.ToString().ToUpper());
				var guidquery = new Guid(schedulerGUID);
				var scheduler = schedulerdate.FirstOrDefault(x => x.Alias == inter.Alias && x.GUID == guidquery && x.ProductName.Equals(prodName) && x.DirectoryBase.Equals(inter.DirectoryBase));
				if (scheduler != null)
				{
					activeSchedulerDate.Add(scheduler);
				}
			}
			List<GlobalConfiguration> lsgc = await _repository.GetAllAsync<GlobalConfiguration>();
			if (lsgc == null || lsgc.Count == 0)
			{
				// Without a global configuration the records keep their own schedule values.
				return activeSchedulerDate;
			}

			var schedulerGlobal = lsgc[0].toSchedulerDate();
			List<string> guids = new List<string>();
			// Records flagged "1" keep their own schedule, and only the first record per non-zero
			// GUID is overwritten. Example: records A and B share GUID G and are both "0"; A
			// receives the global values, while B is skipped as a repeat of G and keeps its own.
			foreach (var companyScheduler in activeSchedulerDate)
			{
				string GUIDStr = companyScheduler.GUID.ToString();
				if (companyScheduler.SchedulerDateUseConfiguration == "1" || guids.Contains(GUIDStr))
                {
					continue;
                }
				// A record is also skipped when another active record with the same GUID but a
				// different alias uses its own schedule. Zero-GUID records are never added to
				// guids, so each of them is overwritten.
				if (GUIDStr != "00000000-0000-0000-0000-000000000000")
                {
					if (activeSchedulerDate.Exists(x => companyScheduler.GUID == x.GUID && companyScheduler.Alias != x.Alias && x.SchedulerDateUseConfiguration == "1"))
                   {
						continue;
                   }

					guids.Add(GUIDStr);
				}

				companyScheduler.week1 = schedulerGlobal.week1;
				companyScheduler.week2 = schedulerGlobal.week2;
				companyScheduler.week3 = schedulerGlobal.week3;
				companyScheduler.week4 = schedulerGlobal.week4;
				companyScheduler.week5 = schedulerGlobal.week5;
				companyScheduler.week6 = schedulerGlobal.week6;
				companyScheduler.week7 = schedulerGlobal.week7;
				companyScheduler.hourweek = schedulerGlobal.hourweek;
				companyScheduler.daysmonth = schedulerGlobal.daysmonth;
				// UTS becomes the later of the two timestamps, so a change to the global
				// configuration also moves the point after which retries are considered.
				companyScheduler.UTS = schedulerGlobal.UTS > companyScheduler.UTS ? schedulerGlobal.UTS : companyScheduler.UTS;
			}
			return activeSchedulerDate;
		}

		/// <summary>
		/// Finds scheduled backups that were due in the last day but have no successful backup
		/// logged since, have not used up their three retries, and have not failed within the last
		/// 30 minutes. Records already chosen in discardSchedulers are skipped. Each retry chosen
		/// is stored as a RetryBitacora so that later passes can count the attempts.
		/// </summary>
		private async Task<List<SchedulerDate>> ObtainSchedulerDataToRetry(List<SchedulerDate> discardSchedulers)
		{
			List<SchedulerDate> schedulersset = new List<SchedulerDate>();
			var schedulerdateAll = await _schedulerManager.GetallregistersAsyncscheduler();
			var actualDate = DateTime.Now;
			// The window runs from 24 hours ago to five minutes ahead, matching the five-minute
			// lookahead of the normal schedule check.
			var initialDate = actualDate.AddDays(-1);
			var finalDate = actualDate.AddMinutes(5);

			await _trackingUtil.WriteAsync(new Tracking(TrackingType.Information, "retry scheduler: " + initialDate.ToString("yyyy-MM-ddTHH:mm:ss") + " to " + finalDate.ToString("yyyy-MM-ddTHH:mm:ss")));
			
			List<BitacoraScheduler> bitacoraSchedulers = await _productManager.GetBitacora(true);
			// Log entries are prefiltered by a month-and-year substring of either end of the
			// window, which keeps both months when the window crosses a month boundary; exact
			// times are checked later.
			var strInicialDate = initialDate.ToString("MM/yyyy");
			var strFinalDate = finalDate.ToString("MM/yyyy");

			bitacoraSchedulers = bitacoraSchedulers.Where(x => x.Date.Contains(strInicialDate) || x.Date.Contains(strFinalDate)).ToList();
			var retryBitacoras = await _repository.GetAllAsync<RetryBitacora>();
			// Past retries counted against the limit are only those stamped inside the same
			// window.
			retryBitacoras = retryBitacoras.Where(x => x.TS >= initialDate && x.TS <= finalDate).ToList();
			// Retries use the schedule after the global values are applied, so a company that
			// follows the global configuration is judged by the global slot.
			List<SchedulerDate> schedulerdate = await prepareSchedulerData(new List<SchedulerDate>(schedulerdateAll));

			foreach (var sche in schedulerdate)
			{
				List<string> retryBinnacle = new List<string>();

				// A record already selected by the normal check is not retried in the same pass.
				if (discardSchedulers.Count(x => x.ID == sche.ID) <= 0) {
					var schedulerCalculatedDate = actualDate;
					try
					{
						// Computes the latest scheduled occurrence not after today. Monthly
						// example: today is the 3rd and the slot is day 28 at 08:00, so the
						// previous month is used and the occurrence is the 28th of last month at
						// 08:00.
						if (sche.daysmonth != new TimeSpan(0))
						{
							var dayscheduler = sche.daysmonth.ToString().Split(".");
							var day = int.Parse(dayscheduler[0]);
							if (schedulerCalculatedDate.Day < day) 
							{
								schedulerCalculatedDate = schedulerCalculatedDate.AddMonths(-1);
							}
							var hour = TimeSpan.Parse(dayscheduler[1]);
							
							// A day number missing from the chosen month, such as 31 in a 30-day
							// month, makes the DateTime constructor throw. The catch then sets a
							// date outside the window, so no retry follows.
							schedulerCalculatedDate = new DateTime(schedulerCalculatedDate.Year, schedulerCalculatedDate.Month, day, hour.Hours, hour.Minutes, 0);
						}
						else if (sche.hourweek != new TimeSpan(0))
						{
							// Weekly: the ticked days are turned into DayOfWeek numbers, with
							// week7 as Sunday (0).
							var days = new List<int>();
							if (sche.week1 == "True") days.Add(1); 
							if (sche.week2 == "True") days.Add(2); 
							if (sche.week3 == "True") days.Add(3); 
							if (sche.week4 == "True") days.Add(4); 
							if (sche.week5 == "True") days.Add(5); 
							if (sche.week6 == "True") days.Add(6); 
							if (sche.week7 == "True") days.Add(0); 

							// The starting candidate lies three days past the window end; it stays
							// there, outside the window, when no ticked day qualifies.
							var dayWeekScheduler = finalDate.AddDays(3);
							foreach (var dayWeek in days)
							{
								// Each ticked day is placed in the current Sunday-based week at
								// the hourweek time. It is kept if it falls before the window end
								// and is closer to today by weekday number than the current
								// candidate. Example: on Wednesday at 10:00 with Monday and Friday
								// ticked at 09:00, Friday lies past the window end, and Monday
								// (distance 2) beats the Saturday candidate (distance 3). Monday
								// is then two days back, outside the 24-hour window, so no retry
								// follows.
								var refactorSchedulerCalculatedDate = schedulerCalculatedDate.AddDays((dayWeek - (int)schedulerCalculatedDate.DayOfWeek));
								refactorSchedulerCalculatedDate = new DateTime(refactorSchedulerCalculatedDate.Year, refactorSchedulerCalculatedDate.Month, refactorSchedulerCalculatedDate.Day, sche.hourweek.Hours, sche.hourweek.Minutes, 0);
								if (refactorSchedulerCalculatedDate < finalDate && Math.Abs((int)schedulerCalculatedDate.DayOfWeek - (int)dayWeekScheduler.DayOfWeek) > Math.Abs((int)schedulerCalculatedDate.DayOfWeek - (int)refactorSchedulerCalculatedDate.DayOfWeek))
                                {
									dayWeekScheduler = refactorSchedulerCalculatedDate;
                                }
							}

							schedulerCalculatedDate = dayWeekScheduler;
						}
						else
						{
							// With neither schedule set, the date is pushed past the window, so
							// the record is not retried.
							schedulerCalculatedDate = finalDate.AddDays(1);
						}
					}
					catch (Exception exc)
					{
						schedulerCalculatedDate = finalDate.AddDays(1);
						await _trackingUtil.WriteAsync(new Tracking(TrackingType.Information, "Fallo el calculo del Reintento de la empresa "
							+ sche.Alias + " - " + sche.Name + " - " + sche.ProductName + ": " + schedulerCalculatedDate.ToString("yyyy-MM-dd HH:mm:ss"), exc.Message));
					}
				
					// A retry needs the occurrence to be inside the window and later than the
					// record's UTS, so a record created or updated after its slot is not retried
					// for that slot.
					if (schedulerCalculatedDate >= initialDate && schedulerCalculatedDate <= finalDate && schedulerCalculatedDate > sche.UTS)
                    {
						int maxTryNumber = 3;
						// Log entries for the company match on product name and alias only, while
						// retry records must also match on Name.
						var sheBitacoraScheduler = bitacoraSchedulers.Where(x => x.ProductName == sche.ProductName && x.Alias == sche.Alias).ToList();
						var noRetryBitacorasCompany = retryBitacoras.Count(x => x.ProductName == sche.ProductName && x.Alias == sche.Alias && x.Name == sche.Name);

						var backupFound = false;
						var noErrors = 0;
						var lastTry = initialDate;
						retryBinnacle.Add(string.Format("Se encontraron {0}/{1} intentos previos para Reintento de la empresa {2} - {3} - {4} entre {5} y {6}", noRetryBitacorasCompany, maxTryNumber, sche.Alias, sche.Name, sche.ProductName, schedulerCalculatedDate.ToString("yyyy-MM-dd HH:mm:ss"), finalDate.ToString("yyyy-MM-dd HH:mm:ss")));

						// Below the limit, the log is scanned; at or above it, noErrors is forced
						// past the limit so that the record is not retried.
						if (noRetryBitacorasCompany < maxTryNumber)
						{	
							var culture = CultureInfo.InvariantCulture;
							retryBinnacle.Add(string.Format("Se encontraron {0} validaciones de bitácora para Reintento de la empresa {1} - {2} - {3} entre {4} y {5}", sheBitacoraScheduler.Count, sche.Alias, sche.Name, sche.ProductName, schedulerCalculatedDate.ToString("yyyy-MM-dd HH:mm:ss"), finalDate.ToString("yyyy-MM-dd HH:mm:ss")));
							
							foreach (var bitacora in sheBitacoraScheduler)
							{
								// The log's Date strings are parsed with this exact pattern in the
								// invariant culture. An entry in another form throws out of the
								// whole method and into fullProcess's catch.
								var parsedDate = DateTime.ParseExact(bitacora.Date, "dd/MM/yyyy HH:mm:s", culture);								
								retryBinnacle.Add("Validación de bitácora para Reintento de la empresa " + bitacora.Alias + " - " + bitacora.ProductName + " - " + bitacora.Comment + ": " + schedulerCalculatedDate.ToString("yyyy-MM-dd HH:mm:ss") + " <= " + parsedDate.ToString("yyyy-MM-dd HH:mm:ss") + " <= " + finalDate.ToString("yyyy-MM-dd HH:mm:ss"));

								// Entries count from five minutes before the scheduled occurrence
								// up to the window end. An entry whose comment contains the
								// success text stops the scan and blocks the retry; any other
								// entry counts as an error and moves lastTry to the latest such
								// entry.
								if (parsedDate >= schedulerCalculatedDate.AddMinutes(-5) && parsedDate <= finalDate)
								{
									if (!bitacora.Comment.Contains("Se generó el respaldo con éxito."))
									{
										if (lastTry < parsedDate)
										{
											lastTry = parsedDate;
										}
										noErrors++;
									}
									else
									{
										backupFound = true;
										await _trackingUtil.WriteAsync(new Tracking(TrackingType.Information, "Respaldo encontrado para omisión de Reintento de la empresa " + bitacora.Alias + " - " + bitacora.ProductName + " - " + bitacora.Comment + ": "
											+ schedulerCalculatedDate.ToString("yyyy-MM-dd HH:mm:ss") + " <= " + parsedDate.ToString("yyyy-MM-dd HH:mm:ss") + " <= " + finalDate.ToString("yyyy-MM-dd HH:mm:ss")));
										break;
									}
								}
							}
							
							// The attempt count is the larger of the logged errors and the stored
							// retries, so an attempt missing from one source is still counted.
							noErrors = noErrors > noRetryBitacorasCompany ? noErrors : noRetryBitacorasCompany;
						}
						else
						{
							noErrors = noRetryBitacorasCompany + 1;
							await _trackingUtil.WriteAsync(new Tracking(TrackingType.Information, $"Validaciones de No de Reintentos máximo superada para la empresa {sche.Alias} - {sche.Name} - {sche.ProductName}: {schedulerCalculatedDate.ToString("yyyy-MM-dd HH:mm:ss")} con No Errores {noErrors}"));
						}

						// Whole minutes between the last failed attempt and now, built from days,
						// hours and minutes with the sign dropped. When no failure was found,
						// lastTry stays at the window start, 24 hours back, so the 30-minute gap
						// is met.
						var differenceLastTry = (lastTry - actualDate);
						var minutesDifferenceLastTry = Math.Abs((differenceLastTry.Days * 24 * 60) + (differenceLastTry.Hours * 60) + differenceLastTry.Minutes);
						// Example: a failure logged 20 minutes ago gives 20, and the retry waits
						// for a later pass. One logged 45 minutes ago gives 45; if no success was
						// found and noErrors is at most 3, the record is retried as attempt
						// noErrors+1.
						if (!backupFound && noErrors <= maxTryNumber && minutesDifferenceLastTry > 30)
                        {
							System.Console.WriteLine("line 213 - Se agrego sche " + sche.Alias);
							retryBinnacle.Add(string.Format("Reintento No {0} de la empresa {1} - {2} - {3}: {4}", noErrors+1, sche.Alias, sche.Name, sche.ProductName, schedulerCalculatedDate.ToString("yyyy-MM-dd HH:mm:ss")));
							schedulersset.Add(sche);
							List<RetryBitacora> bitacora = new List<RetryBitacora>();
							// The stored attempt number is what later passes count; it is written
							// through UpdateAsync with the current time as its TS.
							bitacora.Add(new RetryBitacora(actualDate, sche.GUID, sche.ProductName, sche.Alias, sche.Name, noErrors+1));
							await _repository.UpdateAsync<RetryBitacora>(bitacora);

							var telemetryModel = new Dictionary<string, string>
								{
									{"Alias", sche.Alias },
									{"Name", sche.Name },
									{"Product", sche.ProductName },
									{"FechaOriginal", schedulerCalculatedDate.ToString("yyyy-MM-dd HH:mm:ss") },
									{"FechaRespaldo", actualDate.ToString("yyyy-MM-dd HH:mm:ss") },
									{"NoIntento", (noErrors+1).ToString() }
								};
							_trackingUtil.TrackTrace("Reintento de respaldo programado", SeverityLevel.Information, telemetryModel);

							// The collected diagnostic lines are written only when a retry is
							// actually scheduled.
							foreach (var line in retryBinnacle)
							{
								await _trackingUtil.WriteAsync(new Tracking(TrackingType.Information, line));
							}
						}
					}
				}
			}
			return schedulersset;
		}

		/// <summary>
		/// Returns the records sorted newest first and rewrites each Action, in place, into its
		/// Spanish display label; unknown actions are left unchanged. For removal records without
		/// an alias, it first derives an alias-and-RFC key from Detail.
		/// </summary>
		private List<ActionTracking> prepareTrackingActiondata(List<ActionTracking> originalActionTracking)
        {			
			List<ActionTracking> actionTracking = originalActionTracking.OrderByDescending(x => x.Timestamp).ToList();

			List<SchedulerDate> companiesSchedulers = null;
			companiesSchedulers = new List<SchedulerDate>();
			// Caches the company found for each derived key, so that later records with the same
			// key reuse it without a new search.
			Dictionary<string, SchedulerDate> removedCompanies = new Dictionary<string, SchedulerDate>();
			foreach (var oneRecord in actionTracking)
			{
				string aliasRfc = "";
				if (oneRecord.Action == "Remove Backup Company" && string.IsNullOrEmpty(oneRecord.CompanyAlias))
				{
					// Strips a trailing run of eight digits, "T", six digits, an underscore and
					// the rest from Detail, leaving the key. Example: "ABC12345678T123456_x"
					// becomes "ABC".
					Regex rgx = new Regex(@"[0-9]{8}T[0-9]{6}_.+$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
					var oMatch = rgx.Match(oneRecord.Detail);
					aliasRfc = oneRecord.Detail.Replace(oMatch.Value, "");
					// This one key is widened to a longer name before matching.
					if (aliasRfc == "BDG_CompacWAdmin")
                    {
						aliasRfc = aliasRfc.Replace("CompacWAdmin", "CompacWAdmin RepositorioAdminPAQ");
					}
					if (!removedCompanies.ContainsKey(aliasRfc))
                    {
						// A candidate matches when its Alias and RFC, joined and stripped of
						// special characters, equal the key, or, when Alias equals RFC, when the
						// key contains "_" followed by the alias. Its product name must also
						// contain the record's CompanyProduct, ignoring case.
						List<SchedulerDate> otherData = companiesSchedulers.Where(x => (x.Alias != x.RFC && (x.Alias + x.RFC).RemoveSpecialCharacters() == aliasRfc || (x.Alias == x.RFC && aliasRfc.Contains("_" + x.Alias))) && !x.ProductName.IndexOf(oneRecord.CompanyProduct, StringComparison.OrdinalIgnoreCase).Equals(-1)).ToList();
						if (otherData.Count > 0)
						{
							var prevCompany = otherData.First();
							oneRecord.CompanyAlias = prevCompany.Alias;
							oneRecord.CompanyName = prevCompany.Name;
							removedCompanies.Add(aliasRfc, prevCompany);
						}
					}
					else
                    {
						var prevCompany = removedCompanies[aliasRfc];
						oneRecord.CompanyAlias = prevCompany.Alias;
						oneRecord.CompanyName = prevCompany.Name;
					}
				}

				// The switch runs after the alias step, so the comparison above still sees the
				// English action name.
				switch (oneRecord.Action)
				{
					case "BackupLimitNumber Updating":
						oneRecord.Action = "Actualización del límite de respaldos";
						break;
					case "Scheduler Updating":
						oneRecord.Action = "Actualización de respaldos programados";
						break;
					case "Save Company Backup":
						oneRecord.Action = "Respaldar empresa";
						break;
					case "Remove Backup Company":
						oneRecord.Action = "Eliminar respaldos de la empresa";
						break;
					case "Save Backup File":
						oneRecord.Action = "Respaldar archivo";
						break;
					case "Remove Backup File":
						oneRecord.Action = "Eliminar respaldos de archivo";
						break;
					case "EmailAlert Updating":
						oneRecord.Action = "Actualización de correo de alerta";
						break;
					case "EmailAlert Day Updating":
						oneRecord.Action = "Actualización de día del correo de alerta";
						break;
					case "Send Email Alert":
						oneRecord.Action = "Envío de correo de alerta";
						break;
					default:
						break;
				}

			}
			return actionTracking;
		}

		/// <summary>
		/// Sends the error summary and the success summary of the previous reporting period to the
		/// subscribed addresses. Mail goes out at most once per day, and only on days enabled in
		/// the global DayEmailAlert bitmask. Any exception is logged as a warning and swallowed, so
		/// fullProcess goes on with scheduling.
		/// </summary>
		private async Task SendEmailAlerts()
		{
			try
			{
				List<EmailAlert> emailAlerts = await _repository.GetAllAsync<EmailAlert>();
				if (emailAlerts == null || emailAlerts.Count == 0)
				{
					return;
				}

				List<GlobalConfiguration> lsgc = await _repository.GetAllAsync<GlobalConfiguration>();
				// Nothing is sent without a global configuration whose DayEmailAlert is set and
				// non-zero.
				if (lsgc == null || lsgc.Count == 0 || !lsgc[0].DayEmailAlert.HasValue || lsgc[0].DayEmailAlert == 0)
				{
					return;
				}

				// EmailAlertExecute holds the last send time in UTS; the first row created here is
				// backdated seven days so that it does not block the first eligible day.
				List<EmailAlertExecute> lsea = await _repository.GetAllAsync<EmailAlertExecute>();
				if (lsea == null)
				{
					lsea = new List<EmailAlertExecute>();
				}
				if (lsea.Count == 0)
				{
					lsea.Add(new EmailAlertExecute()
					{
						ID = Guid.NewGuid(),
						TS = DateTime.Now,
						UTS = DateTime.Now.AddDays(-7)
					});
					await _repository.AddAsync<EmailAlertExecute>(lsea);
				}

				// fechaReporte is today's date at midnight, which serves both as the daily gate
				// and as the end of the report period.
				DateTime fechaReporte = DateTime.Now.Date;
				int pos = (int)fechaReporte.DayOfWeek;

				// DayEmailAlert is a 7-bit mask. After padding, the last binary digit moves to the
				// front, so index DayOfWeek reads that day's bit: bit 0 is Sunday, bit 6 is
				// Monday, and so on down to bit 1 for Saturday. Example: 1 gives "0000001",
				// rotated to "1000000", so only Sunday; 64 gives "1000000", rotated to "0100000",
				// so only Monday.
				string binary = Convert.ToString(lsgc[0].DayEmailAlert.Value, 2);
				binary = binary.PadLeft(7, '0');
				string dias = binary.Substring(6) + binary.Substring(0, 6);
				// Also stops when today's midnight is before the last send time. Example: a send
				// at 10:00 sets UTS to 10:00, so later passes that day stop here, while the next
				// day's midnight is past it.
				if (dias.Substring(pos, 1) == "0" || fechaReporte < lsea[0].UTS)
				{
					return;
				}

				// Value throws if UTSEmailAlert is null, which lands in the outer catch. Otherwise
				// the configured time moves to hour hour*6/23 (integer division) on the same date,
				// keeping its minutes, and the send waits until then. Example: 23:15 gives hour 6,
				// so 06:15; 12:40 gives hour 3, so 03:40.
				DateTime time = lsgc[0].UTSEmailAlert.Value;
				int gap = time.Hour * 6 / 23;
				time = time.AddHours(-(time.Hour - gap));
				if (time > DateTime.Now)
				{
					return;
				}

				bool sentMail = false;

				var schedulerdateAll = await _schedulerManager.GetallregistersAsyncscheduler();
				List<SchedulerDate> schedulerdate = new List<SchedulerDate>(schedulerdateAll);
				List<SchedulerDate> schedulersset = await prepareSchedulerData(schedulerdate);


				if (emailAlerts == null || emailAlerts.Count == 0)
				{
					lsea[0].UTS = DateTime.Now;
					await _repository.UpdateAsync<EmailAlertExecute>(lsea);
					return;
				}
				// day is the bit string rotated to start at today: index 0 is today, 6 is
				// yesterday and 5 the day before. The loop counts unticked days back from
				// yesterday, so increment is the number of days since the previous alert day.
				// Example: with only Monday ticked, a Monday run finds indexes 6 to 1 all 0,
				// giving increment 7 and a report on the past week; with every day ticked,
				// increment is 1.
				var day = binary.Substring((pos + 6) % 7) + binary.Substring(0, (pos + 6) % 7);
				int increment = 1;
				for (int i = 6; i > 0; i--)
				{
					if (day.Substring(i, 1) == "0")
					{
						increment++;
					}
					else
					{
						break;
					}
				}

				string[] actionsReport = { "Save Company Backup", "Save Backup File" };
				// The tracking log is read as JSON and only the two backup-save actions are kept;
				// the 15 is passed through to the reader unchanged.
				string strActionTracking = await _trackingUtil.ReadTrackingActionAsync("ActionTracking", 15);

				List<ActionTracking> actionTracking = JsonConvert.DeserializeObject<List<ActionTracking>>(strActionTracking);
				actionTracking = actionTracking.Where(x => actionsReport.Contains(x.Action)).ToList();

				// Translation replaces Action with the Spanish label, which is why the filter on
				// the English names runs first.
				actionTracking = this.prepareTrackingActiondata(actionTracking);

				DateTime fechaFinalReporte = fechaReporte;
				// The period is [today - increment, today at midnight), so today's actions are
				// left for the next report.
				DateTime fechaInicialReporte = fechaReporte.AddDays(-increment);

				actionTracking = actionTracking.Where(x => x.Timestamp >= fechaInicialReporte && x.Timestamp < fechaFinalReporte).ToList();

				// Sections follow the products stored in the repository, not only those detected
				// in this pass.
				List<Product> products = await _repository.GetAllAsync<Product>();

				// Header colours per product name; any name not listed, including the local files
				// section, uses the default pair.
				Dictionary<string, string[]> companyColor = new Dictionary<string, string[]>();
				companyColor.Add("BriteVex® Contabilidad / Bancos", new string[] { "#003a70", "#fff" });
				companyColor.Add("BriteVex® Nóminas", new string[] { "#00B4EF", "#fff" });
				companyColor.Add("BriteVex® Comercial Premium", new string[] { "#004C4B", "#fff" });
				companyColor.Add("BriteVex® Factura Electrónica", new string[] { "#1a4f80", "#fff" });
				companyColor.Add("BriteVex® AdminPAQ", new string[] { "#1a4f80", "#fff" });

				string to = string.Empty;
				string emailMessage = string.Empty;

				// Error summary: only recipients with ResumenSamanalErrores set receive it, and
				// Success is compared as the string "false".
				var lseToSend = emailAlerts.Where(x => x.ResumenSamanalErrores).ToList();
				if (lseToSend.Count() > 0)
				{
					sentMail = true;
					var operationData = actionTracking.Where(x => x.Success == "false").OrderBy(x => x.CompanyProduct).ThenBy(x => x.CompanyName).ToList();

					foreach (var prod in products)
					{
						bool productFound = false;
						// The configuration product is shown under the general-databases heading,
						// so actions whose CompanyProduct is that heading are listed in its
						// section.
						string companyName = (prod.Name == "BriteVex® ADD" ? "BriteVex® BD Generales" : prod.Name);
						var companyData = operationData.Where(x => x.CompanyProduct == companyName).ToList();
						string[] pcolor = new string[] { "#1a4f80", "#fff" };
						if (companyColor.ContainsKey(companyName))
						{
							pcolor = companyColor[companyName];
						}
						// Each product section is a header row, a column row and one row per
						// action, with a placeholder row when there are none; all rows are
						// appended to emailMessage.
						emailMessage += "<tr><td colspan='6' style='background-color:" + pcolor[0] + "; color:" + pcolor[1] + "; font-size:18px;'>" + companyName + "</td></tr>";
						emailMessage += "<tr><td width='25%' style='background-color:#eee'>Empresa</td><td width='15%' style='background-color:#eee'>Archivo</td><td width='20%' style='background-color:#eee'>Alías</td><td width='10%' style='background-color:#eee'>Fecha</td><td width='10%' style='background-color:#eee'>Tipo de Respaldo</td><td width='20%' style='background-color:#eee'>Detalles</td></tr>";
						foreach (var oneRecord in companyData)
						{
							emailMessage += "<tr><td>" + oneRecord.CompanyName + "</td><td>" + (string.IsNullOrEmpty(oneRecord.Detail) ? "&nbsp;" : oneRecord.Detail) + "</td><td>"
							   + oneRecord.CompanyAlias + "</td><td>" + oneRecord.Timestamp.ToString("dd/MM/yyyy HH:mm:ss") + "</td><td>"
							   + oneRecord.System + "</td><td>" + (string.IsNullOrEmpty(oneRecord.Comments) ? "&nbsp;" : oneRecord.Comments) + "</td></tr>";
							productFound = true;
						}
						if (!productFound)
						{
							emailMessage += "<tr><td colspan='6'>No se encontraron respaldos fallidos en el periodo.</td></tr>";
						}
					}

					bool filesFound = false;

					var noCompanyName = "Archivos Locales";
					// Actions without a CompanyProduct go into the local files section.
					var filesData = operationData.Where(x => x.CompanyProduct == null).ToList();
					string[] color = new string[] { "#1a4f80", "#fff" };
					if (companyColor.ContainsKey(noCompanyName))
					{
						color = companyColor[noCompanyName];
					}
					emailMessage += "<tr><td colspan='4' style='background-color:" + color[0] + "; color:" + color[1] + "; font-size:18px;'>" + noCompanyName + "</td></tr>";
					emailMessage += "<tr><td width='15%' style='background-color:#eee'>Archivo</td><td width='10%' style='background-color:#eee'>Fecha</td><td width='10%' style='background-color:#eee'>Tipo de Respaldo</td><td width='20%' style='background-color:#eee'>Detalles</td></tr>";
					foreach (var oneRecord in filesData)
					{
						emailMessage += "<tr><td>" + (string.IsNullOrEmpty(oneRecord.Detail) ? "&nbsp;" : oneRecord.Detail) + "</td><td>"
						   + oneRecord.Timestamp.ToString("dd/MM/yyyy HH:mm:ss") + "</td><td>"
						   + oneRecord.System + "</td><td>" + (string.IsNullOrEmpty(oneRecord.Comments) ? "&nbsp;" : oneRecord.Comments) + "</td></tr>";
						filesFound = true;
					}
					if (!filesFound)
					{
						emailMessage += "<tr><td colspan='4'>No se encontraron respaldos fallidos en el periodo.</td></tr>";
					}

					// The same body goes to each recipient. Every attempt is recorded as a "Send
					// Email Alert" event in finally, with Success false when the send threw, and
					// one failed send does not stop the others.
					foreach (var item in lseToSend)
                    {
						TrackingAction eventProperty = new TrackingAction()
						{
							Timestamp = DateTime.Now,
							Action = "Send Email Alert",
							Detail = "Email: " + item.Email + ", Mensaje: Error al generar el respaldo",
							User = this._token.GetUsername(),
							UserNameId = this._token.GetUserNameId(),
							Success = true,
							CompanyName = "Configuración Global",
							CompanyProduct = "Configuración Global",
							CompanyAlias = null
						};
						try
						{
							await this._backupManger.SendEmailAlerts(item.Email, "Error al generar el respaldo", "Se informa que el/los respaldos programados no se generaron, se recomienda validar el sistema y generar manualmente el respaldo", emailMessage);
							eventProperty.User = this._token.GetUsername();
							eventProperty.UserNameId = this._token.GetUserNameId();
						}
						catch (Exception exc) 
						{
							eventProperty.Success = false;
							this._trackingUtil.TrackException(exc);
							await this._trackingUtil.WriteAsync(new Tracking(TrackingType.Error, exc.Message, exc.ToString()));
						}
						finally
						{
							this._trackingUtil.TrackEvent(eventProperty);
						}
					}
				}

				to = string.Empty;
				// The body is cleared so that the success summary is built from scratch.
				emailMessage = string.Empty;

				// Success summary: recipients with ResumenSamanalExitos receive a five-column
				// table without Detalles, built from actions whose Success is "true".
				lseToSend = emailAlerts.Where(x => x.ResumenSamanalExitos).ToList();
				if (lseToSend.Count() > 0)
				{
					sentMail = true;
					var operationData = actionTracking.Where(x => x.Success == "true").OrderBy(x => x.CompanyProduct).ThenBy(x => x.CompanyName).ToList();

					foreach (var prod in products)
					{
						bool productFound = false;
						string companyName = (prod.Name == "BriteVex® ADD" ? "BriteVex® BD Generales" : prod.Name);
						var companyData = operationData.Where(x => x.CompanyProduct == companyName).ToList();
						string[] pcolor = new string[] { "#1a4f80", "#fff" };
						if (companyColor.ContainsKey(companyName))
						{
							pcolor = companyColor[companyName];
						}
						emailMessage += "<tr><td colspan='5' style='background-color:" + pcolor[0] + "; color:" + pcolor[1] + "; font-size:18px;'>" + companyName + "</td></tr>";
						emailMessage += "<tr><td width='25%' style='background-color:#eee'>Empresa</td><td width='15%' style='background-color:#eee'>Archivo</td><td width='20%' style='background-color:#eee'>Alías</td><td width='10%' style='background-color:#eee'>Fecha</td><td width='10%' style='background-color:#eee'>Tipo de Respaldo</td></tr>";
						foreach (var oneRecord in companyData)
						{
							emailMessage += "<tr><td>" + oneRecord.CompanyName + "</td><td>" + (string.IsNullOrEmpty(oneRecord.Detail) ? "&nbsp;" : oneRecord.Detail) + "</td><td>"
							   + oneRecord.CompanyAlias + "</td><td>" + oneRecord.Timestamp.ToString("dd/MM/yyyy HH:mm:ss") + "</td><td>"
							   + oneRecord.System + "</td></tr>";
							productFound = true;
						}
						if (!productFound)
						{
							emailMessage += "<tr><td colspan='5'>No se encontraron respaldos realizados en el periodo.</td></tr>";
						}
					}

					bool filesFound = false;

					var noCompanyName = "Archivos Locales";
					var filesData = operationData.Where(x => x.CompanyProduct == null).ToList();
					string[] color = new string[] { "#1a4f80", "#fff" };
					if (companyColor.ContainsKey(noCompanyName))
					{
						color = companyColor[noCompanyName];
					}
					emailMessage += "<tr><td colspan='3' style='background-color:" + color[0] + "; color:" + color[1] + "; font-size:18px;'>" + noCompanyName + "</td></tr>";
					emailMessage += "<tr><td width='15%' style='background-color:#eee'>Archivo</td><td width='10%' style='background-color:#eee'>Fecha</td><td width='10%' style='background-color:#eee'>Tipo de Respaldo</td></tr>";
					foreach (var oneRecord in filesData)
					{
						emailMessage += "<tr><td>" + (string.IsNullOrEmpty(oneRecord.Detail) ? "&nbsp;" : oneRecord.Detail) + "</td><td>"
						   + oneRecord.Timestamp.ToString("dd/MM/yyyy HH:mm:ss") + "</td><td>"
						   + oneRecord.System + "</td></tr>";
						filesFound = true;

					}
					if (!filesFound)
					{
						emailMessage += "<tr><td colspan='3'>No se encontraron respaldos fallidos en el periodo.</td></tr>";
					}

					foreach (var item in lseToSend)
					{
						TrackingAction eventProperty = new TrackingAction()
						{
							Timestamp = DateTime.Now,
							Action = "Send Email Alert",
							Detail = "Email: " + item.Email + ", Mensaje: Resumen de Respaldos realizados con éxito",
							User = this._token.GetUsername(),
							UserNameId = this._token.GetUserNameId(),
							Success = true,
							CompanyName = "Configuración Global",
							CompanyProduct = "Configuración Global",
							CompanyAlias = null
						};
						try
						{
							await this._backupManger.SendEmailAlerts(item.Email, "Resumen de Respaldos realizados con éxito", "Se informa que el/los respaldos programados se generaron correctamente.", emailMessage);
							eventProperty.User = this._token.GetUsername();
							eventProperty.UserNameId = this._token.GetUserNameId();
						}
						catch (Exception exc)
						{
							eventProperty.Success = false;
							this._trackingUtil.TrackException(exc);
							await this._trackingUtil.WriteAsync(new Tracking(TrackingType.Error, exc.Message, exc.ToString()));
						}
						finally
						{
							this._trackingUtil.TrackEvent(eventProperty);
						}
					}
				}

				// The send time is stored only when at least one summary had recipients; the
				// midnight check above uses it to gate the next send.
				if (sentMail)
				{
					lsea[0].UTS = DateTime.Now;
					await _repository.UpdateAsync<EmailAlertExecute>(lsea);
				}
			}
			catch (Exception exc)
			{
				await this._trackingUtil.WriteAsync(new Tracking(TrackingType.Warning, "Ocurrió un error al Envíar correos de aviso: " + exc.Message, exc.StackTrace));
				this._trackingUtil.TrackException(exc);
			}
		}
		/// <summary>
		/// Calcules the backups to process in the function invocation.
		/// </summary>
		private async Task BackupAsync(List<SchedulerDate> schedulersset, List<SchedulerDate> dbgenerales, List<Product> prods, Product configadd)
		{
			// Builds _interfaceSchemas for the selected companies. When there is anything to back
			// up, it logs in and runs the company backups and the general-database backups; with
			// nothing to do, it only refreshes a soon-expiring token.
			await SetInterfaces(schedulersset);
			var iinterfaces = _interfaceSchemas.ToList();
			System.Console.WriteLine(iinterfaces);
			System.Console.WriteLine(schedulersset);
			System.Console.WriteLine("numero de interfaces establecidas: " + iinterfaces.Count().ToString());
			await _trackingUtil.WriteAsync(new Tracking(TrackingType.Information, "Interfaces establecidas  : " + iinterfaces.Count().ToString()));
			// There is work when at least one company interface or one general-database record was
			// selected.
			if (iinterfaces.Count() > 0 || dbgenerales.Count() > 0)
			{
				var errorRegistrado = false;
				await _trackingUtil.WriteAsync(new Tracking(TrackingType.Information, "Si hay interfaces scheduler"));
				// With no detected products nothing is backed up, and the pass only records an
				// error.
				if (_products == null || !_products.Any())
				{
					await _trackingUtil.WriteAsync(new Tracking(TrackingType.Error, $"Ocurrió un error al obtener los productos")).ContinueWith((i) => { });
				}
				else
				{
					try
					{
						// The disk-space check and the credential fetch share one try. If either
						// throws, each company flagged for backup gets a failed "Save Company
						// Backup" event carrying the exception message, and errorRegistrado keeps
						// the token branch below from sending a second event for the same
						// companies.
						ExtensionClass.ValidateHDSpace();
						await _token.GetPersistedCredentialsOauth2Async();
						await _trackingUtil.WriteAsync(new Tracking(TrackingType.Information, $"{DateTime.Now.ToString("dddd, dd MMMM yyyy")}", $"se realiza login"));
					}
					catch (Exception exc)
					{
						List<BitacoraScheduler> bitacoras = new List<BitacoraScheduler>();
						List<Company> Items = iinterfaces
							.SelectMany(p => p.ProductsList
							.SelectMany(s => s.Companies.Where(t => t.GenerateBackup == true)))
							.ToList();
						foreach (var p in Items)
                        {
							BitacoraScheduler item = new BitacoraScheduler();
							item.ID = Guid.NewGuid();
							item.Alias = p.Alias == "" || p.Alias == null
								? p.Name
								: p.Alias;
							item.RFC = p.RFC;
							item.GUIDDSL = p.GUIDDSL == "" || p.GUIDDSL == null
								? "00000000-0000-0000-0000-000000000000"
								: p.GUIDDSL;
							item.Date = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
							item.ProductName = ProductsID.GetProductName(p.ProductID.ToString().ToUpper());
							item.File = "";
							item.Comment = exc.Message;
							bitacoras.Add(item);
							try
							{
								TrackingAction eventProperty = new TrackingAction()
								{
									Action = "Save Company Backup",
									User = this._token.GetUsername(),
									UserNameId = this._token.GetUserNameId(),
									Success = false,
									CompanyName = p.Name,
									CompanyProduct = item.ProductName,
									CompanyAlias = item.Alias,
									Detail = "",
									Timestamp = DateTime.Now,
									Comments = item.Comment
								};
								this._trackingUtil.TrackEvent(eventProperty);
								errorRegistrado = true;
							}
							catch
                            {

                            }
						}
					}
					try
					{
						// Backups run whenever an access token exists, whether or not the step
						// above threw.
						if (_token.AccessToken != null)
						{
							await _trackingUtil.WriteAsync(new Tracking(TrackingType.Information, "Productos a respaldar: " + JsonConvert.SerializeObject(_products)));
							// interfaces
							if (iinterfaces.Count() > 0)
							{
							// Errors from the backup call are read in the continuation and logged
							// rather than rethrown, so the general-database backup and the session
							// close still run.
							await _backupManger.BackupV2InterfacesAsync(iinterfaces, schedulersset).ContinueWith(async i =>
								{
									if (i.Exception != null)
									{
										await _trackingUtil.WriteAsync(new Tracking(TrackingType.Error, $"Ocurrió un error al generar los respaldos", $"{i.Exception.ToString()}"));
									}
								});
							}

							if (dbgenerales.Count() > 0)
							{
								await _backupManger.Backupdatabasegenerals(dbgenerales, prods, configadd).ContinueWith(async i =>
								{
									if (i.Exception != null)
									{
										await _trackingUtil.WriteAsync(new Tracking(TrackingType.Error, $"Ocurrió un error al generar los respaldos", $"{i.Exception.ToString()}"));
									}
								});
							}
							await _trackingUtil.WriteAsync(new Tracking(TrackingType.Information, $"Termino la ejecucion del scheduler"));
							// The session is closed only after both kinds of backup.
							await _token.CloseSessionAsync(false);
						}
						else
                        {
							// Without a token, each flagged company gets a failed bitácora entry
							// saved to the repository, plus a telemetry event unless one was
							// already sent after a failed login.
							List<BitacoraScheduler> bitacoras = new List<BitacoraScheduler>();
							List<Company> Items = iinterfaces
								.SelectMany(p => p.ProductsList.SelectMany(s => s.Companies.Where(t => t.GenerateBackup == true))).ToList();
							foreach (var p in Items)
							{
								BitacoraScheduler item = new BitacoraScheduler();
								item.ID = Guid.NewGuid();
								item.Alias = p.Alias == "" || p.Alias == null
									? p.Name
									: p.Alias;
								item.RFC = p.RFC;
								item.GUIDDSL = p.GUIDDSL == "" || p.GUIDDSL == null
									? "00000000-0000-0000-0000-000000000000"
									: p.GUIDDSL;
								item.Date = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
								item.ProductName = ProductsID.GetProductName(p.ProductID.ToString().ToUpper());
								item.File = "";
								item.Comment = "Error, no fue posible generar las credenciales necesarias";
								bitacoras.Add(item);
								if (!errorRegistrado)
								{
									try
									{
										TrackingAction eventProperty = new TrackingAction()
										{
											Action = "Save Company Backup",
											User = this._token.GetUsername(),
											UserNameId = this._token.GetUserNameId(),
											Success = false,
											CompanyName = p.Name,
											CompanyProduct = item.ProductName,
											CompanyAlias = item.Alias,
											Detail = "",
											Timestamp = DateTime.Now,
											Comments = item.Comment
										};
										this._trackingUtil.TrackEvent(eventProperty);
									}
									catch
									{

									}
								}
							}
							await _repository.AddAsync<BitacoraScheduler>(bitacoras);
						}
					}
					catch (Exception ex)
					{
						// Any other failure goes only to the console, and fullProcess then goes on
						// to update the SchedulerExecute record.
						System.Console.WriteLine(ex);
					}

				}
			}
			else
			{
				// Nothing to back up: the first stored token is checked. It is refreshed when the
				// access token has expired and the refresh token has not, but expires within three
				// days. Example: a refresh token expiring in two days is renewed; one expiring in
				// five days is left alone.
				var tokens = await _repository.GetAllAsync<AccessOauthToken>();
				if (tokens.Count() > 0)
				{
					AccessOauthToken tok = tokens[0];
					tok.recalculateDates();
					DateTime now = DateTime.Now;
					if (tok.tokenExpiresDate<now && tok.refreshTokenExpiresDate>now && tok.refreshTokenExpiresDate < now.AddDays(3))
                    {
						try 
						{ 
							await _token.GetPersistedCredentialsOauth2Async(); 
							await _trackingUtil.WriteAsync(new Tracking(TrackingType.Information, "Actualización de token quedando 3 días para caducar."));
						}
						catch (Exception exc)
						{
							await _trackingUtil.WriteAsync(new Tracking(TrackingType.Warning, "Ocurrió un error al actualizar el token quedando 3 días para caducar."));
							_trackingUtil.TrackException(exc);
						}
                    }
				}
				// This error line is written on every pass with nothing to back up, whether or not
				// the token was refreshed.
				await _trackingUtil.WriteAsync(new Tracking(TrackingType.Error, $"No hay productos establecidos para ejecucion del scheduler")).ContinueWith((i) => { });
				
			}
		}

		/// <summary>
		/// Brings the SchedulerDate table in line with the installed companies. It repairs records
		/// missing Name, ProductName or DirectoryBase, adds a record for each company not yet
		/// present, and updates sizes, GUID and RFC on existing ones. Any exception is rethrown,
		/// which ends fullProcess's gathering phase.
		/// </summary>
		private async Task RefreshSchedules(List<Product> Products)
		{
			try
			{
				List<SchedulerDate> listschedulers = await _repository.GetAllAsync<SchedulerDate>();
				var newlistt = new List<SchedulerDate>();
				var companies = Products.SelectMany(p => p.Companies);
				var listcompanies = companies.ToList();
				// Records missing any key field are repaired from the installed company with the
				// same RFC and Alias; those without a match stay unchanged and are not saved.
				var updateschedulers = listschedulers.Where(s => s.Name == "" || s.Name == null || s.ProductName == "" || s.ProductName == null || s.DirectoryBase == "" || s.DirectoryBase == null).ToList();
				if (updateschedulers.Count > 0) 
				{
					var updatedschedulers = new List<SchedulerDate>();
					foreach (var schedulerComp in updateschedulers) 
					{
						Company comp = companies.FirstOrDefault(s => s.RFC == schedulerComp.RFC && s.Alias == schedulerComp.Alias);
						if (comp != null)
						{
							schedulerComp.DirectoryBase = comp.DirectoryBase;
							schedulerComp.ProductName = ProductsID.GetProductName(comp.ProductID.ToString().ToUpper());
							schedulerComp.Name = comp.Name;
							updatedschedulers.Add(schedulerComp);
						}
					}
					await _repository.UpdateAsync<SchedulerDate>(updatedschedulers);
					// Reloaded so that the checks below see the repaired values.
					listschedulers = await _repository.GetAllAsync<SchedulerDate>();
				}

				foreach (var p in listcompanies) {
					Guid guid = new Guid();
					// Trims the GUIDDSL of the company object itself, which _products also holds,
					// so later matching sees the trimmed value.
					p.GUIDDSL = p.GUIDDSL.Trim(' ');
					// The company's product is found by ID, and its Name becomes the record's
					// ProductName.
					Product updatenameproduct = new List<Product>(Products.Where(x => x.ID == p.ProductID).ToList()).FirstOrDefault();
					SchedulerDate schedulerinstance = new SchedulerDate();
					schedulerinstance.DirectoryBase = p.DirectoryBase;
					schedulerinstance.ID = guid;
					schedulerinstance.Name = p.Name;
					schedulerinstance.RFC = p.RFC;
					schedulerinstance.ProductName = updatenameproduct.Name;
					// Alias falls back to Name, the same key that SetInterfaces and
					// prepareSchedulerData use when matching records.
					schedulerinstance.Alias = p.Alias == "" ? p.Name : p.Alias;
					// A GUIDDSL that is not a valid GUID makes the constructor throw and aborts
					// the method.
					schedulerinstance.GUID = (!string.IsNullOrEmpty(p.GUIDDSL) ? new Guid(p.GUIDDSL) : new Guid("00000000-0000-0000-0000-000000000000"));
					schedulerinstance.BackupsLimitNumberUseConfiguration = "0";
					schedulerinstance.SchedulerDateUseConfiguration = "0";
					schedulerinstance.UTS = DateTime.Now;
					schedulerinstance.SizeCompanyDB = p.SizeCompanyDB;
					schedulerinstance.SizeADDDB = p.SizeADDDB;

					try
					{
						// Only reports duplicates to telemetry, counting records with the same
						// alias, product and directory; failures in this step are ignored.
						var duplicatedRecords = listschedulers.Where(x => x.Alias == schedulerinstance.Alias && x.ProductName == updatenameproduct.Name && schedulerinstance.DirectoryBase == x.DirectoryBase).ToList();
						if (duplicatedRecords.Count > 1)
						{
							var telemetryModel = new Dictionary<string, string>
							{
								{"Alias", schedulerinstance.Alias },
								{"Name", schedulerinstance.Name },
								{"Product", schedulerinstance.ProductName },
								{"NumberDuplicates", duplicatedRecords.Count.ToString() }
							};
							_trackingUtil.TrackTrace("Encontrado de registro duplicado en SchedulerDate", SeverityLevel.Warning, telemetryModel);
						}
					}
					catch { }

					// A company counts as present when a record has the same alias, name, product
					// name and directory.
					bool exists = listschedulers.Exists(x => x.Alias == schedulerinstance.Alias && x.Name == schedulerinstance.Name && x.ProductName == updatenameproduct.Name && schedulerinstance.DirectoryBase == x.DirectoryBase );
					if (!exists)
					{
						// If the company is not present but a record with the same alias, product
						// and directory exists under another name, the new record copies that
						// record's schedule, limits and UTS, so a renamed company keeps its
						// settings. The old record is left in place.
						var schedulerdup = listschedulers.Where(x => x.Alias == schedulerinstance.Alias && x.Name != schedulerinstance.Name && x.ProductName == updatenameproduct.Name && schedulerinstance.DirectoryBase == x.DirectoryBase ).FirstOrDefault();
						if (schedulerdup != null)
						{
							schedulerinstance.BackupsLimitNumber = schedulerdup.BackupsLimitNumber;
							schedulerinstance.BackupsLimitNumberUseConfiguration = schedulerdup.BackupsLimitNumberUseConfiguration;
							schedulerinstance.SchedulerDateUseConfiguration = schedulerdup.SchedulerDateUseConfiguration;
							schedulerinstance.daysmonth = schedulerdup.daysmonth;
							schedulerinstance.hourweek = schedulerdup.hourweek;
							schedulerinstance.week1 = schedulerdup.week1;
							schedulerinstance.week2 = schedulerdup.week2;
							schedulerinstance.week3 = schedulerdup.week3;
							schedulerinstance.week4 = schedulerdup.week4;
							schedulerinstance.week5 = schedulerdup.week5;
							schedulerinstance.week6 = schedulerdup.week6;
							schedulerinstance.week7 = schedulerdup.week7;
							schedulerinstance.UTS = schedulerdup.UTS;
							schedulerinstance.SizeCompanyDB = p.SizeCompanyDB;
							schedulerinstance.SizeADDDB = p.SizeADDDB;

							var telemetryModel = new Dictionary<string, string>
							{
								{"Alias", schedulerinstance.Alias },
								{"NewName", schedulerinstance.Name },
								{"Name", schedulerdup.Name },
								{"Product", schedulerinstance.ProductName }
							};
							_trackingUtil.TrackTrace("Creado de SchedulerDate duplicado", SeverityLevel.Warning, telemetryModel);
						}
						newlistt.Add(schedulerinstance);
					}
					else
					{
						// For an existing record, sizes, GUID and RFC are copied from the company;
						// each change sets isUpdate, and GUID and RFC changes are reported to
						// telemetry.
						var schedulerupdate = listschedulers.Where(x => x.Alias == schedulerinstance.Alias && x.Name == schedulerinstance.Name && x.ProductName == updatenameproduct.Name && schedulerinstance.DirectoryBase == x.DirectoryBase ).FirstOrDefault();						
						bool isUpdate = false;
						if (schedulerupdate.SizeCompanyDB != p.SizeCompanyDB || schedulerupdate.SizeADDDB != p.SizeADDDB)
						{
							schedulerupdate.SizeCompanyDB = p.SizeCompanyDB;
							schedulerupdate.SizeADDDB = p.SizeADDDB;
							isUpdate = true;
						}

						if (schedulerupdate.GUID != schedulerinstance.GUID)
						{
							var fromGUID = schedulerupdate.GUID;
							schedulerupdate.GUID = schedulerinstance.GUID;
							isUpdate = true;
							var telemetryModel = new Dictionary<string, string>
							{
								{"Alias", schedulerinstance.Alias },
								{"NewGUID", schedulerupdate.GUID.ToString() },
								{"OriginalGUID", $"{fromGUID}" },
								{"Product", schedulerinstance.ProductName }
							};
							_trackingUtil.TrackTrace("Actualizado de GUID en SchedulerDate", SeverityLevel.Information, telemetryModel);
						}

						if (schedulerupdate.RFC != schedulerinstance.RFC)
						{
							var fromRFC = schedulerupdate.RFC;
							schedulerupdate.RFC = schedulerinstance.RFC;
							isUpdate = true;
							var telemetryModel = new Dictionary<string, string>
							{
								{"Alias", schedulerinstance.Alias },
								{"NewRFC", schedulerupdate.RFC },
								{"OriginalRFC", fromRFC },
								{"Product", schedulerinstance.ProductName }
							};
							_trackingUtil.TrackTrace("Actualizado de RFC en SchedulerDate", SeverityLevel.Information, telemetryModel);
						}

						// The record is written only when something changed.
						if (isUpdate)
						{
							List<SchedulerDate> updategut = new List<SchedulerDate>();
							updategut.Add(schedulerupdate);
							await _repository.UpdateAsync<SchedulerDate>(updategut);
						}

						
					}
				}
				// New records are added in one batch after the loop; listschedulers does not gain
				// them during the loop.
				await _repository.AddAsync<SchedulerDate>(newlistt);
			}
			catch (Exception exc)
			{
				throw exc;

			}
			
			
		}
		/// <summary>
		/// Full process, login, obtain, backup and logout.
		/// </summary>
		public async Task fullProcess()
		{
			// Start time of this pass; it is saved as lastupdate at the end and sets the next
			// pass's window.
			DateTime lastExecution = DateTime.Now;
			string message = $"Se iniciará el proceso de respaldos";
			await _trackingUtil.WriteAsync(new Tracking(TrackingType.Information, message));
			List<Product> prods = new List<Product>();
			List<SchedulerExecute> executescheduler = new List<SchedulerExecute>();
			Product configadd = null;
			List<SchedulerDate> schedulersset = null;
			List<SchedulerDate> dbgenerales = null;

			// Order matters. _products is set right after detection because ObtainSchedulerData,
			// prepareSchedulerData and SetInterfaces clone from it. RefreshSchedules creates the
			// records that the scheduling checks read, and the retry check receives the normal
			// selection so it can avoid duplicates.
			try
			{
				prods = await ObtainProductData();
				this._products = new ObservableCollection<Product>(prods);
				await GetDatabaseGenerales(prods);
				configadd = await ObtainAddData();
				await this.SendEmailAlerts();
				await RefreshSchedules(prods);
				executescheduler = await _repository.GetAllAsync<SchedulerExecute>();
				schedulersset = await ObtainSchedulerData(executescheduler);
				var schedulersRetry = await this.ObtainSchedulerDataToRetry(schedulersset);
				// Retries are appended to the normal selection, and the general-database records
				// are then taken from the combined list for their own backup call.
				schedulersset.AddRange(schedulersRetry);
                dbgenerales = schedulersset.Where(x => x.ProductName == "BriteVex® BD Generales").ToList();
			}
			catch (Exception ex)
			{
				// On any gathering failure, the pass goes on with whatever selection was
				// completed, or an empty list when selection had not started.
				await _trackingUtil.WriteAsync(new Tracking(TrackingType.Error, string.Empty, $"Falló el proceso de obtención de información: {ex.Message}"));
				schedulersset = schedulersset ?? new List<SchedulerDate>();
				dbgenerales = schedulersset.Where(x => x.ProductName == "BriteVex® BD Generales").ToList();
			}
			

			// BackupAsync runs even after a failed gathering phase, so the token housekeeping and
			// the execution record update still happen.
			await this.BackupAsync(schedulersset, dbgenerales, prods, configadd);

			if (executescheduler.Count > 0)
			{
                // next is ten minutes ahead, stored both as a DateTime and as dd/MM/yyyy HH:mm:ss
                // text.
                var executenext = DateTime.Now.AddMinutes(10);
                var executenexts = DateTime.Now.AddMinutes(10).ToString("dd/MM/yyyy HH:mm:ss");
				CultureInfo provider = new CultureInfo("es-MX");
				var executedate = DateTime.ParseExact(executenexts, "dd/MM/yyyy HH:mm:ss", provider);
				foreach (var execute in executescheduler)
				{
					execute.next = executenext;
					execute.nexts = executenexts;
					// lastupdate is written in the current culture's default format, the form that
					// DateTime.Parse in ObtainSchedulerData reads back.
					execute.lastupdate = ""+lastExecution.ToString();
				}
				await _repository.UpdateAsync<SchedulerExecute>(executescheduler);
			}
			else
            {
                // The first execution record takes the end time of this pass rather than its
                // start.
                var executenext = DateTime.Now.AddMinutes(10);
                var executenexts = DateTime.Now.AddMinutes(10).ToString("dd/MM/yyyy HH:mm:ss");
				CultureInfo provider = new CultureInfo("es-MX");
				var executedate = DateTime.ParseExact(executenexts, "dd/MM/yyyy HH:mm:ss", provider);
				List<SchedulerExecute> execute = new List<SchedulerExecute>();
				execute
					.Add(new SchedulerExecute()
					{
						ID = Guid.NewGuid(),
						next = executenext, 
						nexts = executenexts, 
						lastupdate = "" + DateTime.Now.ToString()});
				await _repository.AddAsync<SchedulerExecute>(execute);
			}
		}

		/// <summary>
		/// For every selected record outside the general databases, checks that its product name is
		/// among the detected products. When it is not, a "Producto no instalado." bitácora entry
		/// and a failed "Save Company Backup" event are recorded. All entries, possibly none, are
		/// saved in one batch at the end.
		/// </summary>
		public async Task validproductinstaled(List<SchedulerDate> schedulersset)
		{
			List<BitacoraScheduler> bitacoras = new List<BitacoraScheduler>();
			foreach (var schedulercompanie in schedulersset)
			{
				// Any product name containing "Generales" is skipped.
				if (!schedulercompanie.ProductName.Contains("Generales"))
				{
					if (this._products != null)
					{
						var productList = string.Join(",", this._products.Select(x => x.Name).ToList());
						await _trackingUtil.WriteAsync(new Tracking(TrackingType.Error, "Lista de productos instalados: " + productList));
					}
					else
                    {
						await _trackingUtil.WriteAsync(new Tracking(TrackingType.Error, "Lista de productos instalados: N/A"));
					}
					// The match is by exact product name against _products.
					var products = this._products.Where(x => x.Name.Equals(schedulercompanie.ProductName)).FirstOrDefault();
					if (products == null)
					{
						BitacoraScheduler item = new BitacoraScheduler();
						item.ID = Guid.NewGuid();
						item.Alias = schedulercompanie.Alias;
						item.RFC = schedulercompanie.RFC;
						item.GUIDDSL = schedulercompanie.GUID.ToString();
						item.Date = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
						item.ProductName = schedulercompanie.ProductName;
						item.File = "";
						item.Comment = "Producto no instalado.";
						bitacoras.Add(item);
						try
						{
							TrackingAction eventProperty = new TrackingAction()
							{
								Action = "Save Company Backup",
								User = this._token.GetUsername(),
								UserNameId = this._token.GetUserNameId(),
								Success = false,
								CompanyName = schedulercompanie.Name,
								CompanyProduct = schedulercompanie.ProductName,
								CompanyAlias = schedulercompanie.Alias,
								Detail = "",
								Timestamp = DateTime.Now,
								Comments = "Producto no instalado."
							};
							this._trackingUtil.TrackEvent(eventProperty);
						}
						catch
						{

						}
						await _trackingUtil.WriteAsync(new Tracking(TrackingType.Error, "Producto no instalado " + schedulercompanie.ProductName + " Alias: " + schedulercompanie.Name));
						System.Console.WriteLine(schedulercompanie);

					}
					else
                    {
						await _trackingUtil.WriteAsync(new Tracking(TrackingType.Error, "Producto instalado " + schedulercompanie.ProductName + " Alias: " + schedulercompanie.Name));
						System.Console.WriteLine(schedulercompanie);
					}

				}
				
			}
			await _repository.AddAsync<BitacoraScheduler>(bitacoras);

		}

		/// <summary>
		/// Flags every company clone that matches a selected record, then builds one
		/// InterfaceSchema per flagged company and stores the list in _interfaceSchemas for
		/// BackupAsync.
		/// </summary>
		private async Task SetInterfaces(List<SchedulerDate> schedulersset)
		{
			List<Company> listCompanies = this.GetCompaniesClone();
			System.Console.WriteLine(Enumerable.Count(listCompanies));
			// Reset first, so a failure below does not leave the previous pass's interfaces
			// behind.
			this._interfaceSchemas = new List<InterfaceSchema>();
            

            // Runs before matching, so a missing product is logged for every selected record,
            // including records that then match no company.
            await validproductinstaled(schedulersset);
		
			foreach (var inter in listCompanies)
			{
				if (inter.Alias == "")
				{
					inter.Alias = inter.Name;
				}
				var schedulerGUID = inter.GUIDDSL.Trim() == "" ? "00000000-0000-0000-0000-000000000000" : inter.GUIDDSL.Trim();
				var prodName = ProductsID.GetProductName(inter.ProductID.ToString().ToUpper());
				var guidquery = new Guid(schedulerGUID);
				// Same match as elsewhere: alias, GUID, product name and directory.
				bool exist = schedulersset.Exists(x => x.Alias == inter.Alias && x.GUID == guidquery && x.ProductName.Equals(prodName) && x.DirectoryBase.Equals(inter.DirectoryBase));
				if (exist)
				{
					inter.GenerateBackup = true;
					System.Console.WriteLine("Se agrega a la ejecucion del scheduler " + inter.Alias.ToString());
				}
			}

			var zeroguid = new Guid("00000000-0000-0000-0000-000000000000");
			try
			{
				listCompanies.Where(p => p.GenerateBackup == true).ToList().ForEach(
				company =>
				{

					InterfaceSchema _interface = new InterfaceSchema();

					List<Product> productlistnew = new List<Product>();

					_interface.ProductsList = new List<Product>();

					Product product = new Product(ProductsID.GetProductName(company.ProductID.ToString().ToUpper()));
					// Each flagged company gets a fresh set of product clones to narrow down.
					productlistnew = this.GetProductsClone(this._products);
					// The product is found by the company's ProductID among the clones; the
					// Product built just above is replaced.
					product = productlistnew.Where(x => x.ID == company.ProductID).FirstOrDefault();

					// For product names containing either of these two substrings, productName is
					// the second word of the name and companyAlias is the company's Name. The
					// product carries all of its companies, with only the one matching Name and
					// DirectoryBase flagged.
					if (product.Name.Contains("Factura") || product.Name.ToLower().Contains("adminpaq"))
					{
						var propName = product.Name.Split(' ');
						_interface.productName = propName[1];
						_interface.companyAlias = company.Name;

						List<Company> l = this.GetCompaniesClone();
						l = l.Where(s => s.ProductID == company.ProductID).ToList();
						foreach (var c in l)
						{
							if (c.Name.Equals(company.Name) && c.DirectoryBase.Equals(company.DirectoryBase))
							{
								c.GenerateBackup = true;
							}
							else
							{
								c.GenerateBackup = false;
							}
						}

						product.Companies = l;

						_interface.ProductsList.Add(product);
					}
					else
					{
						// Otherwise productName is the last word of the product name and
						// companyAlias is the Alias. Every product clone is added, each narrowed
						// to the companies with the same trimmed GUIDDSL.
						var propName = product.Name.Split(' ');
						_interface.productName = propName.Last();
						_interface.companyAlias = company.Alias;
						// The lambda is async but has no await, so each call finishes
						// synchronously and ProductsList is complete before the interface is
						// added.
						productlistnew.ForEach(
							async prod =>
							{
								prod.Companies =
							       (
							       from s in prod.Companies
							       where s.GUIDDSL.Trim() == company.GUIDDSL.Trim()
							       select s
							       ).ToList();

								// With a real GUIDDSL, every company sharing it is flagged. With a
								// blank or zero GUIDDSL, the GUID filter keeps all such companies,
								// so those with another Name are removed and the one with the same
								// Name is flagged.
								if (company.GUIDDSL.Trim() != zeroguid.ToString() && !string.IsNullOrEmpty(company.GUIDDSL.Trim()))
								{
									foreach (var inter in prod.Companies)
									{

										if (inter.GUIDDSL.Trim() == company.GUIDDSL.Trim())
										{
											System.Console.WriteLine("330 -- the name product -- " + prod.Name.ToLower() + " the name company " + company.Name.ToLower());
											inter.GenerateBackup = true;

										}
									}
								}
								else
								{
									List<Company> comps = new List<Company>();
									foreach (var inter in prod.Companies)
									{
										if (inter.Name != company.Name)
										{
											comps.Add(inter);
										}
										else
										{
											System.Console.WriteLine("341 -- the name product -- " + prod.Name.ToLower() + " the name company " + company.Name.ToLower());
											inter.GenerateBackup = true;
										}

									}
									foreach (var comp in comps)
									{
										prod.Companies.Remove(comp);
									}
								}
								_interface.ProductsList.Add(prod);
							});
					}
					this._interfaceSchemas.Add(_interface);
				});
			}
			catch (Exception exc)
			{
				this._trackingUtil.TrackException(exc);
				this._trackingUtil.WriteAsync(new Tracking(TrackingType.Error, exc.Message, exc.ToString()));
				// Failures are tracked and rethrown wrapped. fullProcess has no try around
				// BackupAsync, so this ends the pass before the execution record is updated.
				throw new Exception("Error en la construcción de interfaces.", exc);
			}
		}

		private List<Product> GetProductsClone(ObservableCollection<Product> productos)
		{
			// Copies each product of the given collection through Clone into a new list; any
			// failure is tracked and rethrown wrapped.
			List<Product> cloneList = new List<Product>();
			try
			{
				foreach (var c in productos)
				{
					cloneList.Add((Product)c.Clone());
				}
			}
			catch (Exception exc)
			{
				this._trackingUtil.TrackException(exc);
				this._trackingUtil.WriteAsync(new Tracking(TrackingType.Error, exc.Message, exc.ToString()));
				throw new Exception("Error en la clonación de productos.", exc);
			}
			return cloneList;
		}

		private List<Company> GetCompaniesClone()
		{
            // Flattens the companies of every product in _products and clones each one; _products
            // must already be set, since SelectMany on null throws.
            IEnumerable<Company> companies = this._products.SelectMany(s => s.Companies);
			List<Company> cloneList = new List<Company>();
			foreach (var company in companies)
			{
				cloneList.Add((Company)company.Clone());
			}
			return cloneList;
		}
	}
}
