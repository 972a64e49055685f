namespace LanvoDor.Storage.Schema.Subscriptions
{
    /// <summary>
    /// Default size cap in GB, written as a double literal.
    /// </summary>
    public class SuscriptionDefaultConstant
    {
        public const double MAX_NUM_GB = 100.1d;
    }

    public class ConstantsProvider
    {
        /// <summary>
        /// Object names passed as strings. A property rename does not update them.
        /// </summary>
        public const string PROVIDER_TYPE_OBJECT_NAME = "Provider.ProviderType";
        public const string RESOURCE_TYPE_OBJECT_NAME = "ResourceType";
        public const string STATUS_TYPE_OBJECT_NAME = "Status";

        public const int PROVIDER_TYPE_SQL_DATABASE_ID = 1; //Id del proovedor de tipo SQL
        public const int PROVIDER_TYPE_FILE_ID = 2; //Id del proovedor de tipo Archivos 

        public const int PROVIDER_SQL_AZURE = 1; //Id del proovedor Azure para SQL Database 
        public const int PROVIDER_BLOB_AZURE = 2; //Id del proovedor Azure para almacenamiento de archivos

        public const int SUBSCRIPTION_NO_GROUP = 0; //Constante que indica a la suscripción que no pertenece a un grupo

        /// <summary>
        /// Distinct from PROVIDER_BLOB_AZURE (2), even though both relate to blob providers.
        /// </summary>
        public const int DEFAULT_PROVIDER_BLOB = 1;
    }

    /// <summary>
    /// Must match ResourceType.ID values.
    /// </summary>
    public class InternalResourceType
    {
        public const int CONTEXT = 1;
        public const int STORED_PROCEDURE = 2;
        public const int DOCUMENTS = 3;
    }
}
