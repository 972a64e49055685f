/*
 * Collects the Spanish user-facing error messages of the company layer as string constants,
 * grouped into regions: general errors, license and paging checks, base exceptions, URL lookup,
 * instance creation and deletion, and shared input checks. Some are composite format strings for
 * string.Format, and one integer code sits among them. Nothing here throws or checks anything;
 * callers pick a message and raise or return it themselves.
 */
namespace LanvoDor.Platform.Layer2.Company.Schema
{
    public static class ConstantsExceptions
    {
        #region Errores generales

        /// <summary>
        /// Generic text for an action that failed with an unhandled error.
        /// </summary>
        public const string GENERALUNHANDLEDERROR = "Error no controlado al ejecutar la acción";

        #endregion

        #region Layer2

        public const string NOTENOUGHINSTANCESAVAILABLE = "Tu licencia no cuenta con espacio suficiente para crear la empresa.";
        /// <summary>
        /// Format string: {0} takes the name and {1} the RFC, as in
        /// string.Format(NAMEALREADYASSIGNED, name, rfc).
        /// </summary>
        public const string NAMEALREADYASSIGNED = "El nombre {0} ya esta asociado al RFC {1}";

        /// <summary>
        /// The paging messages cover negative page numbers and sizes only; neither mentions zero.
        /// </summary>
        public const string NEGATIVEPAGENUMBER = "El número de página no puede ser negativo.";
        public const string NEGATIVEPAGESIZE = "El tamaño de página no puede ser negativo.";
        public const string UNHANDLEDERRORGETCOMPANIES = "Ocurrió un error no controlado al obtener empresas.";

        #endregion

        #region General Exceptions

        /// <summary>
        /// One base message for instance creation and one for the company module as a whole.
        /// </summary>
        public const string INSTANCE_BASE_EXCEPTION_MESSAGE = "Error general en la creación de instancias";
        public const string COMPANY_BASE_EXCEPTION_MESSAGE = "Error general en el módulo de empresas";

        /// <summary>
        /// Both URL messages take the URL as {0}.
        /// </summary>
        public const string URI_NOT_FOUND = "No se encontró URL requerida {0}";
        public const string URI_INVALID = "La URL {0} no es válida";

        #endregion

        #region Create Instance

        /// <summary>
        /// Permission-denied text; NOPERMISSIONS_CODE at the end of the class pairs with it by
        /// name.
        /// </summary>
        public const string NOPERMISSIONS_MESSAGE = "No tiene permiso para ejecutar la acción";

        /// <summary>
        /// One message per creation step: instance, owner link, roles, grant, license consumption,
        /// elastic database, ADD and license lookup.
        /// </summary>
        public const string CREATE_INSTANCE_MESSAGE = "Ocurrió un error al crear la instancia.";
        public const string CREATE_USER_INTANCE_MESSAGE = "Ocurrió un error al asociar la instancia al propietario de la licencia.";
        public const string IDENTITY_ROLE_MESSAGE = "Ocurrió un error en la obtención o asociación de los roles.";
        public const string GRANTS_TO_INSTANCE_MESSAGE = "Ocurrió un error al crear el otorgamiento de la instancia.";
        public const string CONSUME_LICENSE_MESSAGE = "Ocurrió un error al consumir las instancias de la licencia.";
        public const string CREATE_ELASTIC_DB_MESSAGE = "Ocurrió un error al crear la base elástica";
        public const string CREATE_ADD_MESSAGE = "Ocurrió un error al crear el ADD.";
        public const string GET_LICENSE_MESSAGE = "La licencia no existe.";
        #endregion

        #region Delete instance

        /// <summary>
        /// The first five messages report a missing required identifier; the rest report an
        /// instance that is absent, already removed, already named or already holding data.
        /// </summary>
        public const string INSTANCEIDEMPTY = "El identificador de la instancia es requerido.";
        public const string INSTANCEIDENTITYEMPTY = "El identificador de la identidad es requerido";
        public const string USERINSTANCEIDEMPTY = "El identificador de la instancia de usuario es requerido.";
        public const string GLSIDENTITYEMPTY = "El identificador del otorgamiento hacia la instancia es requerido";
        public const string IDENTITYWORKEMPTY = "El identificador de la identidad de trabajo es requerido";
        public const string INSTANCENOTFOUND = "La instancia de la empresa no existe.";
        public const string INSTANCEDISABLE = "La instancia de la empresa ya ha sido eliminada previamente.";
        /// <summary>
        /// Though under the deletion region, this and the next two describe a name or data that
        /// already exists.
        /// </summary>
        public const string INSTANCEENABLE = "El nombre de la instancia ya se encuentra registrado.";
        public const string INSTANCEWITHDATA = "Ya se encuentra almacenada información para la instancia de la empresa que desea crear.";
        /// <summary>
        /// Format string with {0} for the name and {1} for the RFC.
        /// </summary>
        public const string INSTANCEWITHDATAASSIGNED = "El nombre {0} con el RFC {1} ya cuenta con información previamente guardada.";
        public const string USERINSTANCENOTFOUND = "La instancia de usuario no existe.";
        public const string DELETE_GENERALERROR = "Ocurrió un error al eliminar la instancia.";
        public const string UPDATE_GENERALERROR = "Ocurrió un error al actualizar la instancia.";

        #endregion

        #region Commons

        /// <summary>
        /// Shared messages for authentication, required IDs, instance name and RFC, license
        /// validity and company lookup.
        /// </summary>
        public const string IDENTITYID_NOTVALID = "Autenticación de usuario no válida para esta operación.";
        public const string IDENTITYID_EMPTY = "Autenticación requerida.";
        public const string APPID_EMPTY = "ID de aplicación requerido.";
        public const string LICENSEID_EMPTY = "ID de licencia requerido.";
        public const string GLS_EMPTY = "Identificador del otorgamiento de servicio de licencia del usuario es requerido.";
        public const string LS_EMPTY = "Identificador del servicio de licencia del usuario es requerido.";
        public const string OWNER_EMPTY = "Identificador del propietario de la licencia es requerido.";
        public const string COMPANYID_EMPTY = "Identificador de la compañía requerido";
        public const string INSTANCENAME_EMPTY = "Nombre de la instancia requerido";
        public const string RFC_EMPTY = "RFC requerido";
        public const string RFC_INVALID = "El RFC ingresado es inválido";
        public const string NOVALIDTY = "La licencia no tiene vigencia.";
        public const string COMPANYNOTFOUND = "La empresa no existe.";
        /// <summary>
        /// Concatenated into one string; the \n splits it into a heading line and a line of rules:
        /// at most 100 characters, at least one, no leading space. The rules are only stated here,
        /// not checked.
        /// </summary>
        public const string INVALIDINSTANCENAME =
            "El nombre de la instancia debe de cumplir con los siguientes criterios:" +
            "\nMáximo 100 caracteres, mínimo un caracter, no debe comenzar con espacio, puede " +
            "contener espacios entre letras y puede contener caracteres especiales y alfanuméricos";

        /// <summary>
        /// Same text and rules as INVALIDINSTANCENAME, worded for the alias.
        /// </summary>
        public const string INVALIDINSTANCEALIAS =
            "El alias de la instancia debe de cumplir con los siguientes criterios:" +
            "\nMáximo 100 caracteres, mínimo un caracter, no debe comenzar con espacio, puede " +
            "contener espacios entre letras y puede contener caracteres especiales y alfanuméricos";
        #endregion

        public const string GRANT_COMPANY_ERROR = "La compañía no ha sido asignada a la licencia.";
        /// <summary>
        /// The only integer member in the class.
        /// </summary>
        public const int NOPERMISSIONS_CODE = 550;
        public const string INCORRECTPASSERROR = "Contraseña incorrecta.";

    }
}
