using Amazon;
using Amazon.S3;
using Amazon.S3.Transfer;
using Newtonsoft.Json;
using QuabeTix.Backup.Core.Models;
using QuabeTix.Backup.Core.Utils;
using QuabeTix.Backup.Schema;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace QuabeTix.Backup.Core
{
    /// <summary>
    /// Upload of the user's own files: a file goes to licenseId/path, a folder's files under
    /// licenseId/path/, and each uploaded file is registered with its size in MB so the cloud
    /// listing shows it.
    /// </summary>
    public partial class AWSManager : IAWSManager
    {
        /// <summary>
        /// Salt of the AWS:* endpoint settings, as the other endpoints decrypt them.
        /// </summary>
        private const string __key = "";

        /// <summary>
        /// MB already stored at the cloud path (the file, or every file under the folder), which
        /// the new upload replaces and so does not take again.
        /// </summary>
        private async Task<float> ObtainDataToReplaceSpace(string pathfile, string path)
        {
            OtherFilesListResponse stored = await GetOtherFilesList(path, OtherFilesTypeResponse.data);
            bool isFile = File.Exists(pathfile);
            return stored.Items
                .Where(x => isFile ? x.filePath == path : x.filePath.StartsWith(path + "/"))
                .Sum(x => x.size);
        }

        private async Task<(bool, string, string)> UploadOtherFileSingleFileAsync(string objectapigateway, string pathfile, string path)
        {
            Credentials content = JsonConvert.DeserializeObject<Credentials>(objectapigateway);
            string endpoint = await PutOtherFileAsync(content, pathfile, path);
            await InsertRegister(path, SizeInMB(pathfile).ToString());
            return (true, string.Empty, endpoint);
        }

        private async Task<(bool, string, string)> UploadOtherFileMultipleFileAsync(string objectapigateway, string pathfile, string path, string multipleFilesFolderPath)
        {
            Credentials content = JsonConvert.DeserializeObject<Credentials>(objectapigateway);
            string endpoint = await PutOtherFolderAsync(content, pathfile, multipleFilesFolderPath);
            return (true, string.Empty, endpoint);
        }

        /// <summary>
        /// Scheduled upload of one file; refused when the account has no space left for it.
        /// </summary>
        private async Task UploadOtherFileAsyncAllsecundary(MyFilesScheduler uploadfile, string objectapigateway, Credentials content, string path, bool havespace, int pathLength)
        {
            if (!havespace)
            {
                throw new Exception("No tiene espacio disponible para realizar el respaldo.");
            }
            await PutOtherFileAsync(content, uploadfile.PathFile, path);
            await InsertRegister(path, SizeInMB(uploadfile.PathFile).ToString());
            try
            {
                await ReportToNube(objectapigateway);
            }
            catch { }
        }

        /// <summary>
        /// Scheduled upload of a folder of totalfile MB; refused when it does not fit beside the
        /// totalconsumed MB already stored.
        /// </summary>
        private async Task UpdateAllDirectories(string pathfile, string path, float totalfile, string objectapigateway, Credentials content, float totalconsumed)
        {
            float storagelimit = (float)System.Xml.XmlConvert.ToDouble(content.storageLimit);
            if (storagelimit < totalconsumed + totalfile)
            {
                throw new Exception("No tiene espacio disponible para realizar el respaldo.");
            }
            await PutOtherFolderAsync(content, pathfile, path);
            try
            {
                await ReportToNube(objectapigateway);
            }
            catch { }
        }

        private async Task<string> PutOtherFileAsync(Credentials content, string pathfile, string path)
        {
            s3Client = new AmazonS3Client(content.AccessKeyId, content.SecretAccessKey, content.SessionToken, RegionEndpoint.USEast1);
            string endpoint = s3Client.Config.DetermineServiceURL();
            await new TransferUtility(s3Client).UploadAsync(pathfile, content.bucketName, content.licenseId + "/" + path);
            return endpoint;
        }

        private async Task<string> PutOtherFolderAsync(Credentials content, string pathfile, string path)
        {
            string endpoint = string.Empty;
            foreach (string file in Directory.GetFiles(pathfile, "*", SearchOption.AllDirectories))
            {
                string filePath = path + "/" + Path.GetRelativePath(pathfile, file).Replace('\\', '/');
                endpoint = await PutOtherFileAsync(content, file, filePath);
                if (!await InsertMultipleRegisters(filePath, SizeInMB(file).ToString()))
                {
                    throw new Exception("Error guardar registros en BD " + filePath);
                }
            }
            if (!await InsertMultipleRegisters(true))
            {
                throw new Exception("Error guardar registros en BD " + path);
            }
            return endpoint;
        }

        private static float SizeInMB(string file)
        {
            return (float)Math.Round(new FileInfo(file).Length / 1048576F, 2, MidpointRounding.AwayFromZero);
        }
    }
}
