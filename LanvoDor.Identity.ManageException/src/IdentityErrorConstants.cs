namespace LanvoDor.Identity.ManageException
{
    /// <summary>
    /// Numeric error codes and Spanish, user-facing message templates for identity errors. A
    /// template with {0} or {1} is a format string and needs that many arguments when formatted.
    /// </summary>
    public class IdentityErrorConstants
    {
        /// <summary>
        /// Six-digit code. The five-digit codes below, such as 92001, are different integers, not
        /// the same code written shorter.
        /// </summary>
        public const int RFCPATTERNERRORCODE = 920010;

        public const int COMPANYVALIDATIONERRORCODE = 920011;

        /// <summary>
        /// {0} receives the rejected RFC. The persona moral variant below takes the same argument.
        /// </summary>
        public const string CODE_INCORRECT_INDIVIDUAL = "El RFC ingresado es incorrecto para una persona física. RFC: {0}";

        public const string CODE_INCORRECT_BUSSINESS = "El RFC ingresado es incorrecto para una persona moral. RFC: {0}";

        public const int COMPANYALREADYEXISTENTERRORCODE = 920013;

        public const string RFCEMPTY = "El RFC ingresado no debe ser nulo o vacío,";

        /// <summary>
        /// The text states the accepted lengths: 12 characters for a persona moral and 13 for a
        /// persona física. If those limits change, this message must change with them.
        /// </summary>
        public const string RFCINVALIDLENGTH = "La logintud del RFC debe ser 12 caracteres para persona moral o 13 para persona física";

        /// <summary>
        /// Five-digit identity codes run from 92001 to 92011, and 92009 is not assigned among them.
        /// </summary>
        public const int CREATIONPOLICYERRORCODE = 92001;
        public const int USERDOESNTEXISTSERRORCODE = 92002;
        public const int VALIDATEIDENTITYERRORCODE = 92003;
        public const int QUERYFROMATERRORCODE = 92004;
        public const int CHANGESTATUSERRORCODE = 92005;
        public const int GETIDENTITIESERRORCODE = 92006;
        public const int DELETEERRORCODE = 92007;
        public const int GETRELATIONSHIPSERRORCODE = 92008;
        public const int RELATIONSHIPSERRORCODE = 92010;
        public const int ALREADYEXISTSRELATIONSHIPERRORCODE = 92011;
        public const string EMPTYRELATIOSHIPID = "Algunos de los identificadores de relación de identidad se encuentra vacío";

        /// <summary>
        /// {0} receives the Type value that matched no known identity type.
        /// </summary>
        public const string INVALIDTYPE = "La propiedad Type = {0} de la identidad no corresponde a ningún tipo de identidad existente.";

        public const string IDENTITYENABLEDISABLEITSELF = "Una identidad no puede habilitarse o deshabilitarse a sí misma.";

        //Apis
        public const string IDENTITYGUIDLISTNULLEMPTY = "La lista de identificadores de identidad no puede estar nula ni vacía";
        public const string IDNULLEMPTY = "Se encontró un identificador de identidad nulo o vacío";
        //IP
        public const string COULDNTCONNECTIP = "Error no se puede conectar al proveedor de identidad";
        public const string IPERRORTOLOG = "Error en el proceso del proveedor de identidad";
        public const string PASSTYPE = "El passtype es inválido";
        /// <summary>
        /// The hint names a serializer helper for building search expressions. Keep the name in
        /// step if that helper is renamed.
        /// </summary>
        public const string QUERYEXPRESSIONDESERIALIZEDNULL = "La expresión de búsqueda se deserializó como null revisa la expresión, Tïp Usa JsonSerializer.SerializeObjectNewtonsoft para serializar expresiones de búsqueda";

        //Grafos
        public const string IdepInconsistence = "Alguna de las identidades que deberían no se encuentran registradas en el proveedor de identidad.";
        /// <summary>
        /// {0} is the user being looked up in the identity provider. The templates below take the
        /// same kind of argument.
        /// </summary>
        public const string USERNOTFOUNDIP = "El usuario {0} no fue encontrado dentro del proveedor de identidad";
        public const string PASSINCORRECTIP = "El password del usuario {0} es incorrecto dentro del proveedor de identidad";
        public const string USERNOTRECOVERD = "Imposible recuperar el usuario especificado {0}";
        public const string DELETEDUSERNOTFOUND = "El usuario {0} no fue encontrado dentro de los objetos eliminados del proveedor de identidad";
        public const string IDENTITY_WITH_NO_QUESTIONS = "La identidad {0} no tiene asignadas preguntas de seguridad.";
        public const string COMPANY_TYPEID_NOSPECIFIED = "Especifique el tipo de compañia a crear";
        /// <summary>
        /// The registration variant below takes a pre-registration id instead of an identity id.
        /// </summary>
        public const string MAILBOX_IDENTITYNOVALID = "La idntidad a la que se enviará el correo no es del tipo correcto. IdentityID: {0}";
        public const string MAILBOX_IDENTITYNOVALIDREGISTRATION = "La idntidad a la que se enviará el correo no es del tipo correcto. ID del prerregistro: {0}";

        //Validaciones
        public const string NO_USERNAME = "No se identificó el username de la identidad que se quiere crear.";
        public const string NO_EMAIL = "No se especificó el email de la identidad que se quiere crear.";
        public const string EMAIL_NOVALID= "El email que se especificó para la identidad no es correcto";
        public const string PHONE_NOVALID = "El teléfono que se especificó para la identidad no tiene un formato válido de 10 dìgitos e.g. 5550001234";
        public const string NO_PASS = "No se especificó el password de la identiddad que se quiere crear.";
        public const string USERNAME_GROUP = "El campo username no es válido para un grupo.";
        public const string UPDATECOMPANY_USERNAME = "El username de una compañia no se puede editar por medio de esta funcionalidad.";
        public const string UPDATECOMPANY_PASSWORD = "El password de una compañía no se puede editar por medio de esta funcionalidad.";
        public const string UPDATECOMPANY_MAIL = "El mail de una compañía no se puede editar por medio de esta funcionalidad.";
        public const string UPDATECOMPANY_RFC = "El RFC de una compañía no es editable.";
        public const string UPDATEUSER_PASS = "El password de un usuario no se puede editar por medio de esta funcionalidad";
        public const string UPDATEUSER_MAIL = "El mail de un usuario no se puede editar por medio de esta funcionalidad";
        public const string EMAIL_GROUP = "El campo email no es válido para un grupo.";
        public const string PASS_GROUP = "El campo password no es válido para un grupo.";
        public const string PASSTYPEID_GROUP = "El grupo no contiene un tipo de password";
        public const string REPEATED_ACCOUNT_NAME_ERROR = "El nombre de la cuenta para la identidad ya existe";
        public const string NO_RECOGNIZED_IDENTITY_ERROR = "El tipo o la identidad ingresados no son válidos";
        /// <summary>
        /// {0} receives the provider name that could not be instantiated from the assembly.
        /// </summary>
        public const string IDENTITY_PROVIDER_FACTORY_ERROR = "Error al crear la instancia para el proveedor de identidad {0} ,no se encontró en el ensamblado.";
        public const string POLICIES_MANAGER_FACTORY_ERROR = " Error al crear la instancia para el manejador de políticas {0}, no se encontró en el ensamblado.";
        public const string GRAPH_OBJECT_HELPER_ERROR = "Error al crear la instancia para el Graph Object Helper {0}, no se encontró el ensamblado.";
        public const string INCONSISTENT_IDENTITY = "La identidad solicitada {0} presenta inconsistencias";
        public const string INCORRECT_IDENTITY_PASS = "La identidad {0} no existe o no es del tipo correcto para esta operación";
        public const string IDENTITY_NOT_FOUND = "La identidad solicitada {0} no existe";
        /// <summary>
        /// There is no placeholder. The text ends with " : " so the caller appends the missing ids,
        /// e.g. "Las siguientes identidades no existen : id1, id2".
        /// </summary>
        public const string IDENTITIES_NOT_FOUND = "Las siguientes identidades no existen : ";
        public const string DISABLED_IDENTITY = "La identidad {0} se encuentra deshabilitada";
        /// <summary>
        /// Two arguments: {0} is the identity and {1} is the question that already has an answer.
        /// </summary>
        public const string SECURITYANSWER_QUESTIONREPEATED_ERROR = "La identidad {0} ya posee una respuesta a la pregunta {1}";
        /// <summary>
        /// {1} receives all target identities as one string.
        /// </summary>
        public const string RELATIONSHIP_REPEATED_ERROR = "La identidad {0} ya posee una relación con las identidades {1}";
        public const string SURROUNDING_RELATIONSHIP = "La identidad {0} no puede relacionarse con si misma";
        public const string DISABLED_IDENTITY_RELATIONSHIP = "La identidad {0} se encuentra deshabilitada, no puede relacionarse";
        /// <summary>
        /// {0} holds the whole list of disabled ids as a single string.
        /// </summary>
        public const string DISABLED_IDENTITIES = "Las siguientes identidades se encuentran deshabilitadas: Listas de IDs : {0}";
        public const string NOTEXIST_IDENTITY = "La identidad {0} no existe, no puede relacionarse";
        public const string NOTEXIST_IDENTITIES = "No existen las siguientes identidades : Lista de IDs : {0}";
        /// <summary>
        /// {0} is the source identity and {1} the target identities of the relationship that was
        /// not found.
        /// </summary>
        public const string RELATIONSHIP_NOT_FOUND = "No existe la relación que se solicita remover: Identidad fuente {0}, identidades destinos {1}.";
        public const string RELATIONSHIP_EMPTY = "No existe algunas de las relaciones que se solicita actualizar: ID: {0}";
        public const string RELATIONSHIP_NOT_FOUNDMSJ = "No existe la relación que se solicita actualizar: ID: {0}";
        public const string RELATIONSHIP_STATUS_NOT_FOUNDMSJ = "El status proporcionado con valor: {0}, no es válido";
        public const string NOTSPECIALCHARSPASS = "La contraseña no contiene alguno de los caracteres especiales especificados.";
        public const string NOTUPPERCASEPASS = "La contraseña no contiene alguna letra en mayúsculas.";
        public const string NOTLOWERCASEPASS = "La contraseña no contiene alguna letra en minúsculas.";
        public const string NOTNUMBERPASS = "La contraseña no contiene algún dígito.";
        public const string NOTALLOWEDCHARPASS = "La contraseña contiene algún caracter no permitido. Para más información consulte las políticas de contraseña de identidades.";
        public const string WHITESPACESPASS = "La contraseña contiene espacios en blanco.";
        /// <summary>
        /// Normal passwords are 8 to 24 characters and strong ones 15 to 24. Both cap at 24, so a
        /// change to the maximum touches both messages.
        /// </summary>
        public const string PASSLENGTH = "La longitud de la contraseña no es correcta, debe ser de 8 a 24 caracteres.";
        public const string PASSLENGTHSTRONG = "La longitud de la contraseña no es correcta, debe de ser de 15 a 24 caracteres.";
        /// <summary>
        /// The user-facing username rule: a valid email, or 2 to 60 characters starting with a
        /// letter and using only allowed characters.
        /// </summary>
        public const string USERNAMEPOLICY = "El nombre de usuario debe de ser un correo electrónico válido o debe de cumplir con el siguiente estándar: longitud 2 a 60 caracteres, debe comenzar con una letra y debe de contener los caracteres permitidos.";
        public const string OWNERNOTFOUND = "El owner que está especificando para la creación del grupo o compañia no existe o no es una identidad de tipo usuario.";
        public const string PASSWORDTYPENOTFOUND = "No existe el tipo de password especificado";
        public const string NOIDENTITY = "No se ingresó ningun identificador de identidad";
        public const string IDENTITYISBLOCKED = "La identidad esta bloqueada";
        public const string HAVERELATIONSHIP = "La identidad esta relacionada con otra(s) identidad(es)";
        public const string POLICYNOTFOUND = "La política no se encontró";
        /// <summary>
        /// {0} is the maximum number of security answers, e.g. 3 gives "Solo se permiten añadir 3
        /// respuesta(s) de seguridad...".
        /// </summary>
        public const string OVERPASSINGMAXANSWERS = "Solo se permiten añadir {0} respuesta(s) de seguridad para una identidad, se sobrepasa ese número";
        public const string GROUPFAIL = "Error al consultar los grupos de una identidad";
        public const string EMPTYID = "El ID del registro no puede estar vacio";
        public const string ANSWERSEMPTY = "No se especificaron las respuestas de seguridad de la identidad.";
        public const string IDENTITYEMPTY = "No se especificó el identificador de la identidad";
        public const string ANSWERSNOTSPECIFIED = "No se especificaron las respuestas de las preguntas de seguridad a validar.";
        public const string REPEATEDCODE = "El código de la compañia ya existe  para el país especificado.";


        // APIS
        public const string NOSOURCE = "No está especificada la identidad source";
        public const string NOTARGETS = "No se especificaron las identidades target";


        public const string IDENTITY_TYPE_ERROR = "El tipo de identidad no se incluyo o no es válido";
        public const string INCORRECT_TYPE = "El tipo especificado no es válido para esta operación. Tipo:{0}";
        public const string IDENTITY_ID_ERROR = "El ID de la identidad no se encontro o es invalido";
        public const string ANSWER_NOT_EQUAL = "La respuesta para la pregunta {0} no coincide con la registrada. ";

        public const string ANSWERQUESTIONNOTFOUND = "La relación pregunta {0} respuesta {1} para la identidad especificada no se encontró.";
        public const string NOUSER = "La identidad {0} no es de tipo usuario.";
        public const string USER_COMPANIES_NOT_FOUND = "La identidad enviada no ha registrado ninguna compañia.";

        public const string IDENTITY_IS_SUPERUSER = "La identidad no se puede eliminar, es superusuario.";
        public const string VERIFIER_ID_NULL = "El identificador del verificador es nulo o vacio";
        public const string REQUIREDOWNER = "El campo OwnerID es requerido para la creación o edición del grupo";
        /// <summary>
        /// Names the configuration key IdentityProvider. The text must match the key actually read.
        /// </summary>
        public const string IDENTITYPROVIDERNOTFOUND = "No se encontró el proveedor de identidad en el archivo de configuración correspondiente. Key: IdentityProvider";
        public const string IDENTIY_SHOULD_NOT_BE_GROUP = "El identificador de la identidad no debe pertenecer a un grupo";
        public const string POLICYTYPE_NOT_VALID = "Tipo de expresión de la política incorrecto.";
        public const string VERIFIER_NOT_RELATED = "El verificador no esta relacionado a la identidad";
        /// <summary>
        /// Ends with " : " so the identity type is appended. UserInstanceErrorConstants holds the
        /// same text, so a wording change goes in both.
        /// </summary>
        public const string QUERY_TYPE_NOT_VALID = "La expresión Linq no corresponde al tipo de identidad especificado : ";
        public const string EXPRESSION_NOT_VALID = "El tipo de expresión es incorrecto, debe de ser una expresión Linq serializada";
        public const string IDENTITY_EMAIL_INVALID = "El correo no puede ser vacío o nulo";
        public const string IDENTITY_PHONE_INVALID = "El teléfono no puede ser vacío o nulo";
        public const string IDENTITY_PHONE_INVALID_FORMAT = "El teléfono proporcionado no tiene un formato correcto";

        public const string GET_IDENTITY_RELATIONSHIP_TYPE_INVALID = "El tipo de busqueda de relaciones es invalido.";

        public const string GET_IDENTITY_RELATIONSHIP_HIERARCHY_INVALID = "La jerarquia de busqueda de relaciones es invalido.";

        public const string GET_IDENTITY_RELATIONSHIPS_FAIL = "Fallo la busqueda de identidades relacionadas.";

        public const string QUESTION_NOT_EQUAL = "La pregunta {0} no coincide con las relaciondas a la identidad.";

        public const string BUSINESSNAME_EMPTY = "El businessName no debe ser vacio.";

        public const string GETVALIDATE_POLICY_STORAGE = "No se pudo obtener/evaluar la política {0}.";

        public const string POLICY_VALIDATOR_ERROR_TTILE = "Error de validación de politicas";
        public const string PARSE_ERROR_TTILE = "Error de Conversión";
        /// <summary>
        /// {0} is the raw value and {1} the target type name, e.g. "abc" and Int32 give "El valor
        /// abc no se pudo convertir al tipo de dato solicitado(Int32).".
        /// </summary>
        public const string PARSE_ERROR_MESSAGE = "El valor {0} no se pudo convertir al tipo de dato solicitado({1}).";

        /// <summary>
        /// Service identities must carry the ACS prefix in their name.
        /// </summary>
        public const string NOTSTANDAR_USERNAME_SERVICEIDENTITY = "El nombre de la identidad debe contener el prefijo ACS.";
        /// <summary>
        /// Unlike the other messages this one is in English and names the parameter type and
        /// property, so it reads as a developer message.
        /// </summary>
        public const string USERNAMENULLEMPTY = "GetIdentityByUserNameParams.Username null or empty";
    }
}
