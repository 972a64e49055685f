/*
 * Declares tracking and telemetry operations: asynchronous writes and reads of Tracking records,
 * and synchronous reports of requests, traces, events and exceptions using Application Insights
 * severity levels.
 */
using QuabeTix.Backup.Schema;
using Microsoft.ApplicationInsights.DataContracts;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;

namespace QuabeTix.Backup.Core
{
    public interface ITrackingUtil
    {
        Task WriteAsync(Tracking tracking);

        Task<String> ReadTrackingActionAsync(string trackingName, int period);

        /// <summary>
        /// The caller supplies the Stopwatch and start time, so timing happens outside this call;
        /// Properties is optional.
        /// </summary>
        void TrackRequest(Stopwatch timer, bool success, DateTime startTime, string endpoint, 
            string methodName, IDictionary<string, string> Properties = null);

        void TrackTrace(string message, SeverityLevel severityLevel, IDictionary<string, string> Properties);

        /// <summary>
        /// Measurements are optional, and skipClientFileSave defaults to false.
        /// </summary>
        void TrackEvent(TrackingAction trackingData, TrackingActionMeasurements trackingMeasurements = null, 
            bool skipClientFileSave = false);

        void TrackException(Exception ex);
    }
}
