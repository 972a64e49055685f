using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using QuabeTix.Backup.Core;
using QuabeTix.Backup.Core.Context;
using QuabeTix.Backup.Core.Utils;
using QuabeTix.Backup.Schema;

namespace Services.Tests
{
    // Both services keep their store (Data/backup.db) in the test's output folder.
    [CollectionDefinition("Services", DisableParallelization = true)]
    public class ServicesCollection { }

    [Collection("Services")]
    public class ServicesTests
    {
        static ServicesTests()
        {
            // No telemetry leaves the machine during tests.
            Telemetry.Enabled = false;
        }

        [Fact]
        public async Task BackupPassFindsNoProductsHereAndRecordsItself()
        {
            // One second back because lastupdate is kept as text and parsing it can drop the
            // fraction of a second.
            DateTime start = DateTime.Now.AddSeconds(-1);

            await new QuabeTix.Backup.WindowsService.BackupProcessSeparator(new TrackingUtil()).BackupProcessAsync();

            // The registry is Windows-only, so no product is found; the pass still leaves its time.
            Assert.Empty(await new Repository().GetAllAsync<Product>());
            SchedulerExecute execution = Assert.Single(await new Repository().GetAllAsync<SchedulerExecute>());
            Assert.InRange(DateTime.Parse(execution.lastupdate), start, DateTime.Now);
        }

        /// <summary>Records the summaries that a pass hands over for sending.</summary>
        public class SentSummaries : DispatchProxy
        {
            public List<string> Sent { get; } = new List<string>();

            /// <summary>
            /// Every call is taken as a send of (address, subject); the returned Task suits only
            /// methods that return Task.
            /// </summary>
            protected override object Invoke(MethodInfo method, object[] args)
            {
                Sent.Add(args[0] + ": " + args[1]);
                return Task.CompletedTask;
            }
        }

        [Fact]
        public async Task BackupPassSendsTheWeeklySummariesOnAnAlertDay()
        {
            var repository = new Repository();
            var tracking = new TrackingUtil();
            // Both summaries on every day of the week from midnight on; the last went out a week ago.
            await repository.DeleteAsync<EmailAlert>((await repository.GetAllAsync<EmailAlert>()).Select(e => e.ID).ToList());
            await repository.AddAsync(new List<EmailAlert> { new EmailAlert { Email = "conta@example.com", ResumenSamanalErrores = true, ResumenSamanalExitos = true } });
            await repository.DeleteAsync<EmailAlertExecute>((await repository.GetAllAsync<EmailAlertExecute>()).Select(e => e.ID).ToList());
            await repository.AddAsync(new List<EmailAlertExecute> { new EmailAlertExecute { ID = Guid.NewGuid(), TS = DateTime.Now, UTS = DateTime.Now.AddDays(-7) } });
            // The store seeds its configuration row once its tables exist.
            GlobalConfiguration global = Assert.Single(await repository.GetAllAsync<GlobalConfiguration>());
            // 127 sets all seven low bits, one bit per day.
            global.DayEmailAlert = 127;
            // Midnight today, so the alert time has already passed when the pass runs.
            global.UTSEmailAlert = DateTime.Today;
            await repository.UpdateAsync(new List<GlobalConfiguration> { global });
            // The proxy derives from SentSummaries, which allows the cast in the assertion.
            IBackupManager mail = DispatchProxy.Create<IBackupManager, SentSummaries>();
            var products = new ProductManager(new RegistryUtil(), new ConfigFileUtil(), repository, tracking);

            await new QuabeTix.Backup.WindowsService.BackupProcess(tracking, mail, products, new LoginManager(repository, new LicensingManager()),
                new SchedulerManager(tracking, repository), repository).fullProcess();

            // The error summary goes out before the success summary.
            Assert.Equal(new[] { "conta@example.com: Error al generar el respaldo", "conta@example.com: Resumen de Respaldos realizados con éxito" },
                ((SentSummaries)mail).Sent);
        }

        [Fact]
        public async Task OtherFilesPassTakesDueRowsAndRetriesWithoutSignInRecordsTheFailure()
        {
            var repository = new Repository();
            DateTime now = DateTime.Now;
            string folder = Directory.CreateTempSubdirectory().FullName;
            // Keeps only hour and minute, so each row's time lines up with a whole minute.
            TimeSpan At(int minutes) => new TimeSpan(now.AddMinutes(minutes).Hour, now.AddMinutes(minutes).Minute, 0);
            MyFilesScheduler Row(string name, TimeSpan hour, DayOfWeek day)
            {
                var row = new MyFilesScheduler { ID = Guid.NewGuid(), PathFile = Path.Combine(folder, name), Hourweek = hour, UTS = now.AddDays(-1) };
                foreach (int i in Enumerable.Range(1, 7))
                    typeof(MyFilesScheduler).GetProperty("Week" + i).SetValue(row, (day == DayOfWeek.Sunday ? 7 : (int)day) == i ? "True" : "False");
                return row;
            }
            // The last pass ran ten minutes ago, so only rows from five minutes after it are due now.
            await repository.DeleteAsync<SchedulerOtherFilesExecute>((await repository.GetAllAsync<SchedulerOtherFilesExecute>()).Select(e => e.ID).ToList());
            await repository.AddAsync(new List<SchedulerOtherFilesExecute> { new SchedulerOtherFilesExecute { ID = Guid.NewGuid(), lastupdate = now.AddMinutes(-10).ToString() } });
            // Only "due" and "missed" should end up logged as failures; "done", "tried" and
            // "tomorrow" must be skipped.
            var rows = new[]
            {
                Row("due", At(2), now.DayOfWeek), Row("missed", At(-30), now.DayOfWeek), Row("done", At(-30), now.DayOfWeek),
                Row("tried", At(-30), now.DayOfWeek), Row("tomorrow", At(-30), now.AddDays(1).DayOfWeek)
            };
            await repository.AddAsync(rows.ToList());
            // "done" was uploaded after its time; "tried" has used up its three retries.
            await repository.AddAsync(new List<BitacoraSchedulerOtherFiles> { new BitacoraSchedulerOtherFiles { ID = Guid.NewGuid(), PathFile = rows[2].PathFile, Date = now.AddMinutes(-20).ToString("dd/MM/yyyy HH:mm:ss"), Comment = "Se respaldó el archivo correctamente" } });
            // Retry numbers 1 to 3, an hour ago, for "tried".
            await repository.AddAsync(Enumerable.Range(1, 3).Select(i => new RetryFilesBitacora(now.AddHours(-1), rows[3].ID, rows[3].PathFile, i)).ToList());
            // No sign-in happens, so every upload the pass attempts fails with a sign-in message.
            var token = new LoginManager(repository, new LicensingManager());
            var tracking = new TrackingUtil();
            var service = new QuabeTix.Backup.OtherFilesWindowsService.BackupService(tracking, token, new SchedulerManager(tracking, repository), repository,
                new AWSManager(token, tracking, repository, new RunningActionsValidationsManager(repository)));

            await service.StartAsync(CancellationToken.None);
            List<string> failed = new List<string>();
            // Polls for at most 30 s (60 × 500 ms) and stops as soon as both failures appear.
            for (int i = 0; i < 60 && failed.Count < 2; i++)
            {
                await Task.Delay(500);
                // Limited to this test's folder so entries left in the shared store by other runs
                // are not counted.
                failed = (await repository.GetAllAsync<BitacoraSchedulerOtherFiles>())
                    .Where(b => b.PathFile.StartsWith(folder) && b.Comment.Contains("iniciar sesión")).Select(b => Path.GetFileName(b.PathFile)).ToList();
            }
            await service.StopAsync(CancellationToken.None);

            // Sorted, because the two rows can fail in either order.
            Assert.Equal(new[] { "due", "missed" }, failed.OrderBy(f => f));
        }
    }
}
