/*
 * Declares database access for backups: listing a product's companies, filling company lists with
 * details, Guids and sizes, and running a backup script. Credentials are passed on every server
 * call instead of being held by the interface.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using QuabeTix.Backup.Schema;

namespace QuabeTix.Backup.Core.Utils
{
    public interface ISQLUtil
    {
        string Prefix { get; }

        string ProductName { get; }

        string GetDataBaseName(Company company);

        Task< List<Company> > GetEmpresasAsync(Guid productID, string server, string instancia, string user, string password);

        /// <summary>
        /// The detail, Guid and size methods each take and return a List&lt;Company&gt;, so a list
        /// from GetEmpresasAsync can be passed through them in turn.
        /// </summary>
        Task<List<Company>> GetCompaniesDetailsAsync(List<Company> companies, string server, string instancia, string user, string password, string productName);

        /// <summary>
        /// Every input is a string, including the date-time and database version, so callers format
        /// these values before the call.
        /// </summary>
        Task ExecuteBackupScriptAsync(string databaseName, string alias, string productName, string dateTime, string server, string instancia, string user, string password, string companyName, string ModulosIntegrados, string VersionBDD, string baseDirectory, string ResourceOrigin);

        Task<List<Company>> GetCompaniesGuidsAsync(List<Company> companies, string server, string instancia, string user, string password);

        Task<List<Company>> GetCompaniesSizeAsync(List<Company> companies, string server, string instancia, string user, string password);

    }
}
