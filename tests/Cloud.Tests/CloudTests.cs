using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using QuabeTix.Backup.Core;
using QuabeTix.Backup.Core.Context;
using QuabeTix.Backup.Core.Utils;
using QuabeTix.Backup.Schema;

namespace Cloud.Tests
{
    /// <summary>
    /// The cloud jobs through the core's managers, as 021, 022 and the app join them, against the
    /// local S3 and the cloud services' stand-in. Each test signs in from a kept session of a new
    /// user, so each has a licence, and so a storage, of its own.
    /// </summary>
    [Collection("Cloud")]
    public class CloudTests
    {
        private readonly CloudFixture _cloud;

        public CloudTests(CloudFixture cloud)
        {
            _cloud = cloud;
        }

        /// <summary>
        /// The claims travel as base64url JSON in the middle segment, with padding removed. The
        /// first and last segments are fixed text.
        /// </summary>
        private static string Jwt(object claims) =>
            "e30." + Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(claims))).TrimEnd('=').Replace('+', '-').Replace('/', '_') + ".firma";

        /// <summary>A session kept through the core's repository, read back as the programs read it.</summary>
        private static async Task<(LoginManager, AWSManager, Repository)> KeptSessionAsync(string email)
        {
            var repository = new Repository();
            // The store keeps one token row, under the id a new AccessOauthToken carries. It is
            // removed first so the add does not meet an existing row.
            await repository.DeleteAsync<AccessOauthToken>(new List<Guid> { new AccessOauthToken().ID });
            // exp = 1 is long past. The session still loads, because not_before and
            // id_token_expires_in decide its validity here.
            string jwt = Jwt(new { iss = "acs", sub = Guid.NewGuid(), aud = "app", exp = 1, name = "Ana", emails = new[] { email } });
            // Going through JSON binds the snake_case names to the stored token's fields.
            await repository.AddAsync(new List<AccessOauthToken> { JsonConvert.DeserializeObject<AccessOauthToken>(JsonConvert.SerializeObject(new
            {
                id_token = jwt, token_type = "Bearer", not_before = DateTimeOffset.Now.ToUnixTimeSeconds(), id_token_expires_in = 3600,
                profile_info = "", scope = "openid", refresh_token = "r1", refresh_token_expires_in = 86400
            })) });
            var login = new LoginManager(repository, new LicensingManager());
            // Loads the kept session into the manager. Until then AccessToken is null.
            await login.GetPersistedCredentialsOauth2Async();
            return (login, new AWSManager(login, new TrackingUtil(), repository, new RunningActionsValidationsManager(repository)), repository);
        }

        private static string NewFile(string name, int bytes)
        {
            string file = Path.Combine(Directory.CreateTempSubdirectory().FullName, name);
            File.WriteAllBytes(file, RandomNumberGenerator.GetBytes(bytes));
            return file;
        }

        /// <summary>The cloud path the app and 021 give a local file: machine name, then the path.</summary>
        private static string CloudPath(string file) => (Environment.MachineName + "\\" + file.Replace(":", string.Empty)).Replace('\\', '/');

        [Fact]
        public async Task OtherFilesPassUploadsTheDueFileAndRegistersIt()
        {
            var (login, aws, repository) = await KeptSessionAsync("ana@example.com");
            string file = NewFile("notas.txt", 3000);
            DateTime now = DateTime.Now;
            // The last pass ran ten minutes ago; the file is due every day at this time.
            await repository.DeleteAsync<MyFilesScheduler>((await repository.GetAllAsync<MyFilesScheduler>()).Select(r => r.ID).ToList());
            await repository.DeleteAsync<SchedulerOtherFilesExecute>((await repository.GetAllAsync<SchedulerOtherFilesExecute>()).Select(e => e.ID).ToList());
            // A last pass ten minutes ago and a due time of now put the file inside this pass's
            // window.
            await repository.AddAsync(new List<SchedulerOtherFilesExecute> { new SchedulerOtherFilesExecute { ID = Guid.NewGuid(), lastupdate = now.AddMinutes(-10).ToString() } });
            await repository.AddAsync(new List<MyFilesScheduler> { new MyFilesScheduler
            {
                ID = Guid.NewGuid(), PathFile = file, Hourweek = now.TimeOfDay, UTS = now.AddDays(-1),
                Week1 = "True", Week2 = "True", Week3 = "True", Week4 = "True", Week5 = "True", Week6 = "True", Week7 = "True"
            } });
            var tracking = new TrackingUtil();
            var service = new QuabeTix.Backup.OtherFilesWindowsService.BackupService(tracking, login, new SchedulerManager(tracking, repository), repository, aws);

            await service.StartAsync(CancellationToken.None);
            BitacoraSchedulerOtherFiles logged = null;
            // Polls for up to 120 × 500 ms = 60 s for the pass's log entry.
            for (int i = 0; i < 120 && logged == null; i++)
            {
                await Task.Delay(500);
                logged = (await repository.GetAllAsync<BitacoraSchedulerOtherFiles>()).FirstOrDefault(b => b.PathFile == file);
            }
            await service.StopAsync(CancellationToken.None);

            Assert.Equal("Se respaldó el archivo correctamente.", logged?.Comment);
            // The pass ends its session; the app's views then read what it stored and registered.
            await login.GetPersistedCredentialsOauth2Async();
            // The other files' group is the last one. Sizes are in MB with two decimals, and 3000
            // bytes shows as 0.01, not 0.00.
            Assert.Contains((await aws.ListBackups(true)).Last().CloudBackups, b => b.Name == "notas.txt" && b.StorageSize == 0.01m);
            Assert.Contains((await aws.GetDataOtherFiles(login.AccessToken.IdentityID)).Single().data, f => f.IsFile == "1" && f.Name == "notas.txt");
        }

        [Fact]
        public async Task CompanyBackupUploadedIsListedDownloadedAndDeleted()
        {
            var (login, aws, _) = await KeptSessionAsync("beto@example.com");
            // The core writes its protected zip as "<folder>\<name>", beside an "Encrypted" folder.
            string work = Directory.CreateTempSubdirectory().FullName, name = "BDG_GeneralesSQL20240315T142530_Protected.zip";
            Directory.CreateDirectory(Path.Combine(work, "Encrypted"));
            string zip = Path.Combine(work, "Encrypted") + "\\" + name;
            byte[] content = RandomNumberGenerator.GetBytes(6 * 1048576);
            File.WriteAllBytes(zip, content);

            // The password argument reaches the licence owner's mail, as checked below.
            await aws.UploadFileAsync(zip, name, "generales", "Pkcs1", "Y2xhdmU=", "detalles", "App");

            CloudBackup listed = Assert.Single((await aws.ListBackups(false, "App")).SelectMany(c => c.CloudBackups));
            // 6 × 1048576 bytes lists as a StorageSize of 6.
            Assert.Equal((name, 6m, "detalles"), (listed.Name, listed.StorageSize, listed.Details));
            string downloads = Directory.CreateTempSubdirectory().FullName;
            await aws.DownloadObject(new[] { listed }, downloads);
            Assert.Equal(content, File.ReadAllBytes(Path.Combine(downloads, name)));
            // The backup's password was asked for, by mail to the licence's owner.
            Assert.Contains(Directory.GetFiles(_cloud.MailFolder).Select(File.ReadAllText), m => m.StartsWith("To: beto@example.com") && m.Contains(name) && m.Contains("Y2xhdmU="));
            await aws.DeleteObject(new[] { listed });
            Assert.Empty((await aws.ListBackups(false, "App")).SelectMany(c => c.CloudBackups));
        }

        [Fact]
        public async Task CloudFileUploadedByTheAppIsListedDownloadedAndDeleted()
        {
            var (login, aws, _) = await KeptSessionAsync("carla@example.com");
            string file = NewFile("contrato.pdf", 20000), path = CloudPath(file);

            await aws.UploadOtherFileAsync("contrato.pdf", file, path);

            // 20000 bytes shows as the string "0.02".
            Assert.Contains((await aws.GetDataOtherFiles(login.AccessToken.IdentityID)).Single().data, f => f.IsFile == "1" && f.Name == "contrato.pdf" && f.size == "0.02");
            // The cloud files page hands its tree's path joined with "\".
            var selected = new List<MyFiles> { new MyFiles { Archivo = "contrato.pdf", Respaldado = path.Replace('/', '\\') } };
            string downloads = Directory.CreateTempSubdirectory().FullName;
            await aws.DonwloadOtherFiles(selected, downloads);
            Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(Path.Combine(downloads, "contrato.pdf")));
            await aws.DeleteOtherFiles(selected);
            Assert.Empty((await aws.GetDataOtherFiles(login.AccessToken.IdentityID)).Single().data);
            // Once its only file is deleted, the other files' group is still returned, empty.
            Assert.Empty((await aws.ListBackups(true)).Last().CloudBackups);
        }

        [Fact]
        public async Task EmailAlertIsSent()
        {
            var (login, aws, repository) = await KeptSessionAsync("dora@example.com");

            // The arguments are the recipient, the subject, the heading and the HTML rows that the
            // template receives.
            await new BackupManager(aws, login, new TrackingUtil(), repository).SendEmailAlerts("conta@example.com", "Respaldos fallidos", "Estos respaldos fallaron:", "<tr><td>Tienda</td></tr>");

            string mail = Assert.Single(Directory.GetFiles(_cloud.MailFolder).Select(File.ReadAllText), m => m.StartsWith("To: conta@example.com"));
            Assert.Contains("Subject: Respaldos fallidos", mail);
            Assert.Contains("X-Template: MyTemplateBackupsReport", mail);
            Assert.Contains("<tr><td>Tienda</td></tr>", mail);
        }

        [Fact]
        public async Task MySpaceShowsWhatIsStoredAndTheLicence()
        {
            var (login, aws, _) = await KeptSessionAsync("eva@example.com");
            string file = NewFile("foto.jpg", 2 * 1048576);
            await aws.UploadOtherFileAsync("foto.jpg", file, CloudPath(file));

            // As the dashboard asks: the groups, the total and the user's licence.
            List<CloudBackupCompany> groups = await aws.ListBackups(true, "App");
            DataCloud total = Assert.Single(await aws.ListBackupstotal());
            DataUser user = Assert.Single(await aws.GetDataUser());

            // 2 × 1048576 bytes: the group's total is 2 in MB, while the account total below is in
            // bytes.
            Assert.Equal(2m, groups.Last().TotalStorageSize);
            Assert.Equal((2m * 1048576, 10240m), (total.TotalStorageUsed, total.StorageLimit));
            Assert.Matches("^[0-9]{4}-[0-9]{2}-[0-9]{2}$", total.ExpirationDate);
            Assert.Equal("eva@example.com", user.email);
            Assert.StartsWith("LIC-", user.liccode);
        }

        [Fact]
        public async Task CloudFileIsListedOnceAfterAListingWithoutIt()
        {
            var (login, aws, _) = await KeptSessionAsync("gabi@example.com");
            string file = NewFile("lista.xlsx", 20000);
            await aws.UploadOtherFileAsync("lista.xlsx", file, CloudPath(file));

            // The backups page lists without the other files, then the dashboard lists with them.
            await aws.ListBackups(false, "App");
            // A listing without the other files followed by one with them must show the uploaded
            // file exactly once.
            List<CloudBackupCompany> groups = await aws.ListBackups(true, "App");

            Assert.Equal("lista.xlsx", Assert.Single(groups.Last().CloudBackups).Name);
        }

        [Fact]
        public async Task SignInIsRefusedByTheLicenceCheck()
        {
            var repository = new Repository();
            await repository.DeleteAsync<AccessOauthToken>(new List<Guid> { new AccessOauthToken().ID });
            var login = new LoginManager(repository, new LicensingManager());

            Task signIn = login.DoLoginOauth2Async(true);
            // The browser: on the sign-in page the user gives the e-mail, and is sent back to the app with a code.
            using var browser = new HttpClient();
            string page = await browser.GetStringAsync("http://127.0.0.1:5080/Login/AuthorizeEndpoint?response_type=code&client_id=00000000-0000-0000-0000-000000000000" +
                "&redirect_uri=" + Uri.EscapeDataString("http://127.0.0.1:5081/") + "&scope=openid%20offline_access&email=fer%40example.com");

            // The licence check refuses the sign-in with its own message, and the sign-in page
            // shows the same reason.
            Exception refused = await Assert.ThrowsAsync<Exception>(() => signIn);
            Assert.Equal("La licencia ha expirado o ya no es válida.", refused.Message);
            Assert.Contains("La licencia ha expirado", page);
            Assert.Null(login.AccessToken);
            // A refused sign-in keeps no token, neither in memory nor in the store.
            Assert.Empty(await repository.GetAllAsync<AccessOauthToken>());
        }
    }
}
