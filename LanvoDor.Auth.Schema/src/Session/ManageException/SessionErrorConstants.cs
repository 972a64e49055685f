/*
 * Gathers the session error code and message texts. Most are composite format strings whose
 * numbered placeholders a caller fills with string.Format; the rest are fixed texts or prefixes.
 */
using System.Web;

namespace LanvoDor.Session.ManageException
{
    public class SessionErrorConstants
    {
        /// <summary>
        /// One numeric code shared by all session errors, used alongside whichever message below
        /// applies.
        /// </summary>
        public const int SESSIONERRORCODE = 7000;
        public const string requiredAttributeException = "Es necesario definir el atributo {0} en el archivo de configuración del servicio.";
        /// <summary>
        /// The placeholders take the maximum size, the requested size and the ID, in that order.
        /// </summary>
        public const string sizeOutOfRangeException = "El tamaño máximo para la sesión es de '{0}' y está tratando de crear una sesión con un tamaño de '{1}' para el ID '{2}' .";
        /// <summary>
        /// {1:00} sets a minimum of two digits, so 5 prints as 05 and 125 as 125. The date pattern
        /// in {2} applies only when a DateTime is passed.
        /// </summary>
        public const string renewPolicyTime = "No se puede renovar la sesión debido a que para la ID Session '{0}' a transcurrido un total de {1:00} minutos desde su fecha de creación {2:yyyy-MM-dd HH:mm:ss}.";
        public const string getSessionErrorMessage = "Error al obtener el Session ID {0}";
        /// <summary>
        /// Takes the identity ID, the current active count and the limit. For 3 of 3 it reads
        /// "tiene 3 de un total de 3".
        /// </summary>
        public const string maxNumberOfSessionsByIdentityMessage = "El ID Identity '{0}' no puede establecer más sesiones activas ya que tiene {1} de un total de {2}.";
        public const string requiredMaxNumberOfSessionsByIdentity = "Es necesario establecer el valor del numero máximo de sesiones de la identidad en la política";
        public const string VALIDATIONSESSIONNOTEXISTS = "La sesión no existe o ha caducado. Detalle: ID {0} identidad {1}.";
        /// <summary>
        /// When a SessionStatus value is passed for {2}, it prints as its enum name.
        /// </summary>
        public const string VALIDATIONSESSIONSTATUS = "La sesión con el ID {0} y la identidad {1} cuenta con un status inválido {2}";
        public const string validationsessionBlocked = "La sesión con el ID {0} y la identidad {1} está bloqueada";
        public const string validationsessionPaused = "La sesión con el ID {0} y la identidad {1} está pausada";
        public const string validationsessionInactive = "La sesión con el ID {0} y la identidad {1} está inactiva";
        public const string validationsessionUnknowStatus = "La sesión con el ID {0} y la identidad {1} tiene un status desconocido";
        public const string validationextendTimeValid = "No se puede extender el tiempo de vigencia de la sesión del ID {0} debido a que este ya no éxiste.";
        public const string validationdeleteAttributesMessage = "La sesión con el ID {0} y la identidad {1} no tiene atributos establecidos";
        public const string validationdeleteAttribute = "La sesión con el ID {0} y la identidad {1} no tiene el atributo {2}.";
        public const string cacheProviderError = "Error de conexión con el proveedor de cache.";
        public const string TOKENTYPEINVALID = "El token es de tipo servicio, una identidad servicio no posee sesión";
        /// <summary>
        /// Like INVALIDPARAMETER, this ends in a colon and a space for a parameter name to be
        /// appended.
        /// </summary>
        public const string INVALIDPARAMETER = "Es necesario el parámetro: ";
        public const string ATTRIBUTELISTNULLEMPTY = "La lista de atributos a añadir se encuentra nula o vacía";
        public const string KEYNULLEMPTY = "Alguna de las llaves de los atributos a guardar se encuentra nula o vacía";
        public const string VALUENULLEMPTY = "Alguno de los valores de los atributos a guardar se encuentra nulo o vacío";
    }
}
