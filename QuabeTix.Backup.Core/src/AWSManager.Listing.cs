/*
 * Lists a license's backup objects in an S3 bucket, sorts them into per-product groups, and
 * reports total storage use. ListObjectsAsync builds an S3 client from a JSON credential payload
 * and pages through the objects under the license prefix. It splits each page into a few chunks
 * and runs GetMetadaFiles on them in parallel. Those workers classify each object by product, from
 * either a timestamped path segment or the object's S3 metadata, and add a CloudBackup to the
 * matching shared per-product company field, which ListObjectsAsync then drains into date-sorted
 * lists. GetTotal sums object sizes for the same prefix, and consumingEndpoint posts the signed-in
 * identity to a URL and returns the reply's message.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Amazon;
using Amazon.S3;
using Amazon.S3.Model;
using QuabeTix.Backup.Core.Utils;
using QuabeTix.Backup.Schema;
using Newtonsoft.Json;

namespace QuabeTix.Backup.Core
{
    public partial class AWSManager : IAWSManager
    {
        /// <summary>
        /// Classifies one chunk of listed objects and adds a CloudBackup for each to the shared
        /// per-product company fields. Several calls run at once on separate chunks, all using the
        /// s3Client field that ListObjectsAsync sets before starting them. If one object fails, the
        /// error is logged, that object is skipped, and the rest of the chunk is still processed.
        /// </summary>
        private async Task<List<CloudBackupCompany>> GetMetadaFiles(List<S3Object> iteraciones, string bucketName, List<CloudBackupCompany> lstCloudBackupCompany, bool IsDash)
        {
            var res=new List<CloudBackupCompany>();
            string endpoint = s3Client.Config.DetermineServiceURL();
            // Counts objects that got through the switch without throwing, including ones whose
            // product name matched no case; it feeds the "n/total obtained" tracking line.
            int noIteracionesObtenidas = 0;
          
            await _trackingUtil.WriteAsync(new Tracking(TrackingType.Process, $"{iteraciones.Count()} S3 Objects to obtain Metadata", nameof(ListObjectsAsync)));
            try
            {
                foreach (var obj in iteraciones)
                {
                    try
                    {
                        GetObjectMetadataResponse getMetadataResponse = new GetObjectMetadataResponse();
                        string ProductName = string.Empty;
                        string dateSystem = string.Empty;
                        // Matches each run of characters between slashes, so each match is one
                        // path segment of the key; RightToLeft yields the last segment first.
                        string fileNamependrive = "[^/]+";
                        string fileNameregexpath = "mf0[0-9]{8}T[0-9]{6}";

                        var matches = Regex.Matches(obj.Key, fileNamependrive, RegexOptions.RightToLeft);
                        // Keys with more than three segments are all classed as "theotherfile"
                        // here, and no metadata request is made for them. A key such as a/b/c has
                        // three segments and falls through to the metadata lookup below.
                        if (matches.Count>3)
                        {
                            // Segments are checked from the last one back, and the first segment
                            // containing the mf0 timestamp pattern supplies the date.
                            foreach (Match nmat in matches)
                            {
                                Match regexmatch = Regex.Match(nmat.Value, fileNameregexpath);
                                if (regexmatch.Value!="")
                                {
                                    ProductName = "theotherfile";
                                    // Reorders the timestamp into dd/MM/yyyy HH:mm:ss text for the
                                    // es-MX parse below: in mf0YYYYMMDDThhmmss, Substring(3,4) is
                                    // YYYY, (7,2) is MM, (9,2) is DD, and (12,2), (14,2) and
                                    // (16,2) are hh, mm and ss.
                                    dateSystem = regexmatch.Value.Substring(9, 2) +"/"+ regexmatch.Value.Substring(7, 2)+"/"+ regexmatch.Value.Substring(3, 4)+" "+ regexmatch.Value.Substring(12, 2) + ":" + regexmatch.Value.Substring(14, 2) + ":" + regexmatch.Value.Substring(16, 2);
                                    
                                    break;
                                }
                            }
                            // A deep key with no timestamp segment is still classed as
                            // "theotherfile". Its date comes from LastModified, written in the
                            // same dd/MM/yyyy text so the shared parse below handles both cases.
                            if (string.IsNullOrEmpty(ProductName))
                            {
                                ProductName = "theotherfile" ;
                                dateSystem = obj.LastModified.ToString("dd/MM/yyyy HH:mm:ss");
                            }

                        }
                            

                        // Keys with three or fewer segments need a metadata request, whose
                        // Metadata collection supplies the product name and date text. If reading
                        // either entry fails, the per-object catch logs the error and skips the
                        // object.
                        if (string.IsNullOrEmpty(ProductName))
                        {
                            getMetadataResponse = await s3Client.GetObjectMetadataAsync(new GetObjectMetadataRequest
                            {
                                BucketName = bucketName,
                                Key = obj.Key
                            });
                            ProductName = getMetadataResponse.Metadata["x-amz-meta-productname"];
                            dateSystem = getMetadataResponse.Metadata["x-amz-meta-datesystem"];
                        }
                            


                        decimal size = obj.Size;
                        var minsize = new decimal(0.01);
                        // es-MX reads the day before the month, which matches the dd/MM/yyyy text
                        // built above. Text that does not parse throws, and the object is skipped.
                        // The parse runs for every product, even those that then take their Date
                        // from LastModified.
                        CultureInfo provider = new CultureInfo("es-MX", true);
                        var CreatedDate = DateTime.Parse(dateSystem, provider);
                        var removeFolderName = obj.Key.Split("/").LastOrDefault();
                        var cloudbackup = new CloudBackup();
                        cloudbackup.Name = removeFolderName;
                        // Sizes are bytes divided by 1048576 and rounded to two decimals, so
                        // 5,242,880 bytes gives 5.00. Contabilidad, Comercial and Nominas use the
                        // parsed date; Factura, AdminPAQ and generales use LastModified. Details
                        // come from the metadata response, which is only filled when the product
                        // name itself came from metadata. A name matching no case reaches default
                        // and adds nothing.
                        switch (ProductName)
                        {
                            case "Contabilidad":
                                cloudbackup.StorageSize = Math.Round(size / 1048576, 2);
                                cloudbackup.Date = CreatedDate;
                                cloudbackup.Details = getMetadataResponse.Metadata["x-amz-meta-details"];
                                cloudBackupCompanyContabilidad.CloudBackupsAsync.Add(cloudbackup);
                                break;
                            case "Comercial":
                                cloudbackup.StorageSize = Math.Round(size / 1048576, 2);
                                cloudbackup.Date = CreatedDate;
                                cloudbackup.Details = getMetadataResponse.Metadata["x-amz-meta-details"];
                                cloudBackupCompanyComercial.CloudBackupsAsync.Add(cloudbackup);
                                break;
                            case "Nominas":
                                cloudbackup.StorageSize = Math.Round(size / 1048576, 2);
                                cloudbackup.Date = CreatedDate;
                                cloudbackup.Details = getMetadataResponse.Metadata["x-amz-meta-details"];
                                cloudBackupCompanyNominas.CloudBackupsAsync.Add(cloudbackup);
                                break;
                            case "Factura":
                                cloudbackup.StorageSize = Math.Round(size / 1048576, 2);
                                cloudbackup.Date = obj.LastModified;
                                cloudbackup.Details = getMetadataResponse.Metadata["x-amz-meta-details"];
                                cloudBackupCompanyFactura.CloudBackupsAsync.Add(cloudbackup);
                                break;
                            case "AdminPAQ":
                                cloudbackup.StorageSize = Math.Round(size / 1048576, 2);
                                cloudbackup.Date = obj.LastModified;
                                cloudbackup.Details = getMetadataResponse.Metadata["x-amz-meta-details"];
                                cloudBackupCompanyAdminPAQ.CloudBackupsAsync.Add(cloudbackup);
                                break;
                            case "generales":
                                cloudbackup.StorageSize = Math.Round(size / 1048576, 2);
                                cloudbackup.Date = obj.LastModified;
                                cloudbackup.Details = getMetadataResponse.Metadata["x-amz-meta-details"];
                                cloudBackupCompanygenerales.CloudBackupsAsync.Add(cloudbackup);
                                break;
                            case "theotherfile":
                                // Other files get a floor of 0.01 so small files never show as
                                // zero: 3,000 bytes is about 0.0029, which rounds to 0.00 and is
                                // raised to 0.01.
                                cloudbackup.StorageSize = Math.Round(size / 1048576, 2) < minsize ? minsize : Math.Round(size / 1048576, 2);
                                cloudbackup.Date = obj.LastModified;
                                cloudbackup.Details = "";
                                cloudBackupCompanyotherfiles.CloudBackupsAsync.Add(cloudbackup);
                                break;
                            default:
                                break;
                        }
                        noIteracionesObtenidas++;
                    }
                    catch (Exception objectException)
                    {
                        // Logs the failing key and the full exception, then continues with the
                        // next object instead of abandoning the chunk.
                        await _trackingUtil.WriteAsync(new Tracking(TrackingType.Process, "S3 Objects Metadata obtained error: " + obj.Key, nameof(ListObjectsAsync)));
                        await _trackingUtil.WriteAsync(new Tracking(TrackingType.Exception, objectException.Message, objectException.ToString()));
                        _trackingUtil.TrackException(objectException);

                    }

                }
                await _trackingUtil.WriteAsync(new Tracking(TrackingType.Process, $"{noIteracionesObtenidas}/{iteraciones.Count()} S3 Objects Metadata obtained", nameof(ListObjectsAsync)));
                // Returns the caller's list unchanged; ListObjectsAsync does not read the task
                // results and takes its data from the shared fields instead.
                return lstCloudBackupCompany;

            }
            catch (Exception ex)
            {
                // Reached only by errors outside the per-object handler, such as a failing
                // tracking write; the logged count shows how far the chunk got before it stopped.
                await _trackingUtil.WriteAsync(new Tracking(TrackingType.Process, $"{noIteracionesObtenidas}/{iteraciones.Count()} S3 Objects Metadata obtained", nameof(ListObjectsAsync)));
                await _trackingUtil.WriteAsync(new Tracking(TrackingType.Exception, ex.Message, ex.ToString()));
                _trackingUtil.TrackException(ex);
                return lstCloudBackupCompany;
            }

        }

        /// <summary>
        /// Builds the per-product backup lists for one license and returns the shared
        /// lstCloudBackupCompanyglobal field, so the same list is cleared and refilled on the next
        /// call. IsDash decides whether the other-files group is kept and returned.
        /// </summary>
        private async Task<List<CloudBackupCompany>> ListObjectsAsync(string objectapigateway, bool IsDash = false, string ResourceOrigin = "App")
        {
            // Only the sorted CloudBackups lists are cleared here. The CloudBackupsAsync
            // collections that the workers fill are emptied by the draining steps near the end of
            // this method.
            lstCloudBackupCompanyglobal.Clear();
            cloudBackupCompanyContabilidad.CloudBackups.Clear();
            cloudBackupCompanyComercial.CloudBackups.Clear();
            cloudBackupCompanyNominas.CloudBackups.Clear();
            cloudBackupCompanyFactura.CloudBackups.Clear();
            cloudBackupCompanyAdminPAQ.CloudBackups.Clear();
            cloudBackupCompanyotherfiles.CloudBackups.Clear();
            cloudBackupCompanygenerales.CloudBackups.Clear();
            List<CloudBackupCompany> lstCloudBackupCompany = new List<CloudBackupCompany>();
            bool success = false;
            var startTime = DateTime.UtcNow;
            var timer = Stopwatch.StartNew();
            string endpoint = string.Empty;

            try
            {
                // The credential JSON carries the bucket name, the license id, and a temporary
                // access key, secret and session token for the client below.
                Credentials content = JsonConvert.DeserializeObject<Credentials>(objectapigateway.ToString());
                var bucketName = content.bucketName;

                // Replaces the shared s3Client field that the GetMetadaFiles workers read, so it
                // must be set before they start; the region is fixed to USEast1.
                s3Client = new AmazonS3Client(content.AccessKeyId, content.SecretAccessKey, content.SessionToken, RegionEndpoint.USEast1);

                endpoint = s3Client.Config.DetermineServiceURL();

                await _trackingUtil.WriteAsync(new Tracking(TrackingType.Process, "S3 Objects to obtain", nameof(ListObjectsAsync)));
               

                // Restricts the listing to keys under the license id folder, at most 1000 keys per
                // page.
                ListObjectsRequest listRequest = new ListObjectsRequest
                {
                    BucketName = bucketName,
                    Prefix = $"{content.licenseId}/",
                    MaxKeys = 1000
                };

                ListObjectsResponse listResponse = await s3Client.ListObjectsAsync(listRequest);
                await _trackingUtil.WriteAsync(new Tracking(TrackingType.Process, $"{listResponse.S3Objects.Count()} S3 Objects found", nameof(ListObjectsAsync)));
                DateTime limittime = DateTime.Now;
                limittime.AddMinutes(55);
                string pathbackups= Path.Combine(AssemblyHelper.GetSpecifiedDirectory(), $"Backups{ResourceOrigin}");
                Console.WriteLine("Listelements "+ listResponse.S3Objects.Count().ToString());
                await _trackingUtil.WriteAsync(new Tracking(TrackingType.Process, "Start obtaining metadata", nameof(ListObjectsAsync)));
                do
                {
                    // Get a list of objects
                    listResponse = await s3Client.ListObjectsAsync(listRequest);
                    // Splits each page into about three chunks. For 10 objects cantidad is 3, and
                    // indices 0-2, 3-5, 6-8 and 9 form four groups. For 1000 objects it is 333,
                    // giving groups of 333, 333, 333 and 1. With three or fewer objects, each
                    // object is its own group, and an empty page gives no groups and no tasks.
                    int cantidad = 1;
                    if (listResponse.S3Objects.Count() > 3)
                    {
                         cantidad = listResponse.S3Objects.Count() / 3;
                    }
                    
                    // Pairs each object with its index and groups by index / cantidad, so each
                    // group keeps the page order.
                    var listaiteracion = listResponse.S3Objects.Select((x, i) => new { Index = i, Value = x }).GroupBy(x => x.Index / cantidad).Select(x => x.Select(v => v.Value).ToList()).ToList();

                    var tasks = new Task[listaiteracion.Count()];
                    int it = 0;
                    await _trackingUtil.WriteAsync(new Tracking(TrackingType.Process, $"Process divided in {listaiteracion.Count()} Iteractions of {cantidad} elements", nameof(ListObjectsAsync)));
                    foreach (var element in listaiteracion)
                    {
                        Console.WriteLine(it);
                        // Each group runs on the thread pool, and all groups add to the same
                        // shared company collections at once. The foreach variable is fresh on
                        // each pass, so each task captures its own group.
                        tasks[it]=Task.Run(async () => await GetMetadaFiles(element, bucketName, lstCloudBackupCompany, IsDash));
                        it++;

                    }
                    try
                    {
                        // Waits for every chunk of this page before the marker moves on, so pages
                        // are processed one after another.
                        await Task.WhenAll(tasks);
                    }
                    catch (AggregateException ae)
                    {
                        Console.WriteLine("One or more exceptions occurred: ");
                        foreach (var ex in ae.Flatten().InnerExceptions)
                        {
                            Console.WriteLine("{0}", ex.Message);
                            _trackingUtil.TrackException(ex);
                        }
                            
                    }
                    // Writes the id and status of each task that did not fault to the console.
                    foreach (var t in tasks)
                    {
                        if (t.Status!= TaskStatus.Faulted)
                        {
                            Console.WriteLine(t);
                            Console.WriteLine("   Task #{0}: {1}", t.Id, t.Status);
                        }

                    }

                    // Set the marker property
                    listRequest.Marker = listResponse.NextMarker;
                }
                while (listResponse.IsTruncated);
                await _trackingUtil.WriteAsync(new Tracking(TrackingType.Process, "End obtaining metadata", nameof(ListObjectsAsync)));

                // Scratch list reused for each product: items are drained into it, sorted newest
                // first by Date, copied into that product's CloudBackups, and then the list is
                // cleared for the next product.
                List<CloudBackup> CloudBackupsorted = new List<CloudBackup>();

                // A consuming enumeration keeps waiting for new items until adding is marked
                // complete. The Count > 0 guard skips empty collections, and the break stops the
                // loop once the last item is taken instead of waiting for more.
                if (cloudBackupCompanyContabilidad.CloudBackupsAsync.Count>0)
                {
                    foreach (var item in cloudBackupCompanyContabilidad.CloudBackupsAsync.GetConsumingEnumerable())
                    {
                        CloudBackupsorted.Add(item);
                        if(cloudBackupCompanyContabilidad.CloudBackupsAsync.Count==0)
                        {
                            break;
                        }
                    }
                }
                // ToList creates a separate list, so clearing CloudBackupsorted on the next line
                // does not empty the CloudBackups just assigned.
                cloudBackupCompanyContabilidad.CloudBackups = CloudBackupsorted.OrderByDescending(s => Convert.ToDateTime(s.Date)).ToList();
                CloudBackupsorted.Clear();

                // The same drain-and-sort steps follow for Comercial, Factura, AdminPAQ, generales
                // and Nominas.
                if (cloudBackupCompanyComercial.CloudBackupsAsync.Count > 0)
                {
                    foreach (var item in cloudBackupCompanyComercial.CloudBackupsAsync.GetConsumingEnumerable())
                    {
                        CloudBackupsorted.Add(item);
                        if (cloudBackupCompanyComercial.CloudBackupsAsync.Count == 0)
                        {
                            break;
                        }
                    }
                }
                cloudBackupCompanyComercial.CloudBackups = CloudBackupsorted.OrderByDescending(s => Convert.ToDateTime(s.Date)).ToList();
                CloudBackupsorted.Clear();

                if (cloudBackupCompanyFactura.CloudBackupsAsync.Count > 0)
                {
                    foreach (var item in cloudBackupCompanyFactura.CloudBackupsAsync.GetConsumingEnumerable())
                    {
                        CloudBackupsorted.Add(item);
                        if (cloudBackupCompanyFactura.CloudBackupsAsync.Count == 0)
                        {
                            break;
                        }
                    }
                }
                cloudBackupCompanyFactura.CloudBackups = CloudBackupsorted.OrderByDescending(s => Convert.ToDateTime(s.Date)).ToList();
                CloudBackupsorted.Clear();

                if (cloudBackupCompanyAdminPAQ.CloudBackupsAsync.Count > 0)
                {
                    foreach (var item in cloudBackupCompanyAdminPAQ.CloudBackupsAsync.GetConsumingEnumerable())
                    {
                        CloudBackupsorted.Add(item);
                        if (cloudBackupCompanyAdminPAQ.CloudBackupsAsync.Count == 0)
                        {
                            break;
                        }
                    }
                }
                cloudBackupCompanyAdminPAQ.CloudBackups = CloudBackupsorted.OrderByDescending(s => Convert.ToDateTime(s.Date)).ToList();
                CloudBackupsorted.Clear();

                if (cloudBackupCompanygenerales.CloudBackupsAsync.Count > 0)
                {
                    foreach (var item in cloudBackupCompanygenerales.CloudBackupsAsync.GetConsumingEnumerable())
                    {
                        CloudBackupsorted.Add(item);
                        if (cloudBackupCompanygenerales.CloudBackupsAsync.Count == 0)
                        {
                            break;
                        }
                    }
                }
                cloudBackupCompanygenerales.CloudBackups = CloudBackupsorted.OrderByDescending(s => Convert.ToDateTime(s.Date)).ToList();
                CloudBackupsorted.Clear();

                if (cloudBackupCompanyNominas.CloudBackupsAsync.Count > 0)
                {
                    foreach (var item in cloudBackupCompanyNominas.CloudBackupsAsync.GetConsumingEnumerable())
                    {
                        CloudBackupsorted.Add(item);
                        if (cloudBackupCompanyNominas.CloudBackupsAsync.Count == 0)
                        {
                            break;
                        }
                    }
                }
                // Nominas is the last fixed group; the scratch list is cleared again only in the
                // IsDash branch, where it is reused.
                cloudBackupCompanyNominas.CloudBackups = CloudBackupsorted.OrderByDescending(s => Convert.ToDateTime(s.Date)).ToList();


                // Other files are sorted only for the dashboard. Otherwise they are discarded
                // and left out of the returned list.
                if(IsDash)
                {
                    CloudBackupsorted.Clear();
                    if (cloudBackupCompanyotherfiles.CloudBackupsAsync.Count > 0)
                    {
                        foreach (var item in cloudBackupCompanyotherfiles.CloudBackupsAsync.GetConsumingEnumerable())
                        {
                            CloudBackupsorted.Add(item);
                            if (cloudBackupCompanyotherfiles.CloudBackupsAsync.Count == 0)
                            {
                                break;
                            }
                        }
                    }
                    cloudBackupCompanyotherfiles.CloudBackups = CloudBackupsorted.OrderByDescending(s => Convert.ToDateTime(s.Date)).ToList();
                }
                else
                {
                    // Outside the dashboard, other-files items are taken out one by one and
                    // dropped until TryTake reports empty, so none are left in the collection for
                    // a later call.
                    while (cloudBackupCompanyotherfiles.CloudBackupsAsync.TryTake(out _))
                    {
                    }
                }
               
                // Groups are added in this fixed order, with other files added last only for the
                // dashboard; each group is included even when it holds no backups.
                lstCloudBackupCompanyglobal.Add(cloudBackupCompanyContabilidad);
                lstCloudBackupCompanyglobal.Add(cloudBackupCompanyComercial);
                lstCloudBackupCompanyglobal.Add(cloudBackupCompanyFactura);
                lstCloudBackupCompanyglobal.Add(cloudBackupCompanyNominas);
                lstCloudBackupCompanyglobal.Add(cloudBackupCompanyAdminPAQ);
                lstCloudBackupCompanyglobal.Add(cloudBackupCompanygenerales);
                if (IsDash)
                {
                    lstCloudBackupCompanyglobal.Add(cloudBackupCompanyotherfiles);
                }
                await _trackingUtil.WriteAsync(new Tracking(TrackingType.Process, "S3 Objects listed", nameof(ListObjectsAsync)));
                return lstCloudBackupCompanyglobal;

            }
            catch(Exception ex)
            {
                _trackingUtil.TrackException(ex);
                await _trackingUtil.WriteAsync(new Tracking(TrackingType.Exception, ex.Message, ex.ToString()));
                // Any failure while listing or sorting is logged, then reported to the caller as
                // one generic message asking them to check their internet connection. The original
                // exception appears only in the tracking output.
                throw new Exception("Error al obtener el listado asegúrate de tener conexión a internet.");
            }
            finally
            {
                timer.Stop();
                // Records the call's duration and the S3 endpoint; the endpoint is still empty if
                // the failure happened before the client was built.
                _trackingUtil.TrackRequest(timer, success, startTime, endpoint, ExtensionClass.GetMethodName(), null);
            }
        }

        /// <summary>
        /// Sums the byte sizes of every object under the license prefix across all pages. It
        /// returns that total in a one-element list, together with the limit and expiration date
        /// from the credential JSON. Unlike the listing, the sizes stay in bytes and are not
        /// divided by 1048576.
        /// </summary>
        public async Task<List<DataCloud>> GetTotal(string objectapigateway)
        {
            bool success = false;
            var startTime = DateTime.UtcNow;
            var timer = Stopwatch.StartNew();
            string endpoint = string.Empty;
            decimal totalstorage = default;
            List<DataCloud> datacloud = new List<DataCloud>();
            try
            {
                Credentials content = JsonConvert.DeserializeObject<Credentials>(objectapigateway.ToString());
                var bucketName = content.bucketName;
                // Also replaces the shared s3Client field that the metadata workers use.
                s3Client = new AmazonS3Client(content.AccessKeyId, content.SecretAccessKey, content.SessionToken, RegionEndpoint.USEast1);
                endpoint = s3Client.Config.DetermineServiceURL();
                ListObjectsRequest listRequest = new ListObjectsRequest
                {
                    BucketName = bucketName,
                    Prefix = $"{content.licenseId}/",
                };
                ListObjectsResponse listResponse = await s3Client.ListObjectsAsync(listRequest);
                // Follows the marker page by page until a response is no longer truncated, adding
                // each object's Size to the running byte total.
                do
                {
                    // Get a list of objects
                    listResponse = await s3Client.ListObjectsAsync(listRequest);
                    foreach (S3Object obj in listResponse.S3Objects)
                    {
                        totalstorage=totalstorage+obj.Size;

                    }
                    // Set the marker property
                    listRequest.Marker = listResponse.NextMarker;
                }
                while (listResponse.IsTruncated);
                // storageLimit is converted as it comes, with no unit change.
                var storageLimit = Convert.ToDecimal(content.storageLimit);
                // Keeps the text before the first "T", so a value shaped like yyyy-MM-ddTHH:mm:ss
                // becomes yyyy-MM-dd; a value with no "T" is kept whole.
                var expirationdate = content.expirationDate.Split("T");
                datacloud.Add(new DataCloud
                {
                    TotalStorageUsed= totalstorage,
                    StorageLimit= storageLimit,
                    ExpirationDate= expirationdate[0].ToString()
                });
                // Set only after the result is built, so the finally block reports the request as
                // failed whenever an exception occurred first.
                success = true;
                 await _trackingUtil.WriteAsync(new Tracking(TrackingType.Process, "S3 Objects listed", nameof(ListObjectsAsync)));

            }
            catch (Exception ex)
            {
                _trackingUtil.TrackException(ex);
                await _trackingUtil.WriteAsync(new Tracking(TrackingType.Exception, ex.Message, ex.ToString()));
                throw ex;
            }
            finally
            {
                timer.Stop();
                _trackingUtil.TrackRequest(timer, success, startTime, endpoint, ExtensionClass.GetMethodName(), null);
            }
            return datacloud;
        }
        /// <summary>
        /// Posts the current identity to actionUrl as JSON and returns the message field of the
        /// reply, read through the Credentials type. Any failure is logged and rethrown, including
        /// a reply without a message, since calling ToString on it throws.
        /// </summary>
        public async Task<string> consumingEndpoint(string actionUrl)
        {
             string msgFooter = "";
            bool success = false;
            var startTime = DateTime.UtcNow;
            var timer = Stopwatch.StartNew();
            var client = new HttpClient();
            var responseString=string.Empty;
            try
            {
                // The email is read by position, as the claim at index 5, so it depends on the
                // order of the token's claims.
                string email = _token.AccessToken.Claims[5].Value;
                var content = new StringContent(JsonConvert.SerializeObject(new
                {
                    accountId = _token.AccessToken.IdentityID,
                    email = email,
                    token = _token.AccessToken.AuthorizationHeader
                }), Encoding.UTF8, "application/json");

                // The response status is not checked; whatever body comes back is parsed as JSON.
                var responseend = await client.PostAsync(actionUrl, content);
                responseString = await responseend.Content.ReadAsStringAsync();
                Credentials dataend = JsonConvert.DeserializeObject<Credentials>(responseString.ToString());
                await _trackingUtil.WriteAsync(new Tracking(TrackingType.Process, "AWS Enpoint consumed: " + _token.AccessToken.IdentityID.ToString(), nameof(consumingEndpoint)));
                msgFooter = dataend.message.ToString();
            }
            catch (Exception ex)
            {
                await _trackingUtil.WriteAsync(new Tracking(TrackingType.Exception, ex.Message, ex.ToString()));
                _trackingUtil.TrackException(ex);
                throw ex;
            }
            finally
            {
                timer.Stop();
                // Timing is recorded against actionUrl rather than an S3 endpoint.
                _trackingUtil.TrackRequest(timer, success, startTime, actionUrl, ExtensionClass.GetMethodName(), null);
            }
            return msgFooter;
        }
    }
}
