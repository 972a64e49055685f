/*
 * Declares the asynchronous contract for uploading, listing, downloading and deleting backups and
 * other files, plus user lookups, email alerts, an endpoint call and a compression percentage
 * lookup; every member returns a Task.
 */
using Amazon.S3.Model;
using LanvoDor.Auth.Schema;
using Microsoft.Extensions.Configuration;
using QuabeTix.Backup.Schema;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;


namespace QuabeTix.Backup.Core
{
   public interface IAWSManager
    {
        Task UploadFileAsync(String file, String keyName, String productname, String padding,
            String encryptedpwd, String companyDetails, String ResourceOrigin);

        /// <summary>
        /// multipleFiles defaults to false, so callers that upload a single file can omit it.
        /// </summary>
        Task UploadOtherFileAsync(String keyName, String pathfile, String path, bool multipleFiles = false);      
        Task<List<CloudBackupCompany>> ListBackups(bool Dashboard, String ResourceOrigin);
        Task<List<DataCloud>> ListBackupstotal();
        Task DownloadObject(IEnumerable<CloudBackup> namefile, String downloadPath);
        /// <summary>
        /// aditionalData defaults to null, so a caller may pass only the backups to delete.
        /// </summary>
        Task DeleteObject(IEnumerable<CloudBackup> namefile, IEnumerable<CloudBackupCompany> aditionalData = null);
        Task verifyemail(IToken token);
        Task<List<DataUser>>GetDataUser();
        Task<String> consumingEndpoint(String actionUrl);
        Task<List<StructOtherFiles>> GetDataOtherFiles(Guid IdentityID);
        Task DonwloadOtherFiles(List<MyFiles> namesfiles, string downloadPath);
        Task UploadOtherFileAsyncAll(List<MyFilesScheduler> schedulersset);
        /// <summary>
        /// omitirEventosGuardado defaults to false when the caller omits it.
        /// </summary>
        Task DeleteOtherFiles(List<MyFiles> files, bool omitirEventosGuardado = false);
        Task SendEmailAlerts(String emailDestination, String header, String text, String dataTable, string template);
        Task<decimal> GetCompanyCompressionPercentage(string fileSize, string product);
    }
}
