using System;
using System.Collections.Generic;

namespace LanvoDor.Security.Permission.Schema.Constants
{
    /// <summary>
    /// Being const, these values are compiled into every caller, so changing one means rebuilding
    /// every assembly that uses it. Identity IDs are lowercase and service IDs uppercase, so
    /// compare them as parsed Guid values, not raw strings.
    /// </summary>
    public class ConstantsPermissions
    {
        //Este identificador es constante y no variará
        public const string identityGuid = "93a70fed-e3e0-4323-88a6-55522c528244";

        //Para conexiones entre servicios
        public const string identityGuidAD = "f81dd184-9e43-485c-a5ba-df5ee3d3abe3";

        //Para que los servicios tengan acceso a documentos y deberes sin importar la empresa
        public const string identityGuidADD = "f9123260-a6a8-40f2-8af6-d057ddb3804e";

        /// <summary>
        /// Identidad que tiene acceso a todo time-permissions.
        /// </summary>
        public const string identityGuidRegistrationL2 = "08496c6e-e083-3330-dc2e-e20f3da89cab";

        //Para conexiones del API en middleware
        public const string identityGuid_BriteVex = "07d0554c-9889-441f-9f5d-f11df8e0cff5";

        /// <summary>
        /// Se expone el servicio de Session
        /// </summary>
        public const string SERVICE_SESSION_ID = "7AA7A90E-CDA6-4C06-B00E-FF2D373DCC9C";
        /// <summary>
        /// Se expone el servicio de Token
        /// </summary>
        public const string SERVICE_TOKEN_ID = "586973DC-9924-48A7-A85D-B383853822B5";
        /// <summary>
        /// Se expone el servicio de Permisos
        /// </summary>
        public const string SERVICE_PERMISOS_ID = "E0296CFF-1F77-4C6E-93CF-DD2D6F6C617F";
        /// <summary>
        /// Servicio de identidades
        /// </summary>
        public const string SERVICE_IDENTITY_ID = "B048EFBF-E8E5-4D52-88EB-A1A1BB3EE402";
        /// <summary>
        /// Servicio de preregister service
        /// </summary>
        public const string SERVICE_PREREGISTRO_ID = "D360414C-D5F7-4165-A0ED-8A199FBFDA54";
        /// <summary>
        /// Servicio de Queue
        /// </summary>
        public const string SERVICE_QUEUE_ID = "7623F6FC-1B52-4A53-99B0-9DD4421FACC9";
        /// <summary>
        /// Servicio de Tracking
        /// </summary>
        public const string SERVICE_TRACKING_ID = "F365B694-062E-494B-AE2B-1761E7532C14";
        /// <summary>
        /// Servicio de Storage
        /// </summary>
        public const string SERVICE_STORAGE_ID = "F8CF8389-6B62-4A21-B21C-03380444EF8D";
        /// <summary>
        /// Servicio de Licensing
        /// </summary>
        public const string SERVICE_LICENSING_ID = "CF5DA23E-2969-4E68-B01E-A0FA3D2BE275";
        /// <summary>
        /// Servicio de UserPortalAPI
        /// </summary>
        public const string SERVICE_USERPORTAL_ID = "8934A7EE-83DD-4711-BFBA-1E1E208F4DA4";
    }

    /// <summary>
    /// These codes travel as plain integers in ResourceTypeID, so existing values must never be
    /// renumbered or reused.
    /// </summary>
    public class ConstantsResourceType
    {
        public const Int32 RESOURCE_TAG = 1;
        public const Int32 RESOURCE_REPOSITORY = 2;
        public const Int32 RESOURCE_INTERNAL = 3;
    }
}
