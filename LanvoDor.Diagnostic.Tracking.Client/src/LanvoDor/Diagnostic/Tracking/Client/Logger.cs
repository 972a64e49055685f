/*
 * Collects per-request context values and passes each log call to a list of providers; by default
 * the list holds one Application Insights provider made by the constructor. Callers set context
 * through SetBusinessValues, then call Write, the severity helpers or LogException. Each path
 * builds a LogEntryCustom from the instance and static fields, then hands code, title, message,
 * extended object, transaction key and severity to every provider through Log or telemetrySync.
 * The Core helpers mark entries as platform entries, which leaves the caller identity, client IP,
 * host name and session out of the built entry. Flush must come last, as it drops the provider
 * list.
 */
using LanvoDor.Diagnostic.Tracking.Common;
using System;
using System.Collections.Generic;
using Tracking.Client.Providers;

namespace LanvoDor.Diagnostic.Tracking.Client
{
    [Serializable]
    public class Logger
    {
        private const bool DEFAULTPLATFORM = false;
        private const bool ISPLATFORM = true;
        /// <summary>
        /// Static, so one value is shared by every Logger in the process; Write and WriteTrace copy
        /// it into each entry's Instance.
        /// </summary>
        private static string instanceField;

        /// <summary>
        /// Static like instanceField and shared by all instances; copied into each entry's Host.
        /// </summary>
        private static string hostIpField;

        /// <summary>
        /// Providers that receive every log call in list order; it is public, so callers may add or
        /// remove providers after construction. Flush sets it to null.
        /// </summary>
        public List<ILogger> Loggers;

        public Guid transactionKeyfield { get; set; }

        public Guid componentIDField { get; set; }

        public Guid currentIdentityField { get; set; }

        public Guid workingGuidField { get; set; }

        public string clientIpField { get; set; }

        public string hostNameField { get; set; }

        public Guid sessionGuidField { get; set; }

        public string appNameField { get; set; }

        /// <summary>
        /// The three constructors differ only in how the single AppInsightsLogger is made.
        /// Exceptions are swallowed so construction never throws; the assignments before the Add
        /// cannot fail, so if creating the provider throws, Loggers is left an empty list and later
        /// calls log nothing.
        /// </summary>
        public Logger()
        {
            try
            {
                componentIDField = Guid.Empty;
                transactionKeyfield = Guid.Empty;
                currentIdentityField = Guid.Empty;
                workingGuidField = Guid.Empty;
                clientIpField = "";
                hostNameField = "";
                sessionGuidField = Guid.Empty;
                appNameField = "";
                Loggers = new List<ILogger>();
                Loggers.Add(new AppInsightsLogger());
            }
            catch { }
        }

        /// <summary>
        /// Passes key on to the provider, which sets it as the instrumentation key of a new
        /// TelemetryClient.
        /// </summary>
        public Logger(string key)
        {
            try
            {
                componentIDField = Guid.Empty;
                transactionKeyfield = Guid.Empty;
                currentIdentityField = Guid.Empty;
                workingGuidField = Guid.Empty;
                clientIpField = "";
                hostNameField = "";
                sessionGuidField = Guid.Empty;
                appNameField = "";
                Loggers = new List<ILogger>();
                Loggers.Add(new AppInsightsLogger(key));
            }
            catch { }
        }

        /// <summary>
        /// The provider keeps and uses the given client itself, so its configuration and flushing
        /// are shared with the caller.
        /// </summary>
        public Logger(Microsoft.ApplicationInsights.TelemetryClient telemetryclient)
        {
            try
            {
                componentIDField = Guid.Empty;
                transactionKeyfield = Guid.Empty;
                currentIdentityField = Guid.Empty;
                workingGuidField = Guid.Empty;
                clientIpField = "";
                hostNameField = "";
                sessionGuidField = Guid.Empty;
                appNameField = "";
                Loggers = new List<ILogger>();
                Loggers.Add(new AppInsightsLogger(telemetryclient));
            }
            catch { }
        }

        /// <summary>
        /// Replaces all context values at once; log calls read these fields when they run, so
        /// values set here apply to every entry until the next call.
        /// </summary>
        public void SetBusinessValues(Guid componentID, Guid transactionKey, Guid currentIdentity, Guid workingGuid, string clientIp, string hostName, Guid sessionGuid, string appName)
        {
            componentIDField = componentID;
            transactionKeyfield = transactionKey;
            currentIdentityField = currentIdentity;
            workingGuidField = workingGuid;
            clientIpField = clientIp;
            hostNameField = hostName;
            sessionGuidField = sessionGuid;
            appNameField = appName;
        }

        /// <summary>
        /// Updates only component and application name; the other context values keep whatever they
        /// held before.
        /// </summary>
        public void SetBusinessValues(Guid componentID, string appName)
        {
            componentIDField = componentID;
            appNameField = appName;
        }

        private void telemetrySync(Exception exception, string extendedObject)
        {
            // We need to call here all log providers
            try {
                // ForEach stops at the first provider that throws, so later providers miss the
                // exception, and the failure is only written to Trace. After Flush, Loggers is
                // null and the call lands in the same catch.
                this.Loggers.ForEach( (a) => a.Log(exception, extendedObject, transactionKeyfield.ToString(), currentIdentityField.ToString()));
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.Write(ex);
            }
        }

        /// <summary>
        /// Common sink for Write and WriteTrace. The identity always comes from
        /// currentIdentityField, even for Core entries whose built LogEntryCustom left it out.
        /// </summary>
        private void Log(string code, string title, string message, string extendedObject, string transactionKey, TraceEventType severity)
        {
            // We need to call here all log providers
            try
            {
                // As in telemetrySync, a throwing provider ends the loop for the rest, and the
                // exception goes only to Trace.
                this.Loggers.ForEach((a) => a.Log(code, title, message, extendedObject, transactionKey, currentIdentityField.ToString(), severity));
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.Write(ex);
            }
        }

        /// <summary>
        /// Fills the context fields into the caller's Log object, with IsPlatform deciding whether
        /// the app identity fields are filled, then sends providers only its code, title, message,
        /// extended object, the current transactionKeyfield and severity.
        /// </summary>
        public void Write(LogEntry logEntry)
        {
            LogEntryCustom logEntryField = new LogEntryCustom();
            logEntryField.AppName = appNameField;
            logEntryField.Log = logEntry.Log;
            logEntryField.IsCore = logEntry.IsPlatform;
            logEntryField.Log.Instance = instanceField;
            logEntryField.Log.ComponentID = componentIDField;
            logEntryField.Log.TransactionKey = transactionKeyfield;
            logEntryField.Log.Host = hostIpField;
            if (!logEntryField.IsCore) //FromApp
            {
                logEntryField.Log.CurrentIdentity = currentIdentityField;
                logEntryField.Log.ClientIp = clientIpField;
                logEntryField.Log.HostName = hostNameField;
                logEntryField.Log.SessionGuid = sessionGuidField;
            }
            // Severity is stored as an int and cast without a check; a value with no matching
            // case, say 42, still reaches providers, where AppInsightsLogger tracks it as a trace
            // at Error level.
            TraceEventType traceEvent = (TraceEventType)logEntry.Log.Severity;
            Log(logEntryField.Log.Code, logEntryField.Log.Title, logEntry.Log.ExtendLog.Message, logEntry.Log.ExtendLog.ExtendedObject, transactionKeyfield.ToString(), traceEvent);
        }

        /// <summary>
        /// Same steps as WriteTrace but public, letting callers choose the severity and the IsCore
        /// flag directly.
        /// </summary>
        public void Write(string code, string title, string message, TraceEventType traceEvent, string extendedObject = "", bool IsCore = false)
        {
            LogEntryCustom logEntryField = new LogEntryCustom();
            logEntryField.AppName = appNameField;
            logEntryField.Severity = (System.Diagnostics.TraceEventType)traceEvent;
            logEntryField.IsCore = IsCore;
            // LogTime takes the entry's own TimeStamp.
            logEntryField.Log.LogTime = logEntryField.TimeStamp;
            logEntryField.Log.Code = code;
            logEntryField.Log.Title = title;
            logEntryField.Log.ExtendLog.Message = message;
            logEntryField.Log.ExtendLog.ExtendedObject = extendedObject;
            logEntryField.Log.Severity = (int)traceEvent;
            logEntryField.Log.Instance = instanceField;
            logEntryField.Log.ComponentID = componentIDField;
            logEntryField.Log.TransactionKey = transactionKeyfield;
            logEntryField.Log.Host = hostIpField;
            if (!logEntryField.IsCore) //FromApp
            {
                logEntryField.Log.CurrentIdentity = currentIdentityField;
                logEntryField.Log.ClientIp = clientIpField;
                logEntryField.Log.HostName = hostNameField;
                logEntryField.Log.SessionGuid = sessionGuidField;
            }
            Log(logEntryField.Log.Code, logEntryField.Log.Title, logEntryField.Log.ExtendLog.Message, logEntryField.Log.ExtendLog.ExtendedObject, transactionKeyfield.ToString(), traceEvent);
        }

        /// <summary>
        /// The five helpers below fix the severity and write app entries that include identity,
        /// client IP, host name and session.
        /// </summary>
        public void Verbose(string code, string title, string message, string extendedObject = "")
        {
            WriteTrace(code, title, message, TraceEventType.Verbose, extendedObject);
        }

        public void Information(string code, string title, string message, string extendedObject = "")
        {
            WriteTrace(code, title, message, TraceEventType.Information, extendedObject);
        }

        public void Warning(string code, string title, string message, string extendedObject = "")
        {
            WriteTrace(code, title, message, TraceEventType.Warning, extendedObject);
        }

        public void Error(string code, string title, string message, string extendedObject = "")
        {
            WriteTrace(code, title, message, TraceEventType.Error, extendedObject);
        }

        public void Critical(string code, string title, string message, string extendedObject = "")
        {
            WriteTrace(code, title, message, TraceEventType.Critical, extendedObject);
        }

        /// <summary>
        /// The Core variants pass IsCore as true, so the built entry omits the app identity fields.
        /// </summary>
        public void VerboseCore(string code, string title, string message, string extendedObject = "")
        {
            WriteTrace(code, title, message, TraceEventType.Verbose, extendedObject, true);
        }

        public void InformationCore(string code, string title, string message, string extendedObject = "")
        {
            WriteTrace(code, title, message, TraceEventType.Information, extendedObject, true);
        }

        public void WarningCore(string code, string title, string message, string extendedObject = "")
        {
            WriteTrace(code, title, message, TraceEventType.Warning, extendedObject, true);
        }

        public void ErrorCore(string code, string title, string message, string extendedObject = "")
        {
            WriteTrace(code, title, message, TraceEventType.Error, extendedObject, true);
        }

        public void CriticalCore(string code, string title, string message, string extendedObject = "")
        {
            WriteTrace(code, title, message, TraceEventType.Critical, extendedObject, true);
        }

        /// <summary>
        /// Goes to each provider's exception overload together with the current transaction key and
        /// identity.
        /// </summary>
        public void LogException(Exception ex, string extendedObject = "")
        {
            telemetrySync(ex, extendedObject);
        }

        /// <summary>
        /// Builds an entry from the arguments and the instance and static fields, then forwards to
        /// Log; the entry itself is not passed on, only the strings and severity taken from it.
        /// </summary>
        private void WriteTrace(string code, string title, string message, TraceEventType traceEvent, string extendedObject = "", bool IsCore = false)
        {
            LogEntryCustom logEntryField = new LogEntryCustom();
            logEntryField.AppName = appNameField;
            logEntryField.Severity = (System.Diagnostics.TraceEventType)traceEvent;
            logEntryField.IsCore = IsCore;
            logEntryField.Log.LogTime = logEntryField.TimeStamp;
            logEntryField.Log.Code = code;
            logEntryField.Log.Title = title;
            logEntryField.Log.ExtendLog.Message = message;
            logEntryField.Log.ExtendLog.ExtendedObject = extendedObject;
            logEntryField.Log.Severity = (int)traceEvent;
            logEntryField.Log.Instance = instanceField;
            logEntryField.Log.ComponentID = componentIDField;
            logEntryField.Log.TransactionKey = transactionKeyfield;
            logEntryField.Log.Host = hostIpField;
            if (!logEntryField.IsCore)
            {
                logEntryField.Log.CurrentIdentity = currentIdentityField; //FromApp;
                logEntryField.Log.ClientIp = clientIpField;
                logEntryField.Log.HostName = hostNameField;
                logEntryField.Log.SessionGuid = sessionGuidField;
            }
            Log(logEntryField.Log.Code, logEntryField.Log.Title, logEntryField.Log.ExtendLog.Message, logEntryField.Log.ExtendLog.ExtendedObject, transactionKeyfield.ToString(), traceEvent);
        }

        /// <summary>
        /// Flushes every provider so queued telemetry is sent, then sets Loggers to null; log calls
        /// made afterwards reach only the catch in Log or telemetrySync and write the failure to
        /// Trace.
        /// </summary>
        public void Flush()
        {
            // Flush to all log providers
            //Send all events before release
            Loggers.ForEach(l => l.Flush());
            //Clean up the Loggers structure.
            Loggers = null;
        }
    }
}
