/*
 * Holds the companies, the available interfaces, the selected interface and a GUID text value for
 * binding.
 */
using QuabeTix.Backup.App.Interface;
using QuabeTix.Backup.Schema;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace QuabeTix.Backup.App.ViewModel
{
    public class InterfaceViewModel : IInterfaceViewModel
    {
        #region Properties
        public ObservableCollection<Company> Companies { get; set; }

        public List<InterfaceSchema> interfaces { get; set; }
        public InterfaceSchema _interface { get; set; }
        public string GUIDDSL { get; set; }
        #endregion
    }
}
