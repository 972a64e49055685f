/*
 * Hosted service that drives scheduled backups. StartAsync logs, then blocks for 90 seconds before
 * arming a timer that fires at once. Each tick runs one BackupProcessAsync pass through the
 * BackupProcessSeparator it owns. StopAsync disables the timer, logs, and asks the separator to
 * stop its threads.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;
using QuabeTix.Backup.Core;
using Microsoft.Extensions.DependencyInjection;
using QuabeTix.Backup.Schema;

namespace QuabeTix.Backup.WindowsService
{
    /// <summary>
    /// Servicio de Windows
    /// </summary>
    public class BackupService : IHostedService, IDisposable
    {
        private Timer _timer;
        /// <summary>
        /// The timer takes this value as a TimeSpan in seconds, so passes are ten minutes apart.
        /// </summary>
        private const int TIME_TO_CHECK_IN_SECONDS = 600;
        private ITrackingUtil _trackingUtil;

        BackupProcessSeparator _backupProcess;
        public BackupService(ITrackingUtil trackingUtil)
        {
            _trackingUtil = trackingUtil;
            _backupProcess = new BackupProcessSeparator(_trackingUtil);
        }
        public async Task StartAsync(CancellationToken cancellationToken)
        {
            string logMessage = "El servicio está iniciando scheduler.";
            await _trackingUtil.WriteAsync(new Tracking(TrackingType.Information, logMessage, String.Empty));

            // Thread.Sleep blocks the host's start call itself for 90 seconds before the first
            // pass is scheduled.
            Thread.Sleep(90000);

            // The timer is created disabled and then set to fire immediately, so the first pass
            // begins right after the delay.
            _timer = new Timer(DoWork, null, Timeout.Infinite, Timeout.Infinite);
            _timer.Change(TimeSpan.Zero, TimeSpan.FromSeconds(TIME_TO_CHECK_IN_SECONDS));
        }

        /// <summary>
        /// The timer is disposed before the pass and recreated afterwards, so passes never overlap
        /// and the ten minutes are counted from the end of a pass. This is async void, so
        /// exceptions are caught here.
        /// </summary>
        private async void DoWork(object state)
        {
            try
            {
                await _timer.DisposeAsync();
                await _backupProcess.BackupProcessAsync();
            }
            catch (Exception ex)
            {
                try
                {
                    await _trackingUtil.WriteAsync(new Tracking(TrackingType.Information, ex.ToString(), String.Empty));
                }
                catch (Exception)
                {
                }
            }
            finally
            {
                // Runs in finally, so the next pass is scheduled even when a pass throws.
                _timer = new Timer(DoWork, null, TimeSpan.FromSeconds(TIME_TO_CHECK_IN_SECONDS), TimeSpan.FromSeconds(TIME_TO_CHECK_IN_SECONDS));
            }
        }

        public async Task StopAsync(CancellationToken cancellationToken)
        {
            // Only the timer that currently exists is disabled. A timer recreated by a pass that
            // is still running would keep firing.
            _timer?.Change(Timeout.Infinite, 0);
            string logMessage = "El servicio se está deteniendo";
            await _trackingUtil.WriteAsync(new Tracking(TrackingType.Information, logMessage, String.Empty));
            // Only threads started through LaunchBackupProcess are waited on; inline passes
            // started by DoWork are not tracked there.
            _backupProcess.StopAllProcess();
        }

        public void Dispose()
        {
            _timer?.Dispose();
        }
    }
}
