/*
 * Holds the Spanish error messages returned as service results, as public const strings, plus two
 * integer codes, all in the MESSAGES region. The class has no state and no methods, so callers
 * read the fields directly by name. Four of the strings carry composite-format placeholders ({0},
 * {1}) and must go through string.Format before they are shown. Because the fields are const,
 * their values are copied into each compiled caller, so a changed text or code takes effect only
 * after those callers are rebuilt.
 */
namespace LanvoDor.Layer2.Users.Schema.Constants
{
    /// <summary>
    /// Clase para la captura de resultados del web service. Contiene propiedades de constantes
    /// </summary>
    public class ErrorConstants
    {
        #region MESSAGES

        /// <summary>
        /// Takes two format arguments, the instances first and the invitation second:
        /// string.Format(INSTANCESNOTRELATEDTOINVITATION, "3,7", "abc") gives "Las instancias 3,7
        /// no se encuentran relacionadas a la invitación abc". INSTANCESNOTRELATEDTOINVITATION2, at
        /// the end of the region, has identical text.
        /// </summary>
        public const string INSTANCESNOTRELATEDTOINVITATION = "Las instancias {0} no se encuentran relacionadas a la invitación {1}";

        /// <summary>
        /// This and MAILALNOTREGISTERED are opposite outcomes of the same email lookup: the first
        /// is for when a user already has the address, the second for when none does.
        /// </summary>
        public const string MAILALREADYREGISTERED = "Ya existe un usuario registrado con el correo especificado.";

        public const string MAILALNOTREGISTERED = "No existe un usuario registrado con el correo especificado.";

        /// <summary>
        /// These field-level messages name no field, so whoever returns one must say which field it
        /// refers to.
        /// </summary>
        public const string REQUIEREDFIELDERROR = "Es un campo requerido.";

        public const string INVALIDFIELDERROR = "El campo es invalido.";

        public const string REPEADEDLIST = "Contiene identificadores repetidos.";

        public const string INVALIDSTATUS = "Contiene algún estatus inválido.";

        /// <summary>
        /// Only the wording is defined here; this class does not check the one-letter and
        /// 100-character limits the text states.
        /// </summary>
        public const string INVALIDFORMATERROR = "Debe contener mínimo una letra y no ser mayor a 100 caracteres.";

        public const string INVALIDMAILERROR = "El correo electrónico especificado no tiene una estructura válida.";

        public const string USERREGISTRATIONNOTFOUND = "Registro de usuario no encontrado.";

        /// <summary>
        /// Takes one format argument, the URL: string.Format(URI_NOT_FOUND, "x") gives "No se
        /// encontró URL requerida x". URI_INVALID below takes one argument the same way.
        /// </summary>
        public const string URI_NOT_FOUND = "No se encontró URL requerida {0}";

        public const string URI_INVALID = "La URL {0} no es válida";

        public const string INSTANCE_BASE_EXCEPTION_MESSAGE = "Error general en la creación de instancias";

        public const string NOVALIDTY = "La licencia no tiene vigencia.";

        public const string GET_LICENSE_MESSAGE = "La licencia no existe.";

        public const string NOTIFICATIONINTANCEDATAERROR = "La notificación de Intancia es nula ó invalida.";

        /// <summary>
        /// Messages ending in NOTFOUND here are for a record that is missing. Those ending in
        /// DATAERROR are for input that is null or invalid.
        /// </summary>
        public const string PASSWORDRECOVERYNOTFOUND = "La solicitud de recuperación no se ha encontrado.";

        public const string PASSWORDRECOVERYDATAERROR = "La solicitud de recuperación es nula ó invalida.";

        public const string ROLEDOESNOTEXISTS = "El Rol es incorrecto o no existe.";

        public const string RESOURCEDOESNOTEXISTS = "El Recurso es incorrecto o no existe.";

        public const string INSTANCEDOESNOTEXISTS = "La instancia es incorrecta o no existe.";

        public const string SOURCEUSERNOTFOUND = "No se ha podido validar al usuario propietario de la licencia o este no existe.";

        public const string ROLEEMPTY = "Contiene algún ID de rol vacío";

        public const string MAILCHANGEREQUESTNOTFOUND = "La solictud de cambio de correo no existe.";

        public const string NOPERMISSIONS_MESSAGE = "No tiene permiso para ejecutar la acción";

        /// <summary>
        /// Pairs by name with NOPERMISSIONS_MESSAGE above. As an int const, it is fixed at compile
        /// time like the messages.
        /// </summary>
        public const int NOPERMISSIONS_CODE = 550;

        /// <summary>
        /// Pairs by name with LICENSE_MAXUSERS_MESSAGE, the next constant.
        /// </summary>
        public const int LICENSE_MAXUSERS_CODE = 23105;

        public const string LICENSE_MAXUSERS_MESSAGE = "No se puede aceptar la invitación a colaborar debido a que no hay usuarios disponibles en la licencia desde la que fuiste invitado.";

        public const string EMAILDIFFERENTFROMTOKEN = "El correo especificado no corresponde a tu usuario";

        public const string USERNOTFOUND = "El usuario no existe.";

        public const string ACTUALANDNEWPASSEQUAL = "La nueva contraseña es igual a la contraseña actual.";

        public const string ACTUALPASSWORDINCORRECT = "La contraseña actual no es correcta";

        public const string USERINVITATIONNOTFOUND = "La invitacion de usuario no se ha encontrado.";

        public const string USERINVITATIONDATAERROR = "La invitación es nula ó invalida.";

        public const string USERINVITATIONNOTINSTANCES = "No hay instancias asignadas a la invitación.";

        public const string USERINVITATIONNOTINSTANCESVALID = "No se encontraron las instancias a asociar o ya se encuentran asignadas a este usuario.";

        public const string USERINVITATIONINSTANCESDATAERROR = "La colección de instancias es nula ó invalida.";

        public const string USERINVITATIONALREADYCONFIRMED = "La invitación ya ha sido confirmada anteriormente.";

        public const string USERINVITATIONCODEDATAERROR = "El código de invitación es nulo, invalido ó no existe.";

        /// <summary>
        /// This text and USERINVITATIONNOTFOUND differ only in wording, so callers choose one by
        /// name.
        /// </summary>
        public const string USERINVITATION_NOTFOUND = "Invitación no encontrada.";

        public const string USERINVITATION_ACTIVE = "La invitación aun se encuentra activa.";

        public const string USERINVITATION_INSTANCESNOTFOUND = "Uno o mas instancias no pertenecen a la licencia";

        public const string USERINVITATION_INSTANCESNOTRELATED = "Uno o más instancias no se encuentran ya relacionadas a la invitación.";

        public const string USERINSTANCENOTFOUND = "No se ha encontrado información de la instancia provista que esté asociada al usuario origen.";

        public const string USERINVITATION_PREVIUSLYCONFIRMED = "Una o más instancias de la suscripción a la cual a sido invitado ya ha sido aceptada, lo cual impide que pueda continuar el proceso.";

        public const string USERINVITATION_AUTOINVITATION = "No te puedes invitar a ti mismo a participar en una licencia.";

        public const string USERINVITATION_PREVIUSINVITATIONRESOURCE = "Ya hay una invitación para todas las empresas de esta misma aplicación.";

        public const string USERINVITATION_GESTORINDETAILS = "El rol gestor solo se puede aplicar a todas las instancias, no ha instancias en específico.";

        public const string USERINVITATION_OWNERINVITED = "El usuario enviado es el dueño de la licencia, por lo cual no se puede invitar a colaborar.";

        /// <summary>
        /// The wording of this message and of the two after it matches the eStatus values Expirado
        /// (3), Rechazado (5) and Invalido (6).
        /// </summary>
        public const string USERINVITATION_EXPIRED = "La invitación ha expirado.";

        public const string USERINVITATION_REJECTED = "La invitación ha sido rechazada.";

        public const string USERINVITATION_INVALID = "La invitación ha sida marcada como invalida.";

        /// <summary>
        /// Unlike USERINVITATIONCODEDATAERROR, which covers a null, invalid or missing code, this
        /// message is for a code that already exists.
        /// </summary>
        public const string DUPLICATEDINVITATION = "El código de invitación ya existe.";

        /// <summary>
        /// The instances not related to invitation2
        /// </summary>
        public const string INSTANCESNOTRELATEDTOINVITATION2 = "Las instancias {0} no se encuentran relacionadas a la invitación {1}";

        #endregion MESSAGES
    }
}
