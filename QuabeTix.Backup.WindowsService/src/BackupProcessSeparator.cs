/*
 * Runs backup passes and tracks the ones started on their own threads. It builds a private service
 * container whose singletons feed each BackupProcess. LaunchBackupProcess first prunes the thread
 * tables, then starts a new thread only while the number of live runs is under the given limit.
 * RemoveFinalizedThreadsProcess logs runs older than 24 hours once a day and moves runs older than
 * 48 hours into errorThreads after interrupting them. BackupProcessAsync runs a pass inline
 * without touching these tables. StopAllProcess blocks further launches and waits for threads in
 * the main table.
 */
using QuabeTix.Backup.Core;
using QuabeTix.Backup.Core.Utils;
using QuabeTix.Backup.Schema;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace QuabeTix.Backup.WindowsService
{
    public class BackupProcessSeparator
    {
        /// <summary>
        /// Live runs, keyed by the DateTime.Now taken when each thread was started; that key is
        /// also the start time used for every age calculation.
        /// </summary>
        Dictionary<DateTime, Thread> threads;
        /// <summary>
        /// Maps a run's start time to when its last "still running" message was written, so delay
        /// messages come at most once every 24 hours per run.
        /// </summary>
        Dictionary<DateTime, DateTime> threadsDatesLogs;
        /// <summary>
        /// Runs that exceeded 48 hours and were interrupted; they no longer count against the
        /// launch limit but are still watched until their thread ends.
        /// </summary>
        Dictionary<DateTime, Thread> errorThreads;
        private ITrackingUtil _trackingUtil;
        /// <summary>
        /// Passed to Thread.Sleep, which takes milliseconds, so each wait in StopAllProcess lasts
        /// 15 seconds.
        /// </summary>
        private const int TIME_TO_CHECK_IN_SECONDS = 15000;
        /// <summary>
        /// Set once by StopAllProcess and never cleared, so after a stop this instance starts no
        /// new threads.
        /// </summary>
        private bool stopingServiceProcess;
        private IServiceProvider _serviceProvider;

        public BackupProcessSeparator(ITrackingUtil trackingUtil)
        {
            threads = new Dictionary< DateTime, Thread > ();
            errorThreads = new Dictionary<DateTime, Thread>();
            threadsDatesLogs = new Dictionary<DateTime, DateTime>();
            _trackingUtil = trackingUtil;
            stopingServiceProcess = false;

            // This container is separate from the host's, so its TrackingUtil and the other
            // managers are distinct instances from the ones the host injects.
            var service = new ServiceCollection();

            service.AddSingleton<IProductManager, ProductManager>();
            service.AddSingleton<IRepository, Core.Context.Repository>();
            service.AddSingleton<IBackupManager, BackupManager>();
            service.AddSingleton<IRunningActionsValidationsManager, Core.Utils.RunningActionsValidationsManager>();
            service.AddSingleton<IAWSManager, AWSManager>();
            service.AddSingleton<IToken, LoginManager>();
            service.AddSingleton<ISchedulerManager, SchedulerManager>();
            service.AddSingleton<ILicensingManager, LicensingManager>();
            service.AddSingleton<Core.Utils.IRegistryUtil, Core.Utils.RegistryUtil>();
            service.AddSingleton<IConfigFileUtil, Core.Utils.ConfigFileUtil>();
            service.AddSingleton<ITrackingUtil, Core.Utils.TrackingUtil>();
            // Lets services resolved from this container receive the container itself as
            // IServiceProvider.
            service.AddSingleton<IServiceProvider>(provider => provider);

            _serviceProvider = service.BuildServiceProvider();

        }

        /// <summary>
        /// Remover procesos finalizados
        /// </summary>
        void RemoveFinalizedThreadsProcess()
        {
            Dictionary<DateTime, Thread> removeThreads = new Dictionary<DateTime, Thread>();
            // Errors are scanned before correct runs so that, when an old run is moved into
            // errorThreads below, errorThreads is no longer being enumerated and adding to it does
            // not break the loop.
            List<string> typesThreads = new List<string>()
            {
                "error", "correct"
            };
            foreach(string type in typesThreads)
            {
                Dictionary<DateTime, Thread> list;
                if(type == "correct")
                {
                    list = threads;
                }
                else
                {
                    list = errorThreads;
                }
                foreach (KeyValuePair<DateTime, Thread> item in list)
                {
                    if (!item.Value.IsAlive)
                    {
                        // Finished threads are only collected here and removed after both scans,
                        // because the dictionaries cannot change while they are being enumerated.
                        removeThreads.Add(item.Key, item.Value);
                    }
                    else
                    {
                        DateTime initDate = item.Key;
                        if (initDate.AddHours(24) < DateTime.Now)
                        {
                            // On the first check past 24 hours, the log time is seeded with the
                            // start time, so the next condition is true and a message is written
                            // at once. For example, a run checked at hour 25 logs and stores hour
                            // 25, and it logs again only after hour 49.
                            if (!threadsDatesLogs.ContainsKey(item.Key))
                            {
                                threadsDatesLogs.Add(item.Key, item.Key);
                            }
                            if (threadsDatesLogs[item.Key].AddHours(24) < DateTime.Now)
                            {
                                threadsDatesLogs[item.Key] = DateTime.Now;
                                try
                                {
                                    TimeSpan ts = DateTime.Now - item.Key;
                                    string messageLog = $"El proceso de respaldos programados lleva {ts.TotalHours} horas sin terminar ({item.Value.ThreadState.ToString()}).";
                                    if (type != "correct")
                                    {
                                        messageLog = $"El proceso de respaldos programados con error lleva {ts.TotalHours} horas sin terminar ({item.Value.ThreadState.ToString()}).";
                                    }
                                    // The message's hour count comes from ts.TotalHours, and the
                                    // thread state is read at the moment of the check.
                                    _trackingUtil.WriteAsync(new Tracking(TrackingType.Debug, messageLog, String.Empty)).Wait();


                                    // Application insight section
                                    IDictionary<string, string> properties = new Dictionary<string, string>();
                                    properties.Add("ProcessId", "Delayed Process");
                                    properties.Add("Type", "Delayed Register");
                                    properties.Add("Message", messageLog);
                                    properties.Add("InitialDate", item.Key.ToString("yyyy-MM-ddTHH:mm:ss"));
                                    properties.Add("ActualDate", DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"));
                                    _trackingUtil.TrackTrace(ExtensionClass.GetMethodName("RemoveFinalizedThreadsProcess"), SeverityLevel.Warning, properties);


                                    // Past 48 hours, a run from the main table is copied into
                                    // errorThreads and queued for removal from the main table. The
                                    // run is interrupted in both cases, but an interrupt only
                                    // takes effect when the thread is blocked or waiting.
                                    if (ts.TotalHours > 48)
                                    {
                                        // Si pasó mucho tiempo de ejecución entonces sale del proceso
                                        try
                                        {
                                            if (type == "correct")
                                            {
                                                errorThreads.Add(item.Key, item.Value);
                                                removeThreads.Add(item.Key, item.Value);
                                            }
                                            item.Value.Interrupt();
                                        }
                                        catch (Exception ex)
                                        {
                                            _trackingUtil.TrackException(ex);
                                        }
                                    }
                                }
                                catch
                                {

                                }
                            }
                        }
                    }
                }
            }

            foreach (KeyValuePair<DateTime, Thread> itemRemove in removeThreads)
            {
                bool error = false;
                // A run moved at the 48-hour mark is found in the main table and removed only from
                // there; it stays in errorThreads until its thread ends.
                if (threads.ContainsKey(itemRemove.Key))
                {
                    threads.Remove(itemRemove.Key);
                }
                else if (errorThreads.ContainsKey(itemRemove.Key))
                {
                    errorThreads.Remove(itemRemove.Key);
                    error = true;
                }
                // The "finished late" message is written only for runs that had a delay log and
                // are no longer in errorThreads. A run just moved to errorThreads keeps its log
                // entry, and the message comes later, with error set, when that thread ends and is
                // removed from errorThreads.
                if (threadsDatesLogs.ContainsKey(itemRemove.Key) && !errorThreads.ContainsKey(itemRemove.Key))
                {
                    threadsDatesLogs.Remove(itemRemove.Key);
                    try
                    {
                        TimeSpan ts = DateTime.Now - itemRemove.Key;
                        string messageLog = $"El proceso de respaldos retrasado terminó después de {ts.TotalHours} horas."; ;
                        if (error)
                        {
                            messageLog = $"El proceso de respaldos retrasado con error terminó después de {ts.TotalHours} horas.";
                        }
                        _trackingUtil.WriteAsync(new Tracking(TrackingType.Debug, messageLog, String.Empty)).Wait();


                        // Application insight section
                        IDictionary<string, string> properties = new Dictionary<string, string>();
                        properties.Add("ProcessId", "Delayed Process");
                        properties.Add("Type", "Delayed Register Removed");
                        properties.Add("Message", messageLog);
                        properties.Add("InitialDate", itemRemove.Key.ToString("yyyy-MM-ddTHH:mm:ss"));
                        properties.Add("ActualDate", DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"));
                        _trackingUtil.TrackTrace(ExtensionClass.GetMethodName("RemoveFinalizedThreadsProcess"), SeverityLevel.Warning, properties);
                    }
                    catch
                    {

                    }
                }
            }
        }


        /// <summary>
        /// Ejecutar un proceso
        /// </summary>
        public void LaunchBackupProcess(int noProcess)
        {

            // Pruning first makes threads.Count reflect only live, non-moved runs. For example,
            // with a limit of 2 and one run just finished, a new thread can still start.
            RemoveFinalizedThreadsProcess();
            if (!stopingServiceProcess && threads.Count < noProcess)
            {
                ThreadStart ts = new ThreadStart(RunBackupProcess);
                Thread t = new Thread(ts);
                t.Start();
                // The thread is started before it is added to the table, and its key is the time
                // just after Start. Two launches in the same clock tick would collide on this key.
                threads.Add(DateTime.Now, t);
            }
            else
            {
                // This branch also runs while the service is stopping, so the "maximum reached"
                // message is logged then too.
                string messageLog = $"No. de procesos maximos ({noProcess}) alcanzado, no se generan nuevos procesos.";
                _trackingUtil.WriteAsync(new Tracking(TrackingType.Information, messageLog, String.Empty)).Wait();
            }

        }


        /// <summary>
        /// Ejecutar proceso
        /// </summary>
        void RunBackupProcess()
        {
            try
            {
                string logMessage = "Se creó un proceso de ejecución de respaldos.";
                _trackingUtil.WriteAsync(new Tracking(TrackingType.Information, logMessage, String.Empty)).Wait();

                // The resolved services are singletons of the private container, so every run
                // shares the same manager instances.
                ITrackingUtil trackingUtil = _serviceProvider.GetService<ITrackingUtil>();
                IBackupManager backupManager = _serviceProvider.GetService<IBackupManager>();
                IProductManager productManager = _serviceProvider.GetService<IProductManager>();
                IToken loginManager = _serviceProvider.GetService<IToken>();
                ISchedulerManager schedulerManager = _serviceProvider.GetService<ISchedulerManager>();
                IRepository repository = _serviceProvider.GetService<IRepository>();

                BackupProcess backupProccess = new BackupProcess(trackingUtil, backupManager, productManager, loginManager, schedulerManager, repository);
                // Wait wraps failures in an AggregateException, so ex.Message below is the
                // wrapper's message rather than the inner error's.
                backupProccess.fullProcess().Wait();

                logMessage = "Finalizó proceso de ejecución de respaldos.";
                _trackingUtil.WriteAsync(new Tracking(TrackingType.Information, logMessage, String.Empty)).Wait();
            }
            catch (Exception ex)
            {
                // The error text goes in the third Tracking argument, and the second argument is
                // left empty, with the managed thread id identifying which run failed.
                _trackingUtil.WriteAsync(new Tracking(TrackingType.Information, String.Empty, $"BackupProcessError {Thread.CurrentThread.ManagedThreadId}: {ex.Message}")).Wait();
            }
        }

        /// <summary>
        /// Ejecutar proceso
        /// </summary>
        public async Task BackupProcessAsync()
        {
            try
            {
                string logMessage = "Se creó un proceso de ejecución de respaldos.";
                await _trackingUtil.WriteAsync(new Tracking(TrackingType.Information, logMessage, String.Empty));

                ITrackingUtil trackingUtil = _serviceProvider.GetService<ITrackingUtil>();
                IBackupManager backupManager = _serviceProvider.GetService<IBackupManager>();
                IProductManager productManager = _serviceProvider.GetService<IProductManager>();
                IToken loginManager = _serviceProvider.GetService<IToken>();
                ISchedulerManager schedulerManager = _serviceProvider.GetService<ISchedulerManager>();
                IRepository repository = _serviceProvider.GetService<IRepository>();

                BackupProcess backupProccess = new BackupProcess(trackingUtil, backupManager, productManager, loginManager, schedulerManager, repository);
                // Unlike LaunchBackupProcess, this pass is neither counted nor stored in the
                // thread tables, so StopAllProcess does not wait for it.
                await backupProccess.fullProcess();

                logMessage = "Finalizó proceso de ejecución de respaldos.";
                await _trackingUtil.WriteAsync(new Tracking(TrackingType.Information, logMessage, String.Empty));
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown, so callers see this task complete normally
                // even when the pass fails.
                await _trackingUtil.WriteAsync(new Tracking(TrackingType.Information, String.Empty, $"BackupProcessError {Thread.CurrentThread.ManagedThreadId}: {ex.Message}"));
            }
        }


        /// <summary>
        /// Stop all process
        /// </summary>
        public void StopAllProcess()
        {
            Dictionary<DateTime, Thread> removeThreads = new Dictionary<DateTime, Thread>();
            // Set first, so no launch that interleaves with the wait below can add another thread.
            stopingServiceProcess = true;
            int i = 0;
            // threads is not changed inside this loop, so with any runs present it makes ten
            // passes but sleeps only after the first four (i = 1 to 4). That adds up to about 60
            // seconds, and the loop ends early only if the table is empty.
            do
            {
                foreach (KeyValuePair<DateTime, Thread> item in threads)
                {
                    if (!item.Value.IsAlive && !removeThreads.ContainsKey(item.Key))
                    {
                        removeThreads.Add(item.Key, item.Value);
                    }
                }
                i++;
                if (i < 5 && threads.Count > 0)
                {
                    Thread.Sleep(TIME_TO_CHECK_IN_SECONDS);
                }

            } while (i < 10 && threads.Count > 0);
            // Only threads already found dead are collected, and these are the ones removed from
            // the table; threads still alive stay in it, and any error from Abort is ignored.
            foreach (KeyValuePair<DateTime, Thread> item in removeThreads)
            {
                try
                {
                    item.Value.Abort();
                }
                catch
                {

                }
                threads.Remove(item.Key);
            }
        }
    }
}
