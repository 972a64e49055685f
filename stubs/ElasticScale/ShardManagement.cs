// Stand-in for Microsoft.Azure.SqlDatabase.ElasticScale.Client (shard map management), which no
// registry serves. Only what the local storage calls: a list shard map, read from the shard map
// manager database, that finds the shard (server and database) mapped to a key and opens a
// connection to it. The manager database holds the tables
//   __ShardManagement.ShardMapsGlobal(ShardMapId, Name)
//   __ShardManagement.ShardsGlobal(ShardId, ShardMapId, ServerName, DatabaseName)
//   __ShardManagement.ShardMappingsGlobal(MappingId, ShardMapId, ShardId, MinValue, Status)
// where MinValue is the key's bytes (a Guid's ToByteArray) and Status 1 is online, 0 offline.
using System;
using System.Data.SqlClient;

namespace Microsoft.Azure.SqlDatabase.ElasticScale.ShardManagement
{
    public enum ShardMapManagerLoadPolicy { Lazy, Eager }

    public enum MappingStatus { Offline = 0, Online = 1 }

    [Flags]
    public enum ConnectionOptions { None = 0, Validate = 1 }

    public static class ShardMapManagerFactory
    {
        /// <summary>
        /// False when the database cannot be reached or holds no shard map manager.
        /// </summary>
        public static bool TryGetSqlShardMapManager(string connectionString, ShardMapManagerLoadPolicy loadPolicy, out ShardMapManager shardMapManager)
        {
            shardMapManager = null;
            try
            {
                // The load policy is ignored: every lookup here queries the manager database,
                // where the library caches shard maps and mappings.
                var found = ShardMapManager.Query(connectionString, "SELECT COUNT(*) FROM sys.tables t JOIN sys.schemas s ON s.schema_id = t.schema_id WHERE s.name = '__ShardManagement' AND t.name = 'ShardMapsGlobal'");
                if (Convert.ToInt32(found) == 0)
                    return false;
            }
            catch (SqlException)
            {
                return false;
            }
            shardMapManager = new ShardMapManager(connectionString);
            return true;
        }
    }

    public sealed class ShardMapManager
    {
        private readonly string _connectionString;

        internal ShardMapManager(string connectionString)
        {
            _connectionString = connectionString;
        }

        /// <summary>
        /// Null when no shard map has that name.
        /// </summary>
        public ListShardMap<TKey> GetListShardMap<TKey>(string shardMapName)
        {
            // No map of that name gives null here, unlike the library, whose GetListShardMap
            // throws a ShardManagementException.
            var id = Query(_connectionString, "SELECT ShardMapId FROM __ShardManagement.ShardMapsGlobal WHERE Name = @p0", shardMapName);
            return id == null ? null : new ListShardMap<TKey>(_connectionString, (Guid)id, shardMapName);
        }

        internal static object Query(string connectionString, string sql, params object[] parameters)
        {
            using (var connection = new SqlConnection(connectionString))
            using (var command = new SqlCommand(sql, connection))
            {
                for (int i = 0; i < parameters.Length; i++)
                    command.Parameters.AddWithValue("@p" + i, parameters[i]);
                connection.Open();
                using (var reader = command.ExecuteReader())
                {
                    if (!reader.Read())
                        return null;
                    if (reader.FieldCount == 1)
                        return reader.GetValue(0);
                    var row = new object[reader.FieldCount];
                    reader.GetValues(row);
                    return row;
                }
            }
        }
    }

    public class ShardMap
    {
        internal readonly string ManagerConnectionString;
        internal readonly Guid Id;

        internal ShardMap(string managerConnectionString, Guid id, string name)
        {
            ManagerConnectionString = managerConnectionString;
            Id = id;
            Name = name;
        }

        public string Name { get; }

        public ListShardMap<TKey> AsListShardMap<TKey>()
        {
            return this as ListShardMap<TKey> ?? new ListShardMap<TKey>(ManagerConnectionString, Id, Name);
        }

        /// <summary>
        /// Opens a connection to the key's shard. The connection string must name no server and no
        /// database: they come from the shard.
        /// </summary>
        public SqlConnection OpenConnectionForKey<TKey>(TKey key, string connectionString, ConnectionOptions options)
        {
            // With no mapping this throws ArgumentException, where the library throws
            // ShardManagementException. The options are ignored, so Validate does not refuse an
            // offline mapping as the library does.
            if (!AsListShardMap<TKey>().TryGetMappingForKey(key, out var mapping))
                throw new ArgumentException($"No shard is mapped to the key {key} in {Name}.", nameof(key));
            var builder = new SqlConnectionStringBuilder(connectionString);
            if (!string.IsNullOrEmpty(builder.DataSource) || !string.IsNullOrEmpty(builder.InitialCatalog))
                throw new ArgumentException("The connection string must not name a server or a database.", nameof(connectionString));
            builder.DataSource = mapping.Shard.Location.DataSource;
            builder.InitialCatalog = mapping.Shard.Location.Database;
            var connection = new SqlConnection(builder.ConnectionString);
            connection.Open();
            return connection;
        }
    }

    public sealed class ListShardMap<TKey> : ShardMap
    {
        internal ListShardMap(string managerConnectionString, Guid id, string name) : base(managerConnectionString, id, name) { }

        public bool TryGetMappingForKey(TKey key, out PointMapping<TKey> mapping)
        {
            var row = (object[])ShardMapManager.Query(ManagerConnectionString,
                "SELECT s.ServerName, s.DatabaseName, m.Status FROM __ShardManagement.ShardMappingsGlobal m " +
                "JOIN __ShardManagement.ShardsGlobal s ON s.ShardId = m.ShardId WHERE m.ShardMapId = @p0 AND m.MinValue = @p1",
                Id, KeyBytes(key));
            mapping = row == null ? null : new PointMapping<TKey>(key, new Shard(new ShardLocation((string)row[0], (string)row[1])), (MappingStatus)Convert.ToInt32(row[2]));
            return mapping != null;
        }

        private static byte[] KeyBytes(TKey key)
        {
            switch (key)
            {
                case Guid guid: return guid.ToByteArray();
                case int number: return BitConverter.GetBytes(number);
                case long number: return BitConverter.GetBytes(number);
                default: throw new NotSupportedException($"Keys of type {typeof(TKey)} are not supported.");
            }
        }
    }

    public sealed class PointMapping<TKey>
    {
        internal PointMapping(TKey value, Shard shard, MappingStatus status)
        {
            Value = value;
            Shard = shard;
            Status = status;
        }

        public TKey Value { get; }
        public Shard Shard { get; }
        public MappingStatus Status { get; }
    }

    public sealed class Shard
    {
        internal Shard(ShardLocation location)
        {
            Location = location;
        }

        public ShardLocation Location { get; }
    }

    public sealed class ShardLocation
    {
        internal ShardLocation(string dataSource, string database)
        {
            DataSource = dataSource;
            Database = database;
        }

        public string DataSource { get; }
        public string Database { get; }
    }
}
