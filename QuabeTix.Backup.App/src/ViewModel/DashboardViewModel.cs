/*
 * Builds the dashboard: backed-up companies, cloud storage totals, user data and a pie-chart
 * breakdown of storage use. Refresh asks the AWS manager for the three lists in order and stores
 * each in a new collection. When storage totals exist, it turns each company's size into a
 * percentage of the first total's limit, one colored slice per recognized product, and then adds a
 * final slice for the free space left.
 */
using QuabeTix.Backup.App.Interface;
using QuabeTix.Backup.Core;
using QuabeTix.Backup.Schema;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;

namespace QuabeTix.Backup.App.ViewModel
{
    public class DashboardViewModel : BaseViewModel, IDashboardViewModel
    {
        #region Properties
        public ObservableCollection<DataCloud> DataClouds { get; set; }
        public ObservableCollection<CloudBackupCompany> CloudBackupCompanys { get; set; }
        public ObservableCollection<Graf> Grafs { get; set; }
        /// <summary>
        /// User data from the AWS manager, replaced on each Refresh.
        /// </summary>
        public ObservableCollection<DataUser> datauser { get; set; }
        public bool logout { get; set; }
        #endregion Properties
        #region Injection
        private IAWSManager _aWSManager;
        private ITrackingUtil _trackingUtil;

        public DashboardViewModel(IAWSManager aWSManager, ITrackingUtil trackingUtil)
        {
            _aWSManager = aWSManager;
            _trackingUtil = trackingUtil;
            logout = false;
        }

        #endregion Injection

        /// <summary>
        /// Each await runs only after the one before it finishes, and a failure in any call goes to
        /// the caller with no catch.
        /// </summary>
        public async Task Refresh()
        {
            // Passes true as the historic flag and "App" as the second argument to ListBackups.
            bool historic = true;
            List<CloudBackupCompany> newResult = await _aWSManager.ListBackups(historic, "App");

            CloudBackupCompanys = new ObservableCollection<CloudBackupCompany>(newResult);

            List<DataCloud> datacloudToFill = await _aWSManager.ListBackupstotal();

            DataClouds = new ObservableCollection<DataCloud>(datacloudToFill);

            List<DataUser> dataUsercommand = await _aWSManager.GetDataUser();


            datauser = new ObservableCollection<DataUser>(dataUsercommand);




            // Grafs is rebuilt only when storage totals came back. With none, the previous chart
            // stays as it was.
            if (DataClouds.Any())
            {
                decimal libre=0;
                decimal totalstorage=0;
                // Only the first DataCloud entry sets the limit. Any other entries do not affect
                // the chart.
                decimal totallimit = DataClouds.FirstOrDefault().StorageLimit;
                // TotalStorageUsed divided by 1024 twice is only written to the tracking log. It
                // plays no part in the chart.
                decimal totalstorageused = DataClouds.FirstOrDefault().TotalStorageUsed/1024/1024;
                await _trackingUtil.WriteAsync(new Schema.Tracking(TrackingType.Information, string.Format("Espacio total usado: {0}", totalstorageused), ""));

                Grafs = new ObservableCollection<Graf>();
                // Every company adds to totalstorage, even one whose product matches no branch
                // below and so gets no slice.
                foreach (CloudBackupCompany registro in CloudBackupCompanys)
                {
                    totalstorage += registro.TotalStorageSize;
                    // For example, a size of 250 with a limit of 1000 gives 25, shown as "25%". A
                    // limit of 0 makes this decimal division throw DivideByZeroException.
                    decimal porcentaje =Math.Round(((registro.TotalStorageSize * 100) / totallimit),2);


                    // Products are matched by case-sensitive substring, and the first matching
                    // branch wins. A null ProductName throws here.
                    if (registro.ProductName.Contains("Contabilidad"))
                    {
                        Grafs.Add(new Graf()
                        {
                            Title = string.Format("Contabilidad / Bancos: {0}%", porcentaje),
                            insidegraf = string.Format("Con/Ban: {0} %", porcentaje),
                            Amount = porcentaje,
                            TotalStorage = registro.TotalStorageSize.ToString() + " MB",
                            TitleWithMB = string.Format("Contabilidad / Bancos: {0}%, {1} MB", porcentaje, registro.TotalStorageSize.ToString()),
                            SliceColor = new SolidColorBrush(Colors.Blue)
                        });
                    }
                    else if (registro.ProductName.Contains("Comercial"))
                    {
                        Grafs.Add(new Graf()
                        {
                            Title = string.Format("Comercial Premium: {0}%", porcentaje),
                            insidegraf = string.Format("Com Prem: {0} %", porcentaje),
                            Amount = porcentaje,
                            TotalStorage= registro.TotalStorageSize.ToString() + " MB",
                            TitleWithMB = string.Format("Comercial Premium: {0}%, {1} MB", porcentaje, registro.TotalStorageSize.ToString()),
                            SliceColor = new SolidColorBrush(Colors.Tomato)
                        });
                    }
                    else if (registro.ProductName.Contains("Nóminas"))
                    {
                        Grafs.Add(new Graf()
                        {
                            Title = string.Format("Nóminas: {0}%", porcentaje),
                            insidegraf = string.Format("Nóm: {0} %", porcentaje),
                            Amount = porcentaje,
                            TotalStorage = registro.TotalStorageSize.ToString() + " MB",
                            TitleWithMB = string.Format("Nóminas: {0}%, {1} MB", porcentaje, registro.TotalStorageSize.ToString()),
                            SliceColor = new SolidColorBrush(Colors.Orange)                            
                        });
                    }
                    else if (registro.ProductName.Contains("Factura"))
                    {
                        Grafs.Add(new Graf()
                        {
                            Title = string.Format("Factura: {0}%", porcentaje),
                            insidegraf = string.Format("Fac: {0} %", porcentaje),
                            Amount = porcentaje,
                            TotalStorage = registro.TotalStorageSize.ToString() + " MB",
                            TitleWithMB = string.Format("Factura: {0}%, {1} MB", porcentaje, registro.TotalStorageSize.ToString()),
                            SliceColor = new SolidColorBrush(Colors.Purple)
                        });
                    }
                    else if (registro.ProductName.Contains("AdminPAQ"))
                    {
                        Grafs.Add(new Graf() { Title = string.Format("AdminPAQ: {0}%", porcentaje),
                            insidegraf = string.Format("Admin: {0} %", porcentaje),
                            Amount = porcentaje, 
                            TotalStorage = registro.TotalStorageSize.ToString() + " MB",
                            TitleWithMB = string.Format("AdminPAQ: {0}%, {1} MB", porcentaje, registro.TotalStorageSize.ToString()),
                            SliceColor = new SolidColorBrush(Colors.OrangeRed) });
                    }
                    else if (registro.ProductName.Contains("Archivos Nube"))
                    {
                        Grafs.Add(new Graf() {
                            Title = string.Format("Archivos nube: {0}%", porcentaje),
                            insidegraf = string.Format("Archivos nube: {0} %", porcentaje),
                            Amount = porcentaje,
                            TotalStorage = registro.TotalStorageSize.ToString() + " MB",
                            TitleWithMB = string.Format("Archivos nube: {0}%, {1} MB", porcentaje, registro.TotalStorageSize.ToString()),
                            SliceColor = new SolidColorBrush(Colors.Gray) });
                    }
                    else if (registro.ProductName.Contains("Generales"))
                    {
                        Grafs.Add(new Graf()
                        {
                            Title = string.Format("Bases de datos generales: {0}%", porcentaje),
                            insidegraf = string.Format("Bases de datos generales: {0} %", porcentaje),
                            Amount = porcentaje,
                            TotalStorage = registro.TotalStorageSize.ToString() + " MB",
                            TitleWithMB = string.Format("Bases de datos generales: {0}%, {1} MB", porcentaje, registro.TotalStorageSize.ToString()),
                            SliceColor = new SolidColorBrush(Colors.Green)
                        });
                    }
                }
                // Free space is the limit minus the sum of all company sizes. For a limit of 1000
                // and sizes 250 and 150, that is 600, or 60%. If the sizes add up to more than the
                // limit, both values are negative.
                libre = totallimit - totalstorage;
                decimal libref = Math.Round(((libre * 100) / totallimit),2);
                Grafs.Add(new Graf()
                {
                    Title = string.Format("Libre: {0}%", libref),
                    insidegraf = string.Format("Libre: {0} % ", libref),
                    Amount = libref,
                    TotalStorage = libre.ToString() + " MB",
                    TitleWithMB = string.Format("Libre: {0} %, {1} MB", libref, libre.ToString()),
                    SliceColor = new SolidColorBrush(Colors.LightGray)
                });
            }
        }


    }

}
