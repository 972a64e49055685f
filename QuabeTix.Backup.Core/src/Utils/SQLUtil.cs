/*
 * Backs up SQL Server and dBase company data for several accounting products and gathers counts,
 * sizes and recent-document details about them. SQLUtil holds the shared helpers: it builds
 * connection strings, runs BACKUP DATABASE statements, reads the server version and fills
 * DBGeneral summaries. CreateInstance maps a product identifier to one of six nested ISQLUtil
 * classes. In each class, GetEmpresasAsync builds Company objects that carry connection details,
 * and the other per-company methods fill fields on those same objects in place and return the
 * list. GetCompaniesSizeAsync relies on GUIDDSL, which GetCompaniesGuidsAsync (or, for Nominas,
 * GetEmpresasAsync) sets, so the GUIDs must be loaded before sizes. Facturacion and AdminPAQ read
 * copied .DBF files instead of SQL Server and back up through BackupFE.exe, whose result arrives
 * through a static flag.
 */
using Bd = QuabeTix.Backup.Schema;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Runtime.InteropServices;
using System.Text;
using Newtonsoft.Json;
using System.Data.OleDb;
using DbfDataReader;

namespace QuabeTix.Backup.Core.Utils
{
    public partial class SQLUtil
    {
        /// <summary>
        /// Builds a SQL Server login string. When instancia is null the Server part is just the
        /// server; otherwise it is server\instancia, so server PC01 and instancia SQLEXPRESS give
        /// Server=PC01\SQLEXPRESS. Spaces in the database name become underscores, so 'Mi Empresa'
        /// is opened as Initial Catalog 'Mi_Empresa'. Connection Timeout is 100 seconds. Persist
        /// Security Info=False keeps the password out of the connection's ConnectionString once the
        /// connection is open.
        /// </summary>
        internal static string GetStringConnection(string server, string instancia, string user, string password, string database)
        {
            string connectionString = string.Empty;
            try
            {
                if (instancia != null)
                {
                    connectionString = ($"Server={server}\\{instancia};Initial Catalog={database.Replace(" ", "_")};Persist Security Info=False;User ID={user};" +
                    $"Password={password};Connection Timeout=100;");
                }
                else
                {
                    connectionString = ($"Server={server};Initial Catalog={database.Replace(" ", "_")};Persist Security Info=False;User ID={user};" +
                   $"Password={password};Connection Timeout=100;");
                }
            }
            catch (Exception ex)
            {
                // A null database makes Replace throw NullReferenceException. The exception is
                // sent to telemetry and rethrown, so callers never receive a half-built string.
                Telemetry.TrackException(ex);
                throw ex;
            }
            return connectionString;
        }

        /// <summary>
        /// Doubles every single quote so the value can sit inside a '...' T-SQL literal; for
        /// example, O'Neil becomes O''Neil. A null value passes through as null, and the string
        /// concatenations that use this result then treat it as empty.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Doubles every closing bracket so the value can sit inside [...]; for example, Ventas]X
        /// becomes Ventas]]X, which SQL Server reads back as Ventas]X. Opening brackets need no
        /// escaping, and null stays null.
        /// </summary>
        private static string EscapeSqlIdentifier(string value)
        {
            return value?.Replace("]", "]]");
        }

        /// <summary>
        /// Connects to the given database and returns SERVERPROPERTY('ProductVersion') as text. If
        /// no row comes back, the result stays empty. A dependency record with the timing, the
        /// outcome and the version is sent from finally on both success and failure. Errors are
        /// also written to the tracking log and then rethrown.
        /// </summary>
        public async Task<string> GetSQLVersion(string server, string instancia, string user, string password, string databaseName)
        {
            bool success = false;
            DateTime startTime = DateTime.UtcNow;
            var timer = System.Diagnostics.Stopwatch.StartNew();
            string result = string.Empty;
            try
            {
                string strConn = GetStringConnection(server, instancia, user, password, databaseName);
                using (SqlConnection sqlConnection = new SqlConnection(strConn))
                {
                    await sqlConnection.OpenAsync();
                    using (SqlCommand cmd = new SqlCommand("SELECT CAST(SERVERPROPERTY('ProductVersion') as nvarchar(128))", sqlConnection))
                    {
                        // A CommandTimeout of 0 removes the time limit, so the call waits as long
                        // as the server takes instead of the default 30 seconds.
                        cmd.CommandTimeout = 0;
                        SqlDataReader reader = await cmd.ExecuteReaderAsync();
                        // The query yields a single row. If several rows arrived, the last one
                        // read would win.
                        while (await reader.ReadAsync())
                        {
                            result = reader.GetString(0);
                        }

                        cmd.Dispose();
                        // Closing the reader frees the connection. The connection string does not
                        // enable multiple active result sets, so a second open reader on the same
                        // connection would fail.
                        reader.Close();
                    }
                }
                // This flag is set only after every step above has finished, so the record sent
                // from finally reports Success=false for any exception.
                success = true;
            }
            catch (Exception ex)
            {
                Telemetry.TrackException(ex);
                await TrackingUtil.WriteLog(new Schema.Tracking(Bd.TrackingType.Error, ex.Message, ex.ToString()));
                throw ex;
            }
            finally
            {
                timer.Stop();
                var dependency = new Microsoft.ApplicationInsights.DataContracts.DependencyTelemetry
                {
                    Success = success,
                    Timestamp = startTime,
                    Duration = timer.Elapsed,
                    Name = ExtensionClass.GetMethodName(nameof(GetSQLVersion)),
                    Type = "SQL"
                };

                // After a failure, result is still empty, so the dependency stores an empty
                // SQLVersion property.
                dependency.Properties["SQLVersion"] = result;
                // Track the dependency
                Telemetry.TrackDependency(dependency);
            }
            return result;
        }

        /// <summary>
        /// Backs up databaseName to &lt;assembly
        /// dir&gt;\Backups&lt;ResourceOrigin&gt;\&lt;databaseName+dateTime&gt;\&lt;databaseName+dateTime&gt;.bak
        /// and returns only the Backups&lt;ResourceOrigin&gt; root. For example, databaseName
        /// GeneralesSQL, dateTime T and ResourceOrigin Local write
        /// ...\BackupsLocal\GeneralesSQLT\GeneralesSQLT.bak and return ...\BackupsLocal. The
        /// dependency record is sent only on success; a failure is tracked as an exception, logged
        /// and rethrown.
        /// </summary>
        public async Task<string> ExecuteBackupScriptAsyncDBGeneral(string databaseName, string productName, string dateTime, string server, string instancia,
            string user, string password, string Name, string ResourceOrigin)
        {
            bool success = false;
            DateTime startTime = DateTime.UtcNow;
            var timer = System.Diagnostics.Stopwatch.StartNew();
            try
            {
                string pathBackups = Path.Combine(AssemblyHelper.GetSpecifiedDirectory(), "Backups" + ResourceOrigin);
                // Directory.CreateDirectory also succeeds when the folder already exists, so the
                // Exists check only skips a call that would do nothing.
                if (!Directory.Exists(pathBackups))
                {
                    Directory.CreateDirectory(pathBackups);
                }

                // The subfolder and the file share the name databaseName+dateTime. A second run
                // with the same stamp therefore reuses the folder and targets the same .bak file.
                string diskPath = Path.Combine(pathBackups, databaseName + dateTime);
                if (!Directory.Exists(diskPath))
                {
                    Directory.CreateDirectory(diskPath);
                }

                // This path has no extension; '.bak' is appended inside the SQL text below.
                string backupFileName = Path.Combine(diskPath, (databaseName + dateTime));

                string connectionString = GetStringConnection(server, instancia, user, password, databaseName);
                // The target path is logged before connecting, so it is recorded even when the
                // connection or the backup fails.
                await TrackingUtil.WriteLog(new Schema.Tracking(Bd.TrackingType.Info, "diskPath: " + backupFileName + "  ", "ExecuteBackupScriptAsync"));
                using (SqlConnection connection = new SqlConnection(connectionString))
                {
                    string script = string.Empty;
                    await connection.OpenAsync();
                    // The Contains test is case-sensitive. Product names containing 'Contabilidad'
                    // get the NOFORMAT/INIT form with a DESCRIPTION; every other product gets WITH
                    // FORMAT and a MEDIANAME.
                    if (productName.Contains("Contabilidad"))
                    {
                        // The bracketed value here is databaseName, whereas
                        // ExecuteBackupScriptAsync puts companyName in the same position and adds
                        // Sistemas and VersionBDD lines.
                        string DescriptionsText = "NombreEmpresa=[" + databaseName + "]" + Environment.NewLine;
                        StringBuilder strScript = new StringBuilder("BACKUP DATABASE [");
                        // The database identifier is escaped for brackets, while the path, the
                        // description and the backup name are escaped as quoted literals. Each
                        // value is therefore safe inside its own delimiter.
                        strScript.Append(EscapeSqlIdentifier(databaseName) + "] ");
                        strScript.Append("TO DISK = N'" + EscapeSqlLiteral(backupFileName) + ".bak' ");
                        strScript.Append("WITH DESCRIPTION = '" + EscapeSqlLiteral(DescriptionsText));
                        strScript.Append("',");
                        // INIT overwrites the existing backup sets in the file, while NOFORMAT
                        // keeps its media header. SKIP bypasses expiration checks, NOREWIND and
                        // NOUNLOAD are tape options, and STATS = 10 reports progress every ten
                        // percent. The backup NAME is productName+databaseName followed by
                        // '-Simple Database Backup'.
                        strScript.Append("NOFORMAT, INIT, NAME = N'" + EscapeSqlLiteral(productName + databaseName) + "-Simple Database Backup', SKIP, NOREWIND, NOUNLOAD, STATS = 10;");
                        script = strScript.ToString();
                        // Environment.NewLine is \r\n on Windows. Removing every carriage return
                        // from the whole script leaves the description lines separated by \n only.
                        script = script.Replace("\r", "");
                    }
                    else
                    {
                        // WITH FORMAT writes a new media header, overwriting whatever the file
                        // held. MEDIANAME becomes BackupNube_SQL_<productName>_<databaseName>, and
                        // NAME is 'Simple Backup of ' followed by productName and databaseName
                        // with no separator.
                        script = $@"BACKUP DATABASE [" + EscapeSqlIdentifier(databaseName) + @"]
                            TO DISK = '" + EscapeSqlLiteral(backupFileName) + @".bak'
                            WITH FORMAT,
                            MEDIANAME = 'BackupNube_SQL_" + EscapeSqlLiteral(productName + "_" + databaseName) + @"',
                            NAME = 'Simple Backup of " + EscapeSqlLiteral(productName + databaseName) + "';";
                    }

                    using (SqlCommand command = new SqlCommand(script, connection))
                    {
                        // A timeout of 0 stops a long backup from being cut off by the default
                        // 30-second command limit.
                        command.CommandTimeout = 0;
                        await command.ExecuteNonQueryAsync();
                    }
                }
                success = true;
                // The timer is stopped only on the success path; the catch below sends no
                // dependency record.
                timer.Stop();

                // Create a dependency telemetry
                var dependency = new Microsoft.ApplicationInsights.DataContracts.DependencyTelemetry
                {
                    Success = success,
                    Timestamp = startTime,
                    Duration = timer.Elapsed,
                    Name = ExtensionClass.GetMethodName(nameof(ExecuteBackupScriptAsyncDBGeneral)),
                    Type = "SQL"
                };

                // Set custom properties
                dependency.Properties["ProductName"] = productName;
                Telemetry.TrackDependency(dependency);

                // Callers get the root Backups folder, not the file; the .bak sits inside the
                // databaseName+dateTime subfolder built above.
                return pathBackups;
            }
            catch (Exception ex)
            {
                Telemetry.TrackException(ex);
                await TrackingUtil.WriteLog(new Schema.Tracking(Bd.TrackingType.Error, ex.Message, ex.ToString()));
                throw ex;
            }
        }

        /// <summary>
        /// Per-company backup with the same folder layout as ExecuteBackupScriptAsyncDBGeneral,
        /// except that the folder and file are named alias+dateTime while databaseName selects the
        /// database to back up. Facturacion and AdminPAQ override this method to run BackupFE.exe.
        /// A dependency record is sent from finally for both success and failure, and errors are
        /// tracked, logged and rethrown.
        /// </summary>
        public virtual async Task ExecuteBackupScriptAsync(string databaseName, string alias, string productName, string dateTime, string server, string instancia,
            string user, string password, string companyName, string ModulosIntegrados, string VersionBDD, string baseDirectory, string ResourceOrigin)
        {
            bool success = false;
            DateTime startTime = DateTime.UtcNow;
            var timer = System.Diagnostics.Stopwatch.StartNew();
            try
            {
                string diskLocationOld = Path.Combine(AssemblyHelper.GetSpecifiedDirectory(), "Backups" + ResourceOrigin);
                if (!Directory.Exists(diskLocationOld))
                {
                    Directory.CreateDirectory(diskLocationOld);
                }

                // For example, alias ctVentas with dateTime T gives the folder ctVentasT and,
                // below it, the file ctVentasT.bak.
                string baseLocationTmp = Path.Combine(diskLocationOld, alias + dateTime);
                if (!Directory.Exists(baseLocationTmp))
                {
                    Directory.CreateDirectory(baseLocationTmp);
                }

                string diskPath = Path.Combine(baseLocationTmp, alias + dateTime);
                // The connection opens the company database itself, and the BACKUP DATABASE
                // statement names it again explicitly.
                string connectionString = GetStringConnection(server, instancia, user, password, databaseName);
                await TrackingUtil.WriteLog(new Schema.Tracking(Bd.TrackingType.Info, "diskPath: " + diskPath + "  ", "ExecuteBackupScriptAsync"));
                using (SqlConnection connection = new SqlConnection(connectionString))
                {
                    string script = string.Empty;
                    await connection.OpenAsync();
                    if (productName.Contains("Contabilidad"))
                    {
                        // Builds three bracketed lines, each ending in a newline: company name,
                        // integrated modules and database version. With values N, M and V it reads
                        // NombreEmpresa=[N]\nSistemas=[M]\nVersionBDD=[V]\n once carriage returns
                        // are stripped below.
                        string DescriptionsText = "NombreEmpresa=[" + companyName + "]" + Environment.NewLine;
                        DescriptionsText += "Sistemas=[" + ModulosIntegrados + "]" + Environment.NewLine;
                        DescriptionsText += "VersionBDD=[" + VersionBDD + "]" + Environment.NewLine;
                        StringBuilder strScript = new StringBuilder("BACKUP DATABASE [");
                        strScript.Append(EscapeSqlIdentifier(databaseName) + "] ");
                        strScript.Append("TO DISK = N'" + EscapeSqlLiteral(diskPath) + ".bak' ");
                        strScript.Append("WITH DESCRIPTION = '" + EscapeSqlLiteral(DescriptionsText));
                        strScript.Append("',");
                        // The backup NAME is productName+alias with '-Simple Database Backup'
                        // appended. For example, Contabilidad and ctA give ContabilidadctA-Simple
                        // Database Backup.
                        strScript.Append("NOFORMAT, INIT, NAME = N'" + EscapeSqlLiteral(productName + alias) + "-Simple Database Backup', SKIP, NOREWIND, NOUNLOAD, STATS = 10;");
                        script = strScript.ToString();
                        script = script.Replace("\r", "");
                    }
                    else
                    {
                        // MEDIANAME uses productName_alias. NAME is 'Simple Backup of ' followed
                        // by productName+alias with no separator between them.
                        script = $@"BACKUP DATABASE [" + EscapeSqlIdentifier(databaseName) + @"]
                            TO DISK = '" + EscapeSqlLiteral(diskPath) + @".bak'
                            WITH FORMAT,
                            MEDIANAME = 'BackupNube_SQL_" + EscapeSqlLiteral(productName + "_" + alias) + @"',
                            NAME = 'Simple Backup of " + EscapeSqlLiteral(productName + alias) + "';";
                    }

                    using (SqlCommand command = new SqlCommand(script, connection))
                    {
                        command.CommandTimeout = 0;
                        await command.ExecuteNonQueryAsync();
                    }
                }
                success = true;
            }
            catch (Exception ex)
            {
                Telemetry.TrackException(ex);
                await TrackingUtil.WriteLog(new Schema.Tracking(Bd.TrackingType.Error, ex.Message, ex.ToString()));
                throw ex;
            }
            finally
            {
                timer.Stop();
                // The record is built in finally, so both outcomes are timed; Success stays false
                // whenever an exception was rethrown.
                var dependency = new Microsoft.ApplicationInsights.DataContracts.DependencyTelemetry
                {
                    Success = success,
                    Timestamp = startTime,
                    Duration = timer.Elapsed,
                    Name = ExtensionClass.GetMethodName(nameof(ExecuteBackupScriptAsync)),
                    Type = "SQL"
                };

                // Set custom properties
                dependency.Properties["ProductName"] = productName;
                Telemetry.TrackDependency(dependency);
            }
        }

        /// <summary>
        /// Factory that maps a product identifier string to a new ISQLUtil instance. The identifier
        /// is upper-cased before comparing, so lower-case hex text matches as well. Any value that
        /// matches none of the identifiers returns null rather than throwing, so callers must check
        /// the result. A null ProductId throws NullReferenceException from ToUpper, which is
        /// tracked and rethrown.
        /// </summary>
        public static ISQLUtil CreateInstance(string ProductId)
        {
            ISQLUtil retvalue = null;
            try
            {
                // The six fixed identifiers are all different, so at most one branch matches. The
                // last two differ only in their final digit (…6 and …7), which selects Facturacion
                // and AdminPAQ respectively.
                if (ProductId.ToUpper().Equals("A8DCA8B9-D656-425C-A5B2-CFCDD9A1259D"))
                {
                    retvalue = new Contabilidad();
                }
                else if (ProductId.ToUpper().Equals("38F8AE8E-002F-437B-A784-8D36F4BDC5A0"))
                {
                    retvalue = new Comercial();
                }
                else if (ProductId.ToUpper().Equals("EC1D84CC-5D4B-4BEB-B4DB-BBFAEFF25086"))
                {
                    retvalue = new ComercialSP();
                }
                else if (ProductId.ToUpper().Equals("ECE35D47-2BC1-4482-BB41-A1E39D5C1676"))
                {
                    retvalue = new Facturacion();
                }
                else if (ProductId.ToUpper().Equals("56BFFC14-1C2E-42E2-A826-31886DDAECB9"))
                {
                    retvalue = new Nominas();
                }
                else if (ProductId.ToUpper().Equals("ECE35D47-2BC1-4482-BB41-A1E39D5C1677"))
                {
                    retvalue = new AdminPAQ();
                }
            }
            catch (Exception ex)
            {
                Telemetry.TrackException(ex);
                throw ex;
            }

            return retvalue;
        }

        /// <summary>
        /// Summarises a catalog database into a DBGeneral. Empresas is the count of non-null Nombre
        /// values in ListaEmpresas, Usuarios and Perfiles are the row counts of their tables, and
        /// SizeCompanyDB is the database's allocated size in KB. Counts are stored as text,
        /// GenerateBackup is always false, and the four queries run in turn on one connection.
        /// </summary>
        public static async Task<Bd.DBGeneral> GetDBGeneral_GeneralesSQL(string server, string instancia, string user, string password, string databaseName)
        {
            DateTime startTime = DateTime.UtcNow;
            var timer = System.Diagnostics.Stopwatch.StartNew();
            string companiescount = string.Empty;
            string userscount = string.Empty;
            string profilescount = string.Empty;
            decimal sizeCompanyDB = default(decimal);
            Schema.DBGeneral databasegeneral = new Bd.DBGeneral();
            try
            {
                string strConn = GetStringConnection(server, instancia, user, password, databaseName);

                using (SqlConnection sqlConnection = new SqlConnection(strConn))
                {
                    await sqlConnection.OpenAsync();

                    // COUNT(Nombre) skips NULL names, unlike the COUNT(*) used for the other two
                    // tables.
                    SqlCommand cmd = new SqlCommand("SELECT COUNT(Nombre) AS Expr1 FROM ListaEmpresas", sqlConnection);
                    try
                    {
                        cmd.CommandTimeout = 0;
                        SqlDataReader reader = await cmd.ExecuteReaderAsync();
                        while (await reader.ReadAsync())
                        {
                            companiescount = reader.GetValue(0).ToString();
                        }
                        // On success the command and reader are released explicitly. The finally
                        // disposes the command again, which is harmless, and also covers the path
                        // where ExecuteReaderAsync threw. The reader must be closed before the
                        // next command runs on this connection.
                        cmd.Dispose();
                        reader.Close();
                    }
                    finally
                    {
                        if (cmd != null) ((IDisposable)cmd).Dispose();
                    }

                    cmd = new SqlCommand("SELECT COUNT(*) AS Expr1 FROM Usuarios", sqlConnection);
                    try
                    {
                        cmd.CommandTimeout = 0;
                        SqlDataReader reader = await cmd.ExecuteReaderAsync();
                        while (await reader.ReadAsync())
                        {
                            userscount = reader.GetValue(0).ToString();
                        }
                        cmd.Dispose();
                        reader.Close();
                    }
                    finally
                    {
                        if (cmd != null) ((IDisposable)cmd).Dispose();
                    }

                    cmd = new SqlCommand("SELECT COUNT(*) AS Expr1 FROM Perfiles", sqlConnection);
                    try
                    {
                        cmd.CommandTimeout = 0;
                        SqlDataReader reader = await cmd.ExecuteReaderAsync();
                        while (await reader.ReadAsync())
                        {
                            profilescount = reader.GetValue(0).ToString();
                        }
                        cmd.Dispose();
                        reader.Close();
                    }
                    finally
                    {
                        if (cmd != null) ((IDisposable)cmd).Dispose();
                    }

                    // sys.master_files reports size in 8 KB pages, so SUM(size)*8 gives KB per
                    // database across its data and log files. For example, a 1,280-page data file
                    // and a 128-page log give (1280+128)*8 = 11,264 KB. GROUP BY db.name returns
                    // one row per database, so the match below adds at most once.
                    cmd = new SqlCommand("SELECT db.name, SUM(size)*8 AS size FROM sys.databases as db JOIN sys.master_files as mf ON db.database_id = mf.database_id GROUP BY db.name", sqlConnection);
                    try
                    {
                        cmd.CommandTimeout = 0;
                        SqlDataReader reader = await cmd.ExecuteReaderAsync();
                        while (await reader.ReadAsync())
                        {
                            // C# string equality is ordinal and case-sensitive. It uses
                            // databaseName as passed, without the space-to-underscore change that
                            // GetStringConnection applies; if no row matches, the size stays 0.
                            if (databaseName == reader.GetString(0))
                            {
                                // SUM over the int size column returns int, which GetInt32 reads
                                // before the value is widened to decimal.
                                sizeCompanyDB += (decimal)reader.GetInt32(1);
                            }
                        }
                        cmd.Dispose();
                        reader.Close();
                    }
                    finally
                    {
                        if (cmd != null) ((IDisposable)cmd).Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                Telemetry.TrackException(ex);
                await TrackingUtil.WriteLog(new Schema.Tracking(Bd.TrackingType.Error, ex.Message, ex.ToString()));
                throw ex;
            }
            // The summary is filled only after the connection closed without error. Any exception
            // is rethrown, so a partial DBGeneral is never returned.
            databasegeneral.GenerateBackup = false;
            databasegeneral.DataBase = databaseName;
            databasegeneral.Empresas = companiescount;
            databasegeneral.Usuarios = userscount;
            databasegeneral.Perfiles = profilescount;
            databasegeneral.SizeCompanyDB = sizeCompanyDB;
            return databasegeneral;
        }

        /// <summary>
        /// Same shape as GetDBGeneral_GeneralesSQL for a different catalog. Empresas counts
        /// NOM10000 rows except '(Predeterminada)', Usuarios is the CAC10000 row count, Perfiles is
        /// the CAC30000 row count, and SizeCompanyDB is the allocated KB of databaseName.
        /// </summary>
        public static async Task<Bd.DBGeneral> GetDBGeneral_nomGenerales(string server, string instancia, string user, string password, string databaseName)
        {
            DateTime startTime = DateTime.UtcNow;
            var timer = System.Diagnostics.Stopwatch.StartNew();
            string companiescount = string.Empty;
            string userscount = string.Empty;
            string profilescount = string.Empty;
            decimal sizeCompanyDB = default(decimal);
            Schema.DBGeneral databasegeneral = new Bd.DBGeneral();
            try
            {
                string strConn = GetStringConnection(server, instancia, user, password, databaseName);
                using (SqlConnection sqlConnection = new SqlConnection(strConn))
                {
                    await sqlConnection.OpenAsync();
                    // Which rows the '<>' comparison excludes, with respect to letter case,
                    // follows the database collation, because the filter runs on the server.
                    SqlCommand cmd = new SqlCommand("SELECT COUNT(*) AS Expr1 FROM NOM10000 WHERE (NombreEmpresa <> '(Predeterminada)')", sqlConnection);
                    try
                    {
                        cmd.CommandTimeout = 0;
                        SqlDataReader reader = await cmd.ExecuteReaderAsync();
                        while (await reader.ReadAsync())
                        {
                            companiescount = reader.GetValue(0).ToString();
                        }
                        cmd.Dispose();
                        reader.Close();
                    }
                    finally
                    {
                        if (cmd != null) ((IDisposable)cmd).Dispose();
                    }

                    // COUNT(*) without GROUP BY returns exactly one row, so TOP (10000) limits
                    // only that single row and never caps the count.
                    cmd = new SqlCommand("SELECT TOP (10000) COUNT(*) AS Expr1 FROM CAC10000", sqlConnection);
                    try
                    {
                        cmd.CommandTimeout = 0;
                        SqlDataReader reader = await cmd.ExecuteReaderAsync();
                        while (await reader.ReadAsync())
                        {
                            userscount = reader.GetValue(0).ToString();
                        }
                        cmd.Dispose();
                        reader.Close();
                    }
                    finally
                    {
                        if (cmd != null) ((IDisposable)cmd).Dispose();
                    }

                    cmd = new SqlCommand("SELECT TOP (10000) COUNT(*) AS Expr1 FROM CAC30000", sqlConnection);
                    try
                    {
                        cmd.CommandTimeout = 0;
                        SqlDataReader reader = await cmd.ExecuteReaderAsync();
                        while (await reader.ReadAsync())
                        {
                            profilescount = reader.GetValue(0).ToString();
                        }
                        cmd.Dispose();
                        reader.Close();
                    }
                    finally
                    {
                        if (cmd != null) ((IDisposable)cmd).Dispose();
                    }

                    cmd = new SqlCommand("SELECT db.name, SUM(size)*8 AS size FROM sys.databases as db JOIN sys.master_files as mf ON db.database_id = mf.database_id GROUP BY db.name", sqlConnection);
                    try
                    {
                        cmd.CommandTimeout = 0;
                        SqlDataReader reader = await cmd.ExecuteReaderAsync();
                        while (await reader.ReadAsync())
                        {
                            if (databaseName == reader.GetString(0))
                            {
                                sizeCompanyDB += (decimal)reader.GetInt32(1);
                            }
                        }
                        cmd.Dispose();
                        reader.Close();
                    }
                    finally
                    {
                        if (cmd != null) ((IDisposable)cmd).Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                Telemetry.TrackException(ex);
                await TrackingUtil.WriteLog(new Schema.Tracking(Bd.TrackingType.Error, ex.Message, ex.ToString()));
                throw ex;
            }
            databasegeneral.GenerateBackup = false;
            databasegeneral.DataBase = databaseName;
            databasegeneral.Empresas = companiescount;
            databasegeneral.Usuarios = userscount;
            databasegeneral.Perfiles = profilescount;
            databasegeneral.SizeCompanyDB = sizeCompanyDB;
            return databasegeneral;
        }

        /// <summary>
        /// Summarises two databases in one DBGeneral. The company count comes from Empresas in
        /// databaseName, Usuarios and Perfiles come from CAC10000 and CAC30000 in databaseName2,
        /// and the size is the sum of both databases' KB. The two connections open in turn with the
        /// same credentials, and DataBase reports both names separated by a space.
        /// </summary>
        public static async Task<Bd.DBGeneral> GetDBGeneral_Comercial(string server, string instancia, string user, string password,
            string databaseName, string databaseName2)
        {
            DateTime startTime = DateTime.UtcNow;
            var timer = System.Diagnostics.Stopwatch.StartNew();
            string companiescount = string.Empty;
            string userscount = string.Empty;
            string profilescount = string.Empty;
            decimal sizeCompanyDB = default(decimal);
            Schema.DBGeneral databasegeneral = new Bd.DBGeneral();

            try
            {
                string strConn = GetStringConnection(server, instancia, user, password, databaseName);
                // Both connection strings are built before any connection opens, so a null
                // databaseName2 throws here before any query runs.
                string connectionStringRepositorioAdminPAQ = GetStringConnection(server, instancia, user, password, databaseName2);
                using (SqlConnection CompacWAdmin = new SqlConnection(strConn))
                {
                    await CompacWAdmin.OpenAsync();

                    SqlCommand cmd = new SqlCommand("SELECT COUNT(CIDEMPRESA) FROM Empresas WHERE CNOMBREEMPRESA <> '(Predeterminada)'", CompacWAdmin);
                    try
                    {
                        cmd.CommandTimeout = 0;
                        SqlDataReader reader = await cmd.ExecuteReaderAsync();
                        while (await reader.ReadAsync())
                        {
                            companiescount = reader.GetValue(0).ToString();
                        }
                        cmd.Dispose();
                        reader.Close();
                    }
                    finally
                    {
                        if (cmd != null) ((IDisposable)cmd).Dispose();
                    }

                    // sys.databases lists every database on the server, so this single query on
                    // the first connection sizes both databases.
                    cmd = new SqlCommand("SELECT db.name, SUM(size)*8 AS size FROM sys.databases as db JOIN sys.master_files as mf ON db.database_id = mf.database_id GROUP BY db.name", CompacWAdmin);
                    try
                    {
                        cmd.CommandTimeout = 0;
                        SqlDataReader reader = await cmd.ExecuteReaderAsync();
                        while (await reader.ReadAsync())
                        {
                            // The two checks are independent. With 10,240 KB and 2,048 KB the
                            // total is 12,288 KB, and if both names are equal, the same row is
                            // added twice.
                            if (databaseName == reader.GetString(0))
                            {
                                sizeCompanyDB += (decimal)reader.GetInt32(1);
                            }

                            if (databaseName2 == reader.GetString(0))
                            {
                                sizeCompanyDB += (decimal)reader.GetInt32(1);
                            }
                        }
                        cmd.Dispose();
                        reader.Close();
                    }
                    finally
                    {
                        if (cmd != null) ((IDisposable)cmd).Dispose();
                    }
                }

                using (SqlConnection RepositorioAdminPAQ = new SqlConnection(connectionStringRepositorioAdminPAQ))
                {
                    await RepositorioAdminPAQ.OpenAsync();

                    SqlCommand cmd = new SqlCommand("SELECT COUNT(*) AS Expr1 FROM CAC10000", RepositorioAdminPAQ);
                    try
                    {
                        cmd.CommandTimeout = 0;
                        SqlDataReader reader = await cmd.ExecuteReaderAsync();
                        while (await reader.ReadAsync())
                        {
                            userscount = reader.GetValue(0).ToString();
                        }
                        cmd.Dispose();
                        reader.Close();
                    }
                    finally
                    {
                        if (cmd != null) ((IDisposable)cmd).Dispose();
                    }

                    cmd = new SqlCommand("SELECT COUNT(*) AS Expr1 FROM CAC30000", RepositorioAdminPAQ);
                    try
                    {
                        cmd.CommandTimeout = 0;
                        SqlDataReader reader = await cmd.ExecuteReaderAsync();
                        while (await reader.ReadAsync())
                        {
                            profilescount = reader.GetValue(0).ToString();
                        }
                        cmd.Dispose();
                        reader.Close();
                    }
                    finally
                    {
                        if (cmd != null) ((IDisposable)cmd).Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                Telemetry.TrackException(ex);
                await TrackingUtil.WriteLog(new Schema.Tracking(Bd.TrackingType.Error, ex.Message, ex.ToString()));
                throw ex;
            }
            databasegeneral.GenerateBackup = false;
            // For example, names A and B produce the text 'A B'.
            databasegeneral.DataBase = databaseName + " " + databaseName2;
            databasegeneral.Empresas = companiescount;
            databasegeneral.Usuarios = userscount;
            databasegeneral.Perfiles = profilescount;
            databasegeneral.SizeCompanyDB = sizeCompanyDB;
            return databasegeneral;
        }

        /// <summary>
        /// Summarises a directory database. Empresas is the DatabaseDirectory row count, Usuarios
        /// and Perfiles are fixed at "0", and SizeCompanyDB is the allocated KB of databaseName.
        /// </summary>
        public static async Task<Bd.DBGeneral> GetDBGeneral_DBDirectory(string server, string instancia, string user, string password, string databaseName)
        {
            DateTime startTime = DateTime.UtcNow;
            var timer = System.Diagnostics.Stopwatch.StartNew();
            string companiescount = string.Empty;
            string userscount = string.Empty;
            string profilescount = string.Empty;
            decimal sizeCompanyDB = default(decimal);
            Schema.DBGeneral databasegeneral = new Bd.DBGeneral();
            try
            {
                // GetStringConnection accepts a null instance, but this method requires both
                // server and instance. The Spanish-message exception it throws passes through the
                // catch below, so it is also tracked and logged.
                if (server == null || instancia == null)
                {
                    throw new Exception("No fue posible obtener la información para conexión a las base de datos del ADD.");
                }

                string strConn = GetStringConnection(server, instancia, user, password, databaseName);
                using (SqlConnection sqlConnection = new SqlConnection(strConn))
                {
                    await sqlConnection.OpenAsync();

                    SqlCommand cmd = new SqlCommand("SELECT COUNT(*) AS Expr1 FROM DatabaseDirectory", sqlConnection);
                    try
                    {
                        cmd.CommandTimeout = 0;
                        SqlDataReader reader = await cmd.ExecuteReaderAsync();
                        while (await reader.ReadAsync())
                        {
                            companiescount = reader.GetValue(0).ToString();
                        }
                        cmd.Dispose();
                        reader.Close();
                    }
                    finally
                    {
                        if (cmd != null) ((IDisposable)cmd).Dispose();
                    }

                    cmd = new SqlCommand("SELECT db.name, SUM(size)*8 AS size FROM sys.databases as db JOIN sys.master_files as mf ON db.database_id = mf.database_id GROUP BY db.name", sqlConnection);
                    try
                    {
                        cmd.CommandTimeout = 0;
                        SqlDataReader reader = await cmd.ExecuteReaderAsync();
                        while (await reader.ReadAsync())
                        {
                            if (databaseName == reader.GetString(0))
                            {
                                sizeCompanyDB += (decimal)reader.GetInt32(1);
                            }
                        }
                        cmd.Dispose();
                        reader.Close();
                    }
                    finally
                    {
                        if (cmd != null) ((IDisposable)cmd).Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                Telemetry.TrackException(ex);
                await TrackingUtil.WriteLog(new Schema.Tracking(Bd.TrackingType.Error, ex.Message, ex.ToString()));
                throw ex;
            }
            databasegeneral.GenerateBackup = false;
            databasegeneral.DataBase = databaseName;
            databasegeneral.Empresas = companiescount;
            // No user or profile tables are read for this database, so both counts are the literal
            // text "0".
            databasegeneral.Usuarios = "0";
            databasegeneral.Perfiles = "0";
            databasegeneral.SizeCompanyDB = sizeCompanyDB;
            return databasegeneral;
        }

        /// <summary>
        /// Static counterpart of GetSQLVersion. It returns the ProductVersion through
        /// GetValue().ToString() and sends no dependency record; errors are tracked, logged and
        /// rethrown.
        /// </summary>
        public static async Task<string> GetVersionSql(string server, string instancia, string user, string password, string databaseName)
        {
            DateTime startTime = DateTime.UtcNow;
            var timer = System.Diagnostics.Stopwatch.StartNew();
            string Versionsql = "";
            Schema.DBGeneral databasegeneral = new Bd.DBGeneral();
            try
            {
                string strConn = GetStringConnection(server, instancia, user, password, databaseName);
                using (SqlConnection sqlConnection = new SqlConnection(strConn))
                {
                    await sqlConnection.OpenAsync();
                    using (SqlCommand cmd = new SqlCommand("SELECT CAST(SERVERPROPERTY('ProductVersion') as nvarchar(128))", sqlConnection))
                    {
                        cmd.CommandTimeout = 0;
                        SqlDataReader reader = await cmd.ExecuteReaderAsync();
                        while (await reader.ReadAsync())
                        {
                            Versionsql = reader.GetValue(0).ToString();
                        }

                        cmd.Dispose();
                        reader.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                Telemetry.TrackException(ex);
                await TrackingUtil.WriteLog(new Schema.Tracking(Bd.TrackingType.Error, ex.Message, ex.ToString()));
                throw ex;
            }
            return Versionsql;
        }

        /// <summary>
        /// ISQLUtil whose catalog database is GeneralesSQL. Companies are listed from its
        /// ListaEmpresas table, and each company's database is named by its Alias.
        /// </summary>
        public class Contabilidad : SQLUtil, ISQLUtil
        {
            public Contabilidad()
            { }

            /// <summary>
            /// The catalog database is used for listing companies and for the server-wide size
            /// query; per-company work connects to the alias instead.
            /// </summary>
            private const string DATABASE = "GeneralesSQL";

            public string Prefix => "Ct";
            public string ProductName => "Contabilidad";

            /// <summary>
            /// Returns the Alias that GetEmpresasAsync filled from the AliasBDD column.
            /// </summary>
            public string GetDataBaseName(Bd.Company company)
            {
                return company.Alias;
            }

            /// <summary>
            /// For each company, connects with the server and credentials stored on that Company,
            /// not this method's parameters. It fills ContaCompanyDtl with the two newest Polizas
            /// rows, the most recently reconciled CuentasCheques account, the server version and
            /// this machine's name. Any failure stops the loop and is rethrown as a generic
            /// message. Companies already processed stay filled, and the failing one keeps the
            /// empty detail set at the top of the loop.
            /// </summary>
            public async Task<List<Schema.Company>> GetCompaniesDetailsAsync(List<Schema.Company> companies, string server, string instancia, string user, string password, string productName)
            {
                bool success = false;
                DateTime startTime = DateTime.UtcNow;
                var timer = System.Diagnostics.Stopwatch.StartNew();
                try
                {
                    foreach (Schema.Company company in companies)
                    {
                        // The company first receives an empty detail; the filled detail replaces
                        // it only after all three queries succeed.
                        company.ContaCompanyDtl = new Schema.ContaCompanyDetail();
                        Bd.ContaCompanyDetail companyDetail = new Bd.ContaCompanyDetail();
                        companyDetail.ContaDetails = new List<Schema.ContaDetails>();
                        string databaseName = GetDataBaseName(company);
                        string connectionString = GetStringConnection(company.Server, company.Instance, company.User, company.Password, databaseName);
                        companyDetail.CompanyName = company.Name;
                        companyDetail.ProductName = productName;
                        using (SqlConnection connection = new SqlConnection(connectionString))
                        {
                            await connection.OpenAsync();

                            // TOP (2) with ORDER BY Fecha DESC returns the two newest entries
                            // joined to their TiposPolizas name. The CASE turns SistOrig into a
                            // label, and any code it does not list becomes 'Sistema desconocido'.
                            SqlCommand cmd = new SqlCommand(@"SELECT TOP (2) dbo.Polizas.Ejercicio, dbo.Polizas.Fecha, dbo.Polizas.Periodo, dbo.TiposPolizas.Nombre AS Tipo,
                                               dbo.Polizas.Folio AS Número, dbo.Polizas.Concepto,                                              
                                               CASE WHEN dbo.Polizas.SistOrig = 11 THEN 'BriteVex Contabilidad'
                                               WHEN dbo.Polizas.SistOrig = 201 THEN 'BriteVex Bancos' WHEN dbo.Polizas.SistOrig = 6 THEN 'BriteVex Nóminas' WHEN
                                               dbo.Polizas.SistOrig = 7 THEN 'Punto de Venta' WHEN dbo.Polizas.SistOrig = 202 THEN 'BriteVex Factura Electrónica'
                                               WHEN dbo.Polizas.SistOrig = 401 THEN 'BriteVex Comercial Start/Pro' WHEN dbo.Polizas.SistOrig = 12 THEN 'BriteVex Contabilizador'
                                               when dbo.polizas.SistOrig=205 THEN 'BriteVex Comercial'
                                               ELSE 'Sistema desconocido' END AS Sistema                                              
                                               FROM dbo.Polizas INNER JOIN dbo.TiposPolizas ON dbo.Polizas.TipoPol = dbo.TiposPolizas.Codigo
                                               ORDER BY dbo.Polizas.Fecha DESC", connection);
                            try
                            {
                                cmd.CommandTimeout = 0;
                                SqlDataReader reader = await cmd.ExecuteReaderAsync();
                                while (await reader.ReadAsync())
                                {
                                    Schema.ContaDetails details = new Bd.ContaDetails();
                                    details.Ejercicio = reader.GetInt32(0);
                                    // DateTime.ToString() formats with the current culture of this
                                    // process, so the stored text depends on the machine's
                                    // regional settings.
                                    details.Fecha = reader.GetDateTime(1).ToString();
                                    details.Periodo = reader.GetInt32(2);
                                    details.Tipo = reader.GetString(3);
                                    details.Numero = reader.GetInt32(4);
                                    details.Concepto = reader.GetString(5);
                                    details.Sistema = reader.GetString(6);
                                    companyDetail.ContaDetails.Add(details);
                                }
                                cmd.Dispose();
                                reader.Close();
                            }
                            finally
                            {
                                if (cmd != null) ((IDisposable)cmd).Dispose();
                            }

                            // Only the single account with the latest FechaUltConciliacion is
                            // read. With an empty table, Cuenta, Nombre and UltimaConciliacion
                            // stay unset.
                            cmd = new SqlCommand(@"select top(1) Codigo as cuenta ,nombre as Nombre,FechaUltConciliacion as [Ultima conciliación] from CuentasCheques order by FechaUltConciliacion DESC", connection);
                            try
                            {
                                cmd.CommandTimeout = 0;
                                SqlDataReader reader = await cmd.ExecuteReaderAsync();
                                while (await reader.ReadAsync())
                                {
                                    companyDetail.Cuenta = reader.GetString(0);
                                    companyDetail.Nombre = reader.GetString(1);
                                    companyDetail.UltimaConciliacion = reader.GetDateTime(2).ToString();
                                }
                                cmd.Dispose();
                                reader.Close();
                            }
                            finally
                            {
                                if (cmd != null) ((IDisposable)cmd).Dispose();
                            }

                            cmd = new SqlCommand("SELECT CAST(SERVERPROPERTY('ProductVersion') as nvarchar(128))", connection);
                            try
                            {
                                cmd.CommandTimeout = 0;
                                SqlDataReader reader = await cmd.ExecuteReaderAsync();
                                while (await reader.ReadAsync())
                                {
                                    companyDetail.VersionSQL = reader.GetString(0);
                                    // MachineName is the computer running this code, which need
                                    // not be the SQL Server host.
                                    companyDetail.Equipo = Environment.MachineName;
                                }
                                cmd.Dispose();
                                reader.Close();
                            }
                            finally
                            {
                                if (cmd != null) ((IDisposable)cmd).Dispose();
                            }
                        }
                        company.ContaCompanyDtl = companyDetail;
                    }
                    success = true;
                }
                catch (Exception ex)
                {
                    Telemetry.TrackException(ex);
                    // The new exception has no inner exception, so the original details exist only
                    // in telemetry.
                    throw new Exception("Error al obtener información de SQL");
                }
                finally
                {
                    timer.Stop();
                    var dependency = new Microsoft.ApplicationInsights.DataContracts.DependencyTelemetry
                    {
                        Success = success,
                        Timestamp = startTime,
                        Duration = timer.Elapsed,
                        Name = ExtensionClass.GetMethodName(nameof(GetCompaniesDetailsAsync)),
                        Type = "SQL"
                    };

                    // Set custom properties
                    dependency.Properties["ProductName"] = productName;
                    // Companies reports the size of the input list, not how many were processed
                    // before a failure.
                    dependency.Properties["Companies"] = companies.Count.ToString();
                    Telemetry.TrackDependency(dependency);
                }
                return companies;
            }

            /// <summary>
            /// Lists the rows of GeneralesSQL.ListaEmpresas except '(PREDETERMINADA)' and copies
            /// this method's server, instance and credentials onto each Company, so later
            /// per-company calls can connect. Each call generates new random IDs, so IDs are not
            /// stable between listings.
            /// </summary>
            public async Task<List<Schema.Company>> GetEmpresasAsync(Guid productID, string server, string instancia, string user, string password)
            {
                bool success = false;
                DateTime startTime = DateTime.UtcNow;
                var timer = System.Diagnostics.Stopwatch.StartNew();
                List<Schema.Company> companies = new List<Schema.Company>();
                try
                {
                    string connectionString = GetStringConnection(server, instancia, user, password, DATABASE);
                    using (SqlConnection connection = new SqlConnection(connectionString))
                    {
                        await connection.OpenAsync();

                        using (SqlCommand cmd = new SqlCommand("SELECT [Nombre], [RutaDatos], [RutaResp], [AliasBDD], [TimeStamp], [Id], [ModulosIntegrados], [VersionBDD] FROM ListaEmpresas" +
                            " WHERE [Nombre] !='(PREDETERMINADA)'", connection))
                        {
                            cmd.CommandTimeout = 0;
                            SqlDataReader reader = await cmd.ExecuteReaderAsync();
                            while (await reader.ReadAsync())
                            {
                                Schema.Company company = new Schema.Company();
                                company.ID = Guid.NewGuid();
                                company.Name = reader.GetString(0);
                                // Ordinals follow the SELECT list: column 2 is RutaResp (stored as
                                // DirectoryBase), column 3 is AliasBDD (the database name) and
                                // column 5 is Id.
                                company.DirectoryBase = reader.GetString(2);
                                company.Alias = reader.GetString(3);
                                company.ProductID = productID;
                                company.Server = server;
                                company.Instance = instancia;
                                company.User = user;
                                company.Password = password;
                                // IdParams is the key that GetCompaniesGuidsAsync later uses to
                                // match Parametros rows back to these companies.
                                company.IdParams = reader.GetInt32(5);
                                // These two columns may be NULL and become empty strings;
                                // GetString and GetInt32 on the other columns throw if they meet
                                // NULL.
                                company.ModulosIntegrados = reader.IsDBNull(6) ? string.Empty : reader.GetString(6);
                                company.VersionBDD = reader.IsDBNull(7) ? string.Empty : reader.GetString(7);

                                companies.Add(company);
                            }
                        }
                    }
                    success = true;
                }
                catch (Exception ex)
                {
                    Telemetry.TrackException(ex);
                    throw ex;
                }
                finally
                {
                    timer.Stop();
                    var dependency = new Microsoft.ApplicationInsights.DataContracts.DependencyTelemetry
                    {
                        Success = success,
                        Timestamp = startTime,
                        Duration = timer.Elapsed,
                        Name = ExtensionClass.GetMethodName(nameof(GetEmpresasAsync)),
                        Type = "SQL"
                    };

                    // Set custom properties
                    dependency.Properties["ProductName"] = ProductName;
                    dependency.Properties["Companies"] = companies.Count.ToString();
                    Telemetry.TrackDependency(dependency);
                }
                return companies;
            }

            /// <summary>
            /// Reads IdEmpresa, GuidDSL and RFC from each company's Parametros table and copies RFC
            /// and GUIDDSL onto the company whose IdParams equals IdEmpresa. A company whose
            /// database cannot be read is marked with RFC 'Error', logged as Info, and the loop
            /// moves on. The GUIDDSL set here is what GetCompaniesSizeAsync uses to attribute
            /// other_ and document_ databases.
            /// </summary>
            public async Task<List<Schema.Company>> GetCompaniesGuidsAsync(List<Schema.Company> companies, string server, string instancia, string user, string password)
            {
                bool success = false;
                DateTime startTime = DateTime.UtcNow;
                var timer = System.Diagnostics.Stopwatch.StartNew();
                List<Schema.Company> tmpCompanies = new List<Schema.Company>();
                try
                {
                    foreach (Schema.Company company in companies)
                    {
                        try
                        {
                            string databaseName = GetDataBaseName(company);
                            // This method connects with its own server and credentials parameters,
                            // not the values stored on each company.
                            string connectionString = GetStringConnection(server, instancia, user, password, databaseName);
                            using (SqlConnection connection = new SqlConnection(connectionString))
                            {
                                await connection.OpenAsync();
                                using (SqlCommand cmd = new SqlCommand("SELECT [IdEmpresa], [GuidDSL], [RFC] FROM [dbo].[Parametros]", connection))
                                {
                                    cmd.CommandTimeout = 0;
                                    SqlDataReader reader = await cmd.ExecuteReaderAsync();
                                    while (await reader.ReadAsync())
                                    {
                                        Schema.Company newCompany = new Schema.Company();
                                        newCompany.IdParams = reader.GetInt32(0);
                                        newCompany.GUIDDSL = reader.GetString(1);
                                        newCompany.RFC = reader.GetString(2);
                                        // Rows from every company database collect in one list,
                                        // and matching happens only after the loop. A row
                                        // therefore goes to whichever company has the same
                                        // IdParams.
                                        tmpCompanies.Add(newCompany);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Telemetry.TrackException(ex);
                            // WriteLog's task is not awaited, so the loop continues immediately
                            // and the log call's outcome is not observed here.
                            TrackingUtil.WriteLog(new Schema.Tracking(Bd.TrackingType.Info, ex.Message, ex.StackTrace));
                            // The 'Error' marker remains unless a collected row with the same
                            // IdParams is matched below.
                            company.RFC = "Error";
                        }
                    }
                    for (int i = 0; i < companies.Count; i++)
                    {
                        // FirstOrDefault takes the first collected row with an equal IdParams.
                        // Companies without a match keep their current RFC and GUIDDSL.
                        Schema.Company tmpCompany = tmpCompanies.FirstOrDefault(p => p.IdParams == companies[i].IdParams);
                        if (tmpCompany != null)
                        {
                            companies[i].RFC = tmpCompany.RFC;
                            companies[i].GUIDDSL = tmpCompany.GUIDDSL;
                        }
                    }
                    success = true;
                }
                catch (Exception ex)
                {
                    Telemetry.TrackException(ex);
                    throw ex;
                }
                finally
                {
                    timer.Stop();
                    var dependency = new Microsoft.ApplicationInsights.DataContracts.DependencyTelemetry
                    {
                        Success = success,
                        Timestamp = startTime,
                        Duration = timer.Elapsed,
                        Name = ExtensionClass.GetMethodName(nameof(GetCompaniesGuidsAsync)),
                        Type = "SQL"
                    };

                    // Set custom properties
                    dependency.Properties["ProductName"] = ProductName;
                    dependency.Properties["Companies"] = companies.Count.ToString();
                    Telemetry.TrackDependency(dependency);
                }
                return companies;
            }

            /// <summary>
            /// Sets SizeCompanyDB and SizeADDDB to zero on every company, then reads per-database
            /// KB totals for the whole server once. A row whose name equals the alias adds to
            /// SizeCompanyDB, and a name containing 'other_'+GUIDDSL or 'document_'+GUIDDSL adds to
            /// SizeADDDB. Size-query failures are tracked and logged, and the method still returns
            /// normally.
            /// </summary>
            public async Task<List<Schema.Company>> GetCompaniesSizeAsync(List<Schema.Company> companies, string server, string instancia, string user, string password)
            {
                List<Schema.Company> tmpCompanies = new List<Schema.Company>();
                try
                {
                    foreach (Schema.Company company in companies)
                    {
                        // Resetting first means repeated calls do not accumulate sizes from
                        // earlier runs.
                        decimal size = default(decimal);
                        company.SizeCompanyDB = size;
                        size = default(decimal);
                        company.SizeADDDB = size;
                    }
                    try
                    {
                        // One connection to the catalog database is enough, because sys.databases
                        // and sys.master_files cover every database on the server.
                        string connectionString = GetStringConnection(server, instancia, user, password, DATABASE);
                        using (SqlConnection connection = new SqlConnection(connectionString))
                        {
                            await connection.OpenAsync();
                            using (SqlCommand cmd = new SqlCommand("SELECT db.name, SUM(size)*8 AS size FROM sys.databases as db JOIN sys.master_files as mf ON db.database_id = mf.database_id GROUP BY db.name", connection))
                            {
                                cmd.CommandTimeout = 0;
                                SqlDataReader reader = await cmd.ExecuteReaderAsync();
                                while (await reader.ReadAsync())
                                {
                                    foreach (Schema.Company company in companies)
                                    {
                                        // Example: alias ctA with GUIDDSL G and rows ctA=20,480,
                                        // other_G=1,024 and document_G=512 gives SizeCompanyDB
                                        // 20,480 KB and SizeADDDB 1,536 KB. Both tests run for
                                        // every row and company.
                                        if (GetDataBaseName(company) == reader.GetString(0))
                                        {
                                            decimal size = default(decimal);
                                            size = (decimal)reader.GetInt32(1);
                                            company.SizeCompanyDB += size;
                                        }
                                        // Contains matches anywhere in the name, so text before or
                                        // after other_<GUID> or document_<GUID> still counts
                                        // toward SizeADDDB.
                                        if (reader.GetString(0).Contains("other_" + company.GUIDDSL) || reader.GetString(0).Contains("document_" + company.GUIDDSL))
                                        {
                                            decimal size = default(decimal);
                                            size = (decimal)reader.GetInt32(1);
                                            company.SizeADDDB += size;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Telemetry.TrackException(ex);
                        // This catch ends the size pass early, so companies keep only the sizes
                        // added before the failure. WriteLog is not awaited.
                        TrackingUtil.WriteLog(new Schema.Tracking(Bd.TrackingType.Info, ex.Message, ex.StackTrace));
                    }
                }
                catch (Exception ex)
                {
                    // Reached only when the reset loop throws, for example on a null entry in the
                    // list.
                    Telemetry.TrackException(ex);
                    throw ex;
                }
                return companies;
            }
        }

        public partial class Facturacion : SQLUtil, ISQLUtil
        {
            /// <summary>
            /// Facturacion reads company data from copied dBase .DBF files instead of SQL Server
            /// and backs up through BackupFE.exe. It overrides ExecuteBackupScriptAsync and
            /// inherits the other SQLUtil members unchanged.
            /// </summary>
            public Facturacion()
            { }

            private const string DATABASE = "GeneralesSQL";
            public string Prefix => "Ct";
            public string ProductName => "Facturacion";
            /// <summary>
            /// Shared by every Facturacion instance. It stays '1' until a BackupFE output line
            /// reports an exit code other than 1, then becomes '0' until ExecuteBackupScriptAsync
            /// reads and resets it. Because of this, Facturacion backups must not run concurrently.
            /// AdminPAQ keeps its own separate flag.
            /// </summary>
            public static string backupResult = "1";

            public string GetDataBaseName(Bd.Company company)
            {
                return company.Alias;
            }

            /// <summary>
            /// Copies resource from the App subfolder of path into path itself, overwriting any
            /// file of that name; when a debugger is attached, it reads from the
            /// QuabeTix.Backup.App subfolder instead. A missing source makes ReadAllBytes throw.
            /// </summary>
            private void ExtractResource(string resource, string path)
            {
                string project = "App";
                if (Debugger.IsAttached)
                {
                    project = "QuabeTix.Backup.App";
                }
                byte[] file = File.ReadAllBytes(Path.Combine(path, project, resource));

                File.WriteAllBytes(Path.Combine(path, resource), file);
            }

            /// <summary>
            /// Attached to both OutputDataReceived and ErrorDataReceived of the BackupFE process.
            /// It runs on thread-pool threads while the asynchronous stream reads are active.
            /// </summary>
            private static void build_ErrorDataReceived(object sender, DataReceivedEventArgs e)
            {
                // Stdout and stderr are both routed here. BackupFE prints one JSON line
                // {"exitCode":n,"message":…}; any exit code but 1 (done) marks the backup as
                // failed. Other lines, and the null sent at end of stream, are ignored.
                if (e.Data != null && e.Data.StartsWith("{"))
                {
                    // For example, {"exitCode":1,...} leaves the flag at '1', while
                    // {"exitCode":3,...} sets it to '0'. The flag is only ever lowered here, so a
                    // single failing line marks the whole run as failed.
                    if (Newtonsoft.Json.Linq.JObject.Parse(e.Data).Value<int>("exitCode") != 1)
                    {
                        backupResult = "0";
                    }
                }
            }

            /// <summary>
            /// Recursively copies sourceDirName into destDirName, creating folders as needed and
            /// skipping any subfolder named exactly 'Respaldo' at every depth. Files are copied
            /// with overwrite off, so an existing file of the same name in the destination throws
            /// IOException. With copySubDirs false, only the top-level files are copied.
            /// </summary>
            private static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
            {
                DirectoryInfo dir = new DirectoryInfo(sourceDirName);

                if (!dir.Exists)
                {
                    throw new DirectoryNotFoundException("Direcotrio no encontrado: " + sourceDirName);
                }

                // The subfolder list is taken before the destination is created, so a destination
                // placed directly inside the source is not part of that list.
                DirectoryInfo[] dirs = dir.GetDirectories();
                if (!Directory.Exists(destDirName))
                {
                    Directory.CreateDirectory(destDirName);
                }

                FileInfo[] files = dir.GetFiles();
                foreach (FileInfo file in files)
                {
                    string tempPath = Path.Combine(destDirName, file.Name);
                    file.CopyTo(tempPath, false);
                }

                if (copySubDirs)
                {
                    foreach (DirectoryInfo subdir in dirs)
                    {
                        if (!subdir.Name.Equals("Respaldo"))
                        {
                            string tempPath = Path.Combine(destDirName, subdir.Name);
                            DirectoryCopy(subdir.FullName, tempPath, copySubDirs);
                        }
                    }
                }
            }

            /// <summary>
            /// Backs up a dBase company by running BackupFE.exe with three quoted arguments: the
            /// server, baseDirectory and the output folder
            /// Backups&lt;ResourceOrigin&gt;\&lt;databaseName with special characters removed, plus
            /// dateTime&gt;. The method contains no await, so it runs synchronously and blocks in
            /// WaitForExit. Success or failure is read from the static backupResult flag.
            /// </summary>
            public override async Task ExecuteBackupScriptAsync(string databaseName, string alias, string productName, string dateTime, string server, string instancia, string user,
                string password, string companyName,string ModulosIntegrados, string VersionBDD, string baseDirectory, string ResourceOrigin)
            {
                string directory = AssemblyHelper.GetSpecifiedDirectory();
                string appFile = Path.Combine(directory, "BackupFE.exe");
                // BackupFE.exe is copied next to the assembly on first use, and later calls reuse
                // that copy.
                if (!File.Exists(appFile))
                {
                    ExtractResource("BackupFE.exe", directory);
                }

                string diskLocationOld = Path.Combine(AssemblyHelper.GetSpecifiedDirectory(), "Backups" + ResourceOrigin);
                if (!Directory.Exists(diskLocationOld))
                {
                    Directory.CreateDirectory(diskLocationOld);
                }

                string baseLocationTmp = Path.Combine(diskLocationOld, ExtensionClass.RemoveSpecialCharacters(databaseName) + dateTime);
                if (!Directory.Exists(baseLocationTmp))
                {
                    Directory.CreateDirectory(baseLocationTmp);
                }

                // Backslashes are doubled in the output folder, the data directory and the server;
                // for example, C:\B\X becomes C:\\B\\X. The argument line below then wraps each
                // value in quotes and appends another doubled backslash, giving "C:\\B\\X\\".
                string pathName = (baseLocationTmp).Replace("\\", @"\\");

                string dataDirectory = baseDirectory;
                // Only one leading backslash is removed, so \\srv\datos becomes \srv\datos and,
                // after doubling, \\srv\\datos.
                if (dataDirectory.StartsWith(@"\"))
                {
                    dataDirectory = dataDirectory.Remove(0, 1);
                }
                string targetDirectoryS = dataDirectory.Replace("\\", @"\\");

                string serverS = server.Replace("\\", @"\\");


                try
                {
                    Process build = new Process();
                    // The resulting command line is "<server>\\" "<dataDir>\\" "<outDir>\\": three
                    // space-separated arguments, each ending in two backslashes before its closing
                    // quote.
                    build.StartInfo.Arguments = "\"" + serverS + @"\\"" " + "\"" + targetDirectoryS + @"\\"" "
                        + "\"" + pathName + @"\\""";
                    build.StartInfo.FileName = appFile;
                    // Redirecting the streams requires UseShellExecute to be false. Both streams
                    // go to the same handler, so the JSON result line is seen whichever stream
                    // carries it.
                    build.StartInfo.UseShellExecute = false;
                    build.StartInfo.RedirectStandardOutput = true;
                    build.StartInfo.RedirectStandardError = true;
                    build.StartInfo.CreateNoWindow = true;
                    build.ErrorDataReceived += new DataReceivedEventHandler(build_ErrorDataReceived);
                    build.OutputDataReceived += new DataReceivedEventHandler(build_ErrorDataReceived);
                    build.EnableRaisingEvents = true;
                    build.Start();

                    // Asynchronous line reading can begin only after Start. The parameterless
                    // WaitForExit also waits for both redirected streams to reach end of file, so
                    // every handler call has finished before backupResult is checked.
                    build.BeginOutputReadLine();
                    build.BeginErrorReadLine();
                    build.WaitForExit();

                    // backupResult is static and is set to "0" by the output handlers when BackupFE
                    // reports a failed exit code. It is reset to "1" before throwing so the next
                    // backup does not inherit the failure.
                    if (backupResult.Equals("0"))
                    {
                        backupResult = "1";
                        throw new Exception("No es posible generar el respaldo. \nPor favor asegúrate de cerrar la empresa.");
                    }
                }
                catch (Exception ex)
                {
                    // This catch covers only the process launch and the flag check. Errors from
                    // the resource copy and directory steps above are outside the try and
                    // propagate without telemetry.
                    Telemetry.TrackException(ex);
                    throw ex;
                }
            }

            /// <summary>
            /// Returns the two most recent documents of a dBase company. It copies mgw10008.DBF and
            /// mgw10006.DBF from companyDir into a fresh FETMP folder next to the assembly, reads
            /// document headers from the first file and fills Documento from matching records of
            /// the second. It then deletes the folder and keeps the top two by Fecha, then Folio,
            /// both descending. The method contains no await and runs synchronously, and because
            /// every call uses the same FETMP folder, calls must not overlap.
            /// </summary>
            public async Task<Schema.FacturaCompanyDetail> GetCompanyDetailsAsync(string companyDir, string companyName, bool omitsInvalidRecords = false)
            {
                Schema.FacturaCompanyDetail facturaDetail = new Bd.FacturaCompanyDetail();
                facturaDetail.FacturaDetails = new List<Schema.FacturaDetail>();
                facturaDetail.CompanyName = companyName;
                facturaDetail.Equipo = Environment.MachineName;

                string mgw10008Dir = companyDir + "\\mgw10008.DBF";
                string mgw10006Dir = companyDir + "\\mgw10006.DBF";
                string mgwTablesTmpDir = AssemblyHelper.GetSpecifiedDirectory() + "\\FETMP";
                try
                {
                    // Deleting and recreating the folder guarantees it is empty, so the
                    // non-overwriting File.Copy below cannot meet files left by an earlier run.
                    if (!Directory.Exists(mgwTablesTmpDir))
                    {
                        Directory.CreateDirectory(mgwTablesTmpDir);
                    }
                    else
                    {
                        Directory.Delete(mgwTablesTmpDir, true);
                        Directory.CreateDirectory(mgwTablesTmpDir);
                    }

                    // The readers work on these copies; the company's own files are only read
                    // once, for the copy.
                    File.Copy(mgw10008Dir, mgwTablesTmpDir + @"\mgw10008.DBF");
                    File.Copy(mgw10006Dir, mgwTablesTmpDir + @"\mgw10006.DBF");

                    // Get details of MGW10008
                    using (Stream file = File.Open(mgwTablesTmpDir + @"\mgw10008.DBF", FileMode.Open, FileAccess.Read))
                    {
                        using (DotNetDBF.DBFReader DBFReader = new DotNetDBF.DBFReader(file))
                        {
                            // Memo fields are read from the same stream as the table.
                            DBFReader.DataMemo = file;
                            DBFReader.CharEncoding = Encoding.UTF7;
                            // The loop runs at most RecordCount times and stops early when
                            // NextRecord returns null. With omitsInvalidRecords true, a record
                            // whose field 2 is null also ends the loop, so every record after it
                            // is dropped as well.
                            for (int i = DBFReader.RecordCount; i >= 1; i--)
                            {
                                object[] result = DBFReader.NextRecord();
                                if (result == null || (omitsInvalidRecords && result[2] == null))
                                {
                                    break;
                                }
                                Schema.FacturaDetail details = new Bd.FacturaDetail();
                                // Field positions are fixed: 2 Id, 3 Serie, 4 Folio, 5 Fecha, 7
                                // Nombre, 25 Estatus, 42 Total. A null field 2, 3 or 7 throws
                                // here, outside the inner guards, and fails the whole method.
                                details.Id = result[2].ToString();
                                details.Serie = result[3].ToString();
                                try
                                {
                                    // Folio arrives as eight raw bytes decoded as a double and is
                                    // parsed as int through its text. 125.0 prints as '125' and
                                    // becomes 125, while 12.5 prints as '12.5', fails int.Parse
                                    // and falls back to 0, as does a null or non-byte field.
                                    details.Folio = int.Parse(BitConverter.ToDouble((byte[])result.GetValue(4)).ToString());
                                }
                                catch (Exception)
                                {
                                    details.Folio = 0;
                                }
                                try
                                {
                                    details.Fecha = (DateTime)result.GetValue(5);
                                }
                                catch (Exception)
                                {
                                    // A missing or non-date value becomes the current time minus
                                    // ten years, which sorts below genuinely recent dates in the
                                    // final ordering.
                                    details.Fecha = DateTime.Now.AddYears(-10);
                                }
                                details.Nombre = result[7].ToString();

                                try
                                {
                                    details.Estatus = result[25].ToString();
                                }
                                catch (Exception)
                                {
                                    // The fallback 'Invalido' is not '1', so the check below turns
                                    // it into 'Activo'; only text exactly equal to '1' yields
                                    // 'Cancelado'.
                                    details.Estatus = "Invalido";
                                }

                                if (details.Estatus.Equals("1"))
                                {
                                    details.Estatus = "Cancelado";
                                }
                                else
                                {
                                    details.Estatus = "Activo";
                                }

                                try
                                {
                                    // Total is decoded from raw bytes like Folio. Math.Round(x, 2)
                                    // uses banker's rounding, so 0.125 becomes 0.12, and the text
                                    // uses the current culture's decimal separator.
                                    Double totalData = BitConverter.ToDouble((byte[])result.GetValue(42));
                                    totalData = Math.Round(totalData, 2);
                                    details.Total = totalData.ToString();
                                }
                                catch (Exception)
                                {
                                    details.Total = "0";
                                }

                                facturaDetail.FacturaDetails.Add(details);
                            }
                        }
                    }

                    // Get Document from MGW10006
                    using (Stream file = File.Open(mgwTablesTmpDir + @"\mgw10006.DBF", FileMode.Open, FileAccess.Read))
                    {
                        using (DotNetDBF.DBFReader DBFReader = new DotNetDBF.DBFReader(file))
                        {
                            DBFReader.DataMemo = file;
                            DBFReader.CharEncoding = Encoding.UTF7;
                            // The bound i > 1 allows at most RecordCount − 1 reads; for example, 5
                            // records give 4 iterations, one fewer than the i >= 1 bound of the
                            // first loop.
                            for (int i = DBFReader.RecordCount; i > 1; i--)
                            {
                                object[] result = DBFReader.NextRecord();
                                if (result == null)
                                {
                                    break;
                                }

                                // Each record is compared with every collected detail, so the work
                                // grows as records × details. When several records carry the same
                                // Id, the last one read sets Documento.
                                foreach (Schema.FacturaDetail d in facturaDetail.FacturaDetails)
                                {
                                    if (result[0] != null && result[0].ToString().Equals(d.Id))
                                    {
                                        d.Documento = result[2].ToString();
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Telemetry.TrackException(ex);
                    // A bare throw keeps the original stack trace, and the finally below still
                    // removes the temporary folder.
                    throw;
                }
                finally
                {
                    if (Directory.Exists(mgwTablesTmpDir))
                    {
                        Directory.Delete(mgwTablesTmpDir, true);
                    }
                }
                // The sort runs after all records are read. For equal dates, Folio 120 comes
                // before 115, and only the first two entries are kept.
                facturaDetail.FacturaDetails = facturaDetail.FacturaDetails.OrderByDescending(s => s.Fecha).ThenByDescending(p => p.Folio).Take(2).ToList();
                return facturaDetail;
            }

            /// <summary>
            /// Lists dBase companies from mgw00001.DBF in the folder passed as server. Every
            /// non-deleted row other than '(predeterminada)' becomes a Company whose RFC and Alias
            /// come from the first record of the MGW10000.DBF file in that company's own directory.
            /// Companies whose RFC ends up empty are dropped. The FE temporary folder next to the
            /// assembly is recreated at the start and deleted in finally.
            /// </summary>
            public async Task<List<Schema.Company>> GetEmpresasAsync(Guid productID, string server, string instancia, string user, string password)
            {
                bool success = false;
                DateTime startTime = DateTime.UtcNow;
                var timer = System.Diagnostics.Stopwatch.StartNew();
                List<Schema.Company> companies = new List<Schema.Company>();
                string mgw00001Dir = server + "\\" + "mgw00001.DBF";
                string mgwTablesTmpDir = AssemblyHelper.GetSpecifiedDirectory() + "\\FE";
                try
                {
                    if (!Directory.Exists(mgwTablesTmpDir))
                    {
                        Directory.CreateDirectory(mgwTablesTmpDir);
                    }
                    else
                    {
                        Directory.Delete(mgwTablesTmpDir, true);
                        Directory.CreateDirectory(mgwTablesTmpDir);
                    }

                    File.Copy(mgw00001Dir, mgwTablesTmpDir + @"\mgw00001.DBF");
                    using (DbfTable _table = new DbfTable(mgwTablesTmpDir + @"\mgw00001.DBF", Encoding.UTF7))
                    {
                        DbfRecord _record = new DbfRecord(_table);
                        // A single DbfRecord is reused for every row; Read fills it and returns
                        // false at the end of the table.
                        while (_table.Read(_record))
                        {
                            // ToLower makes the '(predeterminada)' test case-insensitive. Rows
                            // flagged as deleted are skipped too.
                            if ((_record.Values[1]).ToString().ToLower() != "(predeterminada)" && !_record.IsDeleted)
                            {
                                Schema.Company company = new Schema.Company();
                                company.ID = Guid.NewGuid();
                                company.Name = (_record.Values[1]).ToString();
                                company.DirectoryBase = (_record.Values[2]).ToString();
                                // Each company's MGW10000.DBF is copied into this same temporary
                                // folder. GetEmpContRFC deletes its copy afterward, so the next
                                // company's copy does not collide with it.
                                var result = GetEmpContRFC(company.DirectoryBase, mgwTablesTmpDir);
                                company.RFC = result.RFC;
                                company.Alias = result.Alias;
                                company.ProductID = productID;
                                // A company whose MGW10000.DBF is missing or unreadable comes back
                                // with an empty RFC and is dropped here; AdminPAQ keeps such
                                // companies.
                                if (!string.IsNullOrEmpty(company.RFC))
                                {
                                    companies.Add(company);
                                }
                            }
                        }
                        _table.Dispose();
                    }
                    success = true;
                }
                catch (Exception ex)
                {
                    Telemetry.TrackException(ex);
                    throw;
                }
                finally
                {
                    if (Directory.Exists(mgwTablesTmpDir))
                    {
                        Directory.Delete(mgwTablesTmpDir, true);
                    }
                    timer.Stop();
                    var dependency = new Microsoft.ApplicationInsights.DataContracts.DependencyTelemetry
                    {
                        Success = success,
                        Timestamp = startTime,
                        Duration = timer.Elapsed,
                        Name = ExtensionClass.GetMethodName(nameof(GetEmpresasAsync)),
                        Type = "SQL-FE"
                    };

                    // Set custom properties
                    dependency.Properties["ProductName"] = ProductName;
                    dependency.Properties["Companies"] = companies.Count.ToString();
                    Telemetry.TrackDependency(dependency);
                }
                return companies;
            }

            /// <summary>
            /// Returns field 5 as RFC and field 35 as Alias from the first record of MGW10000.DBF
            /// under path, reading a copy placed in tmpDir. A missing file gives two empty strings.
            /// On any error the exception is tracked and the values read so far are returned; for
            /// example, a record too short for field 35 yields an RFC with an empty alias.
            /// </summary>
            private (string RFC, string Alias) GetEmpContRFC(string path, string tmpDir)
            {
                string rfc = string.Empty;
                string alias = string.Empty;
                try
                {
                    string mgw10000Dir = path + "\\" + "MGW10000.DBF";
                    if (File.Exists(mgw10000Dir))
                    {
                        File.Copy(mgw10000Dir, tmpDir + @"\MGW10000.DBF");
                        using (Stream file = File.Open(tmpDir + @"\MGW10000.DBF", FileMode.Open, FileAccess.Read))
                        {
                            using (DotNetDBF.DBFReader DBFReader = new DotNetDBF.DBFReader(file))
                            {
                                DBFReader.DataMemo = file;
                                // Only the first record is read. A null record makes the indexing
                                // throw, which the catch turns into the empty result.
                                object[] result = DBFReader.NextRecord();
                                rfc = result[5].ToString();
                                alias = result[35].ToString();
                            }
                        }
                    }
                    return (rfc, alias);
                }
                catch (Exception ex)
                {
                    Telemetry.TrackException(ex);
                    return (rfc, alias);
                }
                finally
                {
                    // The copy made above is removed under the same name.
                    if (File.Exists(tmpDir + @"\MGW10000.DBF"))
                    {
                        File.Delete(tmpDir + @"\MGW10000.DBF");
                    }
                }
            }

            /// <summary>
            /// Measures each company's folder tree on disk instead of querying SQL Server.
            /// SizeCompanyDB becomes the total size of every file under DirectoryBase in KB to two
            /// decimals, and SizeADDDB stays 0. A missing directory leaves both sizes at 0, and the
            /// scan runs synchronously because the method contains no await.
            /// </summary>
            public async Task<List<Schema.Company>> GetCompaniesSizeAsync(List<Schema.Company> companies, string server, string instancia, string user, string password)
            {
                foreach (Schema.Company company in companies)
                {
                    decimal size = default(decimal);
                    company.SizeCompanyDB = size;
                    size = default(decimal);
                    company.SizeADDDB = size;
                    if (Directory.Exists(company.DirectoryBase))
                    {
                        List<string> dirs = Directory.GetDirectories(company.DirectoryBase, "*", SearchOption.AllDirectories).ToList();
                        // GetDirectories with AllDirectories leaves out the starting folder, so it
                        // is added here to count the files directly inside DirectoryBase.
                        dirs.Add(company.DirectoryBase);
                        double sizeOfDir = 0;
                        double sizeOfDirKB = 0;
                        foreach (string itemDir in dirs)
                        {
                            DirectoryInfo itemCompanyDir = new DirectoryInfo(itemDir);
                            foreach (FileInfo file in itemCompanyDir.GetFiles())
                            {
                                // sizeOfDirKB accumulates FileInfo.Length, which is in bytes; the
                                // conversion to KB happens once below.
                                sizeOfDirKB += file.Length;
                            }
                        }
                        // Example: files of 1,000, 2,000 and 3,000 bytes sum to 6,000, and 6,000 /
                        // 1024 = 5.859375, which rounds away from zero to 5.86 KB. The value
                        // passes through float, so only about seven significant digits survive.
                        sizeOfDir += (float)Math.Round((float)(sizeOfDirKB / 1024), 2, MidpointRounding.AwayFromZero);
                        company.SizeCompanyDB = (decimal)sizeOfDir;
                    }
                }
                return companies;
            }
        }

        public partial class AdminPAQ : SQLUtil, ISQLUtil
        {
            /// <summary>
            /// AdminPAQ follows the same approach as Facturacion: dBase files instead of SQL Server
            /// and BackupFE.exe for backups. It uses its own temporary folder names, AdmPAQ and
            /// AdmTMP, and its own static backupResult flag.
            /// </summary>
            public AdminPAQ()
            { }

            private const string DATABASE = "GeneralesSQL";
            public string Prefix => "Ct";
            public string ProductName => "AdminPAQ";
            /// <summary>
            /// Separate from Facturacion.backupResult, although both are driven by output from the
            /// same BackupFE.exe. It holds '0' after a failing exit code until
            /// ExecuteBackupScriptAsync resets it.
            /// </summary>
            public static string backupResult = "1";

            public string GetDataBaseName(Bd.Company company)
            {
                return company.Alias;
            }

            /// <summary>
            /// Same step as in Facturacion: copies the resource from the App subfolder, or
            /// QuabeTix.Backup.App under a debugger, into path.
            /// </summary>
            private void ExtractResource(string resource, string path)
            {
                string project = "App";
                if (Debugger.IsAttached)
                {
                    project = "QuabeTix.Backup.App";
                }
                byte[] file = File.ReadAllBytes(Path.Combine(path, project, resource));

                File.WriteAllBytes(Path.Combine(path, resource), file);
            }

            private static void build_ErrorDataReceived(object sender, DataReceivedEventArgs e)
            {
                // Both redirected streams arrive here. BackupFE's JSON line with an exit code
                // other than 1 sets the failure flag, and the null end-of-stream marker is skipped.
                if (e.Data != null && e.Data.StartsWith("{"))
                {
                    if (Newtonsoft.Json.Linq.JObject.Parse(e.Data).Value<int>("exitCode") != 1)
                    {
                        backupResult = "0";
                    }
                }
            }

            /// <summary>
            /// Same recursive copy as Facturacion.DirectoryCopy: 'Respaldo' folders are skipped at
            /// every depth, and existing destination files cause IOException.
            /// </summary>
            private static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
            {
                DirectoryInfo dir = new DirectoryInfo(sourceDirName);

                if (!dir.Exists)
                {
                    throw new DirectoryNotFoundException("Direcotrio no encontrado: " + sourceDirName);
                }

                DirectoryInfo[] dirs = dir.GetDirectories();
                if (!Directory.Exists(destDirName))
                {
                    Directory.CreateDirectory(destDirName);
                }

                FileInfo[] files = dir.GetFiles();
                foreach (FileInfo file in files)
                {
                    string tempPath = Path.Combine(destDirName, file.Name);
                    file.CopyTo(tempPath, false);
                }

                if (copySubDirs)
                {
                    foreach (DirectoryInfo subdir in dirs)
                    {
                        if (!subdir.Name.Equals("Respaldo"))
                        {
                            string tempPath = Path.Combine(destDirName, subdir.Name);
                            DirectoryCopy(subdir.FullName, tempPath, copySubDirs);
                        }
                    }
                }
            }

            /// <summary>
            /// Same BackupFE.exe flow as in Facturacion. The arguments are the server, the data
            /// directory without one leading backslash, and the output folder, each with
            /// backslashes doubled; the flag is read after the process exits.
            /// </summary>
            public override async Task ExecuteBackupScriptAsync(string databaseName, string alias, string productName, string dateTime, string server, string instancia, string user,
                string password, string companyName, string ModulosIntegrados, string VersionBDD, string baseDirectory, string ResourceOrigin)
            {
                string directory = AssemblyHelper.GetSpecifiedDirectory();
                string appFile = Path.Combine(directory, "BackupFE.exe");
                if (!File.Exists(appFile))
                {
                    ExtractResource("BackupFE.exe", directory);
                }

                string diskLocationOld = Path.Combine(AssemblyHelper.GetSpecifiedDirectory(), "Backups" + ResourceOrigin);
                if (!Directory.Exists(diskLocationOld))
                {
                    Directory.CreateDirectory(diskLocationOld);
                }

                string baseLocationTmp = Path.Combine(diskLocationOld, ExtensionClass.RemoveSpecialCharacters(databaseName) + dateTime);
                if (!Directory.Exists(baseLocationTmp))
                {
                    Directory.CreateDirectory(baseLocationTmp);
                }

                string pathName = (baseLocationTmp).Replace("\\", @"\\");

                string dataDirectory = baseDirectory;
                if (dataDirectory.StartsWith(@"\"))
                {
                    dataDirectory = dataDirectory.Remove(0, 1);
                }
                string targetDirectoryS = dataDirectory.Replace("\\", @"\\");

                string serverS = server.Replace("\\", @"\\");

                try
                {
                    Process build = new Process();
                    // As in Facturacion, each of the three arguments is quoted and ends in a
                    // doubled backslash before its closing quote.
                    build.StartInfo.Arguments = "\"" + serverS + @"\\"" " + "\"" + targetDirectoryS + @"\\"" "
                        + "\"" + pathName + @"\\""";
                    build.StartInfo.FileName = appFile;
                    build.StartInfo.UseShellExecute = false;
                    build.StartInfo.RedirectStandardOutput = true;
                    build.StartInfo.RedirectStandardError = true;
                    build.StartInfo.CreateNoWindow = true;
                    build.ErrorDataReceived += new DataReceivedEventHandler(build_ErrorDataReceived);
                    build.OutputDataReceived += new DataReceivedEventHandler(build_ErrorDataReceived);
                    build.EnableRaisingEvents = true;
                    build.Start();

                    build.BeginOutputReadLine();
                    build.BeginErrorReadLine();
                    // The parameterless WaitForExit returns only after the redirected streams
                    // reach end of file, so the flag reflects every line BackupFE wrote.
                    build.WaitForExit();

                    if (backupResult.Equals("0"))
                    {
                        backupResult = "1";
                        throw new Exception("No es posible generar el respaldo. \nPor favor asegúrate de cerrar la empresa.");
                    }
                }
                catch (Exception ex)
                {
                    Telemetry.TrackException(ex);
                    throw ex;
                }
            }

            /// <summary>
            /// Same algorithm as Facturacion.GetCompanyDetailsAsync, but it uses an AdmPAQ
            /// temporary folder next to the assembly and returns AdminPAQDetail objects. Because
            /// every call uses that folder, calls must not overlap.
            /// </summary>
            public async Task<Schema.AdminPAQCompanyDetail> GetCompanyDetailsAsync(string companyDir, string companyName, bool omitsInvalidRecords = false)
            {
                Schema.AdminPAQCompanyDetail adminPAQDetail = new Bd.AdminPAQCompanyDetail();
                adminPAQDetail.AdminPAQDetails = new List<Schema.AdminPAQDetail>();
                adminPAQDetail.CompanyName = companyName;
                adminPAQDetail.Equipo = Environment.MachineName;

                string mgw10008Dir = companyDir + "\\mgw10008.DBF";
                string mgw10006Dir = companyDir + "\\mgw10006.DBF";
                string mgwTablesTmpDir = AssemblyHelper.GetSpecifiedDirectory() + @"\AdmPAQ";
                try
                {
                    if (!Directory.Exists(mgwTablesTmpDir))
                    {
                        Directory.CreateDirectory(mgwTablesTmpDir);
                    }
                    else
                    {
                        Directory.Delete(mgwTablesTmpDir, true);
                        Directory.CreateDirectory(mgwTablesTmpDir);
                    }

                    File.Copy(mgw10008Dir, mgwTablesTmpDir + @"\mgw10008.DBF");
                    File.Copy(mgw10006Dir, mgwTablesTmpDir + @"\mgw10006.DBF");

                    // Get details of MGW10008
                    using (Stream file = File.Open(mgwTablesTmpDir + @"\mgw10008.DBF", FileMode.Open, FileAccess.Read))
                    {
                        using (DotNetDBF.DBFReader DBFReader = new DotNetDBF.DBFReader(file))
                        {
                            DBFReader.DataMemo = file;
                            DBFReader.CharEncoding = Encoding.UTF7;
                            for (int i = DBFReader.RecordCount; i >= 1; i--)
                            {
                                object[] result = DBFReader.NextRecord();
                                // As in Facturacion, a null record, or a null field 2 when
                                // omitsInvalidRecords is set, ends the whole loop rather than
                                // skipping one record.
                                if (result == null || (omitsInvalidRecords && result[2] == null))
                                {
                                    break;
                                }
                                Schema.AdminPAQDetail details = new Bd.AdminPAQDetail();
                                details.Id = result[2].ToString();
                                details.Serie = result[3].ToString();
                                try
                                {
                                    // For example, bytes encoding 7.0 give Folio 7, while a
                                    // fractional or undecodable value gives 0.
                                    details.Folio = int.Parse(BitConverter.ToDouble((byte[])result.GetValue(4)).ToString());
                                }
                                catch (Exception)
                                {
                                    details.Folio = 0;
                                }
                                try
                                {
                                    details.Fecha = (DateTime)result.GetValue(5);
                                }
                                catch (Exception)
                                {
                                    // An unreadable date becomes the current time minus ten years,
                                    // which sorts such documents last in the final ordering.
                                    details.Fecha = DateTime.Now.AddYears(-10);
                                }
                                details.Nombre = result[7].ToString();

                                try
                                {
                                    details.Estatus = result[25].ToString();
                                }
                                catch (Exception)
                                {
                                    details.Estatus = "Invalido";
                                }

                                if (details.Estatus.Equals("1"))
                                {
                                    details.Estatus = "Cancelado";
                                }
                                else
                                {
                                    details.Estatus = "Activo";
                                }

                                try
                                {
                                    Double totalData = BitConverter.ToDouble((byte[])result.GetValue(42));
                                    totalData = Math.Round(totalData, 2);
                                    details.Total = totalData.ToString();
                                }
                                catch (Exception)
                                {
                                    details.Total = "0";
                                }

                                adminPAQDetail.AdminPAQDetails.Add(details);
                            }
                        }
                    }

                    // Get Document from MGW10006
                    using (Stream file = File.Open(mgwTablesTmpDir + @"\mgw10006.DBF", FileMode.Open, FileAccess.Read))
                    {
                        using (DotNetDBF.DBFReader DBFReader = new DotNetDBF.DBFReader(file))
                        {
                            DBFReader.DataMemo = file;
                            DBFReader.CharEncoding = Encoding.UTF7;
                            // Unlike Facturacion's second loop, the bound i >= 1 allows
                            // RecordCount reads; for example, 5 records give 5 iterations.
                            for (int i = DBFReader.RecordCount; i >= 1; i--)
                            {
                                object[] result = DBFReader.NextRecord();
                                if (result == null)
                                {
                                    break;
                                }

                                foreach (Schema.AdminPAQDetail d in adminPAQDetail.AdminPAQDetails)
                                {
                                    if (result[0] != null && result[0].ToString().Equals(d.Id))
                                    {
                                        d.Documento = result[2].ToString();
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Telemetry.TrackException(ex);
                    throw;
                }
                finally
                {
                    if (Directory.Exists(mgwTablesTmpDir))
                    {
                        Directory.Delete(mgwTablesTmpDir, true);
                    }
                }
                // Keeps the two entries with the newest Fecha, using Folio descending to order
                // equal dates.
                adminPAQDetail.AdminPAQDetails = adminPAQDetail.AdminPAQDetails.OrderByDescending(s => s.Fecha).ThenByDescending(p => p.Folio).Take(2).ToList();
                return adminPAQDetail;
            }

            /// <summary>
            /// Same listing as Facturacion.GetEmpresasAsync, but it uses an AdmTMP folder and sends
            /// Type 'SQL-AdminPAQ'. Every non-default, non-deleted company is kept, even when its
            /// RFC is empty.
            /// </summary>
            public async Task<List<Schema.Company>> GetEmpresasAsync(Guid productID, string server, string instancia, string user, string password)
            {
                bool success = false;
                DateTime startTime = DateTime.UtcNow;
                var timer = System.Diagnostics.Stopwatch.StartNew();
                List<Schema.Company> companies = new List<Schema.Company>();
                string mgw00001Dir = server + "\\" + "mgw00001.DBF";
                string mgwTablesTmpDir = AssemblyHelper.GetSpecifiedDirectory() + "\\AdmTMP";
                try
                {
                    if (!Directory.Exists(mgwTablesTmpDir))
                    {
                        Directory.CreateDirectory(mgwTablesTmpDir);
                    }
                    else
                    {
                        Directory.Delete(mgwTablesTmpDir, true);
                        Directory.CreateDirectory(mgwTablesTmpDir);
                    }

                    File.Copy(mgw00001Dir, mgwTablesTmpDir + @"\mgw00001.DBF");
                    using (DbfTable _table = new DbfTable(mgwTablesTmpDir + @"\mgw00001.DBF", Encoding.UTF7))
                    {
                        DbfRecord _record = new DbfRecord(_table);
                        while (_table.Read(_record))
                        {
                            if ((_record.Values[1]).ToString().ToLower() != "(predeterminada)" && !_record.IsDeleted)
                            {
                                Schema.Company company = new Schema.Company();
                                company.ID = Guid.NewGuid();
                                company.Name = (_record.Values[1]).ToString();
                                company.DirectoryBase = (_record.Values[2]).ToString();
                                var result = GetEmpContRFC(company.DirectoryBase, mgwTablesTmpDir);
                                company.RFC = result.RFC;
                                company.Alias = result.Alias;
                                company.ProductID = productID;
                                companies.Add(company);
                            }
                        }
                        _table.Dispose();
                        // The temporary folder is removed here, right after the table is closed,
                        // and again in finally if it still exists; the Exists checks make the
                        // second attempt do nothing.
                        if (Directory.Exists(mgwTablesTmpDir))
                        {
                            Directory.Delete(mgwTablesTmpDir, true);
                        }
                    }
                    success = true;
                }
                catch (Exception ex)
                {
                    Telemetry.TrackException(ex);
                    throw ex;
                }
                finally
                {
                    if (Directory.Exists(mgwTablesTmpDir))
                    {
                        Directory.Delete(mgwTablesTmpDir, true);
                    }
                    timer.Stop();
                    var dependency = new Microsoft.ApplicationInsights.DataContracts.DependencyTelemetry
                    {
                        Success = success,
                        Timestamp = startTime,
                        Duration = timer.Elapsed,
                        Name = ExtensionClass.GetMethodName(nameof(GetEmpresasAsync)),
                        Type = "SQL-AdminPAQ"
                    };

                    // Set custom properties
                    dependency.Properties["ProductName"] = ProductName;
                    dependency.Properties["Companies"] = companies.Count.ToString();
                    Telemetry.TrackDependency(dependency);
                }
                return companies;
            }

            /// <summary>
            /// Same as Facturacion.GetEmpContRFC: field 5 of the first MGW10000.DBF record is the
            /// RFC and field 35 the Alias, errors return what was read, and the tmpDir copy is
            /// always removed.
            /// </summary>
            private (string RFC, string Alias) GetEmpContRFC(string path, string tmpDir)
            {
                string rfc = string.Empty;
                string alias = string.Empty;
                try
                {
                    string mgw10000Dir = path + "\\" + "MGW10000.DBF";
                    if (File.Exists(mgw10000Dir))
                    {
                        File.Copy(mgw10000Dir, tmpDir + @"\MGW10000.DBF");
                        using (Stream file = File.Open(tmpDir + @"\MGW10000.DBF", FileMode.Open, FileAccess.Read))
                        {
                            using (DotNetDBF.DBFReader DBFReader = new DotNetDBF.DBFReader(file))
                            {
                                DBFReader.DataMemo = file;
                                object[] result = DBFReader.NextRecord();
                                rfc = result[5].ToString();
                                alias = result[35].ToString();
                            }
                        }
                    }
                    return (rfc, alias);
                }
                catch (Exception ex)
                {
                    Telemetry.TrackException(ex);
                    return (rfc, alias);
                }
                finally
                {
                    // The copy made above is removed under the same name.
                    if (File.Exists(tmpDir + @"\MGW10000.DBF"))
                    {
                        File.Delete(tmpDir + @"\MGW10000.DBF");
                    }
                }
            }

            /// <summary>
            /// Disk-based sizing as in Facturacion: the byte total of every file under
            /// DirectoryBase is divided by 1024 and rounded to two decimals, and SizeADDDB stays 0.
            /// </summary>
            public async Task<List<Schema.Company>> GetCompaniesSizeAsync(List<Schema.Company> companies, string server, string instancia, string user, string password)
            {
                foreach (Schema.Company company in companies)
                {
                    decimal size = default(decimal);
                    company.SizeCompanyDB = size;
                    size = default(decimal);
                    company.SizeADDDB = size;
                    if (Directory.Exists(company.DirectoryBase))
                    {
                        List<string> dirs = Directory.GetDirectories(company.DirectoryBase, "*", SearchOption.AllDirectories).ToList();
                        dirs.Add(company.DirectoryBase);
                        double sizeOfDir = 0;
                        double sizeOfDirKB = 0;
                        foreach (string itemDir in dirs)
                        {
                            DirectoryInfo itemCompanyDir = new DirectoryInfo(itemDir);
                            foreach (FileInfo file in itemCompanyDir.GetFiles())
                            {
                                sizeOfDirKB += file.Length;
                            }
                        }
                        sizeOfDir += (float)Math.Round((float)(sizeOfDirKB / 1024), 2, MidpointRounding.AwayFromZero);
                        company.SizeCompanyDB = (decimal)sizeOfDir;
                    }
                }
                return companies;
            }
        }

        /// <summary>
        /// ISQLUtil whose list of source databases arrives as JSON in the instancia argument rather
        /// than from a catalog database. Each listed database, whether an Access file or SQL
        /// Server, becomes one Company whose Alias holds a JSON array of the business entities
        /// found inside it.
        /// </summary>
        public class ComercialSP : SQLUtil, ISQLUtil
        {
            public ComercialSP()
            { }

            private const string DATABASE = "ComercialSP";

            public string ProductName => "Comercial SP";
            public string Prefix => "";

            public string GetDataBaseName(Bd.Company company)
            {
                return company.Alias;
            }

            /// <summary>
            /// Returns the list unchanged; no detail fields are filled for this product.
            /// </summary>
            public async Task<List<Schema.Company>> GetCompaniesDetailsAsync(List<Schema.Company> companies, string server, string instancia, string user, string password, string productName)
            {
                return companies;
            }

            /// <summary>
            /// Deserializes instancia into ComercialSPDB entries and, for each entry, reads owned,
            /// non-deleted business entities with their ID, official name and official number (as
            /// RFC). DBEngine '1' opens an Access file through the Jet 4.0 OLE DB provider; any
            /// other value connects to SQL Server on localhost. RFC is set to the marker 'Access'
            /// or 'SQL', IdParams to the numeric DBEngine (a non-numeric value throws
            /// FormatException), and Instance to the whole JSON text.
            /// </summary>
            public async Task<List<Schema.Company>> GetEmpresasAsync(Guid productID, string server, string instancia, string user, string password)
            {
                bool success = false;
                DateTime startTime = DateTime.UtcNow;
                var timer = System.Diagnostics.Stopwatch.StartNew();
                List<Schema.Company> companies = new List<Schema.Company>();
                try
                {
                    List<Schema.ComercialSPDB> comercialSPDB = JsonConvert.DeserializeObject<List<Schema.ComercialSPDB>>(instancia);
                    Console.WriteLine(comercialSPDB);
                    foreach (Schema.ComercialSPDB comercialSPDBItem in comercialSPDB)
                    {

                        if (comercialSPDBItem.DBEngine == "1")
                        {
                            // Name is the last path segment without '.mdb'; for example,
                            // C:\Datos\Tienda.mdb gives Tienda. The replacement is case-sensitive,
                            // so '.MDB' would remain.
                            string name = comercialSPDBItem.DataSource.Split("\\").LastOrDefault().Replace(".mdb", "");
                            var builder = $"Provider=Microsoft.Jet.OLEDB.4.0;Data Source={comercialSPDBItem.DataSource};Password ={comercialSPDBItem.Password};";
                            // The WHERE clause keeps entities with IsOwned non-zero and DeletedOn
                            // NULL. The LEFT JOIN keeps entities without a main-info row, whose
                            // RFC column comes back NULL.
                            var query = @"SELECT orgBusinessEntity.BusinessEntityID, orgBusinessEntity.OfficialName, orgBusinessEntityMainInfo.OfficialNumber AS RFC FROM orgBusinessEntity LEFT JOIN orgBusinessEntityMainInfo ON orgBusinessEntity.BusinessEntityID = orgBusinessEntityMainInfo.BusinessEntityID WHERE (((orgBusinessEntity.IsOwned)<>0) AND ((orgBusinessEntity.DeletedOn) Is Null));";
                            using (var connection = new OleDbConnection(builder))
                            {
                                using (var command = new OleDbCommand(query, connection))
                                {
                                    connection.Open();
                                    DataTable dt = new DataTable();
                                    // Fill loads the whole result into dt, so the Access
                                    // connection is needed only until Fill returns.
                                    using (OleDbDataAdapter adapter = new OleDbDataAdapter() { SelectCommand = command })
                                    {
                                        adapter.Fill(dt);
                                    }
                                    Schema.Company company = new Schema.Company();
                                    company.ID = Guid.NewGuid();
                                    // In this branch DBEngine is '1', so every Access company gets
                                    // IdParams 1.
                                    company.IdParams = int.Parse(comercialSPDBItem.DBEngine);
                                    company.Name = name;
                                    company.DirectoryBase = comercialSPDBItem.DataSource;
                                    company.ProductID = productID;
                                    company.Server = server;
                                    company.Instance = instancia;
                                    company.RFC = "Access";
                                    company.User = user;
                                    company.Password = password;
                                    companies.Add(company);

                                    List<Schema.CompaniesComSP> companiescsplist = new List<Schema.CompaniesComSP>();
                                    foreach (DataRow dr in dt.Rows)
                                    {
                                        Schema.CompaniesComSP companiescsp = new Schema.CompaniesComSP();
                                        companiescsp.BusinessEntityID = dr["BusinessEntityID"].ToString();
                                        companiescsp.OfficialName = dr["OfficialName"].ToString();
                                        // A NULL RFC arrives as DBNull, whose ToString() returns
                                        // an empty string.
                                        companiescsp.RFC = dr["RFC"].ToString();
                                        companiescsplist.Add(companiescsp);
                                    }
                                    // Entities are stored as a JSON array in Alias, one object per
                                    // row, in query order; an empty result serializes as [].
                                    company.Alias = JsonConvert.SerializeObject(companiescsplist);
                                }
                            }

                            Console.WriteLine("mdb");
                        }
                        else
                        {
                            Console.WriteLine("sql");
                            // Only the segment after the first backslash is used as the instance:
                            // PC\SQLEXPRESS gives instance SQLEXPRESS on localhost, and a
                            // DataSource without a backslash connects to the default instance. The
                            // host part of DataSource is not used.
                            string[] DataSource = comercialSPDBItem.DataSource.Split("\\");

                            string connectionString = GetStringConnection("localhost", DataSource.Length > 1 ? DataSource[1] : null, comercialSPDBItem.User, comercialSPDBItem.Password, comercialSPDBItem.InitialCatalog);
                            using (SqlConnection connection = new SqlConnection(connectionString))
                            {
                                await connection.OpenAsync();

                                using (SqlCommand cmd = new SqlCommand("SELECT orgBusinessEntity.BusinessEntityID, orgBusinessEntity.OfficialName, orgBusinessEntityMainInfo.OfficialNumber AS RFC FROM orgBusinessEntity LEFT JOIN orgBusinessEntityMainInfo ON orgBusinessEntity.BusinessEntityID = orgBusinessEntityMainInfo.BusinessEntityID WHERE (((orgBusinessEntity.IsOwned)<>0) AND ((orgBusinessEntity.DeletedOn) Is Null));", connection))
                                {
                                    cmd.CommandTimeout = 0;
                                    SqlDataReader reader = await cmd.ExecuteReaderAsync();

                                    // The Company is built before any row is read, so it is added
                                    // even when the query returns no entities.
                                    Schema.Company company = new Schema.Company();
                                    company.ID = Guid.NewGuid();
                                    company.IdParams = int.Parse(comercialSPDBItem.DBEngine);
                                    company.Name = comercialSPDBItem.InitialCatalog;

                                    company.DirectoryBase = comercialSPDBItem.DataSource;
                                    company.ProductID = productID;
                                    company.Server = server;
                                    company.Instance = instancia;
                                    company.RFC = "SQL";
                                    company.User = user;
                                    company.Password = password;
                                    companies.Add(company);

                                    List<Schema.CompaniesComSP> companiescsplist = new List<Schema.CompaniesComSP>();
                                    while (await reader.ReadAsync())
                                    {
                                        Schema.CompaniesComSP companiescsp = new Schema.CompaniesComSP();
                                        // BusinessEntityID is read as a 64-bit integer here.
                                        // GetString on OfficialName or RFC throws if the LEFT JOIN
                                        // left that column NULL.
                                        companiescsp.BusinessEntityID = reader.GetInt64(0).ToString();
                                        companiescsp.OfficialName = reader.GetString(1);
                                        companiescsp.RFC = reader.GetString(2);
                                        companiescsplist.Add(companiescsp);
                                    }
                                    company.Alias = JsonConvert.SerializeObject(companiescsplist);
                                }
                            }
                        }
                    }
                    success = true;
                }
                catch (Exception ex)
                {
                    Telemetry.TrackException(ex);
                    throw ex;
                }
                finally
                {
                    timer.Stop();
                    // Create a dependency telemetry
                    var dependency = new Microsoft.ApplicationInsights.DataContracts.DependencyTelemetry
                    {
                        Success = success,
                        Timestamp = startTime,
                        Duration = timer.Elapsed,
                        Name = ExtensionClass.GetMethodName(nameof(GetEmpresasAsync)),
                        Type = "SQL"
                    };

                    // Set custom properties
                    dependency.Properties["ProductName"] = ProductName;
                    dependency.Properties["Companies"] = companies.Count.ToString();
                    Telemetry.TrackDependency(dependency);
                }
                return companies;
            }

            /// <summary>
            /// Reads CIDEMPRESA, CGUIDDSL and CRFCEMPRESA from each company's admParametros and
            /// copies RFC and GUIDDSL onto the company whose IdParams matches, first match wins.
            /// There is no per-company catch, so the first database that fails aborts the whole
            /// pass and is tracked and rethrown.
            /// </summary>
            public async Task<List<Schema.Company>> GetCompaniesGuidsAsync(List<Schema.Company> companies, string server, string instancia, string user, string password)
            {
                bool success = false;
                DateTime startTime = DateTime.UtcNow;
                var timer = System.Diagnostics.Stopwatch.StartNew();
                List<Schema.Company> tmpCompanies = new List<Schema.Company>();
                try
                {
                    foreach (Schema.Company company in companies)
                    {
                        string databaseName = GetDataBaseName(company);
                        string connectionString = GetStringConnection(server, instancia, user, password, databaseName);
                        using (SqlConnection connection = new SqlConnection(connectionString))
                        {
                            await connection.OpenAsync();

                            using (SqlCommand cmd = new SqlCommand("SELECT [CIDEMPRESA], [CGUIDDSL], [CRFCEMPRESA]  FROM [dbo].[admParametros]", connection))
                            {
                                cmd.CommandTimeout = 0;
                                SqlDataReader reader = await cmd.ExecuteReaderAsync();
                                while (await reader.ReadAsync())
                                {
                                    Schema.Company newCompany = new Schema.Company();
                                    newCompany.IdParams = reader.GetInt32(0);
                                    newCompany.GUIDDSL = reader.GetString(1);
                                    newCompany.RFC = reader.GetString(2);
                                    tmpCompanies.Add(newCompany);
                                }
                            }
                        }
                    }
                    for (int i = 0; i < companies.Count; i++)
                    {
                        Schema.Company tmpCompany = tmpCompanies.FirstOrDefault(p => p.IdParams == companies[i].IdParams);
                        if (tmpCompany != null)
                        {
                            companies[i].RFC = tmpCompany.RFC;
                            companies[i].GUIDDSL = tmpCompany.GUIDDSL;
                        }
                    }
                    success = true;
                }
                catch (Exception ex)
                {
                    Telemetry.TrackException(ex);
                    throw ex;
                }
                finally
                {
                    timer.Stop();
                    // Create a dependency telemetry
                    var dependency = new Microsoft.ApplicationInsights.DataContracts.DependencyTelemetry
                    {
                        Success = success,
                        Timestamp = startTime,
                        Duration = timer.Elapsed,
                        Name = ExtensionClass.GetMethodName(nameof(GetCompaniesGuidsAsync)),
                        Type = "SQL"
                    };

                    // Set custom properties
                    dependency.Properties["ProductName"] = ProductName;
                    dependency.Properties["Companies"] = companies.Count.ToString();
                    Telemetry.TrackDependency(dependency);
                }
                return companies;
            }

            /// <summary>
            /// Only resets both size fields to zero; no size is measured for this product.
            /// </summary>
            public async Task<List<Schema.Company>> GetCompaniesSizeAsync(List<Schema.Company> companies, string server, string instancia, string user, string password)
            {
                foreach (Schema.Company company in companies)
                {
                    decimal size = default(decimal);
                    company.SizeCompanyDB = size;
                    size = default(decimal);
                    company.SizeADDDB = size;
                }
                return companies;
            }
        }


        /// <summary>
        /// ISQLUtil whose catalog database is CompacWAdmin. Companies are listed from its Empresas
        /// table, and each company database is named by the last folder of its data path.
        /// </summary>
        public class Comercial : SQLUtil, ISQLUtil
        {
            public Comercial()
            { }

            private const string DATABASE = "CompacWAdmin";

            public string ProductName => "Comercial";
            public string Prefix => "ad";

            public string GetDataBaseName(Bd.Company company)
            {
                return company.Alias;
            }

            /// <summary>
            /// For each company, connects with the server and credentials stored on that Company.
            /// It fills PremiumCompanyDtl with the two newest admDocumentos rows and their concept
            /// names, plus the server version and this machine's name. Any failure is rethrown as a
            /// generic message after earlier companies were already updated in place.
            /// </summary>
            public async Task<List<Schema.Company>> GetCompaniesDetailsAsync(List<Schema.Company> companies, string server, string instancia, string user,
                string password, string productName)
            {
                bool success = false;
                DateTime startTime = DateTime.UtcNow;
                var timer = System.Diagnostics.Stopwatch.StartNew();
                try
                {
                    foreach (Schema.Company company in companies)
                    {
                        Bd.PremiumCompanyDetail companyDetail = new Bd.PremiumCompanyDetail();
                        companyDetail.PremiumDetails = new List<Schema.PremiumDetails>();
                        company.PremiumCompanyDtl = new Schema.PremiumCompanyDetail();
                        companyDetail.CompanyName = company.Name;
                        companyDetail.ProductName = productName;
                        string databaseName = GetDataBaseName(company);
                        string connectionString = GetStringConnection(company.Server, company.Instance, company.User, company.Password, databaseName);
                        using (SqlConnection connection = new SqlConnection(connectionString))
                        {
                            await connection.OpenAsync();

                            // TOP (2) with ORDER BY CFECHA desc picks the two newest documents.
                            // The inner join drops documents without a matching admConceptos row,
                            // and Cancelado is 'No' only when CCANCELADO = 0.
                            SqlCommand cmd = new SqlCommand(@"SELECT TOP (2) dbo.admDocumentos.CFECHA AS [Fecha documento], dbo.admConceptos.CNOMBRECONCEPTO AS Concepto,
                                                   dbo.admDocumentos.CSERIEDOCUMENTO AS Serie, dbo.admDocumentos.CFOLIO AS Folio, dbo.admDocumentos.CRFC AS RFC,
                                                   dbo.admDocumentos.CRAZONSOCIAL AS [Razón Social], dbo.admDocumentos.CTOTAL AS [Total Documento], CASE WHEN
                                                   CCANCELADO = 0 THEN 'No' ELSE 'Si' END AS Cancelado, dbo.admDocumentos.COBSERVACIONES AS Observaciones
                                                   FROM dbo.admDocumentos
                                                   INNER JOIN dbo.admConceptos ON dbo.admDocumentos.CIDCONCEPTODOCUMENTO = dbo.admConceptos.CIDCONCEPTODOCUMENTO
                                                   ORDER BY [CFECHA] desc", connection);
                            try
                            {
                                cmd.CommandTimeout = 0;
                                SqlDataReader reader = await cmd.ExecuteReaderAsync();

                                while (await reader.ReadAsync())
                                {
                                    Schema.PremiumDetails details = new Bd.PremiumDetails();
                                    details.FechaDocumento = reader.GetDateTime(0).ToString();
                                    details.Concepto = reader.GetString(1);
                                    details.Serie = reader.GetString(2);
                                    // GetDouble does not convert other numeric types, so CFOLIO
                                    // and CTOTAL must come back as float for these reads to
                                    // succeed.
                                    details.Folio = reader.GetDouble(3);
                                    details.RFC = reader.GetString(4);
                                    details.RazonSocial = reader.GetString(5);
                                    details.TotalDocumento = reader.GetDouble(6);
                                    details.Estatus = reader.GetString(7);
                                    if (!reader.IsDBNull(8))
                                    {
                                        details.Observaciones = reader.GetString(8);
                                        // Text longer than 20 characters is cut to its first 19: a
                                        // 25-character text keeps 19 characters, while one of
                                        // exactly 20 is kept whole.
                                        if (details.Observaciones.Length > 20)
                                        {
                                            details.Observaciones = details.Observaciones.Substring(0, 19);
                                        }
                                    }
                                    else
                                    {
                                        details.Observaciones = string.Empty;
                                    }

                                    // TimeStamp repeats the document date from column 0, formatted
                                    // with the current culture.
                                    details.TimeStamp = reader.GetDateTime(0).ToString();
                                    companyDetail.PremiumDetails.Add(details);
                                }

                                cmd.Dispose();
                                reader.Close();
                            }
                            finally
                            {
                                if (cmd != null) ((IDisposable)cmd).Dispose();
                            }

                            cmd = new SqlCommand("SELECT CAST(SERVERPROPERTY('ProductVersion') as nvarchar(128))", connection);
                            try
                            {
                                cmd.CommandTimeout = 0;
                                SqlDataReader reader = await cmd.ExecuteReaderAsync();
                                while (await reader.ReadAsync())
                                {
                                    companyDetail.VersionSQL = reader.GetString(0);
                                    companyDetail.Equipo = Environment.MachineName;
                                }
                                cmd.Dispose();
                                reader.Close();
                            }
                            finally
                            {
                                if (cmd != null) ((IDisposable)cmd).Dispose();
                            }
                        }
                        // The filled detail replaces the empty one set at the top of the loop only
                        // after both queries succeed.
                        company.PremiumCompanyDtl = companyDetail;
                    }
                    success = true;
                }
                catch (Exception ex)
                {
                    Telemetry.TrackException(ex);
                    throw new Exception("Error al obtener información de SQL");
                }
                finally
                {
                    timer.Stop();

                    var dependency = new Microsoft.ApplicationInsights.DataContracts.DependencyTelemetry
                    {
                        Success = success,
                        Timestamp = startTime,
                        Duration = timer.Elapsed,
                        Name = ExtensionClass.GetMethodName(nameof(GetCompaniesDetailsAsync)),
                        Type = "SQL"
                    };

                    // Set custom properties
                    dependency.Properties["ProductName"] = ProductName;
                    dependency.Properties["Companies"] = companies.Count.ToString();
                    Telemetry.TrackDependency(dependency);
                }
                return companies;
            }

            /// <summary>
            /// Lists the Empresas rows of CompacWAdmin except '(PREDETERMINADA)' and copies this
            /// method's server, instance and credentials onto each Company. CIDEMPRESA becomes
            /// IdParams, the key that GetCompaniesGuidsAsync matches against admParametros.
            /// </summary>
            public async Task<List<Schema.Company>> GetEmpresasAsync(Guid productID, string server, string instancia, string user, string password)
            {
                bool success = false;
                DateTime startTime = DateTime.UtcNow;
                var timer = System.Diagnostics.Stopwatch.StartNew();
                List<Schema.Company> companies = new List<Schema.Company>();
                try
                {
                    string connectionString = GetStringConnection(server, instancia, user, password, DATABASE);
                    using (SqlConnection connection = new SqlConnection(connectionString))
                    {
                        await connection.OpenAsync();

                        using (SqlCommand cmd = new SqlCommand("SELECT [CIDEMPRESA], [CNOMBREEMPRESA], [CRUTADATOS], [CRUTARESPALDOS] FROM Empresas" +
                            " where [CNOMBREEMPRESA]!='(PREDETERMINADA)'", connection))
                        {
                            cmd.CommandTimeout = 0;
                            SqlDataReader reader = await cmd.ExecuteReaderAsync();
                            while (await reader.ReadAsync())
                            {
                                Schema.Company company = new Schema.Company();
                                company.ID = Guid.NewGuid();
                                company.IdParams = reader.GetInt32(0);
                                company.Name = reader.GetString(1);
                                string path = reader.GetString(2);
                                // Alias is the text after the last backslash of CRUTADATOS; for
                                // example, C:\Compac\Empresas\adVentas gives adVentas. With no
                                // backslash, LastIndexOf returns -1, so Substring(0) keeps the
                                // whole path.
                                company.Alias = path.Substring(path.LastIndexOf('\\') + 1);
                                company.DirectoryBase = reader.GetString(2);
                                company.ProductID = productID;
                                company.Server = server;
                                company.Instance = instancia;
                                company.User = user;
                                company.Password = password;

                                companies.Add(company);
                            }
                        }
                    }
                    success = true;
                }
                catch (Exception ex)
                {
                    Telemetry.TrackException(ex);
                    throw ex;
                }
                finally
                {
                    timer.Stop();
                    var dependency = new Microsoft.ApplicationInsights.DataContracts.DependencyTelemetry
                    {
                        Success = success,
                        Timestamp = startTime,
                        Duration = timer.Elapsed,
                        Name = ExtensionClass.GetMethodName(nameof(GetEmpresasAsync)),
                        Type = "SQL"
                    };

                    // Set custom properties
                    dependency.Properties["ProductName"] = ProductName;
                    dependency.Properties["Companies"] = companies.Count.ToString();
                    Telemetry.TrackDependency(dependency);
                }
                return companies;
            }

            /// <summary>
            /// Reads CIDEMPRESA, CGUIDDSL and CRFCEMPRESA from each company's admParametros. A
            /// company whose database fails is marked with RFC 'Error' and logged as Error without
            /// awaiting the log. Afterward, RFC and GUIDDSL are copied onto each company whose
            /// IdParams equals a collected CIDEMPRESA, first match wins.
            /// </summary>
            public async Task<List<Schema.Company>> GetCompaniesGuidsAsync(List<Schema.Company> companies, string server, string instancia, string user, string password)
            {
                bool success = false;
                DateTime startTime = DateTime.UtcNow;
                var timer = System.Diagnostics.Stopwatch.StartNew();
                List<Schema.Company> tmpCompanies = new List<Schema.Company>();
                try
                {
                    foreach (Schema.Company company in companies)
                    {
                        try
                        {
                            string databaseName = GetDataBaseName(company);
                            // This method connects with its own server and credentials parameters,
                            // not the values stored on each company.
                            string connectionString = GetStringConnection(server, instancia, user, password, databaseName);
                            using (SqlConnection connection = new SqlConnection(connectionString))
                            {
                                await connection.OpenAsync();
                                using (SqlCommand cmd = new SqlCommand("SELECT [CIDEMPRESA], [CGUIDDSL], [CRFCEMPRESA]  FROM [dbo].[admParametros]", connection))
                                {
                                    cmd.CommandTimeout = 0;
                                    SqlDataReader reader = await cmd.ExecuteReaderAsync();
                                    while (await reader.ReadAsync())
                                    {
                                        Schema.Company newCompany = new Schema.Company();
                                        newCompany.IdParams = reader.GetInt32(0);
                                        newCompany.GUIDDSL = reader.GetString(1);
                                        newCompany.RFC = reader.GetString(2);
                                        tmpCompanies.Add(newCompany);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Telemetry.TrackException(ex);
                            TrackingUtil.WriteLog(new Schema.Tracking(Bd.TrackingType.Error, ex.Message, ex.StackTrace));
                            company.RFC = "Error";
                        }
                    }
                    for (int i = 0; i < companies.Count; i++)
                    {
                        Schema.Company tmpCompany = tmpCompanies.FirstOrDefault(p => p.IdParams == companies[i].IdParams);
                        if (tmpCompany != null)
                        {
                            companies[i].RFC = tmpCompany.RFC;
                            companies[i].GUIDDSL = tmpCompany.GUIDDSL;
                        }
                    }
                    success = true;
                }
                catch (Exception ex)
                {
                    Telemetry.TrackException(ex); throw ex;
                }
                finally
                {
                    timer.Stop();
                    var dependency = new Microsoft.ApplicationInsights.DataContracts.DependencyTelemetry
                    {
                        Success = success,
                        Timestamp = startTime,
                        Duration = timer.Elapsed,
                        Name = ExtensionClass.GetMethodName(nameof(GetCompaniesGuidsAsync)),
                        Type = "SQL"
                    };

                    // Set custom properties
                    dependency.Properties["ProductName"] = ProductName;
                    dependency.Properties["Companies"] = companies.Count.ToString();
                    Telemetry.TrackDependency(dependency);
                }
                return companies;
            }

            /// <summary>
            /// Same server-wide sizing as Contabilidad.GetCompaniesSizeAsync, but it connects to
            /// CompacWAdmin. An exact alias match adds to SizeCompanyDB, and names containing
            /// other_ or document_ plus GUIDDSL add to SizeADDDB, all in KB. Query errors are
            /// tracked and logged, and the method still returns.
            /// </summary>
            public async Task<List<Schema.Company>> GetCompaniesSizeAsync(List<Schema.Company> companies, string server, string instancia, string user, string password)
            {
                List<Schema.Company> tmpCompanies = new List<Schema.Company>();
                try
                {
                    foreach (Schema.Company company in companies)
                    {
                        decimal size = default(decimal);
                        company.SizeCompanyDB = size;
                        size = default(decimal);
                        company.SizeADDDB = size;
                    }
                    try
                    {
                        string connectionString = GetStringConnection(server, instancia, user, password, DATABASE);
                        using (SqlConnection connection = new SqlConnection(connectionString))
                        {
                            await connection.OpenAsync();
                            using (SqlCommand cmd = new SqlCommand("SELECT db.name, SUM(size)*8 AS size FROM sys.databases as db JOIN sys.master_files as mf ON db.database_id = mf.database_id GROUP BY db.name", connection))
                            {
                                cmd.CommandTimeout = 0;
                                SqlDataReader reader = await cmd.ExecuteReaderAsync();
                                while (await reader.ReadAsync())
                                {
                                    foreach (Schema.Company company in companies)
                                    {
                                        if (GetDataBaseName(company) == reader.GetString(0))
                                        {
                                            decimal size = default(decimal);
                                            size = (decimal)reader.GetInt32(1);
                                            company.SizeCompanyDB += size;
                                        }
                                        if (reader.GetString(0).Contains("other_" + company.GUIDDSL) || reader.GetString(0).Contains("document_" + company.GUIDDSL))
                                        {
                                            decimal size = default(decimal);
                                            size = (decimal)reader.GetInt32(1);
                                            company.SizeADDDB += size;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Telemetry.TrackException(ex);
                        TrackingUtil.WriteLog(new Schema.Tracking(Bd.TrackingType.Info, ex.Message, ex.StackTrace));
                    }
                }
                catch (Exception ex)
                {
                    Telemetry.TrackException(ex);
                    throw ex;
                }
                return companies;
            }
        }

        /// <summary>
        /// ISQLUtil whose catalog database is nomGenerales. Companies come from NOM10000, and each
        /// company's database name is its Alias.
        /// </summary>
        public class Nominas : SQLUtil, ISQLUtil
        {
            public Nominas()
            { }

            private const string DATABASE = "nomGenerales";

            public string Prefix => "ct";
            public string ProductName => "Nóminas";

            public string GetDataBaseName(Bd.Company company)
            {
                return company.Alias;
            }

            /// <summary>
            /// Processes only companies whose GenerateBackup is true; the others keep whatever
            /// NominaCompanyDtl they already had. Each processed company gets one NominaDetails
            /// holding Total_Percepciones, Gravado, Excento, the period dates and Total_Deducciones
            /// for the period containing the newest nom10007 movement, plus the server version and
            /// machine name. Any failure is rethrown as a generic message.
            /// </summary>
            public async Task<List<Schema.Company>> GetCompaniesDetailsAsync(List<Schema.Company> companies, string server, string instancia, string user, string password, string productName)
            {
                bool success = false;
                DateTime startTime = DateTime.UtcNow;
                var timer = System.Diagnostics.Stopwatch.StartNew();
                List<Schema.Company> tmpCompanies = new List<Schema.Company>();
                try
                {
                    foreach (Schema.Company company in companies)
                    {
                        if (company.GenerateBackup)
                        {
                            Bd.NominaCompanyDetail companyDetail = new Bd.NominaCompanyDetail();
                            companyDetail.NominaDetails = new List<Schema.NominaDetails>();
                            company.NominaCompanyDtl = new Schema.NominaCompanyDetail();
                            string databaseName = GetDataBaseName(company);
                            companyDetail.CompanyName = company.Name;
                            companyDetail.ProductName = productName;
                            string connectionString = GetStringConnection(company.Server, company.Instance, company.User, company.Password, databaseName);
                            // One details object is shared by both queries. When a query returns
                            // several rows, each row overwrites the fields, so the last row read
                            // wins.
                            Schema.NominaDetails details = new Bd.NominaDetails();
                            using (SqlConnection connection = new SqlConnection(connectionString))
                            {
                                await connection.OpenAsync();

                                // Rows are grouped per period and nom10004.especie. HAVING keeps
                                // especie = 0 and only the period that contains the row with the
                                // highest idmovtopdo in nom10007.
                                SqlCommand cmd = new SqlCommand(@"SELECT nom10023.nombretipoperiodo AS Periodo, nom10002.numeroperiodo, SUM(nom10007.importe1 + nom10007.importe2) AS Total_Percepciones,
                                               SUM(nom10007.importe1) AS Gravado, SUM(nom10007.importe2) AS Excento, nom10002.fechainicio AS FechaInicio, nom10002.fechafin
                                               FROM nom10002 INNER JOIN nom10007 ON nom10002.idperiodo = nom10007.idperiodo INNER JOIN nom10004 ON nom10007.idconcepto = nom10004.idconcepto INNER JOIN
                                               nom10023 ON nom10002.idtipoperiodo = nom10023.idtipoperiodo GROUP BY nom10004.especie, nom10023.nombretipoperiodo, nom10002.fechainicio, nom10007.idperiodo,
                                               nom10002.numeroperiodo, nom10002.fechafin HAVING (nom10004.especie = 0) AND (nom10007.idperiodo IN (SELECT idperiodo FROM nom10007 AS nom10007_2 WHERE
                                               (idmovtopdo IN (SELECT MAX(idmovtopdo) AS Expr1 FROM nom10007 AS nom10007_1))))", connection);
                                try
                                {
                                    cmd.CommandTimeout = 0;
                                    SqlDataReader reader = await cmd.ExecuteReaderAsync();
                                    while (await reader.ReadAsync())
                                    {
                                        details.Periodo = reader.GetString(0);
                                        details.NumeroPeriodo = reader.GetInt32(1);
                                        // Math.Round(x, 2) uses banker's rounding, so 10.125
                                        // becomes 10.12 rather than 10.13.
                                        details.TotalPercepciones = Math.Round(reader.GetDouble(2), 2);
                                        details.Gravado = Math.Round(reader.GetDouble(3), 2);
                                        details.Excento = Math.Round(reader.GetDouble(4), 2);
                                        details.FechaInicio = reader.GetDateTime(5).ToString();
                                        details.FechaFin = reader.GetDateTime(6).ToString();
                                    }
                                    cmd.Dispose();
                                    reader.Close();
                                }
                                finally
                                {
                                    if (cmd != null) ((IDisposable)cmd).Dispose();
                                }

                                // Uses the same period filter, restricted to tipoconcepto 'D'. The
                                // grouping can still yield several rows, and the last one read
                                // sets TotalDeducciones; with no row, the field keeps its default.
                                cmd = new SqlCommand(@"SELECT SUM(nom10007.importetotal) AS Total_Deducciones FROM nom10002 INNER JOIN nom10007 ON nom10002.idperiodo = nom10007.idperiodo INNER JOIN
                                                nom10004 ON nom10007.idconcepto = nom10004.idconcepto INNER JOIN nom10023 ON nom10002.idtipoperiodo = nom10023.idtipoperiodo GROUP BY
                                                nom10002.fechainicio, nom10004.especie, nom10023.nombretipoperiodo, nom10004.tipoconcepto, nom10007.idperiodo, nom10002.numeroperiodo
                                                HAVING (nom10004.especie = 0) AND (nom10004.tipoconcepto = 'D') AND (nom10007.idperiodo IN (SELECT idperiodo FROM nom10007 AS nom10007_2
                                                WHERE (idmovtopdo IN (SELECT MAX(idmovtopdo) AS Expr1 FROM nom10007 AS nom10007_1))))", connection);
                                try
                                {
                                    cmd.CommandTimeout = 0;
                                    SqlDataReader reader = await cmd.ExecuteReaderAsync();
                                    while (await reader.ReadAsync())
                                    {
                                        details.TotalDeducciones = Math.Round(reader.GetDouble(0), 2);
                                    }
                                    cmd.Dispose();
                                    reader.Close();
                                }
                                finally
                                {
                                    if (cmd != null) ((IDisposable)cmd).Dispose();
                                }

                                cmd = new SqlCommand("SELECT CAST(SERVERPROPERTY('ProductVersion') as nvarchar(128))", connection);
                                try
                                {
                                    cmd.CommandTimeout = 0;
                                    SqlDataReader reader = await cmd.ExecuteReaderAsync();
                                    while (await reader.ReadAsync())
                                    {
                                        companyDetail.VersionSQL = reader.GetString(0);
                                        companyDetail.Equipo = Environment.MachineName;
                                    }
                                    cmd.Dispose();
                                    reader.Close();
                                }
                                finally
                                {
                                    if (cmd != null) ((IDisposable)cmd).Dispose();
                                }
                            }
                            // The list always receives exactly one entry, even when neither query
                            // returned a row.
                            companyDetail.NominaDetails.Add(details);
                            company.NominaCompanyDtl = companyDetail;
                        }
                    }
                    success = true;
                }
                catch (Exception ex)
                {
                    Telemetry.TrackException(ex);
                    throw new Exception("Error al obtener información de SQL");
                }
                finally
                {
                    timer.Stop();
                    var dependency = new Microsoft.ApplicationInsights.DataContracts.DependencyTelemetry
                    {
                        Success = success,
                        Timestamp = startTime,
                        Duration = timer.Elapsed,
                        Name = ExtensionClass.GetMethodName(nameof(GetCompaniesDetailsAsync)),
                        Type = "SQL"
                    };

                    // Set custom properties
                    dependency.Properties["ProductName"] = ProductName;
                    dependency.Properties["Companies"] = companies.Count.ToString();
                    Telemetry.TrackDependency(dependency);
                }
                return companies;
            }

            /// <summary>
            /// Lists NOM10000 companies whose GuidEmpresa is not '0', excluding '(PREDETERMINADA)'.
            /// GuidDSL comes straight from this listing, so GetCompaniesSizeAsync can attribute
            /// other_ and document_ databases without a separate GUID pass. Alias is rutaEmpresa
            /// (column 2, used as the database name), DirectoryBase is rutarespaldo (column 3), and
            /// the RFC is extended with the FechaConstitucion date and HomoClave.
            /// </summary>
            public async Task<List<Schema.Company>> GetEmpresasAsync(Guid productID, string server, string instancia, string user, string password)
            {
                bool success = false;
                DateTime startTime = DateTime.UtcNow;
                var timer = System.Diagnostics.Stopwatch.StartNew();
                List<Schema.Company> companies = new List<Schema.Company>();
                try
                {
                    string connectionString = GetStringConnection(server, instancia, user, password, DATABASE);
                    using (SqlConnection connection = new SqlConnection(connectionString))
                    {
                        await connection.OpenAsync();

                        using (SqlCommand cmd = new SqlCommand("SELECT nombreEmpresa, nombreCorto, rutaEmpresa, rutarespaldo, GUIDEmpresa, GUIDEmpresaOrigen, RFC, GuidDSL, HomoClave, FechaConstitucion FROM NOM10000 WHERE GuidEmpresa <> '0' AND nombreEmpresa !='(PREDETERMINADA)'", connection))
                        {
                            cmd.CommandTimeout = 0;
                            SqlDataReader reader = await cmd.ExecuteReaderAsync();
                            while (await reader.ReadAsync())
                            {
                                Schema.Company company = new Schema.Company();
                                company.ID = Guid.NewGuid();
                                company.GUIDDSL = reader.GetString(7);
                                company.Name = reader.GetString(0);
                                company.Alias = reader.GetString(2);
                                company.DirectoryBase = reader.GetString(3);
                                company.ProductID = productID;
                                company.RFC = reader.GetString(6);
                                company.HomoClave = reader.GetString(8);
                                // Without FechaConstitucion, the RFC is cleared to empty instead
                                // of being left partial.
                                if (reader.IsDBNull(9))
                                {
                                    company.RFC = string.Empty;
                                }
                                else
                                {
                                    company.FechaConstitucion = reader.GetDateTime(9).ToString();
                                    DateTime date = reader.GetDateTime(9).Date;

                                    // In the 'dd/MM/yyyy' text, characters 8-9 are the last two
                                    // year digits, 3-4 the month and 0-1 the day; the variables
                                    // named day, month and year receive them in that order. Text
                                    // DD/MM/YYYY therefore appends YY, then MM, then DD. The '/'
                                    // is the current culture's date separator, and the positions
                                    // assume it is a single character.
                                    string fechaConst = date.ToString("dd/MM/yyyy");
                                    string day = fechaConst.Substring(8, 2);
                                    string month = fechaConst.Substring(3, 2);
                                    string year = fechaConst.Substring(0, 2);

                                    // Example: RFC ABC, date text DD/MM/YYYY and HomoClave X1Z
                                    // give ABC + YYMMDD + X1Z. Every space, including padding in
                                    // the stored columns, is then removed.
                                    company.RFC += day + month + year + company.HomoClave;
                                    company.RFC = company.RFC.Replace(" ", string.Empty);
                                }
                                company.Server = server;
                                company.Instance = instancia;
                                company.User = user;
                                company.Password = password;
                                companies.Add(company);
                            }
                        }
                    }
                    success = true;
                }
                catch (Exception ex)
                {
                    Telemetry.TrackException(ex);
                    throw ex;
                }
                finally
                {
                    timer.Stop();
                    var dependency = new Microsoft.ApplicationInsights.DataContracts.DependencyTelemetry
                    {
                        Success = success,
                        Timestamp = startTime,
                        Duration = timer.Elapsed,
                        Name = ExtensionClass.GetMethodName(nameof(GetEmpresasAsync)),
                        Type = "SQL"
                    };

                    // Set custom properties
                    dependency.Properties["ProductName"] = ProductName;
                    dependency.Properties["Companies"] = companies.Count.ToString();
                    Telemetry.TrackDependency(dependency);
                }
                return companies;
            }

            /// <summary>
            /// Checks only that each company database can be opened with this method's server and
            /// credentials: the connection is opened and closed without a query, and a failure sets
            /// RFC to 'Error' and is logged without awaiting. No GUID is read here; for this
            /// product, GUIDDSL is filled by GetEmpresasAsync.
            /// </summary>
            public async Task<List<Schema.Company>> GetCompaniesGuidsAsync(List<Schema.Company> companies, string server, string instancia, string user, string password)
            {
                bool success = false;
                DateTime startTime = DateTime.UtcNow;
                var timer = System.Diagnostics.Stopwatch.StartNew();
                try
                {
                    foreach (Schema.Company company in companies)
                    {
                        try
                        {
                            string databaseName = GetDataBaseName(company);
                            string connectionString = GetStringConnection(server, instancia, user, password, databaseName);
                            using (SqlConnection connection = new SqlConnection(connectionString))
                            {
                                await connection.OpenAsync();
                                // Close and Dispose run here and again at the end of the using
                                // block; repeating them is harmless.
                                connection.Close();
                                connection.Dispose();
                            }
                        }
                        catch (Exception ex)
                        {
                            Telemetry.TrackException(ex);
                            TrackingUtil.WriteLog(new Schema.Tracking(Bd.TrackingType.Error, ex.Message, ex.StackTrace));
                            company.RFC = "Error";
                        }
                    }
                    success = true;
                }
                catch (Exception ex)
                {
                    Telemetry.TrackException(ex);
                    throw ex;
                }
                finally
                {
                    timer.Stop();
                    var dependency = new Microsoft.ApplicationInsights.DataContracts.DependencyTelemetry
                    {
                        Success = success,
                        Timestamp = startTime,
                        Duration = timer.Elapsed,
                        Name = ExtensionClass.GetMethodName(nameof(GetCompaniesGuidsAsync)),
                        Type = "SQL"
                    };

                    // Set custom properties
                    dependency.Properties["ProductName"] = ProductName;
                    dependency.Properties["Companies"] = companies.Count.ToString();
                    Telemetry.TrackDependency(dependency);
                }
                return companies;
            }

            /// <summary>
            /// Same server-wide sizing as the Contabilidad and Comercial versions, but it connects
            /// to nomGenerales. Aliases match SizeCompanyDB exactly, and names containing other_ or
            /// document_ plus GUIDDSL add to SizeADDDB, in KB. Query errors are logged and
            /// swallowed.
            /// </summary>
            public async Task<List<Schema.Company>> GetCompaniesSizeAsync(List<Schema.Company> companies, string server, string instancia, string user, string password)
            {
                List<Schema.Company> tmpCompanies = new List<Schema.Company>();
                try
                {
                    foreach (Schema.Company company in companies)
                    {
                        decimal size = default(decimal);
                        company.SizeCompanyDB = size;
                        size = default(decimal);
                        company.SizeADDDB = size;
                    }
                    try
                    {
                        string connectionString = GetStringConnection(server, instancia, user, password, DATABASE);
                        using (SqlConnection connection = new SqlConnection(connectionString))
                        {
                            await connection.OpenAsync();
                            using (SqlCommand cmd = new SqlCommand("SELECT db.name, SUM(size)*8 AS size FROM sys.databases as db JOIN sys.master_files as mf ON db.database_id = mf.database_id GROUP BY db.name", connection))
                            {
                                cmd.CommandTimeout = 0;
                                SqlDataReader reader = await cmd.ExecuteReaderAsync();
                                while (await reader.ReadAsync())
                                {
                                    foreach (Schema.Company company in companies)
                                    {
                                        if (GetDataBaseName(company) == reader.GetString(0))
                                        {
                                            decimal size = default(decimal);
                                            size = (decimal)reader.GetInt32(1);
                                            company.SizeCompanyDB += size;
                                        }
                                        if (reader.GetString(0).Contains("other_" + company.GUIDDSL) || reader.GetString(0).Contains("document_" + company.GUIDDSL))
                                        {
                                            decimal size = default(decimal);
                                            size = (decimal)reader.GetInt32(1);
                                            company.SizeADDDB += size;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Telemetry.TrackException(ex);
                        TrackingUtil.WriteLog(new Schema.Tracking(Bd.TrackingType.Info, ex.Message, ex.StackTrace));
                    }
                }
                catch (Exception ex)
                {
                    Telemetry.TrackException(ex);
                    throw ex;
                }
                return companies;
            }
        }
    }
}
