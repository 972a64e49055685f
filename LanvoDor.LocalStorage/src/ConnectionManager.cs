/*
 * Resolves SQL Server connection strings and SqlConnection objects for entity types, picking the
 * database from the namespace of the type argument. Types in the subscriptions namespace use the
 * decrypted config connection string. Any other namespace is looked up as an active subscription
 * in the config database, then decrypted and cached in a static dictionary. For types derived from
 * IdentityCatalogEntity or DataEntityBase, the subscription string instead reaches a shard map
 * manager, and a list shard map keyed by the work ID picks server and database. In persistent mode
 * an instance also keeps connections per string until Dispose, and the BeginTransaction overloads
 * require that mode.
 */
using Microsoft.Azure.SqlDatabase.ElasticScale.ShardManagement;
using Microsoft.EntityFrameworkCore;
using LanvoDor.Common.Base.Schema;
using LanvoDor.Common.Config;
using LanvoDor.Storage.Schema;
using System;
using System.Collections.Concurrent;
using System.Data.SqlClient;
using System.Reflection;
using System.Transactions;
using LanvoDor.LocalStorage.Manager;
using LanvoDor.LocalStorage.ManageException;
using LanvoDor.Common.ManageException;
using System.Linq;
using LanvoDor.Storage.Schema.Subscriptions;
using System.Collections.Generic;
using System.Diagnostics;

namespace LanvoDor.LocalStorage
{
    /// <summary>
    /// All static caches are shared by every instance and thread, while the connection pool belongs
    /// to one instance and exists only when it is built with persistentMode true.
    /// </summary>
    public class ConnectionManager : IDisposable
    {
        /// <summary>
        /// Subscriptions keyed by schema name, filled lazily on first lookup; no shown member
        /// removes entries, so a changed subscription is only seen after a restart.
        /// </summary>
        private static ConcurrentDictionary<string, Subscription> _connections = new ConcurrentDictionary<string, Subscription>();
        private static string _configConnection;
        /// <summary>
        /// When GetSchemaName returns exactly this value, GetPlataformConnection uses the config
        /// connection string, so the subscription tables are read from the config database.
        /// </summary>
        private const string cofigStorageSuscription = "LanvoDor.Storage.Schema.Subscriptions";
        private const string CacheCatalog = "Subscription";
        /// <summary>
        /// Used twice: as the navigation name passed to Include, and as the substring that makes
        /// GetSchemaName return the bare type name.
        /// </summary>
        private const string CacheCatalogProvider = "Provider";
        private const string CONNECTION_STRING = "ConnectionString";
        private const string SP_COMMANDTEXT = "SPGetConnectionStringAPP";
        private const string PARAMETER_OWNER = "OwnerId";
        private const string PARAMETER_FULLTYPE = "FullType";

        /// <summary>
        /// List shard maps keyed by schema name, each built from the first connection string seen
        /// for that schema and reused for every later work ID.
        /// </summary>
        private static ConcurrentDictionary<string, ListShardMap<Guid>> lstShardMaps = new ConcurrentDictionary<string, ListShardMap<Guid>>();
        static ConnectionManager()
        {
            // Runs once before first use; if the setting is missing or decryption throws, the type
            // initializer fails and each later use of the class throws
            // TypeInitializationException.
            _configConnection = SecurityStorageUtils.Decrypt(ConfigManager.GetValue("ConfigConnectionString"));
            connectionsTrings = new ConcurrentDictionary<string, string>();
        }

        private static ConcurrentDictionary<string, string> connectionsTrings
        {
            get; set;
        }

        /// <summary>
        /// Null unless persistent, keyed by the full connection string, so non-sharded types whose
        /// schemas resolve to the same string share one connection.
        /// </summary>
        private ConcurrentDictionary<string, SqlConnection> ConnectionsApps = null;
        private bool PERSISTENT_ENABLED = false;
        public ConnectionManager(bool persistentMode = false)
        {
            PERSISTENT_ENABLED = persistentMode;
            if (PERSISTENT_ENABLED)
            {
                ConnectionsApps = new ConcurrentDictionary<string, SqlConnection>();
            }
        }
        /// <summary>
        /// For example, a type in LanvoDor.Storage.Schema.Subscriptions gets the config string,
        /// while a type in LanvoDor.Storage.Schema.Sales gets the decrypted string of the active
        /// subscription named "LanvoDor.Storage.Schema.Sales".
        /// </summary>
        public string GetPlataformConnection<T>()
        {
            string connectionString = String.Empty;
            Subscription subscription = new Subscription();
            string schemaName = GetSchemaName<T>();
            if (schemaName == cofigStorageSuscription)
            {
                connectionString = _configConnection;
            }
            else
            {
                //Storage to subscription
                subscription = GetPlataformSubscription(schemaName);
                connectionString = subscription.ConnectionString;
            }
            return connectionString;
        }

        /// <summary>
        /// Two threads that miss at once both query the database; TryAdd keeps whichever entry
        /// lands first, and each caller returns the object it loaded.
        /// </summary>
        private Subscription GetPlataformSubscription(string nameSubscription)
        {
            if (_connections.ContainsKey(nameSubscription))
            {
                return _connections[nameSubscription];
            }
            else
            {
                Subscription subscription = GetPlatformSubscriptionDB(nameSubscription);
                _connections.TryAdd(nameSubscription, subscription);
                return subscription;
            }
        }

        /// <summary>
        /// Filters on Name and Active, eager-loads Provider, and takes the first row when several
        /// match; an empty result goes to ManagerException.Throw with the current method.
        /// </summary>
        private Subscription GetPlatformSubscriptionDB(string nameSubscription)
        {
            List<Subscription> lstSubscriptions;
            using (SubscriptionMappingContext subdctx = new SubscriptionMappingContext(_configConnection))
            {
                lstSubscriptions = subdctx.Subscription.Include(CacheCatalogProvider).Where(p => p.Name == nameSubscription && p.Active == true).ToList();
                if (lstSubscriptions == null || lstSubscriptions.Count == 0)
                    ManagerException.Throw<BaseException>(MethodBase.GetCurrentMethod(), "Error al obtener las entidades");
            }
            Subscription s = lstSubscriptions.First();

            // The entity is decrypted in place before caching, so every cached Subscription
            // already holds a plaintext string and callers never decrypt again.
            s.ConnectionString = SecurityStorageUtils.Decrypt(s.ConnectionString);
            _connections.TryAdd(nameSubscription, s);

            return lstSubscriptions.First();
        }

        /// <summary>
        /// Example: "LanvoDor.Storage.Schema.Sales.Order" has its last dot before "Order", so the
        /// result is "LanvoDor.Storage.Schema.Sales"; "X.Y.ProviderConfig" contains "Provider", so
        /// the result is "ProviderConfig". A full name with no dot gives -1 from LastIndexOf, and
        /// Substring(0, -1) throws.
        /// </summary>
        internal static string GetSchemaName<T>()
        {
            string result = string.Empty;
            string eFullName = typeof(T).FullName;
            if (eFullName.Contains(CacheCatalogProvider))
            {
                result = eFullName.Substring(eFullName.LastIndexOf(".") + 1, eFullName.Length - eFullName.LastIndexOf(".") - 1);
            }
            else
            {
                result = eFullName.Substring(0, eFullName.LastIndexOf("."));
            }
            return result;
        }

        private bool IsAppObject<T>()
        {
            return IsAppObject(typeof(T));
        }

        /// <summary>
        /// IsSubclassOf is false for the type itself, so only types derived from
        /// IdentityCatalogEntity or DataEntityBase count, not those base types.
        /// </summary>
        private bool IsAppObject(Type T)
        {
            return T.IsSubclassOf(typeof(IdentityCatalogEntity)) || T.IsSubclassOf(typeof(DataEntityBase));
        }

        /// <summary>
        /// Metodo que permite obtener la conexion al a base de dato del cliente,dependiendo de la subscripcion del cliente
        /// </summary>
        /// <param name="identityWorkID"></param>
        /// <returns></returns>
        public SqlConnection GetConnection<T>(Guid identityWorkID)
        {
            SqlConnection cnxn = null;
            string cString = null;
            string schemaName = GetSchemaName<T>();
            // The cache key is the work ID, the schema name and the persistence mode, for example
            // "3f2a…c1" + "LanvoDor.Storage.Schema.Sales" + "True". A hit returns a new, unopened
            // SqlConnection built from the cached string, and it skips the persistent pool.
            if (!connectionsTrings.TryGetValue($"{identityWorkID}{schemaName}{PERSISTENT_ENABLED}", out cString))
            {
                // Only the final string is cached, so for sharded types the shard lookup runs once
                // per work ID and schema, and a later remap of that key is not seen in this
                // process.
                string connectionString = this.GetPlataformConnection<T>();
                (cnxn, cString) = GetConnection<T>(connectionString, identityWorkID);
                connectionsTrings.TryAdd($"{identityWorkID}{schemaName}{PERSISTENT_ENABLED}", cString);
            }
            else
            {
                cnxn = new System.Data.SqlClient.SqlConnection(cString);

            }
            return cnxn;
        }

        /// <summary>
        /// Without persistence the connection would be a fresh object reachable only through the
        /// returned transaction's Connection property, so the mode is checked first.
        /// </summary>
        public SqlTransaction BeginTransaction<T>(Guid identityWorkID)
        {
            if (!PERSISTENT_ENABLED)
                throw new NotSupportedException("I need to enable persistence for transactionality");
            SqlConnection cnxn = this.GetConnection<T>(identityWorkID);
            // A reused persistent connection is already open; a new one is opened here.
            if (cnxn.State != System.Data.ConnectionState.Open) cnxn.Open();
            return cnxn.BeginTransaction();
        }

        public SqlTransaction BeginTransaction<T>(Guid identityWorkID, string transactionName)
        {
            if (!PERSISTENT_ENABLED)
                throw new NotSupportedException("I need to enable persistence for transactionality");
            SqlConnection cnxn = this.GetConnection<T>(identityWorkID);
            if (cnxn.State != System.Data.ConnectionState.Open) cnxn.Open();
            return cnxn.BeginTransaction(transactionName);
        }

        /// <summary>
        /// Same flow as the first overload, passing both isolation level and name to
        /// SqlConnection.BeginTransaction.
        /// </summary>
        public SqlTransaction BeginTransaction<T>(Guid identityWorkID, System.Data.IsolationLevel iso, string transactionName)
        {
            if (!PERSISTENT_ENABLED)
                throw new NotSupportedException("I need to enable persistence for transactionality");
            SqlConnection cnxn = this.GetConnection<T>(identityWorkID);
            if (cnxn.State != System.Data.ConnectionState.Open) cnxn.Open();
            return cnxn.BeginTransaction(iso, transactionName);

        }

        public SqlTransaction BeginTransaction<T>(Guid identityWorkID, System.Data.IsolationLevel iso)
        {
            if (!PERSISTENT_ENABLED)
                throw new NotSupportedException("I need to enable persistence for transactionality");
            SqlConnection cnxn = this.GetConnection<T>(identityWorkID);
            if (cnxn.State != System.Data.ConnectionState.Open) cnxn.Open();
            return cnxn.BeginTransaction(iso);
        }



        /// <summary>
        /// Returns the connection together with the string actually used, which GetConnection
        /// caches, so sharded types cache the shard-specific string rather than the manager string.
        /// </summary>
        private (SqlConnection, string) GetConnection<T>(string connectionString, Guid identityWorkID)
        {
            // In persistent mode the "Enlist=false;" fragment is stripped, so connections can
            // enlist in an ambient transaction. The cached string keeps the stripped form, so the
            // cache key includes the mode.
            if (PERSISTENT_ENABLED)
                connectionString = connectionString.Replace("Enlist=false;", string.Empty);
            // Sharded types always get a new connection and never enter the per-instance pool.
            if (IsAppObject<T>())
                return GetElasticConnection<T>(connectionString, identityWorkID);
            else
            {
                if (PERSISTENT_ENABLED)
                {
                    string key = connectionString;
                    // Only an open pooled connection is reused; a closed or broken one is replaced
                    // below by a new, unopened connection under the same key.
                    SqlConnection connection = GetConnectionRecicler(key);
                    if (connection != null)
                        return (connection, connectionString);
                    else
                    {
                        connection = new SqlConnection(connectionString);
                        ConnectionsApps.AddOrUpdate(key, connection, (k, v) => connection);
                        return (connection, connectionString);
                    }
                }
                else
                    return (new SqlConnection(connectionString), connectionString);
            }
        }

        /// <summary>
        /// Trace: the platform string reaches the shard map manager database, the schema name
        /// selects the list shard map, the work ID selects a point mapping, and the manager string
        /// is copied with the mapping's server and database. Credentials and other options are
        /// kept. A missing mapping throws with 410 and an offline mapping with 415.
        /// </summary>
        private (SqlConnection, string) GetElasticConnection<T>(string connectionString, Guid identityWorkID)
        {
            string schemaName = GetSchemaName<T>();

            // The Suppress scope keeps the shard map manager queries out of any ambient
            // transaction the caller has open.
            using (new TransactionScope(TransactionScopeOption.Suppress))
            {
                // GetOrAdd may run the factory more than once under contention but stores one
                // result; if the factory throws, nothing is stored and the next call retries.
                ListShardMap<Guid> mapA = lstShardMaps.GetOrAdd(schemaName, a => GetShardMap<Guid>(connectionString, a));
                PointMapping<Guid> mapping;
                if (!mapA.AsListShardMap<Guid>().TryGetMappingForKey(identityWorkID, out mapping))
                    throw new LocalStorageException("NotRegister", "No se ha registrado la base de datos", 410);
                if (mapping.Status == MappingStatus.Offline)
                    throw new LocalStorageException("NotRegister", "Se ha desactivado la base de datos, favor de contactar con Carlos Mendoza.", 415);
                SqlConnectionStringBuilder sqlCstr = new SqlConnectionStringBuilder(connectionString);
                sqlCstr.DataSource = mapping.Shard.Location.DataSource;
                sqlCstr.InitialCatalog = mapping.Shard.Location.Database;
                return (new SqlConnection(sqlCstr.ToString()), sqlCstr.ToString());
            }
        }

        /// <summary>
        /// Returns null when the key is absent, the stored connection is not Open, or reading its
        /// State throws.
        /// </summary>
        private SqlConnection GetConnectionRecicler(string key)
        {
            SqlConnection connection = null;
            if (ConnectionsApps.ContainsKey(key))
            {
                ConnectionsApps.TryGetValue(key, out connection);
                if (connection != null)
                {
                    try
                    {
                        if (connection.State != System.Data.ConnectionState.Open)
                            connection = null;
                    }
                    catch
                    {
                        connection = null;
                    }
                }
            }
            return connection;
        }

        /// <summary>
        /// Loads the manager and then the list map named after the schema; a null map throws with
        /// code 414.
        /// </summary>
        private static ListShardMap<T> GetShardMap<T>(string shardManagerConnString, string MapName)
        {
            ListShardMap<T> sMap = GetShardManager(shardManagerConnString).GetListShardMap<T>(MapName);
            if (sMap == null)
                throw new LocalStorageException("SharpMapNotFound", "ShardMap not found", 414);
            return sMap;
        }

        private static ShardMapManager GetShardManager(string shardManagerConnString)
        {
            ShardMapManager shardMapManager;
            // The Lazy policy defers loading shard maps until one is requested;
            // TryGetSqlShardMapManager returns false when the database holds no shard map manager,
            // and that becomes a 414 error.
            if (!ShardMapManagerFactory.TryGetSqlShardMapManager(shardManagerConnString, ShardMapManagerLoadPolicy.Lazy, out shardMapManager))
                throw new LocalStorageException("RepositoryManagerNotFound", "Repository Manager not found", 414);
            return shardMapManager;
        }

        /// <summary>
        /// OpenConnectionForKey requires a string without DataSource and InitialCatalog and fills
        /// the location from the mapping, so both are cleared first. It returns an opened
        /// connection with the stripped string. On failure the message is traced, the connection is
        /// disposed, and the exception key is built as map name, "$", key.
        /// </summary>
        private static (SqlConnection, string) OpenDDRConnection<T>(ShardMap shardMap, T shardingKey, string connectionStr)
        {
            SqlConnection sqlConn = null;
            try
            {
                SqlConnectionStringBuilder sqlCstr = new SqlConnectionStringBuilder(connectionStr);
                sqlCstr.DataSource = string.Empty;
                sqlCstr.InitialCatalog = string.Empty;
                sqlConn = shardMap.OpenConnectionForKey<T>(shardingKey, sqlCstr.ConnectionString, ConnectionOptions.None);
                return (sqlConn, sqlCstr.ConnectionString);
            }
            catch (Exception e)
            {
                Trace.TraceError(e.Message);
                sqlConn?.Dispose();
                throw new LocalStorageException($"{shardMap.Name}${shardingKey}", "No se ha podido establecer la conexión con su repositorio. Por favor de contactar con soporte.");
            }
        }

        /// <summary>
        /// Only pooled persistent connections are closed and disposed here; connections handed out
        /// in non-persistent mode or for sharded types stay with the caller. Static caches are not
        /// touched.
        /// </summary>
        public void Dispose()
        {
            if (ConnectionsApps != null)
            {
                foreach (var conn in ConnectionsApps)
                {
                    if (conn.Value != null)
                    {
                        try
                        {
                            if (conn.Value.State == System.Data.ConnectionState.Open)
                                conn.Value.Close();
                            conn.Value.Dispose();
                        }
                        catch { }
                    }
                }
                ConnectionsApps.Clear();
            }
        }
    }
}
