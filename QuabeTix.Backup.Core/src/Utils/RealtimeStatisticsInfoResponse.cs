using System.Collections.Generic;

namespace QuabeTix.Backup.Core.Utils
{
    /// <summary>
    /// Define la estructura de una respuesta para el log en tiempo real
    /// </summary>
    public class RealtimeStatisticsInfoResponse
    {
        /// <summary>
        /// Both dictionaries start empty and non-null, but the setters allow null to be assigned.
        /// </summary>
        private Dictionary<string, float>  _metrics;
        private Dictionary<string, string> _properties;

        public RealtimeStatisticsInfoResponse()
        {
            _metrics = new Dictionary<string, float>();
            _properties = new Dictionary<string, string>();
        }

        /// <summary>
        /// Lista de metricas de información como CPU,MEMORYUSEDBYINDIVIDUALPROCESSINMB,AVAILABLEMEMORYINMB
        /// </summary>
        public Dictionary<string, float> metrics { get { return _metrics; } set { _metrics = value; } }

        /// <summary>
        /// Lista de properties en donde se encuentran los valores de la TransactionKey  del SessionID
        /// , application-information : TransactionKey, session-information : SessionID
        /// </summary>
        public Dictionary<string, string> properties { get { return _properties; } set { _properties = value; } }
    }
}
