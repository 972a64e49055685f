/*
 * Wraps a business Log record with its ExtendLog details and application metadata, and serializes
 * it as a data contract. Both constructors create the Log and its ExtendLog, stamp LogTime in UTC
 * and set the category to General. Only members marked DataMember are serialized, so Categoria is
 * not sent.
 */
using LanvoDor.Diagnostic.Tracking.Schema.Business;
using System.Runtime.Serialization;

namespace LanvoDor.Diagnostic.Tracking.Common
{
    [DataContract]
    public class LogEntry
    {
        private const bool DEFAULTPLATFORM = false;

        [DataMember]
        public Log Log;

        [DataMember]
        public bool IsPlatform { get; set; }

        [DataMember]
        public string AppName { get; set; }

        /// <summary>
        /// Nombre de la Categoria a la que pertenece el logEntry
        /// </summary>
        public string Categoria { get; set; }

        /// <summary>
        /// Entidad LogEntry.
        /// </summary>
        public LogEntry()
        {
            Log = new Log();
            Log.ExtendLog = new ExtendLog();
            Log.LogTime = System.DateTime.UtcNow;
            // 16 is TraceEventType.Verbose, so a default entry has the least severe level.
            Log.Severity = 16;
            Log.ID = 0;
            Categoria = Category.General.ToString();
            IsPlatform = DEFAULTPLATFORM;
        }

        public LogEntry(TraceEventType severity, string title, string message, int level, string code, string extendedObject, bool isPlatform = false)
        {
            Log = new Log();
            Log.ExtendLog = new ExtendLog();
            Log.LogTime = System.DateTime.UtcNow;
            // The enum is stored as its number, so Warning becomes 4. This constructor does not
            // assign Log.ID.
            Log.Severity = (int)severity;
            IsPlatform = isPlatform;
            Log.Title = title;
            Log.ExtendLog.Message = message;
            Log.Code = code;
            Log.ExtendLog.ExtendedObject = extendedObject;
            IsPlatform = isPlatform;
            Categoria = Category.General.ToString();
        }
    }
}
