namespace LanvoDor.LocalStorage.ManageException {
    /// <summary>
    /// Constantes del sistema
    /// </summary>
    public class ConstantsException {
        //Mensajes de error
        public const string MSG_ERROR_LIST_WHITE = "No se envío ninguna información.";
        /// <summary>
        /// The {0} placeholder must be filled with string.Format before the message is shown.
        /// </summary>
        public const string MSG_ERROR_INVALID_PAGING_DATA = "Los valores de paginación deben ser mayor a 0";
        /// <summary>
        /// The {0} placeholder takes the configured maximum, so call string.Format with that value.
        /// </summary>
        public const string INVALID_MAX_PAGING_DATA = "Los valores de paginación no deben ser mayores al máximo establecido: {0}";
        public const string baseMessageObjectException = "El tipo de objeto no existe o es incorrecto, favor de verificarlo.";
        public const string BM_CREATE_EXCEPTION_ENTITIES = "Ocurrió un error al guardar los registros.";
        public const string BM_EXECUTE_SP_EXCEPTION = "Ocurrió un error en la ejecución del procedimiento almacenado.";
        public const string QUERY_NOT_VALID = "La consulta especificada no es válida";
        /// <summary>
        /// This message has no placeholder and ends in ": ", so the type name is appended to the
        /// end of the text.
        /// </summary>
        public const string QUERY_TYPE_NOT_VALID = "La expresión no corresponde al tipo: ";
        /// <summary>
        /// Used with QUERY_TYPE_NOT_VALID, while 102 goes with QUERY_NOT_VALID.
        /// </summary>
        public const int ERROR_CODE_QUERY_TYPE_NOT_VALID = 101;
        public const int ERROR_CODE_QUERY_NOT_VALID = 102;
        public const string MSG_ERROR_TYPE_PLATFORM = "No se pueden crear tipos exclusivos de plataforma.";
        public const string DUPLICATE_ENTITY = "La búsqueda devuelve mas de una entidad.";
        public const string MSG_ERROR_TYPE_OBJECT = "El tipo de objeto: {0} no existe.";
        public const string MSG_ERROR_NOT_EXIST_GUID = "El registro {0} no existe.";
        public const string MSG_ERROR_NOT_EXIST_GUIDS = "Los registros proporcionados no existen.";
        public const string MSG_ERROR_NOT_UPDATE_INCLUDES = "No se pueden modificar los includes de este objeto.";
        public const string MSG_ERROR_IDENTITY_WORK_EMPTY = "La identidad de trabajo no puede ser nula o vacía";
        public const string IDENTITY_NULL_OR_EMPTY = "La identidad autenticada no puede ser nula o vacía";
        public const string NOT_VALID_CONTEXT_PERMISSION = "La identidad autenticada no cuenta con permisos sobre el contexto: {0}";
        public const string NOT_VALID_SP_PERMISSION = "La identidad autenticada no cuenta con permisos sobre el stored procedure: {0}";
        public const string RESOURCE_NOT_FOUND = "El recurso interno (Contexto o stored procedure) no se encuentra registrado en la base de datos, objeto: {0}";
        /// <summary>
        /// Argument order matters here: {0} is the work identity and {1} is the company.
        /// </summary>
        public const string IDENTITY_WORK_NOT_MATCH = "La identidad de trabajo {0} no corresponde con la compañia {1}";
        public const string IDENTITY_WORK_NOT_MATCH_GENERIC = "La identidad de trabajo no corresponde con la compañia";
        public const string IDENTITY_WORK_NOT_MATCH_DB = "No se ha registrado la base de datos";
        public const string IDENTITY_WORK_OFFLINE_DB = "Se ha desactivado la base de datos, favor de contactar con Luis Torres.";
        public const string DELETE_ENTITY_EMPTY_LIST = "La lista de los identificadores de las entidades a eliminar no puede estar nula o vacía.";
        public const string MSG_ERROR_NOT_EXIST_LIST = "Uno o mas registros a actualizar no existen";
        public const string CREATIONDATE_NOT_VALID = "El valor de fecha de creación no se puede modificar ID: {0}";
        public const string LAMBDA_NULL_OR_EMPTY = "La consulta no puede ser nula o vacía.";
        public const string EMPTY_DOCUMENT_TYPE = "El tipo de documento no pude ser nulo o vacío.";
        public const string ENTITIES_OBJECT_NULL_OR_EMPTY = "La lista de objetos no puede ser nula o estar vacía.";
        public const string MSG_ERROR_TYPE_INVALID = "El tipo de objeto proporcionado es inválido.";
        public const string MSG_FACTORY_ERROR = "No se pudo crear la instancia al tipo: {0}, no se encontró el ensamblado";
        public const string MSG_DESCRIPTION_NULL_OR_TOO_BIG = "La descripción no puede ser null ni mayor a 250 caracteres";
        public const string MSG_ERROR_GETTING_SUBSCRIPTION = "No se pudo obtener la suscripción";
        public const string MSG_ERROR_SUSCRIPTION_NOT_EXIST = "La suscripción proporcionada no existe.";
        //Codigo de error
        public const int ERROR_CODE_SAVE_REGISTER = 401;
        public const int ERROR_CODE_UPDATE_ENTITIES = 402;
        public const int ERROR_CODE_GET_ENTITY = 403;
        public const int ERROR_CODE_GET_ENTITIES = 404;
        public const int ERROR_CODE_GET_COUNT = 405;
        public const int ERROR_CODE_EXECUTE_SP_RETURN = 406;
        public const int ERROR_CODE_EXECUTE_SP = 407;
        public const int ERROR_CODE_MERGE_ENTITIES = 408;
        public const int ERROR_CODE_DESCRIPTION_NULL_OR_TOO_BIG = 409;
        public const int ERROR_CODE_IDENTITY_WORK_NOT_MATCH = 410;
        /// <summary>
        /// Codes are grouped by meaning, not by number. 415 sits among the identity codes and 411
        /// comes after it, so check for duplicates by value.
        /// </summary>
        public const int ERROR_CODE_IDENTITY_WORK_OFFLINE = 415;
        public const int ERROR_CODE_INVALID_PAGING_DATA = 411;
        public const int ERROR_CODE_ERROR_NOT_EXIST_GUIDS = 412;
        public const int ERROR_CODE_ERROR_NOT_EXIST_GUID = 413;
        public const int ERROR_CODE_ERROR_GETTING_SUBSCRIPTION = 414;

        /// <summary>
        /// A second range, 201–209, kept apart from the 4xx codes above.
        /// </summary>
        public const int ERROR_CODE_CREATE_ENTITY = 201;
        public const int ERROR_CODE_UPDATE_ENTITY = 202;
        public const int ERROR_CODE_GET_LIST = 203;
        public const int ERROR_CODE_GET_ENTITY_MANAGER = 204;
        public const int ERROR_CODE_GET_COUNT_ENTITYMANAGER = 205;
        public const int ERROR_CODE_EXECUTE_SP_ENTITYMANAGER = 206;
        public const int ERROR_CODE_MERGE_ENTITYMANAGER = 207;
        public const int ERROR_CODE_GET_ALL = 208;
        public const int ERROR_CODE_DELETE_ENTITIES = 209;

    }
}
