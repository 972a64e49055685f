/*
 * Contract for the main window view model, which carries login, registration and activation
 * fields, pane header and footer text, and the control shown as navigation content. It also holds
 * observable collections of products, schedule dates, executions and Bitacora records. Its async
 * members refresh those collections and fetch products, DBGeneral lists, schedules and the global
 * configuration. GetDBGeneral takes a List<Product>, the same type GetProductsDatabaseCache
 * returns.
 */
using QuabeTix.Backup.App.Interface;
using QuabeTix.Backup.Core.Constants;
using QuabeTix.Backup.Schema;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace QuabeTix.Backup.App
{
    public interface IMainWindowViewModel : IBaseViewModel
    {
        bool Notify { get; set; }
        string User { get; set; }
        string Password { get; set; }
        String PaneFooterContent { get; set; }
        bool IsLoadingCredentials { get; set; }
        string register { get; set; }

        string recovery { get; set; }
        string ActivateCode { get; set; }
        string ComputerName { get; set;}
        String Username { get; set; }

        string UserAction { get; set; }
        string CloseAction { get; set; }
        String PaneHeaderContent { get; set; }
        /// <summary>
        /// Navigation content is a WPF UserControl instance, which ties implementers to WPF.
        /// </summary>
        UserControl ContentNavigation { get; set; }
        bool IsProductGridEnabled { get; set; }

        ObservableCollection<Product> Products { get; set; }
        ObservableCollection<SchedulerDate> SchedulerDates { get; set; }
        ObservableCollection<SchedulerExecute> SchedulerExecutes { get; set; }

        ObservableCollection<BitacoraScheduler> BitacoraSchedulers { get; set; }
        ObservableCollection<BitacoraSchedulerOtherFiles> BitacoraSchedulerOtherFiles { get; set; }

        /// <summary>
        /// A List rather than an ObservableCollection, so adding or removing items raises no
        /// collection change notification; dbgeneralesdescrp is the observable one.
        /// </summary>
        List<DBGeneral> dbgenerales { get; set; }
        ObservableCollection<DBGeneralDescription> dbgeneralesdescrp { get; set; }
        string Alias { get; set; }
        string Datescheduler { get; set; }
        /// <summary>
        /// Alias, Datescheduler and GUID share names and types with the same members of
        /// ISchedulerViewModel.
        /// </summary>
        Guid GUID { get; set; }

    Task Refresh();
        Task RefreshBitacoraSchedulers();
        Task RefreshBitacoraSchedulersOtherFiles();
        Task<Product> GetProduct(IProductContants product);
        Task<List<Product>> GetProductsDatabaseCache();
        Task<List<DBGeneral>> GetDBGeneral(List<Product> products);
        Task<Product> GetProductADD();
        Task SetSchedules();
        Task<List<SchedulerDate>> Getscheduler();
        Task<GlobalConfiguration> GetGlobalConfigurations();
        bool logout { get; set; }

    }
}
