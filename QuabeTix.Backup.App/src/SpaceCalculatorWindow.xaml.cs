/*
 * Estimates backup storage needs by keeping two SpaceCalculator instances: a working copy that
 * holds raw sizes, and the window's DataContext, which holds the same figures scaled for display.
 * The constructor loads scheduler, company and product records, sums their compressed database
 * sizes, and multiplies the sums by the backup count typed into dfDBBackupsNumber. Turning the
 * files switch on adds sizes measured from the configured paths on disk. Every recompute path sets
 * the working copy's TotalSize last, because that property change is the only one that copies
 * scaled values into the displayed instance.
 */
using QuabeTix.Backup.Core;
using QuabeTix.Backup.Schema;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace QuabeTix.Backup.App
{
    /// <summary>
    /// Interaction logic for SpaceCalculatorWindow.xaml
    /// </summary>
    public partial class SpaceCalculatorWindow : Window
    {
        #region Attributes
        /// <summary>
        /// Bound instance; it only receives values that were scaled and rounded from
        /// _tmpSpaceCalculator.
        /// </summary>
        private SpaceCalculator _spaceCalculator;
        /// <summary>
        /// Working copy with unscaled sizes; all the arithmetic happens here.
        /// </summary>
        private SpaceCalculator _tmpSpaceCalculator;
        /// <summary>
        /// Last backup count applied, so repeated TextChanged events carrying the same number skip
        /// the recompute.
        /// </summary>
        private int _previusDBNumber;

        private IRepository _backupRepository;
        /// <summary>
        /// Database size sums after compression, filled by CalculateCompaniesSize.
        /// </summary>
        private decimal _companySize;
        private decimal _addSize;
        private IAWSManager _aWSManager;


        /// <summary>
        /// Callback supplied by the owner of the window; GoToLocalFiles invokes it with a view
        /// index, so it must be assigned before that handler runs.
        /// </summary>
        public delegate bool ChangeViewDelegate(int indexItem);
        public ChangeViewDelegate changeViewDelegate;

        #endregion

        #region Constructor

        public SpaceCalculatorWindow(IRepository backupRepository, IAWSManager aWSManager)
        {
            InitializeComponent();

            _aWSManager = aWSManager;
            _spaceCalculator = new SpaceCalculator();
            _tmpSpaceCalculator = (SpaceCalculator) _spaceCalculator.Clone();
            // The handler is attached before CalculateCompaniesSize runs, so the first TotalSize
            // assignment already fills the bound instance.
            _tmpSpaceCalculator.PropertyChanged += (sender, e) =>
            {
                onTmpSpaceCalculatorChanged(sender, e);
            };

            DataContext = _spaceCalculator;
            _backupRepository = backupRepository;
            CalculateCompaniesSize();

            // Taken after the initial calculation, so a first text change that repeats the same
            // count does nothing.
            _previusDBNumber = _tmpSpaceCalculator.DBNumber;

            // With handledEventsToo set to true, TextChanged is delivered even when another
            // handler in the route has already marked it handled.
            dfDBBackupsNumber.AddHandler(TextBox.TextChangedEvent, new TextChangedEventHandler(OnTextChanged), true);
        }

        #endregion


        #region Events
        private void onTmpSpaceCalculatorChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only TotalSize triggers a refresh; setting the component sizes on their own leaves
            // the display unchanged.
            if (e.PropertyName != "TotalSize")
                return;

            int divider = 1024;
            string type = "MB";
            int roundType = 2;
            SpaceCalculator tmp = (SpaceCalculator)sender;
            // If any total reaches 1,048,576, every displayed value switches to the larger unit
            // with four decimals. For example, a TotalSize of 2,097,152 shows as 2 with "Gb",
            // while 2,048 shows as 2 with "MB".
            if (tmp.TotalCompaniesSize >= (Int32.Parse("1024") * Int32.Parse("1024")) || tmp.TotalADDSize >= (Int32.Parse("1024") * Int32.Parse("1024")) ||
                tmp.TotalFileSize >= (Int32.Parse("1024") * Int32.Parse("1024")) || tmp.TotalSize >= (Int32.Parse("1024") * Int32.Parse("1024")))
            {
                divider = ((Int32.Parse("1024") * Int32.Parse("1024")));
                type = "Gb";
                roundType = 4;
            }

            SizeType.Text = type;
            _spaceCalculator.CompanySize = Math.Round((tmp.CompanySize / divider), roundType, MidpointRounding.AwayFromZero);
            _spaceCalculator.ADDSize = Math.Round((tmp.ADDSize / divider), roundType, MidpointRounding.AwayFromZero);
            _spaceCalculator.DBTotal = Math.Round((tmp.DBTotal / divider), roundType, MidpointRounding.AwayFromZero);
            _spaceCalculator.FileSize = Math.Round((tmp.FileSize / divider), roundType, MidpointRounding.AwayFromZero);
            _spaceCalculator.TotalCompaniesSize = Math.Round((tmp.TotalCompaniesSize / divider), roundType, MidpointRounding.AwayFromZero);
            _spaceCalculator.TotalADDSize = Math.Round((tmp.TotalADDSize / divider), roundType, MidpointRounding.AwayFromZero);
            _spaceCalculator.TotalFileSize = Math.Round((tmp.TotalFileSize / divider), roundType, MidpointRounding.AwayFromZero);
            _spaceCalculator.TotalSize = Math.Round((tmp.TotalSize / divider), roundType, MidpointRounding.AwayFromZero);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Reads the three record sets one after another through the repository and returns them as
        /// a tuple.
        /// </summary>
        private async Task<(List<SchedulerDate> schedulerDates, List<Company> companies, List<Product> products)> obtainSchedulerData()
        {
            List<SchedulerDate> schedulerDates = await _backupRepository.GetAllAsync<SchedulerDate>();
            List<Company> companies = await _backupRepository.GetAllAsync<Company>();
            List<Product> products = await _backupRepository.GetAllAsync<Product>();

            return (schedulerDates, companies, products);
        }

        /// <summary>
        /// Runs the AWS manager call on the thread pool and blocks until it returns the percentage
        /// used to shrink a size.
        /// </summary>
        private decimal GetCompanyCompressionPercentage(string fileSize, string product)
        {
            decimal compressionNumber = default(decimal);

            compressionNumber = System.Threading.Tasks.Task.Run(async () =>
            {
                var res = await _aWSManager.GetCompanyCompressionPercentage(fileSize, product);
                return res;
            }).ConfigureAwait(false).GetAwaiter().GetResult();

            return compressionNumber;
        }

        private void CalculateCompaniesSize()
        {
            decimal _companyS = default;
            decimal _ADDS = default;

            // Blocks the constructor until all three lists are loaded, with the awaits running on
            // the thread pool.
            var data = System.Threading.Tasks.Task.Run(async () =>
            {
                return await obtainSchedulerData();

            }).ConfigureAwait(false).GetAwaiter().GetResult();

            List<SchedulerDate> schedulerDates = data.schedulerDates;
            List<Company> companies = data.companies;
            List<Product> products = data.products;

            // Keys of companies whose product exists; a company with no matching product ID gets
            // no key and so adds nothing.
            List<string> c = new List<string>();

            foreach (Company oneCompany in companies)
            {
                Product product = products.FirstOrDefault(x => x.ID == oneCompany.ProductID);


                if (product == null)
                    continue;

                c.Add(oneCompany.RFC + oneCompany.Name + oneCompany.Alias + oneCompany.DirectoryBase + product.Name);
            }

            foreach (SchedulerDate schedulerDate in schedulerDates)
            {
                decimal tmpDecimalAux = default;
                // Entries for this product add to the general database sum whether or not they
                // also match a company key below.
                if (schedulerDate.ProductName == "BriteVex® BD Generales")
                {
                    // The size falls back from SizeCompanyDB to SizeADDDB, and then to zero.
                    tmpDecimalAux = schedulerDate.SizeCompanyDB ?? schedulerDate.SizeADDDB ?? default;

                    // The compressed size is size × (100 − percentage) / 100; for example, 500 at
                    // 20 percent gives 400.
                    decimal finalCompanySize = (tmpDecimalAux * ((100 - GetCompanyCompressionPercentage(tmpDecimalAux.ToString(), schedulerDate.ProductName)) / 100));
                    _ADDS += finalCompanySize;
                }

                string key = schedulerDate.RFC + schedulerDate.Name + schedulerDate.Alias + schedulerDate.DirectoryBase + schedulerDate.ProductName;

                // This is only a membership test, so duplicate company keys do not multiply a
                // size, but each matching scheduler entry adds its own size.
                if (c.IndexOf(key) != -1)
                {
                    tmpDecimalAux = schedulerDate.SizeCompanyDB ?? schedulerDate.SizeADDDB ?? default;
                    decimal finalCompanySize = (tmpDecimalAux * ((100 - GetCompanyCompressionPercentage(tmpDecimalAux.ToString(), schedulerDate.ProductName)) / 100));

                    _companyS += finalCompanySize;
                }
            }

            _companySize = _companyS;
            _addSize = _ADDS;


            _tmpSpaceCalculator.CompanySize = _companySize;
            _tmpSpaceCalculator.ADDSize = _addSize;

            // Each stored backup copy holds both sums; for example, 400 and 100 with a DBNumber of
            // 3 give a DBTotal of 1,500.
            _tmpSpaceCalculator.DBTotal = (_companySize + _addSize) * _tmpSpaceCalculator.DBNumber;

            _tmpSpaceCalculator.TotalCompaniesSize = _tmpSpaceCalculator.CompanySize * _tmpSpaceCalculator.DBNumber;
            _tmpSpaceCalculator.TotalADDSize = _tmpSpaceCalculator.ADDSize * _tmpSpaceCalculator.DBNumber;

            // Set last so that the display refresh sees the finished figures.
            _tmpSpaceCalculator.TotalSize = _tmpSpaceCalculator.DBTotal + _tmpSpaceCalculator.TotalFileSize;
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tmpTextBox = e.Source as TextBox;
            int newValue = 0;

            // Text that is not an integer is ignored, and the previous count stays in effect.
            if (Int32.TryParse(tmpTextBox.Text, out newValue))
            {
                if (_previusDBNumber != newValue)
                {
                    _previusDBNumber = newValue;
                    _tmpSpaceCalculator.DBNumber = newValue;

                    // The order matters: the per-kind totals feed DBTotal, DBTotal feeds
                    // TotalSize, and the TotalSize change updates the display.
                    _tmpSpaceCalculator.TotalCompaniesSize = _tmpSpaceCalculator.CompanySize * newValue;
                    _tmpSpaceCalculator.TotalADDSize = _tmpSpaceCalculator.ADDSize * newValue;

                    _tmpSpaceCalculator.DBTotal = _tmpSpaceCalculator.TotalCompaniesSize + _tmpSpaceCalculator.TotalADDSize;
                    _tmpSpaceCalculator.TotalSize = _tmpSpaceCalculator.DBTotal + _tmpSpaceCalculator.TotalFileSize;
                }
            }
        }

        /// <summary>
        /// Builds one MyFilesSizes row per MyFilesScheduler record, with the byte size and file
        /// count found at its path; a path that is neither a folder nor a file gives zero for both.
        /// </summary>
        private async Task<List<MyFilesSizes>> GetMyFilesSizes()
        {
            List<MyFilesScheduler> myFilesSchedulers = await _backupRepository.GetAllAsync<MyFilesScheduler>();
            List<MyFilesSizes> myFilesSizes = new List<MyFilesSizes>();

            foreach (MyFilesScheduler myFilesSchedulerItem in myFilesSchedulers)
            {
                Int32 countFiles = 0;
                Single sizeFile = 0;

                if (Directory.Exists(myFilesSchedulerItem.PathFile))
                {
                    double tmpFileSize = 0;
                    // The root is added to the recursive subfolder list, and each folder's files
                    // are read without recursion, so every file is counted once.
                    List<string> folders = Directory.GetDirectories(myFilesSchedulerItem.PathFile, "*.*", SearchOption.AllDirectories).ToList<string>();
                    folders.Add(myFilesSchedulerItem.PathFile);
                    foreach (string folder in folders)
                    {
                        DirectoryInfo dir = new DirectoryInfo(folder);
                        FileInfo[] files = dir.GetFiles();

                        foreach (FileInfo fi in files)
                        {
                            // Files that round to 0.00 MB, that is under about 5,243 bytes, are
                            // counted as 10,485.76 bytes instead of their real length.
                            if (Math.Round(((float)fi.Length / (Single.Parse("1024") * Single.Parse("1024"))), 2, MidpointRounding.AwayFromZero) > 0)
                                tmpFileSize += fi.Length;
                            else
                                tmpFileSize += ((1024 * 1024 * 10) / 1000.0f);
                            countFiles++;
                        }
                    }

                    sizeFile += (float)tmpFileSize;
                }
                else if (File.Exists(myFilesSchedulerItem.PathFile))
                {
                    // A single file path reports a count of zero.
                    countFiles = 0;
                    double tmpFileSize = 0;
                    FileInfo fi = new FileInfo(myFilesSchedulerItem.PathFile);
                    if (Math.Round(((float)fi.Length / (Single.Parse("1024") * Single.Parse("1024"))), 2, MidpointRounding.AwayFromZero) > 0)
                        tmpFileSize += fi.Length;
                    else
                        tmpFileSize += ((1024 * 1024 * 10) / 1000.0f);

                    sizeFile += (float)tmpFileSize;
                }

                myFilesSizes.Add(new MyFilesSizes()
                {
                    ID = myFilesSchedulerItem.ID,
                    PathFile = myFilesSchedulerItem.PathFile,
                    Comment = myFilesSchedulerItem.Comment,
                    MultipleFiles = myFilesSchedulerItem.MultipleFiles,
                    CountFilesInside = countFiles,
                    SizeFile = sizeFile,
                    BackupsLimitNumber = myFilesSchedulerItem.BackupsLimitNumber
                });
            }

            return myFilesSizes;
        }

        /// <summary>
        /// Sizes are measured in bytes, and dividing by 1024 stores them in the calculator as
        /// kilobytes.
        /// </summary>
        private async void RadToggleSwitchButtonFiles_Checked(object sender, RoutedEventArgs e)
        {
            List<MyFilesSizes> myFilesSizes = await GetMyFilesSizes();
            GridFiles.ItemsSource = null;
            GridFiles.ItemsSource = myFilesSizes;

            // Reset before accumulating, so turning the switch on again does not add to earlier
            // sums.
            _tmpSpaceCalculator.FileSize = 0;
            _tmpSpaceCalculator.TotalFileSize = 0;
            foreach (MyFilesSizes item in myFilesSizes)
            {
                _tmpSpaceCalculator.FileSize += ((Decimal)item.SizeFile / 1024);

                // For entries that keep several backups, the size is multiplied by the limit. For
                // example, 2,048,000 bytes with a limit of 3 adds 2,000 to FileSize and 6,000 to
                // TotalFileSize.
                if (item.MultipleFiles == true && item.BackupsLimitNumber > 0)
                    _tmpSpaceCalculator.TotalFileSize += (Decimal)((item.SizeFile * (float)(item.BackupsLimitNumber ?? 0)) / 1024);
                else
                    _tmpSpaceCalculator.TotalFileSize += ((Decimal)item.SizeFile / 1024);
            }

            _tmpSpaceCalculator.TotalSize = _tmpSpaceCalculator.DBTotal + _tmpSpaceCalculator.TotalFileSize;
        }

        /// <summary>
        /// Drops the file sizes so that TotalSize falls back to the database total.
        /// </summary>
        private void RadToggleSwitchButtonFiles_Unchecked(object sender, RoutedEventArgs e)
        {
            _tmpSpaceCalculator.FileSize = 0;
            _tmpSpaceCalculator.TotalFileSize = 0;
            _tmpSpaceCalculator.TotalSize = _tmpSpaceCalculator.DBTotal + _tmpSpaceCalculator.TotalFileSize;
        }

        private async void GoToLocalFiles(object sender, RoutedEventArgs e)
        {
            // BeginInvoke only queues the view change with index 2 on the application dispatcher;
            // the await at the end then waits for that queued operation to finish.
            DispatcherOperation task = Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                changeViewDelegate.Invoke(2); // Cambio Local files independeientes
            }));

            System.Threading.Thread.Sleep(2000);
            Close();
            await task;
        }

        private void OnClose(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Steps the tab control forward by one; OnClickPrev steps it back by one.
        /// </summary>
        private void OnClickNext(object sender, RoutedEventArgs e)
        {
            radTabControl.SelectedIndex++;
        }
        private void OnClickPrev(object sender, RoutedEventArgs e)
        {
            radTabControl.SelectedIndex--;
        }
        #endregion
    }
}
