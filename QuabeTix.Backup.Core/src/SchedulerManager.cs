/*
 * Reads scheduler-related records by asking the injected repository for every stored record of one
 * type: scheduler dates, other-file schedules or global configuration entries. Each read awaits
 * the repository and, on failure, reports the exception to the tracking utility, then throws a new
 * exception with a Spanish message that wraps the original. No state is kept beyond the two
 * constructor dependencies, so the methods can be called in any order.
 */
using QuabeTix.Backup.Core.Interface;
using QuabeTix.Backup.Schema;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;

namespace QuabeTix.Backup.Core
{
    public class SchedulerManager : ISchedulerManager
    {
        private ITrackingUtil _trackingUtil;
        private IRepository _repository;

        public SchedulerManager(ITrackingUtil trackingUtil, IRepository repository)
        {
            _trackingUtil = trackingUtil;
            _repository = repository;
        }

        /// <summary>
        ///     Señala GetallregistersAsyncscheduler.
        /// </summary>
        public async Task<List<SchedulerDate>> GetallregistersAsyncscheduler()
        {
            try
            {
                {
                    // Returns the repository's list as is; no filtering or sorting is applied
                    // here.
                    return await _repository.GetAllAsync<SchedulerDate>();
                }
            }
            catch (Exception e)
            {
                _trackingUtil.TrackException(e);
                // The original error becomes the InnerException, so callers see the general
                // message but can still reach the cause.
                throw new Exception("Ocurrió un problema al obtener información del calendarizador", e);
            }
        }

        /// <summary>
        ///     Señala GetAllRegistersAsyncSchedulerOtherFiles.
        /// </summary>
        public async Task<List<MyFilesScheduler>> GetAllRegistersAsyncSchedulerOtherFiles()
        {
            try
            {
                {
                    return await _repository.GetAllAsync<MyFilesScheduler>();
                }
            }
            catch (Exception e)
            {
                _trackingUtil.TrackException(e);
                throw new Exception("Ocurrió un problema al obtener información del calendarizador", e);
            }
        }

        /// <summary>
        ///     Señala GetGlobalScheduler.
        /// </summary>
        public async Task<List<GlobalConfiguration>> GetGlobalScheduler()
        {
            try
            {
                {
                    return await _repository.GetAllAsync<GlobalConfiguration>();
                }
            }
            catch (Exception e)
            {
                _trackingUtil.TrackException(e);
                throw new Exception("Ocurrió un problema al obtener información de configuración global", e);
            }
        }
    }
}
