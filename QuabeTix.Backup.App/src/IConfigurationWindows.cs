/*
 * Contract that lets callers close a configuration window, show or hide its loader with a message,
 * and read or set a refresh flag.
 */
using QuabeTix.Backup.App.Interface;
using QuabeTix.Backup.App.ViewModel;

namespace QuabeTix.Backup.App
{
    public interface IConfigurationWindows
    {
        bool getRefresh { get; }
        void setRefresh(bool rp);
        void Close();
        void LoaderBehaivor(bool showIt, string message, bool refreshModel = true);
    }



}
