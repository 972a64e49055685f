/*
 * Maps the backup program's tables onto one SQLite file through Entity Framework Core and prepares
 * that file before use. Constructing a context calls EnsureCreated, which in turn runs
 * OnConfiguring. There, getPath settles the file location and creates its folder, and for a file
 * that already exists VersionCheckAddNewFields first upgrades it over a separate raw connection
 * before the provider is set. OnModelCreating declares keys, column names and converters, routing
 * the token columns through codeValue and decodeValue so they are stored encrypted with the salt.
 * A static flag shared by all instances makes the embedded notice script run on an existing file
 * once per process, unless that run throws.
 */
using QuabeTix.Backup.Core.Utils;
using QuabeTix.Backup.Schema;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Reflection;

namespace QuabeTix.Backup.Core.Context
{
    /// <summary>
    /// Entity types configured in OnModelCreating without a DbSet here still become part of the
    /// model, so EnsureCreated makes tables for them as well.
    /// </summary>
    public class BackupContext : DbContext
    {
        public DbSet<BitacoraScheduler> BitacoraSchedulers { get; set; }
        public DbSet<BitacoraSchedulerOtherFiles> BitacoraSchedulerOtherFiles { get; set; }
        public DbSet<Product> Product { get; set; }
        public DbSet<Company> Company { get; set; }

        public DbSet<Tracking> Tracking { get; set; }

        public DbSet<Identity> Identity { get; set; }

        public DbSet<TrackingConfiguration> TrackingConfiguration { get; set; }

        public DbSet<GlobalConfiguration> GlobalConfiguration { get; set; }

        public DbSet<RetryBitacora> RetryBitacora { get; set; }

        public DbSet<RetryFilesBitacora> RetryFilesBitacora { get; set; }

        public DbSet<AccessOauthToken> AccessOauthToken { get; set; }

        public DbSet<EmailAlert> EmailAlert { get; set; }

        
        /// <summary>
        /// Passed to CryptoUtility by codeValue and decodeValue; it is assigned only after
        /// EnsureCreated returns, so it is still null while that call runs, which creates schema
        /// but converts no column values.
        /// </summary>
        private string _salt;
        /// <summary>
        /// Static, so shared by every context in the process: once the notice script has run
        /// without throwing, later contexts skip it unless EnsureCreated has just made a new file.
        /// </summary>
        private static bool _noticeTablesChecked;
        public BackupContext()
        {
            try
            {
                // This is the first use of Database, so OnConfiguring, and with it the upgrade in
                // VersionCheckAddNewFields, runs inside this call; it returns true only when it
                // created the schema and leaves the tables of an existing file untouched.
                bool created = Database.EnsureCreated();
                // The notices DiagnoserMessages shows live in the same file, outside the model:
                // their tables are made with a new file, and checked once a process in an existing
                // one, which EnsureCreated leaves as it is.
                if (created || !_noticeTablesChecked)
                {
                    // The script is run again on files that already have its tables, so it has to
                    // tolerate them existing; if the resource name does not match, the null stream
                    // makes StreamReader throw, and the catch below wraps that.
                    using (StreamReader schema = new StreamReader(typeof(BackupContext).Assembly.GetManifestResourceStream("QuabeTix.Backup.Core.Context.DiagnoserMessages.sql")))
                        Database.ExecuteSqlRaw(schema.ReadToEnd());
                    _noticeTablesChecked = true;
                }
                // Recomputed from the fixed seed on every construction; the token converters read
                // it each time one of those columns is written or read.
                _salt = CryptoUtility.CalculatedComputerRelatedSalt("YOUR-SALT-SEED");
            }
            catch (Exception ex)
            {
                // Failures from the configuration and upgrade steps surface here too, because they
                // happen inside EnsureCreated; the caller gets a general Exception with the
                // original as InnerException.
                throw new Exception("Error en la ejecución de la base de datos", ex);
            }

        }

        /// <summary>
        /// Called by EF Core when the context first needs its options; the upgrade runs before
        /// UseSqlite so the existing file is brought up to date before EF opens it.
        /// </summary>
        protected override void OnConfiguring(DbContextOptionsBuilder builder)
        {
            string path = getPath();
            try
            {

                // A missing file is left to EnsureCreated, which builds it from the current model,
                // so only existing files go through the upgrade.
                if (File.Exists(path) == true)
                {
                    VersionCheckAddNewFields(path);
                }                
               
                builder.UseSqlite("Data Source=" + path);
            }
            catch (Exception ex)
            {
                // The failure is reported twice, once tagged with ExtraData and once without, then
                // rethrown so EnsureCreated and the constructor still see it.
                Dictionary<string, string> dictionary = new Dictionary<string, string>();
                dictionary.Add("ExtraData", "PrepareDataBaseConnectionString");
                Telemetry.TrackException(ex, dictionary);
                Telemetry.TrackException(ex);
                throw ex;
            }

        }

        /// <summary>
        /// Runs when EF builds the model; calling Entity&lt;T&gt;() here is what adds types such as
        /// SchedulerExecute and EmailAlertExecute, which have no DbSet.
        /// </summary>
        protected override void OnModelCreating(ModelBuilder builder)
        {
            builder.Entity<Product>().HasKey(x => x.ID);
            builder.Entity<Company>().HasKey(x => x.ID);
            // backupsLimitNumber lives in memory only and gets no column.
            builder.Entity<Company>().Ignore(c => c.backupsLimitNumber);

            builder.Entity<SchedulerExecute>().HasKey(x => x.ID);
            builder.Entity<RunningActions>().HasKey(x => x.ID);
            builder.Entity<EmailAlertExecute>().HasKey(x => x.ID);
            builder.Entity<SchedulerOtherFilesExecute>().HasKey(x => x.ID);


            builder.Entity<BitacoraScheduler>().HasKey(x => x.ID);
            builder.Entity<BitacoraSchedulerOtherFiles>().HasKey(x => x.ID);
            builder.Entity<Tracking>().HasKey(x => x.ID);
            builder.Entity<TrackingDetail>().HasKey(x => x.ID);
            builder.Entity<Identity>().HasKey(x => x.ID);
            builder.Entity<SchedulerDate>().HasKey(x => x.ID);
            // Both flags are limited to one character and stored in columns of the same name.
            builder.Entity<SchedulerDate>().Property(x => x.BackupsLimitNumberUseConfiguration).HasMaxLength(1).HasColumnName("BackupsLimitNumberUseConfiguration");
            builder.Entity<SchedulerDate>().Property(x => x.SchedulerDateUseConfiguration).HasMaxLength(1).HasColumnName("SchedulerDateUseConfiguration");
            TrackingConfigurationDefinitions(builder.Entity<TrackingConfiguration>());
            GlobalConfigurationDefinitions(builder.Entity<GlobalConfiguration>());
            RetryBitacoraDefinitions(builder.Entity<RetryBitacora>());
            RetryFilesBitacoraDefinitions(builder.Entity<RetryFilesBitacora>());
            AccessOauthTokenDefinitions(builder.Entity<AccessOauthToken>());
            EmailAlertDefinitions(builder.Entity<EmailAlert>());
            MyFilesSchedulerDefinitions(builder.Entity<MyFilesScheduler>());
            RunningActionsDefinitions(builder.Entity<RunningActions>());
        }

        /// <summary>
        /// IDT is the key and is stored in column ID, while the property named ID goes into the
        /// required GUIDDSL column; Action is capped at 255 characters and Success at one.
        /// </summary>
        private void TrackingConfigurationDefinitions(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder<TrackingConfiguration> trackingConfigurationBuilder)
        {
            trackingConfigurationBuilder.ToTable("TrackingConfiguration");
            trackingConfigurationBuilder.HasKey(x => x.IDT);
            trackingConfigurationBuilder.Property(x => x.IDT).HasColumnName("ID");
            trackingConfigurationBuilder.Property(x => x.TS).HasColumnName("TS");
            trackingConfigurationBuilder.Property(x => x.ProductName).HasColumnName("ProductName");
            trackingConfigurationBuilder.Property(x => x.ID).HasColumnName("GUIDDSL").IsRequired();
            trackingConfigurationBuilder.Property(x => x.Alias).HasColumnName("Alias");
            trackingConfigurationBuilder.Property(x => x.Name).HasColumnName("Name");
            trackingConfigurationBuilder.Property(x => x.Action).HasColumnName("Action").HasMaxLength(255).IsRequired();
            trackingConfigurationBuilder.Property(x => x.Detail).HasColumnName("Detail");
            trackingConfigurationBuilder.Property(x => x.Success).HasColumnName("Success").HasMaxLength(1).IsRequired();
            trackingConfigurationBuilder.Property(x => x.Comment).HasColumnName("Comment");

        }
        /// <summary>
        /// Same key and GUIDDSL arrangement as TrackingConfiguration, plus a RetryNumber column.
        /// </summary>
        private void RetryBitacoraDefinitions(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder<RetryBitacora> RetryBitacoraBuilder)
        {
            RetryBitacoraBuilder.ToTable("RetryBitacora");
            RetryBitacoraBuilder.HasKey(x => x.IDT);
            RetryBitacoraBuilder.Property(x => x.IDT).HasColumnName("ID");
            RetryBitacoraBuilder.Property(x => x.TS).HasColumnName("TS");
            RetryBitacoraBuilder.Property(x => x.ProductName).HasColumnName("ProductName");
            RetryBitacoraBuilder.Property(x => x.ID).HasColumnName("GUIDDSL").IsRequired();
            RetryBitacoraBuilder.Property(x => x.Alias).HasColumnName("Alias");
            RetryBitacoraBuilder.Property(x => x.Name).HasColumnName("Name"); 
            RetryBitacoraBuilder.Property(x => x.RetryNumber).HasColumnName("RetryNumber");
        }
        /// <summary>
        /// Like RetryBitacora, but it records a file path in place of product name, alias and name.
        /// </summary>
        private void RetryFilesBitacoraDefinitions(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder<RetryFilesBitacora> RetryFilesBitacoraBuilder)
        {
            RetryFilesBitacoraBuilder.ToTable("RetryFilesBitacora");
            RetryFilesBitacoraBuilder.HasKey(x => x.IDT);
            RetryFilesBitacoraBuilder.Property(x => x.IDT).HasColumnName("ID");
            RetryFilesBitacoraBuilder.Property(x => x.TS).HasColumnName("TS");
            RetryFilesBitacoraBuilder.Property(x => x.PathFile).HasColumnName("PathFile");
            RetryFilesBitacoraBuilder.Property(x => x.ID).HasColumnName("GUIDDSL").IsRequired();
            RetryFilesBitacoraBuilder.Property(x => x.RetryNumber).HasColumnName("RetryNumber");
        }

        /// <summary>
        /// ID is ignored here, leaving IDT in column ID as the only key; the two flags are required
        /// single-character values, while UTSEmailAlert and DayEmailAlert may be null. No Version
        /// property is mapped; that column is added and written only by VersionCheckAddNewFields.
        /// </summary>
        private void GlobalConfigurationDefinitions(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder<GlobalConfiguration> globalConfigurationBuilder)
        {
            globalConfigurationBuilder.ToTable("GlobalConfiguration");
            globalConfigurationBuilder.HasKey(x => x.IDT);
            globalConfigurationBuilder.Property(x => x.IDT).HasColumnName("ID");
            globalConfigurationBuilder.Ignore(c => c.ID);
            globalConfigurationBuilder.Property(x => x.TS).HasColumnName("TS");
            globalConfigurationBuilder.Property(x => x.UTSscheduler).HasColumnName("UTSscheduler");
            globalConfigurationBuilder.Property(x => x.GlobalBackupLimitNumerActive).HasColumnName("GlobalBackupLimitNumerActive").HasMaxLength(1).IsRequired();
            globalConfigurationBuilder.Property(x => x.GlobalScheduledBackupsActive).HasColumnName("GlobalScheduledBackupsActive").HasMaxLength(1).IsRequired();
            globalConfigurationBuilder.Property(x => x.UTSEmailAlert).HasColumnName("UTSEmailAlert").IsRequired(false);
            globalConfigurationBuilder.Property(x => x.DayEmailAlert).HasColumnName("DayEmailAlert").IsRequired(false);
        }

        /// <summary>
        /// Stored in table IdentityToken; the five string columns pass through codeValue on write
        /// and decodeValue on read, while the start and expiry values are stored without
        /// conversion.
        /// </summary>
        private void AccessOauthTokenDefinitions(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder<AccessOauthToken> AccessOauthTokenBuilder)
        {
            AccessOauthTokenBuilder.ToTable("IdentityToken");
            AccessOauthTokenBuilder.HasKey(x => x.ID);
            AccessOauthTokenBuilder.Property(x => x.ID).HasColumnName("ID");            
            // If encryption throws, codeValue returns an empty string, so this required column
            // receives empty text rather than null.
            AccessOauthTokenBuilder.Property(x => x.id_token).HasColumnName("Value").IsRequired().HasConversion<string>(v => codeValue(v), v => decodeValue(v));
            AccessOauthTokenBuilder.Property(x => x.token_type).HasColumnName("Type").IsRequired().HasConversion<string>(v => codeValue(v), v => decodeValue(v));
            AccessOauthTokenBuilder.Property(x => x.not_before).HasColumnName("Start").IsRequired();
            AccessOauthTokenBuilder.Property(x => x.id_token_expires_in).HasColumnName("Expires").IsRequired();
            AccessOauthTokenBuilder.Property(x => x.profile_info).HasColumnName("Info").IsRequired().HasConversion<string>(v => codeValue(v), v => decodeValue(v));
            AccessOauthTokenBuilder.Property(x => x.scope).HasColumnName("scope").IsRequired().HasConversion<string>(v => codeValue(v), v => decodeValue(v));
            AccessOauthTokenBuilder.Property(x => x.refresh_token).HasColumnName("refresh").IsRequired().HasConversion<string>(v => codeValue(v), v => decodeValue(v));
            AccessOauthTokenBuilder.Property(x => x.refresh_token_expires_in).HasColumnName("RefreshExpires").IsRequired();
        }

        private void EmailAlertDefinitions(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder<EmailAlert> EmailAlertBuilder)
        {
            EmailAlertBuilder.ToTable("EmailAlert");

            // Keyed on the address itself, so each email can appear once and a second row with the
            // same address conflicts on insert.
            EmailAlertBuilder.HasKey(x => x.Email);
            EmailAlertBuilder.Property(x => x.Email).HasColumnName("Email");

            EmailAlertBuilder.Property(x => x.TS).IsRequired().HasDefaultValue(DateTime.Now).HasColumnName("TS");
            EmailAlertBuilder.Property(x => x.ResumenSamanalErrores).IsRequired().HasColumnName("ResumenSamanalErrores");
            EmailAlertBuilder.Property(x => x.ResumenSamanalExitos).IsRequired().HasColumnName("ResumenSamanalExitos");
        }

        private void MyFilesSchedulerDefinitions(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder<MyFilesScheduler> MyFilesSchedulerBuilder)
        {
            // No ToTable call, so this table takes EF's default name; MultipleFiles is written as
            // "1" or "0" by boolValue and read back through unboolValue.
            MyFilesSchedulerBuilder.HasKey(x => x.ID);
            MyFilesSchedulerBuilder.Property(x => x.MultipleFiles).IsRequired(false).HasMaxLength(1).HasColumnName("MultipleFiles")
                .HasConversion<string>(v => boolValue(v), v => unboolValue(v));
        }

        private void RunningActionsDefinitions(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder<RunningActions> RunningActionsBuilder)
        {
            RunningActionsBuilder.ToTable("RunningActions");
            // Category is required and capped at 255 characters; TS and ActionName are required as
            // well.
            RunningActionsBuilder.HasKey(x => x.ID);
            RunningActionsBuilder.Property(x => x.TS).IsRequired().HasColumnName("TS");
            RunningActionsBuilder.Property(x => x.Category).IsRequired().HasMaxLength(255).HasColumnName("Category");
            RunningActionsBuilder.Property(x => x.ActionName).IsRequired().HasColumnName("ActionName");
        }


        /// <summary>
        /// Encrypts with _salt; any exception goes to telemetry and an empty string is returned
        /// instead, so a write never fails here but then stores empty text.
        /// </summary>
        private string codeValue(string valor)
        {
            string val = "";
            try
            {
                val = CryptoUtility.EncryptRijndael(valor, _salt);
            }
            catch (Exception e)
            {
                Telemetry.TrackException(e);
            }
            return val;
        }
        /// <summary>
        /// Reverses codeValue with the same salt; a value that cannot be decrypted reads back as an
        /// empty string after the exception is sent to telemetry.
        /// </summary>
        private string decodeValue(string valor)
        {
            string val = "";
            try
            {
                val = CryptoUtility.DecryptRijndael(valor, _salt);
            }
            catch (Exception e)
            {
                Telemetry.TrackException(e);
            }
            return val;
        }

        /// <summary>
        /// Null and false both become "0", true becomes "1".
        /// </summary>
        private string boolValue(bool? valor)
        {
            string val = "";
            try
            {
                val = valor != null && valor != false ? "1" : "0";
            }
            catch (Exception e)
            {
                Telemetry.TrackException(e);
            }
            return val;
        }

        /// <summary>
        /// Null, empty and "0" read as false and any other text as true, so "1" and also an
        /// unexpected "Y" both give true.
        /// </summary>
        private bool unboolValue(string valor)
        {
            bool val = false;
            try
            {
                val = string.IsNullOrEmpty(valor) || valor == "0" ? false : true;
            }
            catch (Exception e)
            {
                Telemetry.TrackException(e);
            }
            return val;
        }

        /// <summary>
        /// Builds the specified directory plus Data\backup.db and makes sure its folder exists, so
        /// SQLite can create the file there on first use.
        /// </summary>
        private string getPath()
        {
            string path = "";
            try
            {
                var spefifiedDir = AssemblyHelper.GetSpecifiedDirectory();
                var dirPath = Path.Combine(spefifiedDir, "Data");

                path = Path.Combine(dirPath, "backup.db");

                //Se agrega esta condicional para confirmar que la base de datos se cree cada que se ejecuten los servicios AdminPanel,CompanyServices y FileServices                
                if (path.Contains("\\App\\Data\\backup.db") || path.Contains("\\CompanyService\\Data\\backup.db") || path.Contains("\\FilesService\\Data\\backup.db") )
                {
                    // Example: a directory ending in \App gives ...\App\Data\backup.db, which
                    // becomes ...\Data\backup.db one level up, so the three services share one
                    // file; the checks use backslashes, so only paths with that separator are
                    // remapped.
                    path = path.Replace("\\App\\Data\\backup.db", "\\Data\\backup.db");
                    path = path.Replace("\\CompanyService\\Data\\backup.db", "\\Data\\backup.db");
                    path = path.Replace("\\FilesService\\Data\\backup.db", "\\Data\\backup.db");
                    // dirPath is remapped the same way, so the folder created below is the one
                    // that will hold the remapped file.
                    dirPath = dirPath.Replace("\\App\\Data", "\\Data");
                    dirPath = dirPath.Replace("\\CompanyService\\Data", "\\Data");
                    dirPath = dirPath.Replace("\\FilesService\\Data", "\\Data");
                }

                //Se agrega esta condicional para confirmar que la base de datos se cree cada que se ejecuten los servicios AdminPanel,CompanyServices y FileServices
                if (!Directory.Exists(dirPath))
                {
                    Directory.CreateDirectory(dirPath);
                }
            }
            catch (Exception ex)
            {
                // Reported and rethrown like the failures in OnConfiguring, which reports it again
                // before passing it on.
                Dictionary<string, string> dictionary = new Dictionary<string, string>();
                dictionary.Add("ExtraData", "PrepareDataBaseConnectionString");
                Telemetry.TrackException(ex, dictionary);
                Telemetry.TrackException(ex);
                throw ex;
            }
            return path;
        }

        #region actualización motor de respaldos
        /// <summary>
        /// Metodo que revisa que nuevos campos hay que agregar
        /// </summary>
        /// <param name="path"></param>
        private void VersionCheckAddNewFields(string path) {
            // A raw connection separate from EF, so the upgrade runs as plain SQL; if Open throws,
            // the error goes straight to OnConfiguring, and once open the connection is closed in
            // the finally block.
            SqliteConnection dbConnection = new SqliteConnection("Data Source=" + path);
            dbConnection.Open();
            try
            {
                //version en ejecución
                string currentVersion = Assembly.GetEntryAssembly().GetName().Version.ToString();
                string lastVersion = "";

                try
                {
                    SqliteCommand existing = dbConnection.CreateCommand();
                    existing.CommandText = "SELECT Version FROM GlobalConfiguration; ";
                    existing.Parameters.Clear();
                    SqliteDataReader rdr = existing.ExecuteReader();
                    while (rdr.Read())
                    {
                       // With several rows, the last one read wins.
                       lastVersion = rdr["Version"].ToString();
                    }
                    existing.Dispose();
                }
                catch (Exception)
                {
                    
                }

                //si hay diferencia de verisón se hacen los ajustes
                if (lastVersion != currentVersion)
                {
                    try
                    {
                        try
                        {
                            // Tried on every version change; when the column already exists the
                            // ALTER throws and the empty catch moves on.
                            var cmd2 = dbConnection.CreateCommand();
                            cmd2.CommandText = "ALTER TABLE GlobalConfiguration ADD COLUMN 'Version' TEXT NULL;";
                            cmd2.Parameters.Clear();
                            cmd2.ExecuteNonQuery();
                            cmd2.Dispose();

                        }
                        catch
                        {
                            
                        }

                        
                        SqliteCommand existing2 = dbConnection.CreateCommand();
                        // The count comes back as text, so an empty table is detected by comparing
                        // it with "0".
                        existing2.CommandText = "SELECT COUNT(ID) as Total FROM GlobalConfiguration; ";
                        existing2.Parameters.Clear();
                        var rdr2 = existing2.ExecuteReader();
                        string count2 = "";
                        while (rdr2.Read())
                        {
                            count2 = rdr2["Total"].ToString();
                        }
                        if (count2 == "0")
                        {
                            existing2 = dbConnection.CreateCommand();
                            // Positional insert: its eighteen values must match the table's
                            // columns in order, with $version landing in Version, which the ALTER
                            // above appends last; any change to the table's columns has to be
                            // mirrored here, and a mismatch throws into the empty catch below,
                            // leaving no row.
                            existing2.CommandText = "INSERT INTO GlobalConfiguration SELECT 1,'2022-04-08 17:08:19.7049804','0',0,'0','00:00:00','00:00:00',NULL,NULL,NULL,NULL,NULL,NULL,NULL,'2022-04-08 17:08:19.7049804',NULL,NULL,$version;";
                            existing2.Parameters.Clear();
                            existing2.Parameters.AddWithValue("$version", (object)currentVersion ?? DBNull.Value);
                            existing2.ExecuteNonQuery();
                        }
                        else if (string.IsNullOrEmpty(lastVersion)) {
                            existing2 = dbConnection.CreateCommand();
                            // On the first upgrade of a database that already has a configuration
                            // row and no stored version, a stored DayEmailAlert from 0 to 6 is
                            // remapped to a single bit value, for example 0 becomes 64, 3 becomes 8
                            // and 6 becomes 1. Any other value, including NULL, is left as it is.
                            existing2.CommandText = "UPDATE GlobalConfiguration SET DayEmailAlert = CASE WHEN DayEmailAlert = 0 THEN 64 WHEN DayEmailAlert = 1 THEN 32 WHEN DayEmailAlert = 2 THEN 16 WHEN DayEmailAlert = 3 THEN 8 WHEN DayEmailAlert = 4 THEN 4 WHEN DayEmailAlert = 5 THEN 2 WHEN DayEmailAlert = 6 THEN 1 ELSE DayEmailAlert END;";
                            existing2.Parameters.Clear();
                            existing2.ExecuteNonQuery();
                        }
                        existing2.Dispose();
                    }
                    catch (Exception)
                    {

                    }

                    //se actualiza la versión
                    try
                    {                        
                        // Runs even when the block above failed, so the stored version still
                        // advances and, after it succeeds, the remap is not tried again; with no
                        // rows, the UPDATE changes nothing.
                        SqliteCommand comm = dbConnection.CreateCommand();
                        comm.CommandText = "UPDATE GlobalConfiguration SET Version = $version;";
                        comm.Parameters.Clear();
                        comm.Parameters.AddWithValue("$version", (object)currentVersion ?? DBNull.Value);
                        comm.ExecuteNonQuery();
                        comm.Dispose();
                    }
                    catch (Exception)
                    {
                        
                    }
                }
                
            }
            catch (Exception ex)
            {
                // Errors outside the inner handlers, such as reading the entry assembly's version,
                // are written to the console and telemetry but not rethrown, so OnConfiguring
                // still goes on to configure the provider.
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
                Dictionary<string, string> dictionary = new Dictionary<string, string>();
                dictionary.Add("ExtraData", "InicialiceDataBaseConnection");
                Telemetry.TrackException(ex, dictionary);
            }
            finally
            {
                dbConnection.Close();
                dbConnection.Dispose();
            }
            return;
        }
        #endregion

    }
}
