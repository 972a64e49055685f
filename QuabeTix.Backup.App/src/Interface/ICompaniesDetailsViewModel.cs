/*
 * Contract for a view model holding six observable collections of company detail records, one per
 * element type: ContaCompanyDetail, PremiumCompanyDetail, NominaCompanyDetail,
 * FacturaCompanyDetail, AdminPAQCompanyDetail and BDGeneralesDetail.
 */
using QuabeTix.Backup.Schema;
using System.Collections.ObjectModel;

namespace QuabeTix.Backup.App.Interface
{
    public interface ICompaniesDetailsViewModel
    {
        public ObservableCollection<ContaCompanyDetail> ContaCompanyDetailList { get; set; }
        public ObservableCollection<PremiumCompanyDetail> PremiumCompanyDetailList { get; set; }
        public ObservableCollection<NominaCompanyDetail> NominaCompanyDetailList { get; set; }
        public ObservableCollection<FacturaCompanyDetail> FacturaCompanyDetailList { get; set; }
        public ObservableCollection<AdminPAQCompanyDetail> AdminPAQCompanyDetailList { get; set; }
        public ObservableCollection<BDGeneralesDetail> BDGeneralesDetailList { get; set; }

    }
}
