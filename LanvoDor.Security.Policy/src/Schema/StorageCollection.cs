namespace LanvoDor.Security.Policy.Schema
{
    public class StorageCollection
    {
        /// <summary>
        /// Blob is the only storage type defined, matching PolicAzureBlobRepository.
        /// </summary>
        public enum StorageType { Blob }
    }
}
