/*
 * Contract for a view model exposing bindable Company items, a plain list of InterfaceSchema
 * entries and a GUIDDSL string.
 */
using QuabeTix.Backup.Schema;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace QuabeTix.Backup.App.Interface
{
    public interface IInterfaceViewModel
    {
        public ObservableCollection<Company> Companies { get; set; }
        public List<InterfaceSchema> interfaces { get; set; }
        public string GUIDDSL { get; set; }

    }
}
