namespace LanvoDor.Security.Policy.ManageException
{
    /// <summary>
    /// Spanish messages for PolicyException. Entries containing {0}, {1} or {2} are string.Format
    /// templates, and callers pass exactly that many arguments.
    /// </summary>
    public sealed class ExceptionConstants
    {
        /// <summary>
        /// Every ManagerException.Throw in XMLPolicyManager and BaseExpression passes this code.
        /// </summary>
        public const int POLICYERRORCODE = 300;

        public const string POLICYVERSIONALREADYEXIST = "Ya existe la relación de la política con la versión especificada";

        public const string POLICYVERSIONASSEMBLYALREADYEXIST = "Ya existe una relación de ensamblado con versión de política creado para el ensamblado, política y versión especificadas";

        public const string POLICY_NOT_FOUND = "La política: {0} no existe.";

        public const string DISABLE_POLICY = "La política se encuentra inactiva.";

        public const string POLICY_DESCENDANTS_ERROR = "La política no puede ser validada porque alguna de sus políticas tuvieron algún error.";

        public const string INVALID_EXPRESSION_INSTANCE = "La instancia {0} no pudo ser creada correctamente.";

        /// <summary>
        /// Has no placeholder: BaseExpression appends the expression and the error text after it.
        /// </summary>
        public const string INVALID_EXPRESSION = "Expression inválida:";

        public const string BOOLEAN_INVALID_TYPE = "La expresión: {0} no es de tipo boolean.";

        public const string INVALID_POLICY = "La validación de la política fue incorrecta: {0}";

        public const string REPOSITORY_NOT_FOUND = "El repositorio para políticas no ha sido configurado en el archivo de configuracion.";

        /// <summary>
        /// Takes three arguments: the expression, the expected type and the actual type.
        /// </summary>
        public const string RETURN_INVALID_TYPE = "La expresión: {0} no retorna el tipo {1}, retorna {2}.";

        public const string INVALID_FILE = "Error al descargar el archivo del blob de políticas.";

        public const string INVALID_POLICYTYPE = "El tipo de política no es válido.";

        public const string SERVICE_ERROR = "Error en la ejecución del servicio.";

        public const string POLICY_INVALID_FORMAT = "La política no tiene un formato válido. Favor de verificar que los namespaces del schema de la política correspondan al ambiente requerido.";

        /// <summary>
        /// ConvertFromFile writes this same text inline instead of referencing the constant, so
        /// editing it here does not change that message.
        /// </summary>
        public const string POLICY_NOXMLFORMAT = "Error al obtener política. El archivo de la política obtenido no corresponde a un documento XML de ArrayPolicy";

        public const string CONECTIONSTRING_NOT_FOUND = "El conectionstring para políticas se encuentra nulo o vacío.";

        public const string COMPONENT_NOT_FOUND = "Componente no encontrado. Agrega el nombre del componente de la política en tu archivo de configuración con la llave 'PolicyComponent' o especifícalo en el método de validación.";

        public const string FORMAT_PROVIDER_INVALID = "El provider de formato es invalido";

        public const string STORAGE_PROVIDER_INVALID = "El provider de storage es invalido";

        public const string INVALID_VERSION = "La version a crear no puede ser menor o igual que las actuales.";

        /// <summary>
        /// The range in the text is not enforced anywhere in these files.
        /// </summary>
        public const string VERSION_OUT_OF_RANGE = "La version especificada esta fuera de rango, debe ser mayor a 0 y menor a 99999";

        public const string POLICYID_INVALID = "El id de la politica no puede ser vacío o nulo.";

        public const string POLICY_OBJECT_INVALID = "El objeto de politica no puede ser nulo";

        public const string POLICYVERSIONNONEXISTENT = "La política y la versión especificadas no existen";

        /// <summary>
        /// The empty-file check in ConvertFromFile repeats this text inline.
        /// </summary>
        public const string POLICYNONEXISTENT = "La política no existe";

        public const string POLICYASSEMBLYNONEXISTENT = "No existen ensamblados relacionados a la política especificada";

        public const string POLICYSPECIFICASSEMBLYNONEXISTENT = "No se encontró el ensamblado correspondiente a la política especificada";

        public const string ASSEMBLYNAMEINCORRECT = "El nombre del assembly no tiene un formato válido e.g LanvoDor.Security.Permission.Schema ó *.*.Schema";

        public const string ASSEMBLYVERSIONINCORRECT = "La versión del ensamblado no tiene un formato válido e.g. 1.1.4.2 ó *.1.*.*";

        public const string BLOBERROR = "404";

        public const string DEFAUTLPOLICY = "Error en gestión de políticas";

        public const string NOTFOUNREPOSITORY = "El repositorio de políticas {0} no existe o no pudo crearse.";

        /// <summary>
        /// This is a mutable static field, not a const, so it cannot appear where a compile-time
        /// constant is required.
        /// </summary>
        public static string INCONGROUSVERSION = "La versión de la política especificada no corresponde a la versión de política encontrada para el namespace especificado";
    }
}
