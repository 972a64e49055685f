namespace LanvoDor.Storage.Schema.Constants
{
    /// <summary>
    /// Constantes de los tipos de repositorios.
    /// </summary>
    public class ConstantsRepositoryType
    {
        /// <summary>
        /// Repositorio para guardar información frecuente 
        /// para usar en los sistemas End User (texto binario, texto plano, imágenes)
        /// </summary>
        public const int REPOSITORY_DOCUMENTS = 1;

        /// <summary>
        /// Repositorio para guardar BackUps del servidor
        /// </summary>
        public const int REPOSITORY_BACKUP = 2;
        
        /// <summary>
        /// Repositorio para guardar registros transaccionales de sistemas End User
        /// </summary>
        public const int REPOSITORY_DB_APP = 3;

        /// <summary>
        /// Repositorio para guardar los Json de cada Business Entity con su respectivo UI Model
        /// </summary>
        public const int REPOSITORY_SCHEMA = 4;

        /// <summary>
        /// Repositorio para guardar ensamblados DLL,exe
        /// </summary>
        public const int REPOSITORY_ASSEMBLY = 5;

        /// <summary>
        /// A string constant sharing a class with the integer repository type identifiers; it is a
        /// resource name, not a repository type.
        /// </summary>
        public const string DEFAULT_RESOURCE_BLOB_NAME = "AllDocuments";

    }
}
