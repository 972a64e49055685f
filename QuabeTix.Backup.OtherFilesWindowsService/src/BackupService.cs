/*
 * Runs as a hosted background job that, on a ten-minute timer, picks the files whose backup is due
 * and passes them to the upload manager. A run disposes the timer, reads the stored execution
 * record, and collects schedules whose monthly or weekly time falls in a window around now. It
 * then adds schedules whose recent occurrence has no successful log entry and fewer than three
 * retries, gets OAuth2 credentials and uploads the combined list. A failed login is written to
 * each file's log, and later runs count those entries as failed attempts. The run recreates the
 * timer in its success, empty and error branches, and it updates the execution record so the next
 * run's window starts after this one.
 */
using QuabeTix.Backup.Core;
using QuabeTix.Backup.Schema;
using Microsoft.Extensions.Hosting;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using QuabeTix.Backup.OtherFilesWindowsService;
using Microsoft.ApplicationInsights.DataContracts;

namespace QuabeTix.Backup.OtherFilesWindowsService
{
    /// <summary>
    /// The host calls StartAsync and StopAsync. The timer field is the only state that changes
    /// between runs; everything else is read from the repository on each run.
    /// </summary>
    public class BackupService : IHostedService, IDisposable
    {
        /// <summary>
        /// Replaced rather than reused: DoWork disposes it first and assigns a new one when it
        /// finishes, so a second run is not fired while one is still in progress.
        /// </summary>
        private Timer _timer;
        /// <summary>
        /// Ten minutes. It is the period of the first timer and the delay before the next run each
        /// time a run recreates the timer.
        /// </summary>
        private const int TIME_TO_CHECK_IN_SECONDS = 600;
        private readonly ITrackingUtil _trackingUtil;
        private readonly ISchedulerManager _schedulerManager;
        private readonly IRepository _repository;
        private readonly IToken _token;
        private readonly IAWSManager _awsManager;
        public BackupService(ITrackingUtil trackingUtil, IToken token, ISchedulerManager schedulerManager, IRepository repository, IAWSManager awsManager)
        {
            _trackingUtil = trackingUtil;
            _schedulerManager = schedulerManager;
            _repository = repository;
            _token = token;
            _awsManager = awsManager;
        }

        /// <summary>
        /// Funcion inicial del servico de windows que iniciara la funcion dowork con el delay establecido de TIME_TO_CHECK_IN_SECONDS
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task StartAsync(CancellationToken cancellationToken)
        {
            var message = "El servicio está iniciando scheduler other files.";
            await _trackingUtil.WriteAsync(new Tracking(TrackingType.Log, message, string.Empty));
            // Created disabled and then armed with a zero due time, so the first run starts at
            // once and the rest follow every ten minutes until DoWork disposes this instance.
            _timer = new Timer(DoWork, null, Timeout.Infinite, Timeout.Infinite);
            _timer.Change(TimeSpan.Zero, TimeSpan.FromSeconds(TIME_TO_CHECK_IN_SECONDS));
        }

        /// <summary>
        /// Se obtiene la lista de schedulers que se tienen que ejecutar en este momento
        /// </summary>
        /// <param name="lastExecutionDB"></param>
        /// <returns></returns>
        private async Task<List<MyFilesScheduler>> getSchedulerFiles(string lastExecutionDB)
        {
            // DayOfWeek numbers Sunday as 0 and Saturday as 6, which the switch below relies on.
            int dayweek = (int)DateTime.Now.DayOfWeek;

            int daymonth = DateTime.Now.Day;

            // Every stored schedule is read on each run. Filtering by day and time happens in
            // memory in the loop.
            var schedulerdate = await _schedulerManager.GetAllRegistersAsyncSchedulerOtherFiles();
            ObservableCollection<MyFilesScheduler> k = new ObservableCollection<MyFilesScheduler>(schedulerdate);

            List<MyFilesScheduler> schedulersset = new List<MyFilesScheduler>();

            foreach (MyFilesScheduler sche in k)
            {

                await _trackingUtil.WriteAsync(new Tracking(TrackingType.Log, "Path File : " + sche.PathFile, string.Empty));
                await _trackingUtil.WriteAsync(new Tracking(TrackingType.Log, "File daysmonth : " + sche.Daysmonth.ToString(), string.Empty));
                await _trackingUtil.WriteAsync(new Tracking(TrackingType.Log, "File hourweek : " + sche.Hourweek.ToString(), string.Empty));

                // Monthly branch. TimeSpan.ToString with a day part gives "d.hh:mm:ss", so
                // Daysmonth 15.10:00:00 splits into "15" (day of month) and "10:00:00" (time of
                // day).
                if (sche.Daysmonth != TimeSpan.Zero)
                {
                    string[] dayscheduler = sche.Daysmonth.ToString().Split(".");

                    if (int.Parse(dayscheduler[0]) == daymonth)
                    {
                        // The upper end of the window is five minutes after the current time of
                        // day, so a schedule slightly ahead of the clock is still taken on this
                        // tick.
                        TimeSpan maxExecutionHour = DateTime.Now.TimeOfDay.Add(TimeSpan.FromMinutes(5));

                        TimeSpan minExecutionHour = new TimeSpan();
                        try
                        {
                            var actualDateTime = DateTime.Now;
                            // lastExecutionDB is an empty string when no execution record exists.
                            // Parse then throws, and the catch uses the schedule-based lower
                            // bound.
                            var lastExecutionDateTime = DateTime.Parse(lastExecutionDB);
                            if (lastExecutionDateTime.Year == actualDateTime.Year && lastExecutionDateTime.DayOfYear == actualDateTime.DayOfYear)
                            {
                                // If the last run was today, the window opens five minutes after
                                // it. Example: last run 09:00 gives a minimum of 09:05. At 10:02
                                // the maximum is 10:07, so a 10:00 schedule is taken. On the next
                                // run, with last run 10:02, the minimum becomes 10:07 and 10:00 is
                                // not taken again.
                                minExecutionHour = lastExecutionDateTime.TimeOfDay.Add(TimeSpan.FromMinutes(5));
                            }
                            else
                            {
                                minExecutionHour = sche.Daysmonth.Add(TimeSpan.FromMinutes(-5));
                            }
                        }
                        catch (Exception)
                        {
                            minExecutionHour = sche.Daysmonth.Add(TimeSpan.FromMinutes(-5));
                        }
                      
                        await _trackingUtil.WriteAsync(new Tracking(TrackingType.Log, "configuracion men OF : " + sche.PathFile + " config min: " + minExecutionHour.ToString(), string.Empty));

                        await _trackingUtil.WriteAsync(new Tracking(TrackingType.Log, "configuracion men OF : " + sche.PathFile + " config: " + sche.Daysmonth.ToString(), string.Empty));

                        await _trackingUtil.WriteAsync(new Tracking(TrackingType.Log, "configuracion men OF : " + sche.PathFile + " config max : " + maxExecutionHour.ToString(), string.Empty));

                        // Only the time part of the split is compared against the window. The day
                        // was already matched above.
                        TimeSpan sheduleritem = TimeSpan.Parse(dayscheduler[1]);

                        if (minExecutionHour <= sheduleritem && sheduleritem <= maxExecutionHour)
                        {
                            Console.WriteLine("line 169 - Se agrego sche OF " + sche.PathFile);
                          
                            await _trackingUtil.WriteAsync(new Tracking(TrackingType.Log, "Paso validacion de tiempo minutos mes OF: " + sche.PathFile, string.Empty));

                            schedulersset.Add(sche);
                        }
                        else
                        {
                            Console.WriteLine("No se agrego el archivo a la programacion OF" + sche.PathFile);
                        }

                        maxExecutionHour = new TimeSpan();
                    }
                }

                
                // Weekly branch. It runs independently of the monthly one, so a schedule with both
                // settings is tested twice and can be added to the list once for each.
                int executableweek = 0;

                await _trackingUtil.WriteAsync(new Tracking(TrackingType.Log, "today number is : " + dayweek.ToString(), string.Empty));

                if (sche.Hourweek != TimeSpan.Zero)
                {          
                    // Maps the weekday to the flag columns: Week1 is Monday through Week6
                    // Saturday, and Week7 is Sunday (DayOfWeek 0). Flags are compared as the
                    // string "True".
                    switch (dayweek)
                    {
                        case 1: //monday
                            executableweek = (sche.Week1 == "True") ? 1 : 0;
                            break;
                        case 2: //tuesday
                            executableweek = (sche.Week2 == "True") ? 1 : 0;
                            break;
                        case 3: //wednesday
                            executableweek = (sche.Week3 == "True") ? 1 : 0;
                            break;
                        case 4: //thursday
                            executableweek = (sche.Week4 == "True") ? 1 : 0;
                            break;
                        case 5: //friday
                            executableweek = (sche.Week5 == "True") ? 1 : 0;
                            break;
                        case 6: //saturday
                            executableweek = (sche.Week6 == "True") ? 1 : 0;
                            break;
                        case 0: //sunday
                            executableweek = (sche.Week7 == "True") ? 1 : 0;
                            break;
                    }

                    if (executableweek == 1)
                    {

                        TimeSpan maxExecutionHourOther = DateTime.Now.TimeOfDay.Add(TimeSpan.FromMinutes(5));

                        TimeSpan minExecutionHourOther = new TimeSpan();
                        try
                        {
                            var actualDateTime = DateTime.Now;
                            var lastExecutionDateTime = DateTime.Parse(lastExecutionDB);
                            if (lastExecutionDateTime.Year == actualDateTime.Year && lastExecutionDateTime.DayOfYear == actualDateTime.DayOfYear)
                            {
                                // Same window rule as the monthly branch, using Hourweek as the
                                // scheduled time. Example: last run yesterday and Hourweek 08:30
                                // give a minimum of 08:25. At 08:28 the maximum is 08:33, so the
                                // schedule is taken.
                                minExecutionHourOther = lastExecutionDateTime.TimeOfDay.Add(TimeSpan.FromMinutes(5));
                            }
                            else
                            {
                                minExecutionHourOther = sche.Hourweek.Add(TimeSpan.FromMinutes(-5));
                            }
                        }
                        catch (Exception)
                        {
                            minExecutionHourOther = sche.Hourweek.Add(TimeSpan.FromMinutes(-5));
                        }

                        TimeSpan sheduleritem = sche.Hourweek;

                        await _trackingUtil.WriteAsync(new Tracking(TrackingType.Log, "configuracion empresa : " + sche.PathFile + " config min: " + minExecutionHourOther.ToString(), string.Empty));

                        await _trackingUtil.WriteAsync(new Tracking(TrackingType.Log, "configuracion empresa : " + sche.PathFile + " config: " + sche.Hourweek.ToString(), string.Empty));

                        await _trackingUtil.WriteAsync(new Tracking(TrackingType.Log, "configuracion empresa : " + sche.PathFile + " config max : " + maxExecutionHourOther.ToString(), string.Empty));

                        // Both bounds are inclusive, so a schedule exactly five minutes ahead of
                        // now or exactly at the minimum still qualifies.
                        if (minExecutionHourOther <= sheduleritem && sheduleritem <= maxExecutionHourOther)
                        {
                            Console.WriteLine("line 213 - Se agrego sche " + sche.PathFile);

                            await _trackingUtil.WriteAsync(new Tracking(TrackingType.Log, "Paso validacion de tiempo semana mes : " + sche.PathFile, string.Empty));

                            schedulersset.Add(sche);
                        }
                        else
                        {
                            Console.WriteLine("line 217 - No se ejecutara la empresa con la programacion " + sche.PathFile);
                        }
                    }                   
                 }              
            }
            await _trackingUtil.WriteAsync(new Tracking(TrackingType.Log, "Archivos establecidas  : " + schedulersset.ToString(), string.Empty));
            return schedulersset;
        }

        /// <summary>
        /// Prepara la informacion del scheduler con la venda de todos los retries pendientes.
        /// </summary>
        /// <param name="schedulerdate">Informacion del scheduler</param>
        /// <returns></returns>
        private async Task<List<MyFilesScheduler>> prepareSchedulerData(List<MyFilesScheduler> schedulerdate)
        {

            // Returns a new list holding the same scheduler objects in the same order. No schedule
            // is filtered or changed here.
            List<MyFilesScheduler> retryDates = new List<MyFilesScheduler>();

            retryDates.AddRange(schedulerdate);
            return retryDates;
        }

        /// <summary>
        /// Obtiene la informacion del scheduler que falto por respaldar este dia
        /// </summary>
        /// <param name="discardSchedulers">Listado de schedules a discard</param>
        /// <returns></returns>
        private async Task<List<MyFilesScheduler>> ObtainSchedulerDataToRetry(List<MyFilesScheduler> discardSchedulers)
        {
            // Retries are looked for in the day before now, up to five minutes ahead, so a
            // schedule missed earlier today or late yesterday can be picked up again.
            List<MyFilesScheduler> schedulersretry = new List<MyFilesScheduler>();

            var schedulerdate = await _schedulerManager.GetAllRegistersAsyncSchedulerOtherFiles();
            ObservableCollection<MyFilesScheduler> completeSchedulerdate = new ObservableCollection<MyFilesScheduler>(schedulerdate);
            DateTime actualDate = DateTime.Now;
            DateTime initialDate = actualDate.AddDays(-1);
            DateTime finalDate = actualDate.AddMinutes(5);

            await _trackingUtil.WriteAsync(new Tracking(TrackingType.Log, "retry scheduler: " + initialDate.ToString("yyyy-MM-ddTHH:mm:ss") + " to " + finalDate.ToString("yyyy-MM-ddTHH:mm:ss"), string.Empty));

            List<BitacoraSchedulerOtherFiles> bitacoraSchedulerOtherFiles = await _repository.GetAllAsync<BitacoraSchedulerOtherFiles>();

            // Log dates are stored as "dd/MM/yyyy HH:mm:ss" strings, so matching "MM/yyyy" of the
            // window's first and last month keeps at most two months of entries. Exact time checks
            // come later after parsing.
            string strInicialDate = initialDate.ToString("MM/yyyy");
            string strFinalDate = finalDate.ToString("MM/yyyy");

            bitacoraSchedulerOtherFiles = bitacoraSchedulerOtherFiles.Where(x => (x.Date.Contains(strInicialDate) || x.Date.Contains(strFinalDate))).ToList();

            List<RetryFilesBitacora> retryFilesBitacoras = await _repository.GetAllAsync<RetryFilesBitacora>();
            // Retry records are kept only if their timestamp lies in the window. Their count per
            // file caps the retries below.
            retryFilesBitacoras = retryFilesBitacoras.Where(x => x.TS >= initialDate && x.TS <= finalDate).ToList();

            List<MyFilesScheduler> retryDates = await prepareSchedulerData(completeSchedulerdate.ToList());

            foreach (MyFilesScheduler sche in retryDates)
            {
                var retryBinnacle = new List<string>();
                // Schedules already due in this run are skipped by ID, so the retry pass does not
                // queue the same schedule twice.
                if (discardSchedulers.Where(x => x.ID == sche.ID).Count() <= 0)
                {
                    DateTime schedulerCalculatedDate = actualDate;
                    try
                    {
                        // Works out the most recent scheduled occurrence. For a monthly schedule
                        // on day 28, checked on 3 March, the month steps back and the result is 28
                        // February at the stored time. A day the target month lacks makes the
                        // DateTime constructor throw, which lands in the catch.
                        if (sche.Daysmonth != TimeSpan.Zero)
                        {
                            string[] dayscheduler = sche.Daysmonth.ToString().Split(@".");
                            int calculatedDay = int.Parse(dayscheduler[0]);
                            if (schedulerCalculatedDate.Day < calculatedDay)
                            {
                                schedulerCalculatedDate = schedulerCalculatedDate.AddMonths(-1);
                            }
                            TimeSpan calculatedTime = TimeSpan.Parse(dayscheduler[1]);
                            schedulerCalculatedDate = new DateTime(schedulerCalculatedDate.Year, schedulerCalculatedDate.Month,
                                calculatedDay, calculatedTime.Hours, calculatedTime.Minutes, 0);
                        }
                        else if (sche.Hourweek != TimeSpan.Zero)
                        {
                            // Collects the enabled weekdays as DayOfWeek numbers, with Sunday
                            // (Week7) as 0.
                            List<int> weeksExecution = new List<int>();

                            if (sche.Week1 == @"True") { weeksExecution.Add(1); }
                            if (sche.Week2 == @"True") { weeksExecution.Add(2); }
                            if (sche.Week3 == @"True") { weeksExecution.Add(3); }
                            if (sche.Week4 == @"True") { weeksExecution.Add(4); }
                            if (sche.Week5 == @"True") { weeksExecution.Add(5); }
                            if (sche.Week6 == @"True") { weeksExecution.Add(6); }
                            if (sche.Week7 == @"True") { weeksExecution.Add(0); }
                            // The starting pick is three days past the window. If no enabled
                            // weekday qualifies, it stays outside the range test below and the
                            // schedule is not retried.
                            DateTime scheduledDayOfWeek = finalDate.AddDays(3);
                            foreach (int day in weeksExecution)
                            {
                                // Moves today to the given weekday within the current
                                // Sunday-to-Saturday week, then sets the stored hour and minute.
                                DateTime calculatedWeeksExecution = schedulerCalculatedDate.AddDays(((int)(day - (int)schedulerCalculatedDate.DayOfWeek)));
                                calculatedWeeksExecution = new DateTime(calculatedWeeksExecution.Year, calculatedWeeksExecution.Month,
                                  calculatedWeeksExecution.Day, sche.Hourweek.Hours, sche.Hourweek.Minutes, 0);
                                // Keeps the candidate that is before the window end and whose
                                // weekday is closest to today. Example: Wednesday 10:00 with
                                // Monday and Wednesday enabled at 09:00. Monday (distance 2) beats
                                // the Saturday starting pick (distance 3), and Wednesday 09:00
                                // (distance 0) then replaces Monday.
                                if (
                                    (calculatedWeeksExecution < finalDate) &&
                                    (Math.Abs((int)schedulerCalculatedDate.DayOfWeek - (int)scheduledDayOfWeek.DayOfWeek) >
                                    Math.Abs((int)schedulerCalculatedDate.DayOfWeek - (int)calculatedWeeksExecution.DayOfWeek))
                                    )
                                {
                                    scheduledDayOfWeek = calculatedWeeksExecution;
                                }
                            }
                            schedulerCalculatedDate = scheduledDayOfWeek;
                        }
                        else //Default
                        {
                            // A schedule with neither monthly nor weekly time gets a date past the
                            // window, so it never qualifies for a retry.
                            schedulerCalculatedDate = finalDate.AddDays(1);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failed calculation is handled the same way as the default case: the
                        // date falls outside the window, and the failure is logged with the file
                        // path.
                        schedulerCalculatedDate = finalDate.AddDays(1);
                        await _trackingUtil.WriteAsync(new Tracking(TrackingType.Log,
                            "Fallo el calculo del Reintento del archivo " + sche.PathFile + ": " + schedulerCalculatedDate.ToString("yyyy-MM-dd HH:mm:ss"), ex.Message));
                    }

                    //if scheduler falls in range and is after last upload date to prevent duplicates
                    if ((schedulerCalculatedDate >= initialDate) && (schedulerCalculatedDate <= finalDate) && (schedulerCalculatedDate > sche.UTS))
                    {
                        // Reached only when the calculated occurrence is inside the window and
                        // later than the schedule's UTS value.
                        var maxTryNumber = 3;
                        List<BitacoraSchedulerOtherFiles> scheLogs = bitacoraSchedulerOtherFiles.Where(x => x.PathFile == sche.PathFile).ToList();
                        int noRetryBitacorasCompany = retryFilesBitacoras.Where(x => x.PathFile == sche.PathFile).Count();
                        var backupFound = false;
                        int noErrors = 0;
                        // If no failed log entry is found, lastTry stays one day back, so the
                        // 30-minute wait below is always met.
                        DateTime lastTry = initialDate;

                        retryBinnacle.Add($"Se encontraron {noRetryBitacorasCompany}/{maxTryNumber} intentos previos para el respaldo del archivo " +
                            $"{sche.PathFile} entre {schedulerCalculatedDate.ToString("yyyy-MM-dd HH:mm:ss")} y {finalDate.ToString("yyyy-MM-dd HH:mm:ss")}");

                        // Three retry records for the file within the window stop further retries.
                        // Below that, the file's log entries decide.
                        if (noRetryBitacorasCompany < maxTryNumber)
                        {
                            CultureInfo provider = CultureInfo.InvariantCulture;

                            retryBinnacle.Add($"Se encontraron {scheLogs.Count} validaciones de bitácora para Reintento del archivo " +
                                $"{sche.PathFile} entre {schedulerCalculatedDate.ToString("yyyy-MM-dd HH:mm:ss")} y {finalDate.ToString("yyyy-MM-dd HH:mm:ss")}");

                            foreach (BitacoraSchedulerOtherFiles opLog in scheLogs)
                            {
                                // Log dates are parsed exactly with the invariant culture, so an
                                // entry written in another layout throws here and ends this run
                                // through DoWork's outer catch.
                                DateTime logDate = DateTime.ParseExact(opLog.Date, "dd/MM/yyyy HH:mm:s", provider);

                                retryBinnacle.Add($"Validación de bitácora para Reintento del archivo " +
                                    $"{opLog.PathFile}: {schedulerCalculatedDate.ToString("yyyy-MM-dd HH:mm:ss")} <= {logDate.ToString("yyyy-MM-dd HH:mm:ss")} <= {finalDate.ToString("yyyy-MM-dd HH:mm:ss")}");

                                // Only entries from five minutes before the scheduled time up to
                                // the window end count. Older results belong to an earlier
                                // occurrence.
                                if (logDate >= schedulerCalculatedDate.AddMinutes(-5) && logDate <= finalDate)
                                {
                                    // An entry without the success phrase counts as a failure and
                                    // moves lastTry forward. Login failures written by DoWork fall
                                    // into this case. A success entry ends the scan and blocks the
                                    // retry.
                                    if (!(opLog.Comment.Contains("Se respaldó el archivo correctamente")))
                                    {
                                        if (lastTry < logDate)
                                        {
                                            lastTry = logDate;
                                        }

                                        noErrors++;
                                    }
                                    else
                                    {
                                        backupFound = true;
                                        await _trackingUtil.WriteAsync(new Tracking(TrackingType.Log,
                                            "Respaldo encontrado para omisión de Reintento del archivo " + opLog.PathFile + ": " + schedulerCalculatedDate.ToString("yyyy-MM-dd HH:mm:ss") + " <= " + logDate.ToString("yyyy-MM-dd HH:mm:ss") + " <= " + finalDate.ToString("yyyy-MM-dd HH:mm:ss"), string.Empty));
                                        break;
                                    }
                                }
                            }
                            // The attempt number is the larger of failed log entries and stored
                            // retry records, so retries logged without a matching failure entry
                            // still count.
                            noErrors = noErrors > noRetryBitacorasCompany ? noErrors : noRetryBitacorasCompany;
                        }
                        else
                        {
                            // Pushes noErrors above the maximum so the retry condition below
                            // rejects this schedule.
                            noErrors = noRetryBitacorasCompany + 1;
                            await _trackingUtil.WriteAsync(new Tracking(TrackingType.Log,
                                            $"Validaciones de No de Reintentos máximo superada para el archivo {sche.PathFile}: " +
                                            $"{schedulerCalculatedDate.ToString("yyyy-MM-dd HH:mm:ss")} con No Errores { noErrors}", string.Empty));
                        }

                        // Absolute minutes between now and the latest failure. Example: a failure
                        // logged 20 minutes ago gives 20, which is not above 30, so the retry
                        // waits for a later run. One logged 40 minutes ago is retried.
                        TimeSpan timeSinceLastTry = lastTry - actualDate;
                        var minuteTimeout = Math.Abs(timeSinceLastTry.Days * 24 * 60 + timeSinceLastTry.Hours * 60 + timeSinceLastTry.Minutes);

                        // A retry needs no success in the window, at most three counted attempts,
                        // and more than 30 minutes since the last failure.
                        if (!backupFound && noErrors <= maxTryNumber && minuteTimeout > 30)
                        {
                            Console.WriteLine("line 213 - Se agrego sche " + sche.PathFile);
                            retryBinnacle.Add($"Reintento No {noErrors + 1} del archivo " +
                                $"{sche.PathFile}: {schedulerCalculatedDate.ToString("yyyy-MM-dd HH:mm:ss")}");

                            schedulersretry.Add(sche);
                            List<RetryFilesBitacora> retryFilesBitacorasSave = new List<RetryFilesBitacora>();
                            // Stores this attempt with number noErrors+1. Later runs count it
                            // against the three-retry cap.
                            retryFilesBitacorasSave.Add(new RetryFilesBitacora(actualDate, sche.ID, sche.PathFile, noErrors + 1));
                            await _repository.UpdateAsync<RetryFilesBitacora>(retryFilesBitacorasSave);

                            var properties = new Dictionary<string, string>
                            {
                                { "PathFile", sche.PathFile },
                                { "FechaOriginal", schedulerCalculatedDate.ToString("yyyy-MM-dd HH:mm:ss")},
                                { "FechaRespaldo", actualDate.ToString("yyyy-MM-dd HH:mm:ss")},
                                { "NoIntento", (noErrors + 1).ToString() },
                           };

                            // Sends a telemetry trace with the file, original date, retry time and
                            // attempt number.
                            _trackingUtil.TrackTrace("Reintento de respaldo programado", SeverityLevel.Information, properties);

                            // The notes gathered for this schedule are written to the log only
                            // when a retry is actually queued.
                            foreach (string binNote in retryBinnacle)
                            {
                                await _trackingUtil.WriteAsync(new Tracking(TrackingType.Log, binNote, string.Empty));
                            }

                        }
                    }
                }
            }
            return schedulersretry;
        }
        /// <summary>
        /// Timer callback. It is async void, so exceptions are handled inside it, and it recreates
        /// the timer itself before it ends.
        /// </summary>
        private async void DoWork(object state)
        {

            // Stops the periodic timer before any work, so no second run starts while this one is
            // busy.
            await _timer.DisposeAsync();
            try
            {
            var startmessage = "Se iniciará Servicio Other files.";
            await _trackingUtil.WriteAsync(new Tracking(TrackingType.Log, startmessage, string.Empty));

            /*VALIDACION PARA EVITAR QUE SE DUPLIQUE EL SERVICIO DE MANERA INDEBIDA */
            string lastExecutionDB = "";
            List<SchedulerOtherFilesExecute> executescheduler = await _repository.GetAllAsync<SchedulerOtherFilesExecute>();

            // Captured at the start of the run and stored later as lastupdate, so the next run's
            // window opens five minutes after this moment.
            DateTime lastExecution = DateTime.Now;
            if (executescheduler.Count > 0)
            {
                // Only the first execution record is read. setnextexecute later updates every
                // record.
                lastExecutionDB = executescheduler.FirstOrDefault().lastupdate;
            }

            List<MyFilesScheduler> schedulersset = await getSchedulerFiles(lastExecutionDB);

            // Retries are computed after the due list so those schedules can be excluded, then
            // appended to it.
            var retrieDates = await ObtainSchedulerDataToRetry(schedulersset);
            schedulersset.AddRange(retrieDates);

            if (schedulersset.Count() > 0)
            {

                await _trackingUtil.WriteAsync(new Tracking(TrackingType.Log, "Si hay archivos establecidos de carga", string.Empty));

                try
                {
                    // On success the token object holds the access token that the upload check
                    // below reads.
                    await _token.GetPersistedCredentialsOauth2Async();
                    await _trackingUtil.WriteAsync(new Tracking(TrackingType.Log, DateTime.Now.ToString("dddd, dd MMMM yyyy"), @"se realiza login"));
                }
                catch (Exception ex)
                {
                    // On a login failure, each pending file gets a log entry whose comment is the
                    // exception message. The retry logic later reads these entries as failed
                    // attempts.
                    List<BitacoraSchedulerOtherFiles> bitacoraSchedulerOtherFiles = new List<BitacoraSchedulerOtherFiles>();

                    foreach (MyFilesScheduler sche in schedulersset)
                    {
                        BitacoraSchedulerOtherFiles bitacora = new BitacoraSchedulerOtherFiles();
                        bitacora.ID = Guid.NewGuid();
                        bitacora.PathFile = sche.PathFile;
                        bitacora.Date = DateTime.Now
                                       .ToString(@"dd/MM/yyyy HH:mm:ss");
                        bitacora.Comment = ex.Message;
                        bitacoraSchedulerOtherFiles.Add(bitacora);

                        try
                        {
                            string archivoName = Path.GetFileName(sche.PathFile);
                            TrackingAction trackingAction = new TrackingAction
                            {
                                Action = @"Save Backup File",
                                User = _token.GetUsername(),
                                UserNameId = _token.GetUserNameId(),
                                Success = false,
                                Detail = archivoName,
                                Timestamp = DateTime.Now,
                                Comments = ex.Message
                            };
                            // Per-file telemetry is best effort: a failure while building or
                            // sending the event is ignored so the remaining files still get their
                            // log entries.
                            _trackingUtil.TrackEvent(trackingAction, null, false);
                        }
                        catch { }
                    }

                    await _repository.AddAsync<BitacoraSchedulerOtherFiles>(bitacoraSchedulerOtherFiles);
                }

                try
                {
                    // The upload is skipped when no access token is present, which includes the
                    // failed-login case above. The timer is still recreated in the finally.
                    if (_token.AccessToken != null)
                    {
                        // The continuation runs whether the upload succeeds or faults. It closes
                        // the session and logs the outcome, and Unwrap makes the await wait for
                        // that async continuation to finish.
                        await _awsManager.UploadOtherFileAsyncAll(schedulersset).ContinueWith(async i =>
                        {
                            if (i.Exception == null)
                            {
                                await _token.CloseSessionAsync(false);
                                await _trackingUtil.WriteAsync(new Tracking(TrackingType.Log, "Termino la ejecucion del scheduler", string.Empty));
                            }
                            else
                            {
                                await _token.CloseSessionAsync(false);
                                await _trackingUtil.WriteAsync(new Tracking(TrackingType.Error, "Ocurrió un error al generar los respaldos", i.Exception.ToString()));
                            }
                        }
                        ).Unwrap();
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                }
                finally
                {
                    // The next run starts ten minutes after this point, whatever the upload did.
                    _timer = new Timer(DoWork, null, TimeSpan.FromSeconds(TIME_TO_CHECK_IN_SECONDS), TimeSpan.FromSeconds(TIME_TO_CHECK_IN_SECONDS));
                }
            }
            else
            {
                // With nothing to upload, the timer is recreated in a continuation after the log
                // write completes.
                await _trackingUtil.WriteAsync(new Tracking(TrackingType.Error, "No hay productos establecidos para ejecucion del scheduler", string.Empty)).ContinueWith(i =>
                {
                    _timer = new Timer(DoWork, null, TimeSpan.FromSeconds(TIME_TO_CHECK_IN_SECONDS), TimeSpan.FromSeconds(TIME_TO_CHECK_IN_SECONDS));
                });

            }

            // Runs after the timer has already been recreated. A failure here goes to the outer
            // catch, which replaces that timer.
            await setnextexecute(executescheduler, lastExecution);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                // Disposes any timer already created in this run before making a new one, so two
                // live timers cannot both call DoWork.
                _timer?.Dispose();
                _timer = new Timer(DoWork, null, TimeSpan.FromSeconds(TIME_TO_CHECK_IN_SECONDS), TimeSpan.FromSeconds(TIME_TO_CHECK_IN_SECONDS));
            }
        }

        /// <summary>
        /// Stores the next expected run and the last execution time. Updates every existing record,
        /// or creates one record if none exists.
        /// </summary>
        private async Task setnextexecute(List<SchedulerOtherFilesExecute> executescheduler, DateTime lastExecution)
        {
            DateTime todayexecutiondate;
            string todayexecutiondate_str;
            CultureInfo culture;
            DateTime fixdate;
            if (executescheduler.Count() > 0)
            {
                // The next run is recorded as ten minutes from now, matching the timer delay, both
                // as a DateTime and as a "dd/MM/yyyy HH:mm:ss" string.
                todayexecutiondate = DateTime.Now.AddMinutes(10);
                todayexecutiondate = DateTime.Now.AddMinutes(10);
                todayexecutiondate_str = todayexecutiondate.ToString("dd/MM/yyyy HH:mm:ss");
                culture = new CultureInfo("es-MX");
                fixdate = DateTime.ParseExact(todayexecutiondate_str, "dd/MM/yyyy HH:mm:ss", culture);
                foreach (SchedulerOtherFilesExecute x in executescheduler)
                {
                    x.next = todayexecutiondate;
                    x.nexts = todayexecutiondate_str;
                    // Written with the current culture's default format. getSchedulerFiles reads
                    // it back with DateTime.Parse under the same culture.
                    x.lastupdate = lastExecution.ToString();
                }
                await _repository.UpdateAsync<SchedulerOtherFilesExecute>(executescheduler);
            }
            else
            {
                List<SchedulerOtherFilesExecute> executeschedulerset = new List<SchedulerOtherFilesExecute>();
                todayexecutiondate = DateTime.Now.AddMinutes(10);
                todayexecutiondate = DateTime.Now.AddMinutes(10);
                todayexecutiondate_str = todayexecutiondate.ToString("dd/MM/yyyy HH:mm:ss");
                culture = new CultureInfo("es-MX");
                fixdate = DateTime.ParseExact(todayexecutiondate_str, "dd/MM/yyyy HH:mm:ss", culture);
                // The first record stores the time of this write, not the start of the run, as its
                // last update.
                executeschedulerset.Add(new SchedulerOtherFilesExecute() { ID = Guid.NewGuid(), next = todayexecutiondate, nexts = todayexecutiondate_str, lastupdate = DateTime.Now.ToString() });
                await _repository.AddAsync<SchedulerOtherFilesExecute>(executeschedulerset);
            }
        }

        public async Task StopAsync(CancellationToken cancellationToken)
        {
            // Stops the current timer from firing again, then logs the shutdown.
            _timer?.Change(Timeout.Infinite, 0);
            var message = "El servicio se está deteniendo";
            await _trackingUtil.WriteAsync(new Tracking(TrackingType.Log, message, string.Empty));
        }

        public void Dispose()
        {
            // Releases the timer if one was ever created.
            _timer?.Dispose();
        }
    }
}
