/*
 * Declares shared settable state: an observable company collection that raises change
 * notifications, a list of interfaces and a GUIDDSL string.
 */
using QuabeTix.Backup.Core.Constants;
using QuabeTix.Backup.Schema;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace QuabeTix.Backup.Core
{
    public interface IInterface
    {
        ObservableCollection<Company> Companies { get; set; }
        List<InterfaceSchema> interfaces { get; set; }
        String GUIDDSL { get; set; }
    }
}
