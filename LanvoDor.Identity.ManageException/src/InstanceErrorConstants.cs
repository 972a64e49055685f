namespace LanvoDor.Identity.ManageException
{
    /// <summary>
    /// Instance codes sit in the 1350xx range. From NOTFOUNDUSERERRORCODE on they grow to seven
    /// digits (1350010), a number distinct from 135010.
    /// </summary>
    public class InstanceErrorConstants
    {
        public const int REPEATEDINSTANCEERRORCODE = 135001;
        public const string REPEATEDINSTANCEMESSAGE = "El nombre de la instancia ya se encuentra registrado.";

        public const int NOTEXISINGCOMPANYERRORCODE = 135002;
        public const string NONEXISTINGCOMPANYMESSAGE = "La empresa no existe.";

        public const int INVALIDINSTANCENAMEERRORCODE = 135003;
        public const string INVALIDINSTANCENAMEMESSAGE = "El nombre de la instancia es inválido.";

        public const int GREATERTHANMAXLENGTHERRORCODE = 135004;
        /// <summary>
        /// The 100-character limit appears only in the text. It must match the length check that
        /// raises this error.
        /// </summary>
        public const string GEATERTHANMAXLENGTHMESSAGE = "El nombre de la instancia no debe de sobrepasar los 100 caracteres.";

        public const int NULLEMPTYINSTANCENAMEERRORCODE = 135005;
        public const string NULLEMPTYINSTANCENAMEMESSAGE = "El nombre de la instancia no debe ser nulo o vacío.";

        public const int EMPTYRESOURCEIDERRORCODE = 135006;
        public const string EMPTYRESOURCEID = "El identificador del recurso no debe de estar vacío.";

        public const int EMPTYCOMPANYERRORCODE = 135007;
        public const string EMPTYCOMPANYMESSAGE = "El identificador de la empresa no debe de estar vacío.";

        public const int NULLNSTANCEALIASERRORCODE = 135006;
        public const string NULLNSTANCEALIASMESSAGE = "El alias de la instancia no debe ser nulo.";

        public const int INVALIDINSTANCEALIASERRORCODE = 135007;
        public const string INVALIDINSTANCEALIASMESSAGE = "El alias de la instancia es inválido.";

        public const int ALIASGREATERTHANMAXLENGTHERRORCODE = 135009;
        public const string ALIASGEATERTHANMAXLENGTHMESSAGE = "El alias de la instancia no debe de sobrepasar los 100 caracteres.";

        public const int EMPTYIDERRORCODE = 135008;
        public const string EMPTYIDMESSAGE = "El identificador de la instancia no debe de estar vacío.";

        public const string EMPTYRESOURCEIDSMESSAGE = "Lista de recursos vacía o con elemento vacío";

        public const int NOTEXISTINGINSTANCEERRORCODE = 135009;
        public const string NOTEXISTINGINSTANCEMESSAGE = "La instancia no existe.";
        /// <summary>
        /// Ends with " : " so the caller appends the ids of the missing instances.
        /// </summary>
        public const string NOTEXISTINGINSTANCESMESSAGE = "Las siguientes instancias no existen : ";
        public const string GUIDLISTNULLEMPTY = "La lista de identificadores de intancias no puede contener información nula ni vacía";

        public const int NOTFOUNDUSERERRORCODE = 1350010;
        public const string NOTFOUNDUSERMESSAGE = "El usuario no existe";

        public const int USERIDNOTSPECIFIEDERRORCODE = 1350011;
        public const string USERIDNOTSPECIFIEDMESSAGE = "El identificador del usuario no debe de estar vacío";

        public const int RELATEDUSERINSTANCEERRORCODE = 1350012;
        public const string RELATEDUSERINSTANCEERRORMESSAGE = "La relación de instancia usuario ya se encuentra creada";

        public const int NOTFOUNDUSERINSTANCEERRORCODE = 1350013;
        public const string NOTFOUNDUSERINSTANCEMESSAGE = "No existe la relación de la instancia con el usuario";
        public const string NOTFOUNDUSERINSTANCEMESSAGELIST = "No existe alguna relación de la instancia con el usuario";
        /// <summary>
        /// Ends with ":" so the missing user-instance pairs are appended after it.
        /// </summary>
        public const string NOTFOUNDUSERINSTANCEMESSAGE2 = "No existen las siguientes relaciones instancia usuario:";

        public const int USERINSTANCECREATEDERRORCODE = 1350014;
        public const string USERINSTANCECREATEDMESSAGE = "La relación de la instancia con el usuario ya se encuentra creada.";
        public const int STATUSNOTFOUNDERRORCODE = 1350015;
        public const string USERINSTANCESTATUSNOTFOUND = "El estatus especificado para alguna de las user instances a actualizar no existe";
        /// <summary>
        /// This is a constraint name, not a message. It must equal the name in the database schema
        /// for any comparison against SQL error text to match.
        /// </summary>
        public const string SQLERRORHINTCOMPANYNONEXISTENT = "FK_Instance_Identity_CompanyID";
        public const string NOTFOUNDINSTANCES = "Los registros proporcionados no existen.";
        public const string SQLERRORHINTUSERNONEXISTENT = "FK_UserInstance_Identity_UserID";
        public const string SQLERRORHINTINSTANCENONEXISTENT = "FK_UserInstance_Instance_InstanceID";
        /// <summary>
        /// Unique index over UserID, InstanceID and DeleteDate. A hit on it means the user-instance
        /// link already exists.
        /// </summary>
        public const string SQLERRORHINTUSERTINSTANCEALREADYCREATED = "IX_UserInstance_UserID_InstanceID_DeleteDate";
    }
}
