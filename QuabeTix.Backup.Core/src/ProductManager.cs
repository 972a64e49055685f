using QuabeTix.Backup.Core.Constants;
using QuabeTix.Backup.Core.Utils;
using QuabeTix.Backup.Schema;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace QuabeTix.Backup.Core
{
    /// <summary>
    /// Finds an installed product through the registry, reads its directories and SQL connection
    /// from its configuration file, lists its companies through the product's SQLUtil and keeps
    /// them in the local store; also reads the stored schedulers and logs.
    /// </summary>
    public class ProductManager : IProductManager
    {
        private IRegistryUtil _registryUtil;
        private IConfigFileUtil _configFileUtil;
        private IRepository _repository;
        private ITrackingUtil _trackingUtil;

        public ProductManager(IRegistryUtil registryUtil, IConfigFileUtil configFileUtil, IRepository repository, ITrackingUtil trackingUtil)
        {
            _registryUtil = registryUtil;
            _configFileUtil = configFileUtil;
            _repository = repository;
            _trackingUtil = trackingUtil;
        }

        /// <summary>
        /// DataResource is true when the installed version is older than the one supported.
        /// </summary>
        public async Task<(Product product, bool DataResource)> GetInstalledProductAsync(IProductContants product, Boolean refreshDataIfExist = false)
        {
            // Nothing is read when the registry doesn't list the product under INSTALLED_NAME.
            if (!_registryUtil.ExistsProductInstalledByName(product.INSTALLED_NAME, refreshDataIfExist))
            {
                throw new Exception("Producto No Instalado");
            }

            // Directories are read first, since the configuration file is found under
            // DirectoryBase.
            Product installed = ReadDirectories(product);
            if (!string.IsNullOrEmpty(product.CONFIGURATION_FILE_PATH))
            {
                // CONFIGURATION_FILE_PATH is relative to DirectoryBase, and a missing file throws
                // here.
                installed.ConfigurationContentFile = File.ReadAllText(Path.Combine(installed.DirectoryBase, product.CONFIGURATION_FILE_PATH));
                installed.ConfigurationFileType = product.CONFIG_TYPE;
                ReadConnection(installed, product, product.SERVER_PROPERTY, product.SERVER_INSTANCE, product.USER_PROPERTY, product.PASSWORD_PROPERTY, product.ISENCRYPTED_PROPERTY);
            }
            else
            {
                // Without a configuration file the company catalog is read from the data directory.
                installed.Server = installed.DataDirectory;
            }

            // The application server file is optional; without it ApplicationServerIP stays unset.
            string applicationServerPath = Path.Combine(installed.DirectoryBase, product.APPLICATION_SERVER_PATH);
            if (File.Exists(applicationServerPath))
            {
                installed.ApplicationServerIP = _configFileUtil.GetValueByKey(File.ReadAllText(applicationServerPath), ConfigurationFileType.CONFIG, product.SACI_ENDPOINT);
            }

            // Only the version flag is used from the result.
            var (validVersion, _) = ExtensionClass.ValidateMajorVersion(product, _registryUtil);

            ISQLUtil sqlUtil = product.SQLUtil;
            // Three steps in order: list the companies, attach their Guids, then their sizes, each
            // step taking the previous list.
            List<Company> companies = await sqlUtil.GetEmpresasAsync(installed.ID, installed.Server, installed.Instance, installed.User, installed.Password);
            companies = await sqlUtil.GetCompaniesGuidsAsync(companies, installed.Server, installed.Instance, installed.User, installed.Password);
            installed.Companies = await sqlUtil.GetCompaniesSizeAsync(companies, installed.Server, installed.Instance, installed.User, installed.Password);

            // Saved with Companies included so the company rows go along with the product.
            await _repository.AddOrUpdateProductsAsync(new List<Product> { installed }, new[] { "Companies" });
            // Negated, so true means the installed version is not a valid one.
            return (installed, !validVersion);
        }

        /// <summary>
        /// The general databases of the given products, and the ADD's directory when it is
        /// installed.
        /// </summary>
        public async Task<List<DBGeneral>> GetDatabasesgenerales(List<Product> products)
        {
            List<DBGeneral> databases = new List<DBGeneral>();
            // A database that can't be read is tracked and left out; the others are still returned.
            foreach (Product product in products ?? new List<Product>())
            {
                try
                {
                    // IDs are compared as upper-case text, so the ProductsID constants must be
                    // upper-case too; any other product adds nothing.
                    switch (product.ID.ToString().ToUpper())
                    {
                        case ProductsID.ContabilidadID:
                            databases.Add(await SQLUtil.GetDBGeneral_GeneralesSQL(product.Server, product.Instance, product.User, product.Password, "GeneralesSQL"));
                            break;
                        case ProductsID.NominasID:
                            databases.Add(await SQLUtil.GetDBGeneral_nomGenerales(product.Server, product.Instance, product.User, product.Password, "nomGenerales"));
                            break;
                        case ProductsID.ComercialID:
                            // Comercial's general data spans two databases.
                            databases.Add(await SQLUtil.GetDBGeneral_Comercial(product.Server, product.Instance, product.User, product.Password, "CompacWAdmin", "RepositorioAdminPAQ"));
                            break;
                    }
                }
                catch (Exception e)
                {
                    _trackingUtil.TrackException(e);
                }
            }

            // The ADD is looked up separately, whether or not it appears in products.
            ProductContants.ADD add = new ProductContants.ADD();
            if (_registryUtil.ExistsProductInstalledByName(add.INSTALLED_NAME))
            {
                try
                {
                    Product productADD = await GetProductDataADDAsync(add);
                    databases.Add(await SQLUtil.GetDBGeneral_DBDirectory(productADD.Server, productADD.Instance, productADD.User, productADD.Password, "DB_Directory"));
                }
                catch (Exception e)
                {
                    _trackingUtil.TrackException(e);
                }
            }
            return databases;
        }

        public Task<List<SchedulerDate>> GetSchedulers()
        {
            return ReadStoredAsync<SchedulerDate>("Ocurrió un problema al obtener información del calendarizador");
        }

        /// <summary>
        /// Entries marked "--borrado--" are the deleted ones.
        /// </summary>
        public async Task<List<BitacoraScheduler>> GetBitacora(bool inclideDeleted = false)
        {
            List<BitacoraScheduler> bitacora = await ReadStoredAsync<BitacoraScheduler>("Ocurrió un problema al obtener la bitácora");
            // Entries with a null Comment are kept.
            return inclideDeleted ? bitacora : bitacora.Where(b => b.Comment == null || !b.Comment.Contains("--borrado--")).ToList();
        }

        public Task<List<BitacoraSchedulerOtherFiles>> GetBitacoraOF()
        {
            return ReadStoredAsync<BitacoraSchedulerOtherFiles>("Ocurrió un problema al obtener la bitácora");
        }

        public Task<List<SchedulerExecute>> GetSchedulerExecutes()
        {
            return ReadStoredAsync<SchedulerExecute>("Ocurrió un problema al obtener información del calendarizador");
        }

        public Task<List<MyFilesScheduler>> GetMyFilesSchedulers()
        {
            return ReadStoredAsync<MyFilesScheduler>("Ocurrió un problema al obtener información del calendarizador");
        }

        /// <summary>
        /// All stored rows of one table; a failure is tracked and reported with the given text.
        /// </summary>
        private async Task<List<T>> ReadStoredAsync<T>(string error) where T : BaseEntity
        {
            // Every table read goes through here, so the failure is tracked and rethrown with the
            // caller's message and the cause inside.
            try
            {
                return await _repository.GetAllAsync<T>(null);
            }
            catch (Exception e)
            {
                _trackingUtil.TrackException(e);
                throw new Exception(error, e);
            }
        }

        /// <summary>
        /// The ADD's SQL connection, read from its client configuration with the keys only
        /// ProductContants.ADD holds.
        /// </summary>
        public async Task<Product> GetProductDataADDAsync(IProductContants product)
        {
            if (!_registryUtil.ExistsProductInstalledByName(product.INSTALLED_NAME))
            {
                throw new Exception("Producto No Instalado");
            }

            // Anything other than ProductContants.ADD makes this cast throw.
            ProductContants.ADD add = (ProductContants.ADD)product;
            Product productADD = ReadDirectories(add);
            productADD.ConfigurationContentFile = File.ReadAllText(Path.Combine(productADD.DirectoryBase, add.CONFIGURATION_FILE_PATH_ADD));
            // The ADD's client file is always read as CONFIG.
            productADD.ConfigurationFileType = ConfigurationFileType.CONFIG;
            ReadConnection(productADD, add, add.SERVER_SERVER, add.SERVER_INSTANCE, add.SERVER_USER, add.pass, add.IsEncrypt);
            return productADD;
        }

        private Product ReadDirectories(IProductContants product)
        {
            // The operating system's bitness, not the process's, picks the registry path.
            bool is64 = Environment.Is64BitOperatingSystem;
            string rootPath = is64 ? product.ROOT_REGISTRY_PATH : product.ROOT_REGISTRY_PATH_32;
            Product installed = new Product(product.INSTALLED_NAME);
            installed.DirectoryBase = _registryUtil.GetKeyByPath(rootPath, product.BASE_DIRECTORY);
            installed.DataDirectory = _registryUtil.GetKeyByPath(rootPath, product.DATA_DIRECTORY);
            string applicationServerDirectory = _registryUtil.GetKeyByPath(is64 ? product.APPLICATION_SERVER_ROOT_REGISTRY_PATH : product.APPLICATION_SERVER_ROOT_REGISTRY_PATH_32, product.APPLICATION_SERVER_BASE_DIRECTORY);
            // An empty registry value is stored as null.
            installed.ApplicationServerDirectory = string.IsNullOrEmpty(applicationServerDirectory) ? null : applicationServerDirectory;
            return installed;
        }

        /// <summary>
        /// Fills the SQL connection from the configuration text; a password marked as encrypted is
        /// decrypted with the product's provider.
        /// </summary>
        private void ReadConnection(Product installed, IProductContants product, string serverKey, string instanceKey, string userKey, string passwordKey, string encryptedKey)
        {
            string content = installed.ConfigurationContentFile;
            ConfigurationFileType type = installed.ConfigurationFileType;
            // Server and password use GetValueByKey directly, so a missing key throws; instance,
            // user and the encryption flag are optional.
            installed.Server = _configFileUtil.GetValueByKey(content, type, serverKey);
            string instance = ReadOptional(content, type, instanceKey);
            installed.Instance = string.IsNullOrEmpty(instance) ? null : instance;
            installed.User = ReadOptional(content, type, userKey);
            installed.Password = _configFileUtil.GetValueByKey(content, type, passwordKey);

            string encrypted = ReadOptional(content, type, encryptedKey);
            // Any value other than empty, "0" or "false" in any case counts as encrypted, for
            // example "1" or "True".
            bool isEncrypted = !string.IsNullOrEmpty(encrypted) && encrypted != "0" && !encrypted.Equals("false", StringComparison.OrdinalIgnoreCase);
            // Decryption is skipped when the product has no CryptoProvider or the password is
            // empty.
            if (isEncrypted && product.CryptoProvider != null && !string.IsNullOrEmpty(installed.Password))
            {
                installed.Password = product.CryptoProvider.Decrypt(installed.Password);
            }
        }

        /// <summary>
        /// A key the configuration lacks reads as empty; GetValueByKey throws for it.
        /// </summary>
        private string ReadOptional(string content, ConfigurationFileType type, string key)
        {
            try
            {
                return _configFileUtil.GetValueByKey(content, type, key);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
