using LanvoDor.Security.Policy.ManageException;
using System;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;

namespace LanvoDor.Security.Policy.Repository
{
    public class PolicAzureBlobRepository : IPolicyRepository
    {
        private string _connectionString;

        public PolicAzureBlobRepository(string connectionString)
        {
            _connectionString = connectionString;
        }

        /// <summary>
        /// The container is the component and the blob is fileName. Every failure, including the
        /// argument checks below, is rethrown as a PolicyException with INVALID_FILE and the
        /// original as inner exception.
        /// </summary>
        public string Get(string fileName, string component)
        {
            try
            {
                if (string.IsNullOrEmpty(_connectionString))
                {
                    throw new ArgumentNullException("PolicyConnectionString at appsettings not specified");
                }

                if (string.IsNullOrEmpty(fileName))
                {
                    throw new ArgumentNullException(nameof(fileName));
                }

                if (string.IsNullOrEmpty(component))
                {
                    throw new ArgumentNullException(nameof(component));
                }

                // Parse throws on a malformed string. The account and client are rebuilt on every
                // call; nothing is kept between calls.
                CloudStorageAccount cloudStorageAccount = CloudStorageAccount.Parse(_connectionString);
                CloudBlobClient cloudBlobClient = cloudStorageAccount.CreateCloudBlobClient();

                CloudBlobContainer cloudBlobContainer = cloudBlobClient.GetContainerReference(component);
                CloudBlockBlob cloudBlockBlob = cloudBlobContainer.GetBlockBlobReference(fileName);
                Task<string> resultTask = cloudBlockBlob.DownloadTextAsync();
                // Blocks the calling thread until the download completes. A failed download
                // surfaces as AggregateException and is wrapped by the catch.
                resultTask.Wait();
                return resultTask.Result;
            }
            catch(Exception ex)
            {
                throw new PolicyException(typeof(PolicAzureBlobRepository).Name, ExceptionConstants.INVALID_FILE, ex);
            }
           
        }
    }
}
