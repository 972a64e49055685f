/*
 * Shared string constants for the service helpers: HTTP header names, Spanish error and
 * obsolescence texts, labels for service and local logs, and the date formats, folder name and
 * file extension for local log files. Texts with a {0} placeholder are meant for string.Format.
 */
namespace QuabeTix.Backup.Core.Utils
{
    public class ServiceHelperConstants
    {
        public const string postFix = "application";
        public const string authorizationHeaderTitle = "Authorization";
        /// <summary>
        /// Formatted with the service name, e.g. string.Format(serviceNotFound, "Ventas") gives "El
        /// servicio Ventas no existe."
        /// </summary>
        public const string serviceNotFound = "El servicio {0} no existe.";
        public const string transactionHeaderTitle = "TransactionKey";
        public const string obsoleteTextRestHelper = "El método utilizado es obsoleto, utilizar la clase ServiceHelper";
        public const string obsoleteTextServiceHelper = "El método utilizado es obsoleto, utilizar la clase ServiceHelper.CallRestService (CallServiceParams serviceParams)";

        //Service LOG
        public const string initialTime = " Inicio de la petición.";
        public const string serviceURL = " URL del servicio: ";
        public const string jsonObject = " Json: ";
        public const string callTime = " Tiempo de la llamada: ";
        public const string seprationText = "----------------------------------------------------";
        public const string exceptionText = " Excepción: ";

        //Local LOG
        public const string dateTimeFormat = "dd-MM-yyyy hh:mm:ss.fff";
        public const string headerLogText = "--------- Bitacora local -----------------";
        public const string userLogText = "Usuario: ";
        public const string hostnameLogText = "Hostname: ";
        public const string osUserLogText = "OS utilizado: ";
        public const string defaultLogForlder = "\\LogLanvoDor";
        public const string defaultExtensionLog = ".txt";
        public const string dayFormatLog = "dd-MM-yyyy";

        public const string LocalLoggerKey = "LocalLogger";
    }
}
