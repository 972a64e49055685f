using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;
using QuabeTix.Backup.Core;
using QuabeTix.Backup.Core.Constants;
using QuabeTix.Backup.Core.Context;
using QuabeTix.Backup.Core.Utils;
using QuabeTix.Backup.Schema;

namespace Core.Managers.Tests
{
    // The managers share the store (Data/backup.db) in the test's output folder and its one
    // token row, so these tests run one at a time.
    [CollectionDefinition("Managers", DisableParallelization = true)]
    public class ManagersCollection { }

    [Collection("Managers")]
    public class LoginManagerTests
    {
        /// <summary>
        /// Runs before any test of the class, so no manager is built with telemetry on.
        /// </summary>
        static LoginManagerTests()
        {
            // No telemetry leaves the machine during tests.
            Telemetry.Enabled = false;
        }

        static string Jwt(object claims) =>
            "e30." + Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(claims))).TrimEnd('=').Replace('+', '-').Replace('/', '_') + ".firma";

        static object Token(string idToken, DateTime notBefore, string refresh) => new
        {
            id_token = idToken, token_type = "Bearer", not_before = new DateTimeOffset(notBefore).ToUnixTimeSeconds(),
            id_token_expires_in = 3600, profile_info = "perfil", scope = "openid", refresh_token = refresh, refresh_token_expires_in = 86400
        };

        static async Task<Repository> StoreAsync(object token)
        {
            var repository = new Repository();
            await repository.DeleteAsync<AccessOauthToken>(new List<Guid> { new AccessOauthToken().ID });
            await repository.AddAsync(new List<AccessOauthToken> { JsonConvert.DeserializeObject<AccessOauthToken>(JsonConvert.SerializeObject(token)) });
            return repository;
        }

        [Fact]
        public async Task TokenIsKeptEncryptedAndReadBack()
        {
            Guid identity = Guid.NewGuid();
            string jwt = Jwt(new { iss = "acs", sub = identity, aud = "app", exp = 1, name = "Ana Pérez", emails = new[] { "ana@example.com" } });
            // not_before is now, so with a 3600 s lifetime the token is valid and needs no
            // refresh.
            var login = new LoginManager(await StoreAsync(Token(jwt, DateTime.Now, "r1")), new LicensingManager());

            await login.GetPersistedCredentialsOauth2Async();

            // The callers read the identity, the e-mail as the sixth claim and the header.
            Assert.Equal((identity, "ana@example.com", "Bearer " + jwt), (login.AccessToken.IdentityID, login.AccessToken.Claims[5].Value, login.AccessToken.AuthorizationHeader));
            Assert.Equal(("Ana Pérez", "Cerrar sesión"), (login.GetUsername(), login.GetUserAction()));
            using var connection = new SqliteConnection("Data Source=" + Path.Combine(AppContext.BaseDirectory, "Data", "backup.db"));
            connection.Open();
            var stored = (string)new SqliteCommand("SELECT Value FROM IdentityToken", connection).ExecuteScalar();
            // The stored value must be present and must not contain the raw token, so it is kept
            // transformed.
            Assert.False(string.IsNullOrEmpty(stored) || stored.Contains(jwt));
        }

        [Fact]
        public async Task ExpiredTokenIsRefreshedAtTheTokenEndpoint()
        {
            Guid identity = Guid.NewGuid();
            string fresh = Jwt(new { sub = identity });
            // not_before two hours ago is past the 3600 s token lifetime but within the 86400 s
            // refresh lifetime, so a refresh is due.
            var repository = await StoreAsync(Token(Jwt(new { sub = Guid.NewGuid() }), DateTime.Now.AddHours(-2), "r1"));
            using var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{FreePort()}/token/");
            listener.Start();
            // The endpoint setting is read encrypted, so the test address is stored encrypted the
            // same way the manager decrypts it.
            SettingsUtil.Configuration["Login:TokenEndpoint"] = CryptoUtility.EncryptRijndael(listener.Prefixes.Single(), "");
            // Answers exactly one request, with a fresh token carrying refresh token r2. It
            // returns the posted form so the request can be checked.
            var answered = Task.Run(async () =>
            {
                var context = await listener.GetContextAsync();
                string form = new StreamReader(context.Request.InputStream).ReadToEnd();
                byte[] body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(Token(fresh, DateTime.Now, "r2")));
                context.Response.OutputStream.Write(body);
                context.Response.Close();
                return form;
            });
            var login = new LoginManager(repository, new LicensingManager());

            await login.ValidateToken();

            Assert.Contains("grant_type=refresh_token&refresh_token=r1", await answered);
            Assert.Equal(identity, login.AccessToken.IdentityID);
            // The refreshed token replaces the old one, so the store holds a single row.
            Assert.Equal(("r2", fresh), (await repository.GetAllAsync<AccessOauthToken>()).Select(t => (t.refresh_token, t.id_token)).Single());
        }

        [Fact]
        public async Task SessionPastItsRefreshAsksForSignIn()
        {
            // Two days back is past the 86400 s refresh lifetime, so no refresh is possible and
            // sign-in is asked for.
            var login = new LoginManager(await StoreAsync(Token(Jwt(new { sub = Guid.NewGuid() }), DateTime.Now.AddDays(-2), "r1")), new LicensingManager());

            Assert.False(await login.ValidateTokenStatus());
            await Assert.ThrowsAsync<Exception>(() => login.GetPersistedCredentialsOauth2Async());
            Assert.Equal(("No autenticado", "Iniciar sesión"), (login.GetUsername(), login.GetUserAction()));
        }

        static int FreePort()
        {
            // Port 0 lets the OS choose a free port. It is released at once for the HttpListener
            // to take.
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            int port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            return port;
        }
    }

    [Collection("Managers")]
    public class ProductAndImportTests
    {
        /// <summary>A registry where one product is installed, with its values by name.</summary>
        class Registry : IRegistryUtil
        {
            public string Installed;
            public Dictionary<string, string> Values = new Dictionary<string, string>();
            /// <summary>
            /// Unknown names give an empty string, not null.
            /// </summary>
            public string GetKeyByPath(string path, string value) => Values.TryGetValue(value, out var v) ? v : string.Empty;
            public IEnumerable<string> GetAllProductsInstalled(bool useCache = true) => new[] { Installed };
            public IEnumerable<string> GetProductsInstalledByName(string name) => GetAllProductsInstalled().Where(p => p.Contains(name));
            public bool ExistsProductInstalledByName(string name, bool refreshDataIfExist = false) => name == Installed;
        }

        [Fact]
        public async Task InstalledProductIsFoundWithItsCompaniesAndKept()
        {
            Telemetry.Enabled = false;
            string root = Directory.CreateTempSubdirectory().FullName, data = Path.Combine(root, "datos"), company = Path.Combine(root, "empresa");
            Directory.CreateDirectory(company);
            // 2048 bytes yields a SizeCompanyDB of 2, so the size is counted in units of 1024
            // bytes.
            File.WriteAllBytes(Path.Combine(company, "MGW10001.DBF"), new byte[2048]);
            // AdminPAQ's catalog: the product joins its folder and file with "\".
            WriteCatalog(data + "\\mgw00001.DBF", ("1", "Tienda " + Guid.NewGuid().ToString("N"), company));
            var registry = new Registry { Installed = "BriteVex® AdminPAQ" };
            registry.Values["DIRECTORIODATOS"] = data;
            registry.Values["DIRECTORIOBASE"] = root;
            var repository = new Repository();
            var manager = new ProductManager(registry, new ConfigFileUtil(), repository, new TrackingUtil());
            // On this OS the "\" joins leave the catalog's copy beside the work folder.
            string copy = AssemblyHelper.GetSpecifiedDirectory() + @"\AdmTMP\mgw00001.DBF";
            // Deleted before and after the read, so a leftover copy cannot feed the read and none
            // remains.
            File.Delete(copy);

            var (product, unsupported) = await manager.GetInstalledProductAsync(new ProductContants.AdminPAQ(), true);
            File.Delete(copy);

            // No AdminPAQ.exe of a supported version is in its folder.
            Assert.True(unsupported);
            Company found = Assert.Single(product.Companies);
            Assert.Equal((product.ID, 2m), (found.ProductID, found.SizeCompanyDB));
            Assert.Contains(await repository.GetAllAsync<Company>(), c => c.Name == found.Name && c.ProductID == product.ID);
            // A product the registry does not report throws before anything is read.
            var error = await Assert.ThrowsAsync<Exception>(() => manager.GetInstalledProductAsync(new ProductContants.Nominas()));
            Assert.Equal("Producto No Instalado", error.Message);
        }

        [Fact]
        public async Task MigratedLogIsImportedAndBadXmlRefused()
        {
            Telemetry.Enabled = false;
            Guid id = Guid.NewGuid();
            // The DataContract namespace must match the schema's, or the entry is not read.
            string xml = "<ArrayOfBitacoraScheduler xmlns=\"http://schemas.datacontract.org/2004/07/QuabeTix.Backup.Schema\"><BitacoraScheduler>" +
                $"<Alias>MIGRADA</Alias><Comment>--borrado-- respaldo anterior</Comment><Date>01/02/2024 10:00:00</Date><ID>{id}</ID>" +
                "</BitacoraScheduler></ArrayOfBitacoraScheduler>";
            var importer = new ImportXMLManager(new TrackingUtil());

            var result = await importer.Process(new MemoryStream(Encoding.UTF8.GetBytes(xml)), "bitacora.xml");

            // The value is the number of entries imported.
            Assert.Equal(1, Assert.IsType<OkObjectResult>(result).Value);
            var manager = new ProductManager(new Registry(), new ConfigFileUtil(), new Repository(), new TrackingUtil());
            // The imported entry is a deleted one: kept, but only listed when asked for.
            Assert.Contains(await manager.GetBitacora(true), b => b.ID == id && b.Alias == "MIGRADA");
            Assert.DoesNotContain(await manager.GetBitacora(), b => b.ID == id);
            // Truncated XML gives BadRequest rather than an exception.
            Assert.IsType<BadRequestObjectResult>(await importer.Process(new MemoryStream(Encoding.UTF8.GetBytes("<ArrayOfBitacoraScheduler>")), "rota.xml"));
        }

        [Fact]
        public async Task AddConnectionWithoutAnInstanceIsReadAsDefault()
        {
            Telemetry.Enabled = false;
            string root = Directory.CreateTempSubdirectory().FullName;
            // The ADD's client configuration: its keys are the positions of add[6] to add[10]; add[7], the instance, has no value.
            string adds = string.Concat(Enumerable.Range(0, 11).Select(i => i == 7 ? "<add key=\"Instancia\" />" : $"<add key=\"k{i}\" value=\"{(i == 10 ? "0" : "v" + i)}\" />"));
            File.WriteAllText(Path.Combine(root, @"ConfiguradorADD\ConfigurationClient.config"), $"<AddViewer><AddViewerSection>{adds}</AddViewerSection></AddViewer>");
            var registry = new Registry { Installed = "ADD" };
            registry.Values["DIRECTORIOCLIENTEADD"] = root;
            var manager = new ProductManager(registry, new ConfigFileUtil(), new Repository(), new TrackingUtil());

            Product add = await manager.GetProductDataADDAsync(new ProductContants.ADD());

            // The empty instance reads as null, which stands for the default instance.
            Assert.Equal(("v6", null, "v8", "v9"), (add.Server, add.Instance, add.User, add.Password));
        }

        [Fact]
        public async Task GeneralDatabaseThatCantBeReadIsLeftOut()
        {
            Telemetry.Enabled = false;
            // A password with a ';' breaks its connection string, so neither general database can be read.
            var contabilidad = new Product("BriteVex® Contabilidad") { Server = "PC01", User = "sa", Password = "clave;rota" };
            var nominas = new Product("BriteVex® Nóminas") { Server = "PC01", User = "sa", Password = "clave;rota" };
            var manager = new ProductManager(new Registry(), new ConfigFileUtil(), new Repository(), new TrackingUtil());

            // A general database that fails to open is skipped without an exception, so both
            // failing leaves the list empty.
            Assert.Empty(await manager.GetDatabasesgenerales(new List<Product> { contabilidad, nominas }));
        }

        /// <summary>A dBase III table of three 60-character fields.</summary>
        static void WriteCatalog(string path, params (string, string, string)[] rows)
        {
            using var writer = new BinaryWriter(File.Create(path));
            // Version byte 3, then three bytes of last-update date.
            writer.Write(new byte[] { 3, 124, 1, 1 });
            // The record count as a 32-bit integer.
            writer.Write(rows.Length);
            // Header length: a 32-byte header, 32 bytes for each of the 3 fields and a 1-byte
            // terminator make 129.
            writer.Write((short)(32 + 32 * 3 + 1));
            // Record length: a 1-byte deletion flag plus 3 × 60 makes 181.
            writer.Write((short)181);
            // Twenty reserved bytes complete the 32-byte header.
            writer.Write(new byte[20]);
            for (int i = 0; i < 3; i++)
            {
                var field = new byte[32];
                Encoding.ASCII.GetBytes("F" + i).CopyTo(field, 0);
                // Type 'C' (character) sits at offset 11 and the field length at offset 16.
                field[11] = (byte)'C';
                field[16] = 60;
                writer.Write(field);
            }
            // 0x0D ends the field descriptors.
            writer.Write((byte)0x0D);
            foreach (var (a, b, c) in rows)
            {
                // A space marks the record as not deleted.
                writer.Write((byte)' ');
                // Latin1 writes one byte per character, so each padded field stays exactly 60
                // bytes.
                writer.Write(Encoding.Latin1.GetBytes(a.PadRight(60) + b.PadRight(60) + c.PadRight(60)));
            }
            // 0x1A marks the end of the file.
            writer.Write((byte)0x1A);
        }
    }
}
