using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using ICSharpCode.SharpZipLib.Zip;
using QuabeTix.Backup.Core.Constants;
using QuabeTix.Backup.Core.Context;
using QuabeTix.Backup.Core.Utils;
using QuabeTix.Backup.Schema;

namespace Backup.Tests
{
    // The core keeps its store (Data/backup.db) and work folders in the program's folder, here the
    // test's output folder, so these tests run one at a time.
    [CollectionDefinition("Core", DisableParallelization = true)]
    public class CoreCollection { }

    [Collection("Core")]
    public class CoreTests
    {
        static CoreTests()
        {
            // No telemetry leaves the machine during tests.
            Telemetry.Enabled = false;
        }

        [Fact]
        public async Task StoreAddsReadsUpdatesAndDeletes()
        {
            var repository = new Repository();
            var first = new SchedulerDate { ID = Guid.NewGuid(), Alias = "ALIAS1", ProductName = "BriteVex® Nóminas", hourweek = new TimeSpan(9, 0, 0) };
            var second = new SchedulerDate { ID = Guid.NewGuid(), Alias = "ALIAS2", ProductName = "BriteVex® Nóminas" };
            await repository.AddAsync(new List<SchedulerDate> { first, second });

            first.hourweek = new TimeSpan(18, 30, 0);
            await repository.UpdateAsync(new List<SchedulerDate> { first });
            var read = await repository.GetByIdsAsync<SchedulerDate>(new List<Guid> { first.ID }, null);
            Assert.Equal(new TimeSpan(18, 30, 0), Assert.Single(read).hourweek);

            await repository.DeleteAsync<SchedulerDate>(new List<Guid> { first.ID, second.ID });
            var left = await repository.GetAllAsync<SchedulerDate>();
            Assert.DoesNotContain(left, x => x.ID == first.ID || x.ID == second.ID);
            string path = Path.Combine(AppContext.BaseDirectory, "Data", "backup.db");
            Assert.True(File.Exists(path));
            // The same file holds DiagnoserMessages' notices.
            using var store = new Microsoft.Data.Sqlite.SqliteConnection("Data Source=" + path + ";Pooling=False");
            store.Open();
            Assert.Equal(2L, new Microsoft.Data.Sqlite.SqliteCommand("select count(*) from sqlite_master where name in ('Messages', 'ProcessMessageTypes')", store).ExecuteScalar());
        }

        [Fact]
        public async Task StoreSeedsTheGlobalConfigurationAndRemapsItsAlertDayOnUpgrade()
        {
            var repository = new Repository();
            var scheduler = new QuabeTix.Backup.Core.SchedulerManager(new TrackingUtil(), repository);
            await repository.GetAllAsync<SchedulerDate>();
            var global = Assert.Single(await scheduler.GetGlobalScheduler());
            Assert.Equal("0", global.GlobalScheduledBackupsActive);

            // A store without a stored version has its alert day (0 to 6) turned into a single bit.
            global.Version = null;
            global.DayEmailAlert = 3;
            await repository.UpdateAsync(new List<GlobalConfiguration> { global });
            global = Assert.Single(await scheduler.GetGlobalScheduler());
            Assert.Equal((8, System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString()), (global.DayEmailAlert, global.Version));

            // A store written by another version already holds a bit, which an upgrade keeps.
            global.Version = "1.0.0.0";
            global.DayEmailAlert = 2;
            await repository.UpdateAsync(new List<GlobalConfiguration> { global });
            global = Assert.Single(await scheduler.GetGlobalScheduler());
            Assert.Equal((2, System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString()), (global.DayEmailAlert, global.Version));
        }

        [Fact]
        public async Task NewProductWithoutPasswordStoresItsCompanyPasswordsEncrypted()
        {
            var repository = new Repository();
            var product = new Product("LORLEREL i® COMERCIAL START PRO") { ID = Guid.NewGuid() };
            var company = new Company { ID = Guid.NewGuid(), Name = "EMPRESA", ProductID = product.ID, Password = "clave" };
            product.Companies.Add(company);
            await repository.AddOrUpdateProductsAsync(new List<Product> { product }, new[] { "Companies" });

            var stored = Assert.Single(await repository.GetAllAsync<Company>(), c => c.ID == company.ID);
            Assert.Equal(CryptoUtility.EncryptRijndael("clave", "<ENCRYPTION_KEY>"), stored.Password);
            Assert.Equal("clave", company.Password);
        }

        [Fact]
        public async Task RunningActionLocksItsNameWithinItsCategory()
        {
            var manager = new RunningActionsValidationsManager(new Repository());
            string action = "PC/Documentos/" + Guid.NewGuid();

            Assert.True(await manager.StartAction(action, RunningActionsCategories.SaveFile));
            Assert.False(await manager.StartAction(action, RunningActionsCategories.SaveFile));
            Assert.False(await manager.ValidateAction(action, RunningActionsCategories.SaveFile));
            Assert.True(await manager.ValidateAction(action, RunningActionsCategories.UploadFile));

            Assert.True(await manager.FinishAction(action, RunningActionsCategories.SaveFile));
            Assert.True(await manager.ValidateAction(action, RunningActionsCategories.SaveFile));
        }

        [Fact]
        public void BackupIsZippedWithItsPasswordAndRestoredOnlyWithIt()
        {
            string folder = Directory.CreateTempSubdirectory().FullName;
            File.WriteAllText(Path.Combine(folder, "EMPRESA2024.bak"), "respaldo de la empresa");
            string password = CryptoUtility.GeneratePassword(20, 8);

            // The core names the backup as folder\name, the way EncryptInterface calls it.
            string zip = CryptoUtility.EncryptFiles(folder, folder + "\\EMPRESA2024", "EMPRESA2024", password, "20240101T000000");

            using (var archive = new ZipFile(zip) { Password = password })
            {
                ZipEntry entry = archive.GetEntry("EMPRESA2024.bak");
                Assert.True(entry.IsCrypted);
                Assert.Equal("respaldo de la empresa", new StreamReader(archive.GetInputStream(entry)).ReadToEnd());
            }
            using (var archive = new ZipFile(zip) { Password = "otra" })
            {
                Assert.ThrowsAny<Exception>(() => new StreamReader(archive.GetInputStream(archive.GetEntry("EMPRESA2024.bak"))).ReadToEnd());
            }
        }

        [Fact]
        public void BackupArchiveHoldsOnlyTheCurrentBackup()
        {
            string folder = Directory.CreateTempSubdirectory().FullName;
            File.WriteAllText(Path.Combine(folder, "EMPRESA20240101.zip"), "respaldo de hoy");
            File.WriteAllText(Path.Combine(folder, "EMPRESA20231231.zip"), "respaldo de ayer");
            string password = CryptoUtility.GeneratePassword(20, 8);

            string zip = CryptoUtility.EncryptFiles(folder, folder + "\\EMPRESA20240101", "EMPRESA20240101", password, "20240101T000000");

            // An earlier backup left in the folder stays out of the archive.
            using var archive = new ZipFile(zip) { Password = password };
            Assert.Equal(new[] { "EMPRESA20240101.zip" }, archive.Cast<ZipEntry>().Select(e => e.Name));
        }

        [Fact]
        public async Task DbfProductsListTheirCompaniesFromTheCatalog()
        {
            string root = Directory.CreateTempSubdirectory().FullName;
            string catalog = Path.Combine(root, "catalogo");
            string first = Path.Combine(root, "empresa1"), second = Path.Combine(root, "empresa2");
            // The products join paths with "\", so the files sit where those paths point.
            string third = Path.Combine(root, "empresa3");
            Dbf.Write(catalog + "\\mgw00001.DBF", new[] { 'C', 'C', 'C' },
                (false, new object[] { "1", "(Predeterminada)", root }),
                (false, new object[] { "2", "Tienda Centro", first }),
                (true, new object[] { "3", "Borrada", first }),
                (false, new object[] { "4", "Tienda Norte", second }),
                (false, new object[] { "5", "Sin parametros", third }));
            foreach (var (folder, rfc, alias) in new[] { (first, "TCE010101AB1", "CENTRO"), (second, "TNO020202CD2", "NORTE") })
            {
                var fields = Enumerable.Repeat<object>("", 36).ToArray();
                fields[5] = rfc;
                fields[35] = alias;
                Dbf.Write(folder + "\\MGW10000.DBF", Enumerable.Repeat('C', 36).ToArray(), (false, fields));
            }
            Guid product = Guid.Parse(ProductsID.FacturacionID);
            // On this OS the "\" joins leave the catalog's copy beside the work folder.
            string[] copies = { AssemblyHelper.GetSpecifiedDirectory() + @"\FE\mgw00001.DBF", AssemblyHelper.GetSpecifiedDirectory() + @"\AdmTMP\mgw00001.DBF" };
            Array.ForEach(copies, File.Delete);

            var factura = await new SQLUtil.Facturacion().GetEmpresasAsync(product, catalog, null, null, null);
            var adminPAQ = await new SQLUtil.AdminPAQ().GetEmpresasAsync(product, catalog, null, null, null);
            Array.ForEach(copies, File.Delete);

            Assert.Equal(new[] { ("Tienda Centro", first, "TCE010101AB1", "CENTRO", product), ("Tienda Norte", second, "TNO020202CD2", "NORTE", product) },
                factura.Select(c => (c.Name, c.DirectoryBase, c.RFC, c.Alias, c.ProductID)));
            // AdminPAQ keeps a company whose parameters file is missing, with an empty RFC.
            Assert.Equal(new[] { "TCE010101AB1", "TNO020202CD2", "" }, adminPAQ.Select(c => c.RFC));
        }

        [Fact]
        public async Task DbfCompanyIsBackedUpThroughBackupFE()
        {
            string root = Directory.CreateTempSubdirectory().FullName;
            string dateTime = DateTime.Now.ToString("yyyyMMddTHHmmssfff");
            // The core hands BackupFE each folder with a trailing "\" (its Windows quoting), so
            // here the folders are those names.
            string sdk = Directory.CreateDirectory(Path.Combine(root, "sdk") + "\\").FullName.TrimEnd('/');
            string company = Path.Combine(root, "empresa");
            Directory.CreateDirectory(company + "\\");
            File.WriteAllText(Path.Combine(company + "\\", "MGW10000.DBF"), "datos");
            string destination = Path.Combine(AssemblyHelper.GetSpecifiedDirectory(), "BackupsTest", "TiendaCentro" + dateTime) + "\\";
            Directory.CreateDirectory(destination);
            var factura = new SQLUtil.Facturacion();

            await factura.ExecuteBackupScriptAsync("TiendaCentro", "CENTRO", "Factura", dateTime, root + "/sdk", null, null, null, "Tienda Centro", null, null, company, "Test");

            Assert.Equal("datos", File.ReadAllText(Path.Combine(destination, "empresa\\", "MGW10000.DBF")));
            // A second copy into the same folder is refused by the SDK, and BackupFE's JSON says so.
            var error = await Assert.ThrowsAsync<Exception>(() => factura.ExecuteBackupScriptAsync("TiendaCentro", "CENTRO", "Factura", dateTime, root + "/sdk", null, null, null, "Tienda Centro", null, null, company, "Test"));
            Assert.StartsWith("No es posible generar el respaldo", error.Message);
            Directory.Delete(Path.Combine(AssemblyHelper.GetSpecifiedDirectory(), "BackupsTest"), true);
        }

        [Fact]
        public async Task BackupWhoseZipFailsIsNotReturnedAsDone()
        {
            var manager = new QuabeTix.Backup.Core.BackupManager(null, null, new TrackingUtil(), new Repository());
            string dateTime = ExtensionClass.GetDateTime(), backups = Path.Combine(AssemblyHelper.GetSpecifiedDirectory(), "BackupsTest");
            var product = new Product("BriteVex® Nóminas") { ApplicationServerDirectory = Directory.CreateTempSubdirectory().FullName };
            // The company's backup is in its folder, but a zip of that name is already there.
            Directory.CreateDirectory(Path.Combine(backups, "EMPRESA" + dateTime));
            File.WriteAllText(Path.Combine(backups, "EMPRESA" + dateTime, "EMPRESA" + dateTime + ".bak"), "respaldo de la empresa");
            Directory.CreateDirectory(Path.Combine(backups, "Zipped", "Nominas"));
            File.WriteAllText(Path.Combine(backups, "Zipped", "Nominas", "_EMPRESA" + dateTime + ".zip"), "respaldo anterior");

            await Assert.ThrowsAnyAsync<Exception>(() => manager.SetToaFileAsync(product, "", dateTime, "Nominas", "EMPRESA", "RFC", "Test"));
            Directory.Delete(backups, true);
        }

        [Fact]
        public void ProductSettingsAreReadFromTheirConfigurationFiles()
        {
            var util = new ConfigFileUtil();
            var contabilidad = new ProductContants.Contabilidad();
            string properties = "user.direccionIPBD=SERVIDOR01\r\nuser.nombre = sa\r\nuser.password.clave=1";
            Assert.Equal("SERVIDOR01", util.GetValueByKey(properties, contabilidad.CONFIG_TYPE, contabilidad.SERVER_PROPERTY));
            Assert.Equal("sa", util.GetValueByKey(properties, contabilidad.CONFIG_TYPE, contabilidad.USER_PROPERTY));
            // A key is matched by its whole name, not inside a longer one, and a value keeps its inner spaces.
            properties = "user.password.clave=1\r\nuser.password = clave de prueba";
            Assert.Equal("clave de prueba", util.GetValueByKey(properties, contabilidad.CONFIG_TYPE, contabilidad.PASSWORD_PROPERTY));

            var comercial = new ProductContants.Comercial();
            string config = "<configuration><ServidorBDDComercial><ServidorBDDComercialSection>" +
                "<add key=\"a\" value=\"0\" /><add key=\"Servidor\" value=\"PC01\" /><add key=\"Instancia\" value=\"COMPAC\" />" +
                "</ServidorBDDComercialSection></ServidorBDDComercial></configuration>";
            Assert.Equal("PC01", util.GetValueByKey(config, comercial.CONFIG_TYPE, comercial.SERVER_PROPERTY));
            Assert.Equal("COMPAC", util.GetValueByKey(config, comercial.CONFIG_TYPE, comercial.SERVER_INSTANCE));
        }

        [Fact]
        public async Task ActionLogIsReadFromItsOwnFilesOnly()
        {
            var tracking = new TrackingUtil();
            string name = "Acciones" + Guid.NewGuid().ToString("N");
            await tracking.WriteTrackingActionAsync(new TrackingAction { Timestamp = DateTime.Now, Action = "Respaldo" }, name);
            await tracking.WriteTrackingActionAsync(new TrackingAction { Timestamp = DateTime.Now, Action = "Otro" }, "Otro" + name);

            // Parsed strictly, so a comma left after the last record fails too.
            var read = System.Text.Json.JsonDocument.Parse(await tracking.ReadTrackingActionAsync(name, 1)).RootElement.EnumerateArray();
            Assert.Equal("Respaldo", Assert.Single(read).GetProperty("Action").GetString());
            File.Delete(Path.Combine(AppContext.BaseDirectory, "Binnacle", name + ".log"));
            File.Delete(Path.Combine(AppContext.BaseDirectory, "Binnacle", "Otro" + name + ".log"));
        }
    }

    /// <summary>Writes a small dBase III table: character, date and double fields.</summary>
    static class Dbf
    {
        public static void Write(string path, char[] types, params (bool Deleted, object[] Values)[] rows)
        {
            int[] lengths = types.Select(t => t == 'C' ? 60 : t == 'D' ? 8 : 8).ToArray();
            int recordLength = 1 + lengths.Sum();
            using var writer = new BinaryWriter(File.Create(path));
            writer.Write(new byte[] { 3, 124, 1, 1 });
            writer.Write(rows.Length);
            writer.Write((short)(32 + 32 * types.Length + 1));
            writer.Write((short)recordLength);
            writer.Write(new byte[20]);
            for (int i = 0; i < types.Length; i++)
            {
                var field = new byte[32];
                Encoding.ASCII.GetBytes("F" + i).CopyTo(field, 0);
                field[11] = (byte)types[i];
                field[16] = (byte)lengths[i];
                writer.Write(field);
            }
            writer.Write((byte)0x0D);
            foreach (var (deleted, values) in rows)
            {
                writer.Write((byte)(deleted ? '*' : ' '));
                for (int i = 0; i < types.Length; i++)
                {
                    writer.Write(values[i] switch
                    {
                        DateTime d => Encoding.ASCII.GetBytes(d.ToString("yyyyMMdd")),
                        double n => BitConverter.GetBytes(n),
                        _ => Encoding.Latin1.GetBytes(((string)values[i]).PadRight(lengths[i]))
                    });
                }
            }
            writer.Write((byte)0x1A);
        }
    }
}
