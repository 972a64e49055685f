using System.Collections.Generic;
using System.Threading.Tasks;

namespace QuabeTix.Backup.Core.Utils
{
    public partial class SQLUtil
    {
        public partial class Facturacion
        {
            /// <summary>
            /// The companies are dBase folders with no SQL database: their details are read per
            /// company folder by GetCompanyDetailsAsync, so the list is returned unchanged.
            /// </summary>
            public async Task<List<Schema.Company>> GetCompaniesDetailsAsync(List<Schema.Company> companies, string server, string instancia, string user, string password, string productName)
            {
                return companies;
            }

            /// <summary>
            /// RFC and alias come from each company's MGW10000 file when GetEmpresasAsync lists
            /// them, and the dBase files keep no GUID, so the list is returned unchanged.
            /// </summary>
            public async Task<List<Schema.Company>> GetCompaniesGuidsAsync(List<Schema.Company> companies, string server, string instancia, string user, string password)
            {
                return companies;
            }
        }

        public partial class AdminPAQ
        {
            /// <summary>
            /// As for Facturacion: details are read per company folder by GetCompanyDetailsAsync.
            /// </summary>
            public async Task<List<Schema.Company>> GetCompaniesDetailsAsync(List<Schema.Company> companies, string server, string instancia, string user, string password, string productName)
            {
                return companies;
            }

            /// <summary>
            /// As for Facturacion: RFC and alias are read with the company list; no GUID is kept.
            /// </summary>
            public async Task<List<Schema.Company>> GetCompaniesGuidsAsync(List<Schema.Company> companies, string server, string instancia, string user, string password)
            {
                return companies;
            }
        }
    }
}
