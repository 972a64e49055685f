/*
 * Carries a Log record along with its own title, severity, timestamp, application name and
 * category list. The constructor creates the Log and its ExtendLog and stamps LogTime in UTC.
 * TimeStamp and Categories keep their defaults, so Categories is null until it is assigned.
 */
using LanvoDor.Diagnostic.Tracking.Schema.Business;
using System;
using System.Collections.Generic;

namespace LanvoDor.Diagnostic.Tracking.Common
{
    public class LogEntryCustom
    {
        public Log Log;

        public string Title { get; set; }
        public bool IsCore { get; set; }

        public string AppName { get; set; }

        /// <summary>
        /// Uses System.Diagnostics.TraceEventType, not the enum in this namespace.
        /// </summary>
        public System.Diagnostics.TraceEventType Severity { get; set; }

        public DateTime TimeStamp { get; set; }

        public List<string> Categories { get; set; }

        /// <summary>
        /// Entidad LogEntryCustom.
        /// </summary>
        public LogEntryCustom()
        {
            Log = new Log();
            Log.ExtendLog = new ExtendLog();
            Log.ID = 0;
            Log.LogTime = System.DateTime.UtcNow;
            IsCore = false;
        }
    }
}
