/*
 * Holds one detail collection per company product type for binding. It does not derive from
 * BaseViewModel, so replacing a collection raises no change notification.
 */
using QuabeTix.Backup.App.Interface;
using QuabeTix.Backup.Core.Utils;
using QuabeTix.Backup.Schema;
using System.Collections.ObjectModel;

namespace QuabeTix.Backup.App.ViewModel
{
    public class CompaniesDetailsViewModel : ICompaniesDetailsViewModel
    {
        #region Properties
        public ObservableCollection<ContaCompanyDetail> ContaCompanyDetailList { get; set; }
        public ObservableCollection<PremiumCompanyDetail> PremiumCompanyDetailList { get; set; }
        public ObservableCollection<NominaCompanyDetail> NominaCompanyDetailList { get; set; }
        public ObservableCollection<FacturaCompanyDetail> FacturaCompanyDetailList { get; set; }
        public ObservableCollection<AdminPAQCompanyDetail> AdminPAQCompanyDetailList { get; set; }
        public ObservableCollection<BDGeneralesDetail> BDGeneralesDetailList { get; set; }
        

        #endregion
    }
}
