/*
 * Shows company details from the given view model and removes each tab whose detail list is empty,
 * so only product kinds that have entries stay visible.
 */
using System.Windows;
using QuabeTix.Backup.App.Interface;

namespace QuabeTix.Backup.App.View
{
    /// <summary>
    /// Lógica de interacción para CompaniesDetails.xaml
    /// </summary>
    public partial class CompaniesDetails : Window
    {
        public CompaniesDetails(ICompaniesDetailsViewModel model)
        {
            InitializeComponent();

            DataContext = model;

            // Count is read on every list right away, so the view model must supply all six lists
            // non-null when the window is built.
            if(model.ContaCompanyDetailList.Count == 0)
                tabControl.Items.Remove(TabItemConta);
            if (model.NominaCompanyDetailList.Count == 0)
                tabControl.Items.Remove(TabItemNominas);
            if (model.PremiumCompanyDetailList.Count == 0)
                tabControl.Items.Remove(TabItemPremium);
            if (model.FacturaCompanyDetailList.Count == 0)
                tabControl.Items.Remove(TabItemFactura);
            if (model.AdminPAQCompanyDetailList.Count == 0)
                tabControl.Items.Remove(TabItemAdminPAQ);
            if (model.BDGeneralesDetailList.Count == 0)
                tabControl.Items.Remove(TabItemDBGeneral);

        }
    }
}
