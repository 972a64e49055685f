/*
 * Contract for a view model describing one BitacoraScheduler record by ID, Alias, GUIDDSL, and
 * File and Date as strings, plus the whole collection.
 */
using QuabeTix.Backup.Schema;
using System;
using System.Collections.ObjectModel;

namespace QuabeTix.Backup.App.Interface
{
    public interface IBitacoraSchedulerViewModel
    {
        int ID { get; set; }
        string Alias { get; set; }
        string GUIDDSL { get; set; }
        String File { get; set; }
        String Date { get; set; }

        ObservableCollection<BitacoraScheduler> bitacoraSchedulers { get; set; }

    }

}
