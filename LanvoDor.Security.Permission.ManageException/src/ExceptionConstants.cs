namespace LanvoDor.Security.Permission.ManageException
{
    /// <summary>
    /// Numeric codes and Spanish messages shared by the exception types. Because these are const,
    /// their values are copied into calling assemblies at compile time, so a changed value reaches
    /// those assemblies only after they are rebuilt.
    /// </summary>
    public sealed class ExceptionConstants
    {
        /// <summary>
        /// Codes run one apart, from 789000 to 789010. Give a new code the next free number so that
        /// no two meanings share one.
        /// </summary>
        public const int PERMISSIONERRORCODE = 789000;
        public const int NOTFOUNDERRORCODE = 789001;
        public const int PERMISSIONRELATIONSHIPERRORCODE = 789002;
        public const int RELATIONSHIPERRORCODE = 789003;
        public const int SERVICEERRORCODE = 789004;
        public const int ROLEPOLICIESERRORCODE = 789005;
        public const int ROLESEARCHERRORCODE = 789006;
        public const int SERVICEPERMISSIONERRORCODE = 789007;
        public const int SERVICEPERMISSIONDELETEERRORCODE = 789008;
        public const int RSPSEARCHRRORCODE = 789009;
        public const int NULLOREMPTYPARAMSCODE = 789010;

        /// <summary>
        /// The message names the serializer callers should use for search expressions, so keep it
        /// in step if that helper is renamed.
        /// </summary>
        public const string QUERYEXPRESSIONDESERIALIZEDNULL = "La expresión de búsqueda se deserializó como null revisa la expresión, Tïp Usa JsonSerializer.SerializeObjectNewtonsoft para serializar expresiones de búsqueda";
        /// <summary>
        /// Meant for string.Format, where {0} takes the object's name, for example "rol".
        /// </summary>
        public const string OBJECTNULLEMPTY = "El objeto {0} no sebe ser nulo";
        /// <summary>
        /// This text states the name rule to the user, so it must change together with the rule
        /// itself.
        /// </summary>
        public const string NAMEPATTERNERROR = "Name debe comenzar con letra y puede contener números y los caracteres especiales -_- y ser máximo 100 caracteres";
        public const string EXISTENTRECORD = "El objeto ya se encuentra registrado";

        public const string NOSERVICELIST = "No se especificó ningun identificador de servicio";
        public const string NOOWNERLIST = "No se especificó ningun identificador de propietario o owner";

        public const string ROLEWITHNOID = "El rol a crear no posee un ID";
        /// <summary>
        /// Ends in ": " so the owner can be appended directly.
        /// </summary>
        public const string ROLE_REPEATEDOWNER = "El nombre del rol a crear o actualizar ya se encuentra registrado para el owner: ";

        public const string QUERY_NOT_VALID = "La consulta especificada no es válida, debe ser una consulta tipo linq";
        /// <summary>
        /// These end in a colon, ready for the type or object to be appended.
        /// </summary>
        public const string QUERY_TYPE_NOT_VALID = "La expresión no corresponde al tipo: ";
        public const string DUPLICATE_OBJECT = "El objeto que se requiere crear ya se encuentra registrado en la plataforma:";
        public const string OBJECT_NOT_FOUND = "El objeto no se encuentra registrado en la plataforma:";
        public const string SERVICE_PERMISSION = "El permiso no se encuentra asociado al servicio.";
        public const string DISABLED_SERVICEPERMISSION = "La relación de permiso a servicio se encuentra deshabilitada";
        public const string DISABLED_ROLE = "El rol a relacionar se encuentra deshabilitado";
        public const string NOTEXIST_ROLE = "El rol a relacionar no existe";
        /// <summary>
        /// {0} takes the policy handler name when used with string.Format.
        /// </summary>
        public const string POLICIES_NOT_INSTANTIATED = "Error al crear la instancia para el manejador de políticas {0}, no se encontró en el ensamblado.";
        public const string DISABLE_STATUS = "El estatus del objeto no se encuentra activo.";
        public const string RELATIONSHIP_NOT_DELETED = "Error al eliminar, el objeto a eliminar cuenta con otros registros asociados, elimine primero los demás registros.";
        /// <summary>
        /// Ends in a colon, and the identity is appended after it.
        /// </summary>
        public const string IDENTITY_RELATIONSHIP_NOT_DELETED = "Error al eliminar el objeto de la identidad:";
        public const string POLICYNOTFOUND = "Error al tratar de obtener políticas";
        public const string NOIDENTITY = "No se especificó el identificador de la identidad.";
        public const string NOSERVICE = "No se se especificó el identificador del servicio.";
        public const string NOPERMISSIONS = "No se especificaron los identificadores de los permisos.";
        public const string NOROLES = "No se especificaron los identificadores de los roles.";
        public const string NOCATEGORY = "No se especificó el identificador de la categoría.";
        public const string NOPARENTCATEGORY = "No se especificó el identificador de la categoría padre.";
        public const string NOOWNER = "No se especificó el identificador de la identidad owner.";
        public const string NOROLE = "No se especificó el identificador del rol.";
        public const string NORESOURCE = "No se especificó el identificador del recurso. ";
        public const string NORESOURCETYPE = "No se especificó el tipo del recurso. ";
        public const string NOCATEGORIESTORELATE = "No se especificaron los identificadores de las categorías.";
        public const string POLICY_NOT_FOUND = "Error al obtener la política.";
        public const string POLICYTYPE_NOT_VALID = "Tipo de expresión de la política incorrecto.";
        public const string DUEDATE_NOT_VALID = "Fecha de vencimiento del permiso inválida.";
        public const string DUPLICATED_EMPTY_OBJECTLIST = "Uno o varios objetos de la lista se encuentran vacíos o duplicados.";
        public const string EMPTY_LIST = "La lista de objetos a crear, editar o eliminar se encuentra vacía.";
        public const string NO_ID = "No se ingresó el identificador del registro a buscar.";
        public const string CATEGORY_PARENT = "La categoría no puede asociarse a sí misma.";

        public const string NORELATIONSHIPS = "No existen relaciones a remover para esta identidad";
        public const string GET_IDENTITY_RELATIONSHIPS_ERROR = "Validación de permisos tuvo un problema al obtener la relacion de identidades";

        public const string PERMISSION_VALIDATOR_ERROR_TTILE = "Error de validación de permisos";
        public const string EMPTYELEMENT = "Algún identificador de la lista se encuentra vacío";
        public const string NULLELEMENT = "Algún objeto de la lista se encuentra vacío";
    }
}
