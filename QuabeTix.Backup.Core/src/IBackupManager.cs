/*
 * Declares the backup operations for product companies, interface companies, components and
 * general databases, along with email alerts. Several methods return named tuples that carry the
 * file name, size and encrypted password. Every member except GetInterfacesCompanyData returns a
 * Task.
 */
using QuabeTix.Backup.Core.Utils;
using QuabeTix.Backup.Schema;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QuabeTix.Backup.Core
{
    public interface IBackupManager
    {
        Task BackupInterfacesAsync(List<InterfaceSchema> interfaces, List<SchedulerDate> schedulerDates);

        Task<(string result,string Namefile,string sizeFile,string encryptedpwd, string compressImportXML)> BackupProductCompanyV2(ISQLUtil sqlUtil, Product product, Company company, string dateTime, string RFC, string ResourceOrigin);
        Task SendEmailAlerts(string emailDestination, string header, string text, string dataTable);

        Task SendEmailTest(string emailDestination);
        Task<(string, string)> BackupComponentsV2(Product product, Company company, string applicationName, string dateTime, string dbName,string ResourceOrigin);
        Task<(string  resultId, string Namefile, string sizeFile, string encryptedpwd)>SetToaFileAsync(Product product, string databaseName, string dateTime, string productName, string alias, string RFC, string ResourceOrigin);
        Task<(string resultId, string Namefile, string sizeFile, string encryptedpwd)> SetToaFileFEAsync(Product product, string databaseName, string dateTime, string productName, string alias, string RFC, string ResourceOrigin);
        Task<(string result, string Namefile)> ExecuteBackupScriptAsyncDBGeneral(string v, string name1, string dateTimes, string server, string instance, string user, string password, string name2, string resourceOrigin);
        Task Backupdatabasegenerals(List<SchedulerDate> dbgenerales, List<Product> prods, Product configadd);
        /// <summary>
        /// The only synchronous member: it selects one SchedulerDate from the list passed in for
        /// the given interface company.
        /// </summary>
        SchedulerDate GetInterfacesCompanyData(List<SchedulerDate> schedulers, InterfaceSchema interfaceCompany);
        /// <summary>
        /// omitsInvalidRecords defaults to false when the caller omits it.
        /// </summary>
        Task<CompanyDetails> GetInterfacesDetails(InterfaceSchema interfaceCompany,bool omitsInvalidRecords = false);
        Task<((string Namefile, string encryptedpwd, string compressImportXML, string sizeFile), int FilesCount, decimal originalSize, string hash_Origin, string hash, List<string> encryptFiles)> GenerateInterfaceBackups(
            InterfaceSchema interfaceCompany,string ResourceOrigin, string dateTime);

        /// <summary>
        /// zippedResult has the same four-field tuple shape that GenerateInterfaceBackups returns
        /// first, so that result can be passed straight into this method.
        /// </summary>
        Task<(string BackupType, string EncryptedPwd, string KeyName)> EncryptInterfaceBackups(InterfaceSchema interfaceCompany, 
            (string Namefile, string encryptedpwd, string compressImportXML, string sizeFile) zippedResult, string ResourceOrigin, string dateTime, string RFC);
        Task BackupV2InterfacesAsync(List<InterfaceSchema> interfaces, List<SchedulerDate> schedulers);
    }
}
