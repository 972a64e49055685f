/*
 * Window that shows interface details: the first constructor loads the XAML and sets the interface
 * view model as DataContext, while the second constructor only stores the scheduler view model and
 * leaves the DataContext unset.
 */
using QuabeTix.Backup.App.Interface;
using System.Windows;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using System.Windows.Controls;
using QuabeTix.Backup.Schema;
using Newtonsoft.Json;

namespace QuabeTix.Backup.App
{
    /// <summary>
    /// Interaction logic for InterfaceDetails.xaml
    /// </summary>
    public partial class InterfaceDetails : Window
    {

        IInterfaceViewModel _interfaceViewModel;
        /// <summary>
        /// Set only by the second constructor; the first leaves it null.
        /// </summary>
        ISchedulerViewModel _schedulerViewModel;

        public InterfaceDetails(IInterfaceViewModel interfaceViewModel)
        {
            InitializeComponent();
            _interfaceViewModel = interfaceViewModel;
            this.DataContext = _interfaceViewModel;
        }

        public InterfaceDetails(ISchedulerViewModel schedulerViewModel)
        {
            _schedulerViewModel = schedulerViewModel;
        }
    }
}
