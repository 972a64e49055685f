/*
 * Binds the base mapping context to the assembly that defines BaseMetadata, where type names given
 * to the constructors are looked up, and exposes the metadata and status tables as entity sets.
 */
using LanvoDor.Common.Base.Schema;
using LanvoDor.Common.Library.Public.Factory;
using LanvoDor.Storage.Base.Entities;
using LanvoDor.Storage.Schema.Metadata;
using Microsoft.EntityFrameworkCore;
using System.Data.Common;
using System.Reflection;

namespace LanvoDor.Storage.SQLProvider.Mappings
{
    public class BaseMetadataMappingContext : BaseMappingContext, IStorageEntity, IPluggin
    {
        /// <summary>
        /// Static and resolved once, so every constructor passes the same assembly to the base
        /// class.
        /// </summary>
        private static Assembly assembly = Assembly.GetAssembly(typeof(BaseMetadata));

        /// <summary>
        /// The type name must exist in that assembly, or the base constructor raises an
        /// ObjectException through ManagerException.
        /// </summary>
        public BaseMetadataMappingContext(DbConnection connection, string type) : base(connection, assembly, type)
        {
        }

        public BaseMetadataMappingContext(string connectionString, string type) : base(connectionString, assembly, type)
        {
        }

        public BaseMetadataMappingContext(DbConnection connection) : base(connection, assembly)
        {
        }

        public BaseMetadataMappingContext(string connectionString) : base(connectionString, assembly)
        {
        }

        /// <summary>
        /// The literal is passed on and stored as the base connection string exactly as written.
        /// </summary>
        public BaseMetadataMappingContext() : base("RepositoryConnectionString", assembly)
        {
        }

        /// <summary>
        /// Mapping to colum's objects table
        /// </summary>
        public DbSet<BaseMetadata> BaseMetadata { get; set; }

        /// <summary>
        /// Mapping to status object
        /// </summary>
        public DbSet<Status> Status { get; set; }

        #region IPluggin

        public string PluginID
        {
            get
            {
                return "AE794375-4082-431E-972A-13F3F134E356";
            }
        }

        #endregion
    }
}
