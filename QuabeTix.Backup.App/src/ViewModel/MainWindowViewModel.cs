/*
 * View model for the main window that loads installed products, their companies and schedule rows
 * through a product manager and a repository, and turns schedule rows into display text. Bindable
 * properties raise change notifications by literal names. SetSchedules reads the Products
 * collection, so Products must be assigned before it runs. GetDBGeneral calls
 * setbdGeneralScheduler once per general database, and that method reads the global configuration
 * and then creates, updates or formats the matching schedule row. Errors from manager and
 * repository calls are passed back to the caller, and GetDBGeneral also logs them and clears its
 * bound collection first.
 */
using LanvoDor.Security.Token.Schema;
using QuabeTix.Backup.Core;
using QuabeTix.Backup.Core.Constants;
using QuabeTix.Backup.Core.Utils;
using QuabeTix.Backup.Schema;
using Microsoft.ApplicationInsights.DataContracts;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace QuabeTix.Backup.App.ViewModel
{
    public class MainWindowViewModel : BaseViewModel, IMainWindowViewModel
    {
        #region Attributes
        private IProductManager _productManager;
        private IRepository _repository;
        private ITrackingUtil _trackingUtil;
        public bool IsProductGridEnabled { get; set; }
        private bool _isLoadingCredentials { get; set; }
        /// <summary>
        /// The setter raises a notification on every assignment, even when the value is unchanged;
        /// UserAction, Username, Notify and logout behave the same way.
        /// </summary>
        public bool IsLoadingCredentials
        {
            get
            {
                return _isLoadingCredentials;
            }
            set
            {
                _isLoadingCredentials = value;
                RaisePropertyChanged("IsLoadingCredentials");
            }
        }
        private string _userAction { get; set; }
        public string UserAction
        {
            get
            {
                return _userAction;
            }
            set
            {
                _userAction = value;
                RaisePropertyChanged("UserAction");
            }
        }
        public string PaneFooterContent { get; set; }
        public string PaneHeaderContent { get; set; }
        private UserControl _contentNavigation { get; set; }
        /// <summary>
        /// Only a different reference triggers the notification, so assigning the view that is
        /// already shown does nothing.
        /// </summary>
        public UserControl ContentNavigation
        {
            get
            {
                return _contentNavigation;
            }
            set
            {
                if (_contentNavigation != value)
                {
                    _contentNavigation = value;
                    RaisePropertyChanged("ContentNavigation");
                }
            }
        }
        public int SelectedIndex { get; set; }
        public string ComputerName { get; set; }
        public string CloseAction { get; set; }
        private string _username { get; set; }
        public string Username
        {
            get
            {
                return _username;
            }
            set
            {
                _username = value;
                RaisePropertyChanged("Username");
            }
        }
        public string User { get; set; }
        public string Password { get; set; }
        public AccessToken AccessToken { get; set; }

        private bool _notify { get; set; }
        /// <summary>
        /// Set as a side effect of GetProduct, from the second value the manager returns.
        /// </summary>
        public bool Notify
        {
            get
            {
                return _notify;
            }
            set
            {
                _notify = value;
                RaisePropertyChanged("Notify");
            }
        }
        private ObservableCollection<Product> _products { get; set; }
        /// <summary>
        /// Assigning the same collection instance is ignored. SetSchedules reads these products and
        /// their Companies, so this must be non-null before that call.
        /// </summary>
        public ObservableCollection<Product> Products
        {
            get
            {
                return _products;
            }
            set
            {
                if (value == _products)
                {
                    return;
                }

                _products = value;
                RaisePropertyChanged("Products");
            }
        }
        public ObservableCollection<SchedulerDate> SchedulerDates { get; set; }
        public ObservableCollection<SchedulerExecute> SchedulerExecutes { get; set; }
        public string Alias { get; set; }
        public string Datescheduler { get; set; }
        public Guid GUID { get; set; }
        public ObservableCollection<BitacoraScheduler> BitacoraSchedulers { get; set; }
        public ObservableCollection<BitacoraSchedulerOtherFiles> BitacoraSchedulerOtherFiles { get; set; }
        private bool _logout { get; set; }
        public bool logout
        {
            get
            {
                return _logout;
            }
            set
            {
                _logout = value;
                RaisePropertyChanged("logout");
            }
        }
        public string register { get; set; }
        public string recovery { get; set; }
        public string ActivateCode { get; set; }

        public List<DBGeneral> dbgenerales { get; set; }

        private ObservableCollection<DBGeneralDescription> _dbGenerales { get; set; }
        /// <summary>
        /// GetDBGeneral replaces this with a one-item collection on success or an empty one on
        /// failure; assigning the same reference skips the notification.
        /// </summary>
        public ObservableCollection<DBGeneralDescription> dbgeneralesdescrp
        {
            get
            {
                return _dbGenerales;
            }
            set
            {
                if (value == _dbGenerales)
                {
                    return;
                }

                _dbGenerales = value;
                RaisePropertyChanged("dbgeneralesdescrp");
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Sets logout through its property so that the initial false value is also announced to
        /// listeners.
        /// </summary>
        public MainWindowViewModel(IProductManager productManager, IRepository repository, ITrackingUtil trackingUtil) : base()
        {
            _productManager = productManager;
            _repository = repository;
            this.logout = false;
            _trackingUtil = trackingUtil;
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Loads schedules, log entries (GetBitacora with false), other-files log entries and
        /// executions one after another, and replaces each collection with a new one. If a call
        /// throws, the collections loaded before it keep their new values and the later ones keep
        /// their old values.
        /// </summary>
        public async Task Refresh()
        {
            try
            {
                var schedulerDates = await _productManager.GetSchedulers();
                this.SchedulerDates = new ObservableCollection<SchedulerDate>(schedulerDates);
                var bitacoraSchedulers = await _productManager.GetBitacora(false);
                this.BitacoraSchedulers = new ObservableCollection<BitacoraScheduler>(bitacoraSchedulers);
                var bitacoraSchedulersOF = await _productManager.GetBitacoraOF();
                this.BitacoraSchedulerOtherFiles = new ObservableCollection<BitacoraSchedulerOtherFiles>(bitacoraSchedulersOF);
                var schedulerExecutes = await _productManager.GetSchedulerExecutes();
                this.SchedulerExecutes = new ObservableCollection<SchedulerExecute>(schedulerExecutes);

            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// Reloads only the log entries, with the same false argument that Refresh uses.
        /// </summary>
        public async Task RefreshBitacoraSchedulers()
        {
            var bitacoraSchedulers = await _productManager.GetBitacora(false);
            this.BitacoraSchedulers = new ObservableCollection<BitacoraScheduler>(bitacoraSchedulers);
        }

        /// <summary>
        /// Reloads only the other-files log entries, leaving the other collections untouched.
        /// </summary>
        public async Task RefreshBitacoraSchedulersOtherFiles()
        {
            var bitacoraSchedulers = await _productManager.GetBitacoraOF();
            this.BitacoraSchedulerOtherFiles = new ObservableCollection<BitacoraSchedulerOtherFiles>(bitacoraSchedulers);
        }

        /// <summary>
        /// The product named "ADD" is only a starting value. On success the manager's result
        /// replaces it, and on failure the exception propagates, so it is never returned.
        /// </summary>
        public async Task<Product> GetProductADD()
        {
            Product product = new Product("ADD");
            try
            {
                product = await _productManager.GetProductDataADDAsync(new ProductContants.ADD());
            }
            catch (Exception e)
            {
                throw e;
            }
            return product;

        }

        /// <summary>
        /// Returns the first item of the manager's tuple and stores the second in Notify, so a
        /// caller that reads Notify after this await sees the flag for this product.
        /// </summary>
        public async Task<Product> GetProduct(IProductContants product)
        {
            Product instance = new Product(product.INSTALLED_NAME);
            try
            {
                var resultManager = await _productManager.GetInstalledProductAsync(product, false);
                instance = resultManager.Item1;
                Notify = resultManager.Item2;
            }
            catch (Exception e)
            {
                throw e;
            }
            return instance;
        }
        /// <summary>
        /// Reads every product and every company from the local repository and attaches each
        /// company to the product whose ID equals its ProductID, comparing all pairs. For example,
        /// 3 products and 10 companies make 30 comparisons. A company whose ProductID matches no
        /// product is not attached anywhere, and each product's Companies collection must already
        /// exist.
        /// </summary>
        public async Task<List<Product>> GetProductsDatabaseCache()
        {
            List<Product> products = new List<Product>();
            try
            {

                products = await _repository.GetAllAsync<Product>();
                var companies = await _repository.GetAllAsync<Company>();
                foreach (var product in products)
                {
                    foreach (var comp in companies)
                    {
                        if (product.ID == comp.ProductID)
                        {
                            product.Companies.Add(comp);
                        }
                    }

                }

            }
            catch (Exception e)
            {
                throw e;
            }

            return products;

        }

        /// <summary>
        /// Logs which products were requested and builds a single description entry with a fixed
        /// name and an embedded image. It then fetches the general databases and fills in each
        /// one's schedule text and backup-limit text.
        /// </summary>
        public async Task<List<DBGeneral>> GetDBGeneral(List<Product> products)
        {
            List<DBGeneral> basesdedatosgenerales = new List<DBGeneral>();
            try
            {
                // A null or empty list is logged as "N/A" instead of a list of names.
                if (products != null && products.Count > 0)
                {
                    await _trackingUtil.WriteAsync(new Tracking(TrackingType.INFO, "GetDBGEneral " + string.Join(",", products.Select(x => x.Name)), string.Empty));
                }
                else
                {
                    await _trackingUtil.WriteAsync(new Tracking(TrackingType.INFO, "GetDBGEneral N/A", string.Empty));
                }


                DBGeneralDescription dbgendesc = new DBGeneralDescription();
                dbgendesc.Name = "Bases de datos generales";
                string resourceName = $"QuabeTix.Backup.App.images.producto-bdgenerales_.png";
                var resourceStream = getStreamFromResourceName(resourceName);
                dbgendesc.Picture = resourceStream;


                basesdedatosgenerales = await _productManager.GetDatabasesgenerales(products);
                // Databases are handled one at a time, and each call reloads all schedule rows and
                // the global configuration, so n databases cause n of these reads. The first
                // returned string goes into SchedulerDate and the second into BackupsLimitNumber.
                foreach (var bdgeneral in basesdedatosgenerales)
                {
                    (bdgeneral.SchedulerDate, bdgeneral.BackupsLimitNumber) = await setbdGeneralScheduler(bdgeneral);
                }
                dbgendesc.dBGenerals = basesdedatosgenerales;
                // Wraps all databases in one description item; assigning the property replaces the
                // bound collection in a single step.
                dbgeneralesdescrp = new ObservableCollection<DBGeneralDescription> { dbgendesc };
            }
            catch (Exception ex)
            {
                // Logs through the static writer and the injected tracker, then empties the bound
                // collection before rethrowing, so the view shows no entry left from an earlier
                // successful call.
                await TrackingUtil.WriteLog(new Tracking(TrackingType.ERROR, ex.Message, ex.StackTrace));

                _trackingUtil.TrackException(ex);
                dbgeneralesdescrp = new ObservableCollection<DBGeneralDescription>();
                throw ex;
            }
            return basesdedatosgenerales;

        }

        /// <summary>
        /// Finds the last stored schedule row whose Alias equals the database name and whose
        /// product name is the fixed general-databases string, and returns display text for its
        /// schedule and its backup limit. When no row exists, it stores a new one with zero
        /// intervals and both use-configuration flags set to "0", and returns ("Programar",
        /// "Configurar") without any formatting.
        /// </summary>
        public async Task<(string, string)> setbdGeneralScheduler(DBGeneral bdgeneral)
        {
            List<SchedulerDate> schedulers = await _repository.GetAllAsync<SchedulerDate>();
            SchedulerDate scheduler = schedulers.Where(x => x.Alias.Equals(bdgeneral.DataBase) && x.ProductName.Equals("BriteVex® BD Generales")).LastOrDefault();

            // Read before the null check, so it also happens when a new row is created.
            var globalConfiguration = await GetGlobalConfigurations();
            if (scheduler == null)
            {
                List<SchedulerDate> schedulersnew = new List<SchedulerDate>();
                SchedulerDate schedulernew = new SchedulerDate();
                TimeSpan ts = new TimeSpan(0);
                schedulernew.Alias = bdgeneral.DataBase;
                schedulernew.Name = bdgeneral.DataBase;
                schedulernew.RFC = bdgeneral.DataBase;
                schedulernew.DirectoryBase = bdgeneral.DataBase;
                schedulernew.daysmonth = ts;
                schedulernew.hourweek = ts;
                schedulernew.ProductName = "BriteVex® BD Generales";
                schedulernew.BackupsLimitNumberUseConfiguration = "0";
                schedulernew.SchedulerDateUseConfiguration = "0";
                schedulernew.UTS = DateTime.Now;
                schedulernew.SizeCompanyDB = bdgeneral.SizeCompanyDB;
                schedulernew.SizeADDDB = bdgeneral.SizeADDDB;
                schedulersnew.Add(schedulernew);
                await _repository.AddAsync(schedulersnew);
                return ("Programar", "Configurar");
            }

            // Keeps the stored sizes in line with the latest database sizes; a write happens only
            // when a size has changed.
            if (scheduler.SizeCompanyDB != bdgeneral.SizeCompanyDB || scheduler.SizeADDDB != bdgeneral.SizeADDDB)
            {
                scheduler.SizeCompanyDB = bdgeneral.SizeCompanyDB;
                scheduler.SizeADDDB = bdgeneral.SizeADDDB;
                await _repository.UpdateAsync(new List<SchedulerDate>() { scheduler });
            }

            var schedConfig = scheduler;
            // The row's own schedule wins when its flag is "1" or when global scheduling is off
            // ("0"); otherwise the global configuration, converted into a schedule row, is
            // formatted instead.
            if (scheduler.SchedulerDateUseConfiguration == "1" || globalConfiguration.GlobalScheduledBackupsActive == "0")
            {
                schedConfig = scheduler;
            }
            else
            {
                schedConfig = globalConfiguration.toSchedulerDate();
            }

            string mes = "";
            TimeSpan ts2 = new TimeSpan(0);
            // A nonzero monthly interval takes priority over the weekly one. For example, 15 days,
            // 8 hours and 0 minutes gives "Día 15 8:00", and 30 minutes would give "8:30".
            if (schedConfig.daysmonth != ts2)
            {
                var min = schedConfig.daysmonth.Minutes.ToString() == "0"
                    ? "00"
                    : schedConfig.daysmonth.Minutes.ToString();
                mes = $"Día {schedConfig.daysmonth.Days} {schedConfig.daysmonth.Hours}:{min}";
            }
            else if (schedConfig.hourweek != ts2)
            {
                string hours = string.Empty;
                // Each week flag equal to the string "True" adds its label, in a fixed order. For
                // example, with week1 and week3 set and hourweek at 22:30, the text is "( L MI )
                // 22:30".
                if (schedConfig.week1 == "True")
                {
                    hours += " L ";
                }
                if (schedConfig.week2 == "True")
                {
                    hours += "MA ";
                }
                if (schedConfig.week3 == "True")
                {
                    hours += "MI ";
                }
                if (schedConfig.week4 == "True")
                {
                    hours += "J ";
                }
                if (schedConfig.week5 == "True")
                {
                    hours += "V ";
                }
                if (schedConfig.week6 == "True")
                {
                    hours += "S ";
                }
                if (schedConfig.week7 == "True")
                {
                    hours += "D";
                }
                var min = schedConfig.hourweek.Minutes.ToString() == "0"
                    ? "00"
                    : schedConfig.hourweek.Minutes.ToString();
                mes = $"(" + hours + $") {schedConfig.hourweek.Hours}:{min}";
            }
            // The limit always comes from the stored row, even when schedConfig holds the global
            // schedule.
            var backuplimitNumber = scheduler.BackupsLimitNumber;
            string sBackupLimitText = string.Empty;
            // The row's own limit is used when its flag is "1": a value of 7 gives "07 - Config.
            // Personalizada", while null, 0 or a negative value gives "Configurar".
            if (scheduler.BackupsLimitNumberUseConfiguration == "1")
            {
                sBackupLimitText = backuplimitNumber is null
                    ? "Configurar"
                    : backuplimitNumber > 0
                        ? $"{backuplimitNumber.Value:D2} - Config. Personalizada"
                        : "Configurar";
            }
            else
            {
                // Otherwise the global limit is shown only when its active flag is present and not
                // "0"; for example, a global limit of 12 gives "12 - Config. Global".
                sBackupLimitText = globalConfiguration is null
                    ? "Configurar"
                    : globalConfiguration.GlobalBackupLimitNumerActive is null
                        ? "Configurar"
                        : globalConfiguration.GlobalBackupLimitNumerActive == "0"
                            ? "Configurar"
                            : $"{globalConfiguration.BackupsLimitNumber.Value:D2} - Config. Global";
            }

            // When neither interval is set there is no schedule yet, so "Programar" is returned
            // together with the limit text and no source suffix.
            if (String.IsNullOrEmpty(mes) && schedConfig.daysmonth==ts2 && schedConfig.hourweek == ts2)
            {
                return ("Programar", sBackupLimitText);
            }

            // The suffix uses the same condition that chose schedConfig and is appended with no
            // space, for example "Día 15 8:00- Config. Global".
            mes += scheduler.SchedulerDateUseConfiguration == "1" || globalConfiguration?.GlobalScheduledBackupsActive == "0"
                ? "- Config. Personalizada"
                : "- Config. Global";


            return (mes, sBackupLimitText);
        }



        /// <summary>
        /// Copies an embedded resource of the executing assembly into a byte array. The name must
        /// match a manifest resource name exactly, because a missing resource gives a null stream.
        /// </summary>
        private byte[] getStreamFromResourceName(string resourceName)
        {
            byte[] resourceByte = null;
            Assembly currentAssembly = Assembly.GetExecutingAssembly();

            using (Stream imageStream = currentAssembly.GetManifestResourceStream(resourceName))
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    imageStream.CopyTo(ms);
                    resourceByte = ms.ToArray();
                }
            }
            return resourceByte;

        }

        /// <summary>
        /// Returns every stored schedule row without filtering; the empty starting list is replaced
        /// by the repository result.
        /// </summary>
        public async Task<List<SchedulerDate>> Getscheduler()
        {
            List<SchedulerDate> schedulers = new List<SchedulerDate>();
            try
            {
                schedulers = await _repository.GetAllAsync<SchedulerDate>();
            }
            catch (Exception e)
            {
                throw e;
            }
            return schedulers;
        }

        /// <summary>
        /// Brings the stored schedule rows in line with the companies of the current Products. It
        /// repairs rows with missing names, adds a row for each new company, and updates the sizes,
        /// GUID and RFC of existing rows. New rows are collected and written in one AddAsync call
        /// at the end, while changes to existing rows are written one at a time inside the loop.
        /// </summary>
        public async Task SetSchedules()
        {
            try
            {
                List<SchedulerDate> newlistt = new List<SchedulerDate>();
                var listschedulers = await _repository.GetAllAsync<SchedulerDate>();
                // companies is a deferred query, so each later use walks Products again.
                var companies = Products.SelectMany(p => p.Companies);
                var comp = companies.ToList();
                // Rows with a null or empty Name, ProductName or DirectoryBase are treated as
                // incomplete.
                List<SchedulerDate> badData = listschedulers.Where(s => s.Name == "" || s.Name == null || s.ProductName == "" || s.ProductName == null || s.DirectoryBase == "" || s.DirectoryBase == null).ToList();
                if (badData.Count > 0)
                {
                    List<SchedulerDate> updatenames = new List<SchedulerDate>();
                    foreach (var schedulerComp in badData)
                    {
                        // An incomplete row is repaired from the first company with the same RFC
                        // and Alias; rows with no such company stay as they are and are not
                        // written.
                        var updatename = companies.Where(s => s.RFC == schedulerComp.RFC && s.Alias == schedulerComp.Alias).FirstOrDefault();
                        if (updatename != null)
                        {
                            schedulerComp.DirectoryBase = updatename.DirectoryBase;
                            schedulerComp.ProductName = ProductsID.GetProductName(updatename.ProductID.ToString().ToUpper());
                            schedulerComp.Name = updatename.Name;
                            updatenames.Add(schedulerComp);
                        }

                    }
                    await _repository.UpdateAsync(updatenames);
                    // Reloaded so that the matching below sees the repaired values.
                    listschedulers = await _repository.GetAllAsync<SchedulerDate>();
                }
                foreach (var p in companies.ToList())
                {
                    Guid guidInstance = new Guid();

                    // Trimming spaces writes back to the company object before the GUID is parsed.
                    // A non-empty value that is not a valid GUID makes the Guid constructor throw,
                    // which ends the whole sync through the outer catch.
                    p.GUIDDSL = p.GUIDDSL.Trim(' ');
                    // This is the product that owns the company; its Name is the ProductName used
                    // for matching below.
                    var updatenameproduct = Products.Where(x => x.ID == p.ProductID).ToList().FirstOrDefault();
                    SchedulerDate schedulerinstance = new SchedulerDate();
                    schedulerinstance.DirectoryBase = p.DirectoryBase;
                    schedulerinstance.ID = guidInstance;
                    schedulerinstance.Name = p.Name;
                    schedulerinstance.RFC = p.RFC;
                    schedulerinstance.ProductName = updatenameproduct.Name;
                    // An empty alias falls back to the company name, while a null alias is kept as
                    // null.
                    schedulerinstance.Alias = p.Alias == "" ? p.Name : p.Alias;
                    schedulerinstance.GUID = (!string.IsNullOrEmpty(p.GUIDDSL))
                    ? new Guid(p.GUIDDSL)
                    : new Guid("00000000-0000-0000-0000-000000000000");
                    schedulerinstance.BackupsLimitNumberUseConfiguration = "0";
                    schedulerinstance.SchedulerDateUseConfiguration = "0";
                    schedulerinstance.UTS = DateTime.Now;
                    schedulerinstance.SizeCompanyDB = p.SizeCompanyDB;
                    schedulerinstance.SizeADDDB = p.SizeADDDB;

                    try
                    {

                        // Counts rows that share alias, product and directory, and reports
                        // duplicates to telemetry. Any exception in this block is swallowed, so
                        // reporting cannot stop the sync.
                        var sched = listschedulers.Where(x => x.Alias == schedulerinstance.Alias
                            && x.ProductName == updatenameproduct.Name
                            && schedulerinstance.DirectoryBase == x.DirectoryBase).ToList();

                        if (sched.Count > 1)
                        {
                            Dictionary<string, string> dbTracking = new Dictionary<string, string>();
                            dbTracking.Add("Alias", schedulerinstance.Alias);
                            dbTracking.Add("Name", schedulerinstance.Name);
                            dbTracking.Add("Product", schedulerinstance.ProductName);
                            dbTracking.Add("NumberDuplicates", sched.Count.ToString());
                            _trackingUtil.TrackTrace("Encontrado de registro duplicado en SchedulerDate", SeverityLevel.Warning, dbTracking);
                        }
                    }
                    catch { }

                    // A row counts as existing only when alias, name, product and directory all
                    // match.
                    var existentData = listschedulers.Exists(x => x.Alias == schedulerinstance.Alias
                    && x.Name == schedulerinstance.Name
                    && x.ProductName == updatenameproduct.Name
                    && schedulerinstance.DirectoryBase == x.DirectoryBase);

                    if (!existentData)
                    {

                        //Check for duplicated items
                        var schedulerOld = listschedulers.Where(x => x.Alias == schedulerinstance.Alias
                        && x.Name != schedulerinstance.Name
                        && x.ProductName == updatenameproduct.Name
                        && schedulerinstance.DirectoryBase == x.DirectoryBase).FirstOrDefault();
                        // When a row exists with the same alias, product and directory but a
                        // different name, its schedule, week flags, limits and UTS are copied to
                        // the new row, while the sizes come from the company. The old row stays in
                        // storage.
                        if (schedulerOld != null)
                        {
                            schedulerinstance.BackupsLimitNumber = schedulerOld.BackupsLimitNumber;
                            schedulerinstance.BackupsLimitNumberUseConfiguration = schedulerOld.BackupsLimitNumberUseConfiguration;
                            schedulerinstance.SchedulerDateUseConfiguration = schedulerOld.SchedulerDateUseConfiguration;
                            schedulerinstance.daysmonth = schedulerOld.daysmonth;
                            schedulerinstance.hourweek = schedulerOld.hourweek;
                            schedulerinstance.week1 = schedulerOld.week1;
                            schedulerinstance.week2 = schedulerOld.week2;
                            schedulerinstance.week3 = schedulerOld.week3;
                            schedulerinstance.week4 = schedulerOld.week4;
                            schedulerinstance.week5 = schedulerOld.week5;
                            schedulerinstance.week6 = schedulerOld.week6;
                            schedulerinstance.week7 = schedulerOld.week7;
                            schedulerinstance.UTS = schedulerOld.UTS;
                            schedulerinstance.SizeCompanyDB = p.SizeCompanyDB;
                            schedulerinstance.SizeADDDB = p.SizeADDDB;

                            Dictionary<string, string> dbTracking = new Dictionary<string, string>();
                            dbTracking.Add("Alias", schedulerinstance.Alias);
                            dbTracking.Add("NewName", schedulerinstance.Name);
                            dbTracking.Add("OriginalName", schedulerOld.Name);
                            dbTracking.Add("Product", schedulerinstance.ProductName);
                            _trackingUtil.TrackTrace("Creado de SchedulerDate duplicado", SeverityLevel.Warning, dbTracking);
                        }
                        // The new row is added whether or not an older row was found.
                        newlistt.Add(schedulerinstance);
                    }
                    else
                    {
                        // Uses the same four-field match that made existentData true, so this
                        // finds the row to update.
                        var schedulerMatch = listschedulers.Where(x => x.Alias == schedulerinstance.Alias
                        && x.Name == schedulerinstance.Name
                        && x.ProductName == updatenameproduct.Name
                        && schedulerinstance.DirectoryBase == x.DirectoryBase).ToList().FirstOrDefault();

                        bool dataToUpdate = false;

                        // Each difference sets dataToUpdate, and only then is the row written,
                        // with one update per changed row.
                        if (schedulerMatch.SizeCompanyDB != p.SizeCompanyDB || schedulerMatch.SizeADDDB != p.SizeADDDB)
                        {
                            schedulerMatch.SizeCompanyDB = p.SizeCompanyDB;
                            schedulerMatch.SizeADDDB = p.SizeADDDB;
                            dataToUpdate = true;
                        }

                        // The GUID and RFC from the company replace the stored values, and each
                        // change is traced with its old and new value.
                        if (schedulerMatch.GUID != schedulerinstance.GUID)
                        {
                            Guid originalGuid = schedulerMatch.GUID;
                            schedulerMatch.GUID = schedulerinstance.GUID;
                            dataToUpdate = true;

                            Dictionary<string, string> dbTracking = new Dictionary<string, string>();
                            dbTracking.Add("Alias", schedulerinstance.Alias);
                            dbTracking.Add("NewGUID", schedulerMatch.GUID.ToString());
                            dbTracking.Add("OriginalGUID", $"{originalGuid}");
                            dbTracking.Add("Product", schedulerinstance.ProductName);
                            _trackingUtil.TrackTrace("Actualizado de GUID en SchedulerDate", SeverityLevel.Information, dbTracking);

                        }

                        if (schedulerMatch.RFC != schedulerinstance.RFC)
                        {
                            var oldRFC = schedulerMatch.RFC;
                            schedulerMatch.RFC = schedulerinstance.RFC;
                            dataToUpdate = true;
                            Dictionary<string, string> dbTracking = new Dictionary<string, string>();
                            dbTracking.Add("Alias", schedulerinstance.Alias);
                            dbTracking.Add("NewRFC", schedulerMatch.RFC);
                            dbTracking.Add("OriginalRFC", oldRFC);
                            dbTracking.Add("Product", schedulerinstance.ProductName);
                            _trackingUtil.TrackTrace("Actualizado de RFC en SchedulerDate", SeverityLevel.Information, dbTracking);
                        }

                        if (dataToUpdate)
                        {
                            await _repository.UpdateAsync(new List<SchedulerDate>() { schedulerMatch });
                        }
                    }
                }


                // Called even when no new rows were collected.
                await _repository.AddAsync(newlistt);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Returns the first stored global configuration row, or a new default instance when none
        /// is stored, so callers get a non-null object whenever the read succeeds.
        /// </summary>
        public async Task<GlobalConfiguration> GetGlobalConfigurations()
        {
            var globalConfitgurtion = new GlobalConfiguration();
            try
            {
                var items = await _repository.GetAllAsync<GlobalConfiguration>();
                if (items != null && items.Count > 0)
                {
                    globalConfitgurtion = items.FirstOrDefault();
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            return globalConfitgurtion;
        }

        #endregion
    }
}
