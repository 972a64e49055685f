/*
 * Holds shared strings for the tracking code: operation names, a default log level name and
 * Spanish error messages. It also holds one static, settable TrackingService value shared by all
 * callers.
 */
namespace LanvoDor.Diagnostic.Tracking.Common
{
    public class Constants
    {
        public const string Get_SourceLevel = "GetSourceLevel";
        public const string CreateLog = "Create";
        /// <summary>
        /// Matches the name of TraceEventType.Information, so it can be parsed into that member.
        /// </summary>
        public const string DefaultLogLevel = "Information";

        public const string MSG_LEVEL_NOT_VALID = "La severidad proporcionada no es válida";
        public const string QUERY_TYPE_NOT_VALID = "La consulta especificada no es válida, debe ser una consulta tipo linq";
        public const string QUERY_NOT_VALID = "No se encontro el objeto solicitado.";
        public const string QUERY_OBJECTE_NOT_VALID = "La consulta especificada no tiene un formato válido";
        public const string MSG_ERROR_SUBSCRIPTION_NOT_FOUND = "La aplicación proporcionada no es válida y no se cargo la subscripción";

        /// <summary>
        /// Static with no initializer, so it stays null until something assigns it.
        /// </summary>
        public static string TrackingService { get; set; }
    }
}
