/*
 * Defines per-product constants: each nested class returns literal registry paths, configuration
 * file locations, the property keys for server, instance, user and password, an executable name
 * and a major version. Most also return factories for the matching encryption and SQL helpers.
 * ProductBase holds the application-server paths and keys that every nested class inherits. Seven
 * classes implement IProductContants, so callers can treat them alike; BANCOS derives only from
 * ProductBase. Almost every member is a read-only getter, and ADD and Nominas add a few public
 * fields.
 */
using QuabeTix.Backup.Core.Utils;
using static QuabeTix.Backup.Core.Utils.EncyptUtil;
using static QuabeTix.Backup.Core.Utils.SQLUtil;
using QuabeTix.Backup.Schema;

namespace QuabeTix.Backup.Core.Constants
{
    /// <summary>
    /// Has no members of its own and only groups the nested product classes, so they are referenced
    /// as ProductContants.Comercial, ProductContants.Nominas and so on.
    /// </summary>
    public class ProductContants
    {
        /// <summary>
        /// Abstract, so these shared application-server values are reached only through one of the
        /// concrete product classes that derive from it.
        /// </summary>
        public abstract class ProductBase
        {
            /// <summary>
            /// A relative path with a backslash separator, not an absolute path, so it only means
            /// something once joined to a base directory.
            /// </summary>
            public string APPLICATION_SERVER_PATH { get { return @"Servidor de Aplicaciones\saci.exe.config"; } }
            /// <summary>
            /// A dotted key that addresses an indexed add entry inside the server section;
            /// Comercial's SERVER_PROPERTY returns this exact string, so editing one without the
            /// other makes them diverge.
            /// </summary>
            public string APPLICATION_SERVER_IP_PROPERTY { get { return "configuration.ServidorBDDComercial.ServidorBDDComercialSection.add[1].value"; } }
            public string SACI_ENDPOINT { get { return "configuration.SaciClient.SaciClientSection.add[6].value"; } }
            /// <summary>
            /// On 64-bit Windows, registry keys written by 32-bit programs appear under
            /// WOW6432Node. The _32 variant is the same path without that node, so a caller can
            /// look in both registry views.
            /// </summary>
            public string APPLICATION_SERVER_ROOT_REGISTRY_PATH { get { return @"SOFTWARE\WOW6432Node\Computación en Acción, SA CV\LORLEREL I Servidor de Aplicaciones"; } }
            public string APPLICATION_SERVER_ROOT_REGISTRY_PATH_32 { get { return @"SOFTWARE\Computación en Acción, SA CV\LORLEREL I Servidor de Aplicaciones"; } }
            /// <summary>
            /// A bare name rather than a path, unlike the neighbouring members.
            /// </summary>
            public string APPLICATION_SERVER_BASE_DIRECTORY { get { return "DIRECTORIODATOS"; } }
            /// <summary>
            /// Ends with a backslash, unlike the ROOT_REGISTRY_PATH values in the product classes,
            /// so a subkey name can be appended directly without adding a separator.
            /// </summary>
            public string REGISTRY_PRODUCT_PATH { get { return @"SOFTWARE\WOW6432Node\Computación en Acción, SA CV\"; } }
            public string REGISTRY_PRODUCT_PATH_32 { get { return @"SOFTWARE\Computación en Acción, SA CV\"; } }
            public string APPLICATION_SERVER_DIGITAL_STORAGE{ get { return @"Servidor de Aplicaciones\DigitalStorage.config"; } }
            /// <summary>
            /// A dotted key for the first add entry under appSettings, in the same path style as
            /// the other configuration keys.
            /// </summary>
            public string INDEX_LOCATION_PATH { get { return "configuration.appSettings.add[0].value"; } }

        }
        /// <summary>
        /// ROOT_REGISTRY_PATH stops at the vendor key, while ROOT_REGISTRY_PATH_VERSION goes one
        /// level deeper into the product's own subkey; both come in a WOW6432Node and a plain form.
        /// </summary>
        public class Contabilidad : ProductBase, IProductContants
        {
            public string INSTALLED_NAME { get { return "LORLEREL i® Contabilidad"; } }
            public string ROOT_REGISTRY_PATH { get { return @"SOFTWARE\WOW6432Node\Computación en Acción, SA CV"; } }
            public string ROOT_REGISTRY_PATH_VERSION { get { return @"SOFTWARE\WOW6432Node\Computación en Acción, SA CV\LORLEREL i"; } }
            public string ROOT_REGISTRY_PATH_32 { get { return @"SOFTWARE\Computación en Acción, SA CV"; } }
            public string ROOT_REGISTRY_PATH_VERSION_32 { get { return @"SOFTWARE\Computación en Acción, SA CV\LORLEREL i"; } }
            /// <summary>
            /// A flat properties file under a Servidor subfolder, which matches CONFIG_TYPE
            /// PROPERTIES and the dotted user.* keys below.
            /// </summary>
            public string CONFIGURATION_FILE_PATH { get { return @"Servidor\Lorlerel.properties"; } }
            public string CONFIGURATION_FILE_PATH_ADD { get { return @"ConfiguradorADD\ConfigurationClient.config"; } }
            public string BASE_DIRECTORY { get { return "DIRECTORIOBASE"; } }
            /// <summary>
            /// Returns the same name as BASE_DIRECTORY, so for this product the base and data
            /// directories are looked up through one entry.
            /// </summary>
            public string DATA_DIRECTORY { get { return "DIRECTORIOBASE"; } }

            public ConfigurationFileType CONFIG_TYPE { get { return ConfigurationFileType.PROPERTIES; } }

            /// <summary>
            /// Unlike Comercial, these keys are flat property names, so the CONFIG_TYPE and the key
            /// style must change together.
            /// </summary>
            public string SERVER_PROPERTY { get { return "user.direccionIPBD"; } }
            public string SERVER_INSTANCE { get { return "user.instancia"; } }
            public string USER_PROPERTY { get { return "user.nombre"; } }
            public string PASSWORD_PROPERTY { get { return "user.password"; } }
            public string ISENCRYPTED_PROPERTY { get { return "user.password.clave"; } }

            public int MAJOR_VERSION { get { return 12; } }
            public string EXE_NAME { get { return "contabilidad_i.exe"; } }

            /// <summary>
            /// Each read of this getter creates a new helper object, so two reads give two separate
            /// instances; keep one reference if the helper holds any state.
            /// </summary>
            public IEncryptUtil CryptoProvider { get { return new Utils.EncyptUtil.Contabilidad(); } }

            public ISQLUtil SQLUtil { get { return new Utils.SQLUtil.Contabilidad(); } }
        }

        /// <summary>
        /// Shares the vendor root key, the properties file path and the user.* keys with
        /// Contabilidad; its own additions are the AddViewer keys and a different base directory
        /// name.
        /// </summary>
        public class ADD : ProductBase, IProductContants
        {
            public string INSTALLED_NAME { get { return "ADD"; } }
            public string ROOT_REGISTRY_PATH { get { return @"SOFTWARE\WOW6432Node\Computación en Acción, SA CV"; } }
            public string ROOT_REGISTRY_PATH_VERSION { get { return @"SOFTWARE\WOW6432Node\Computación en Acción, SA CV\LORLEREL I Almacen Digital"; } }
            public string ROOT_REGISTRY_PATH_32 { get { return @"SOFTWARE\Computación en Acción, SA CV"; } }
            public string ROOT_REGISTRY_PATH_VERSION_32 { get { return @"SOFTWARE\Computación en Acción, SA CV\LORLEREL I Almacen Digital"; } }
            public string CONFIGURATION_FILE_PATH { get { return @"Servidor\Lorlerel.properties"; } }
            public string CONFIGURATION_FILE_PATH_ADD { get { return @"ConfiguradorADD\ConfigurationClient.config"; } }

            public string SERVER_INSTANCE { get { return "AddViewer.AddViewerSection.add[7]value"; } }
            /// <summary>
            /// IsEncrypt and pass are public instance fields, not getters, so any code holding an
            /// ADD instance can reassign them, and the change affects only that instance.
            /// </summary>
            public string IsEncrypt = "AddViewer.AddViewerSection.add[10]value";
            public string pass = "AddViewer.AddViewerSection.add[9]value";
            public string SERVER_SERVER { get { return "AddViewer.AddViewerSection.add[6]value"; } }
            public string SERVER_USER { get { return "AddViewer.AddViewerSection.add[8]value"; } }




            /// <summary>
            /// The base directory uses a client-specific name, while DATA_DIRECTORY keeps the
            /// shared one.
            /// </summary>
            public string BASE_DIRECTORY { get { return "DIRECTORIOCLIENTEADD"; } }
            public string DATA_DIRECTORY { get { return "DIRECTORIOBASE"; } }

            public ConfigurationFileType CONFIG_TYPE { get { return ConfigurationFileType.PROPERTIES; } }

            public string SERVER_PROPERTY { get { return "user.direccionIPBD"; } }
            public string USER_PROPERTY { get { return "user.nombre"; } }
            public string PASSWORD_PROPERTY { get { return "user.password"; } }
            public string ISENCRYPTED_PROPERTY { get { return "user.password.clave"; } }
            public int MAJOR_VERSION { get { return 5; } }
            public string EXE_NAME { get { return "ConfigurationManagementClient.exe"; } }
            /// <summary>
            /// Reuses the Comercial encryption and SQL helpers instead of ADD-specific ones, so any
            /// change to those helpers affects both products.
            /// </summary>
            public IEncryptUtil CryptoProvider { get { return new Utils.EncyptUtil.Comercial(); } }

            public ISQLUtil SQLUtil { get { return new Utils.SQLUtil.Comercial(); } }
        }

        /// <summary>
        /// The root path and the version path are the same product subkey, unlike Contabilidad,
        /// whose root path is the vendor key.
        /// </summary>
        public class Facturacion : ProductBase, IProductContants
        {
            public string INSTALLED_NAME { get { return "LORLEREL i® FACTURA ELECTRONICA"; } }
            public string ROOT_REGISTRY_PATH { get { return @"SOFTWARE\WOW6432Node\Computación en Acción, SA CV\LORLEREL I Facturacion"; } }
            public string ROOT_REGISTRY_PATH_VERSION { get { return @"SOFTWARE\WOW6432Node\Computación en Acción, SA CV\LORLEREL I Facturacion"; } }
            public string ROOT_REGISTRY_PATH_32 { get { return @"SOFTWARE\Computación en Acción, SA CV\LORLEREL I Facturacion"; } }
            public string ROOT_REGISTRY_PATH_VERSION_32 { get { return @"SOFTWARE\Computación en Acción, SA CV\LORLEREL I Facturacion"; } }
            public string CONFIGURATION_FILE_PATH { get { return @""; } }
            public string CONFIGURATION_FILE_PATH_ADD { get { return @""; } }
            public string BASE_DIRECTORY { get { return "DIRECTORIOBASE"; } }
            public string DATA_DIRECTORY { get { return "DIRECTORIODATOS"; } }

            public ConfigurationFileType CONFIG_TYPE { get { return ConfigurationFileType.PROPERTIES; } }

            /// <summary>
            /// Flat key names with no section prefix, read as properties according to CONFIG_TYPE.
            /// </summary>
            public string SERVER_PROPERTY { get { return "Servidor"; } }
            /// <summary>
            /// Null rather than a key, so this product has no instance key to look up.
            /// </summary>
            public string SERVER_INSTANCE { get { return null; } }
            public string USER_PROPERTY { get { return "Usuario"; } }
            public string PASSWORD_PROPERTY { get { return "Password"; } }
            public string ISENCRYPTED_PROPERTY { get { return "encripPassword"; } }
            public int MAJOR_VERSION { get { return 7; } }
            public string EXE_NAME { get { return "FacturacionI.exe"; } }
            /// <summary>
            /// Returns null because this product has no encryption helper, so code reading
            /// CryptoProvider must check for null before calling into it.
            /// </summary>
            public IEncryptUtil CryptoProvider { get { return null; } }
            public ISQLUtil SQLUtil { get { return new Utils.SQLUtil.Facturacion(); } }
        }
        
        /// <summary>
        /// Like Facturacion, both the root path and the version path point at the same product
        /// subkey.
        /// </summary>
        public class AdminPAQ : ProductBase, IProductContants
        {
            public string INSTALLED_NAME { get { return "BriteVex® AdminPAQ"; } }
            public string ROOT_REGISTRY_PATH { get { return @"SOFTWARE\WOW6432Node\Computación en Acción, SA CV\AdminPAQ"; } }
            public string ROOT_REGISTRY_PATH_VERSION { get { return @"SOFTWARE\WOW6432Node\Computación en Acción, SA CV\AdminPAQ"; } }
            public string ROOT_REGISTRY_PATH_32 { get { return @"SOFTWARE\Computación en Acción, SA CV\AdminPAQ"; } }
            public string ROOT_REGISTRY_PATH_VERSION_32 { get { return @"SOFTWARE\Computación en Acción, SA CV\AdminPAQ"; } }
            public string CONFIGURATION_FILE_PATH { get { return @""; } }
            public string CONFIGURATION_FILE_PATH_ADD { get { return @""; } }
            public string BASE_DIRECTORY { get { return "DIRECTORIOBASE"; } }
            public string DATA_DIRECTORY { get { return "DIRECTORIODATOS"; } }

            public ConfigurationFileType CONFIG_TYPE { get { return ConfigurationFileType.PROPERTIES; } }

            public string SERVER_PROPERTY { get { return ""; } }
            public string SERVER_INSTANCE { get { return null; } }
            public string USER_PROPERTY { get { return ""; } }
            public string PASSWORD_PROPERTY { get { return ""; } }
            public string ISENCRYPTED_PROPERTY { get { return ""; } }
            public int MAJOR_VERSION { get { return 12; } }
            public string EXE_NAME { get { return "AdminPAQ.exe"; } }
            /// <summary>
            /// Null, as in Facturacion, so decryption through CryptoProvider is unavailable for
            /// this product.
            /// </summary>
            public IEncryptUtil CryptoProvider { get { return null; } }
            public ISQLUtil SQLUtil { get { return new Utils.SQLUtil.AdminPAQ(); } }
        }

        /// <summary>
        /// The only class here whose CONFIG_TYPE is CONFIG; its connection keys are dotted paths
        /// into an XML configuration file rather than flat property names.
        /// </summary>
        public class Comercial : ProductBase, IProductContants
        {
            public string INSTALLED_NAME { get { return "LORLEREL i® COMERCIAL"; } }
            /// <summary>
            /// The root path names a different subkey from the version path, and ComercialPro uses
            /// this same root subkey.
            /// </summary>
            public string ROOT_REGISTRY_PATH { get { return @"SOFTWARE\WOW6432Node\Computación en Acción, SA CV\LORLEREL I ALMACEN DIGITAL"; } }
            public string ROOT_REGISTRY_PATH_VERSION { get { return @"SOFTWARE\WOW6432Node\Computación en Acción, SA CV\LORLEREL I COMERCIAL"; } }
            public string ROOT_REGISTRY_PATH_32 { get { return @"SOFTWARE\Computación en Acción, SA CV\LORLEREL I ALMACEN DIGITAL"; } }
            public string ROOT_REGISTRY_PATH_VERSION_32 { get { return @"SOFTWARE\Computación en Acción, SA CV\LORLEREL I COMERCIAL"; } }
            /// <summary>
            /// Both configuration paths point to the same file, so the main and ADD lookups read
            /// one file.
            /// </summary>
            public string CONFIGURATION_FILE_PATH { get { return @"ConfiguradorADD\ConfigurationClient.config"; } }
            public string CONFIGURATION_FILE_PATH_ADD { get { return @"ConfiguradorADD\ConfigurationClient.config"; } }

            public string BASE_DIRECTORY { get { return "DIRECTORIOBASE"; } }
            public string DATA_DIRECTORY { get { return "DIRECTORIOBASE"; } }

            public ConfigurationFileType CONFIG_TYPE { get { return ConfigurationFileType.CONFIG; } }

            /// <summary>
            /// The same string as ProductBase.APPLICATION_SERVER_IP_PROPERTY, so both members
            /// resolve to one entry.
            /// </summary>
            public string SERVER_PROPERTY { get { return "configuration.ServidorBDDComercial.ServidorBDDComercialSection.add[1].value"; } }
            public string SERVER_INSTANCE { get { return "configuration.ServidorBDDComercial.ServidorBDDComercialSection.add[2].value"; } }
            public string USER_PROPERTY { get { return "configuration.ServidorBDDComercial.ServidorBDDComercialSection.add[3].value"; } }
            public string PASSWORD_PROPERTY { get { return "configuration.ServidorBDDComercial.ServidorBDDComercialSection.add[4].value"; } }
            /// <summary>
            /// Indices 1 through 5 address consecutive add entries in one section, so these keys
            /// depend on the order of the entries in the file.
            /// </summary>
            public string ISENCRYPTED_PROPERTY { get { return "configuration.ServidorBDDComercial.ServidorBDDComercialSection.add[5].value"; } }
            public int MAJOR_VERSION { get { return 5; } }
            public string EXE_NAME { get { return "Comercial.exe"; } }

            public IEncryptUtil CryptoProvider { get { return new Utils.EncyptUtil.Comercial(); } }

            public ISQLUtil SQLUtil { get { return new Utils.SQLUtil.Comercial(); } }
        }

        /// <summary>
        /// The version path is declared before the root path; declaration order has no effect, and
        /// the root subkey is the one Comercial also uses.
        /// </summary>
        public class ComercialPro : ProductBase, IProductContants
        {
            public string INSTALLED_NAME { get { return "LORLEREL i® COMERCIAL START PRO"; } }
            public string ROOT_REGISTRY_PATH_VERSION { get { return @"SOFTWARE\WOW6432Node\Computación en Acción, SA CV\LORLEREL I Comercial SP"; } }
            public string ROOT_REGISTRY_PATH_VERSION_32 { get { return @"SOFTWARE\Computación en Acción, SA CV\LORLEREL I Comercial SP"; } }
            public string ROOT_REGISTRY_PATH { get { return @"SOFTWARE\WOW6432Node\Computación en Acción, SA CV\LORLEREL I ALMACEN DIGITAL"; } }
            public string ROOT_REGISTRY_PATH_32 { get { return @"SOFTWARE\Computación en Acción, SA CV\LORLEREL I ALMACEN DIGITAL"; } }
            /// <summary>
            /// An INI-style file name read with CONFIG_TYPE PROPERTIES and keyed by DataSource,
            /// User and Password.
            /// </summary>
            public string CONFIGURATION_FILE_PATH { get { return @"DB.ini"; } }
            public string CONFIGURATION_FILE_PATH_ADD { get { return @"ConfiguradorADD\ConfigurationClient.config"; } }

            public string BASE_DIRECTORY { get { return "DIRECTORIOBASE"; } }
            public string DATA_DIRECTORY { get { return "DIRECTORIOBASE"; } }

            public ConfigurationFileType CONFIG_TYPE { get { return ConfigurationFileType.PROPERTIES; } }

            public string SERVER_PROPERTY { get { return "DataSource"; } }
            public string SERVER_INSTANCE { get { return ""; } }
            public string USER_PROPERTY { get { return "User"; } }
            public string PASSWORD_PROPERTY { get { return "Password"; } }
            public string ISENCRYPTED_PROPERTY { get { return "true"; } }
            public int MAJOR_VERSION { get { return 3; } }
            public string EXE_NAME { get { return "ComercialSP.exe"; } }

            /// <summary>
            /// Uses its own ComercialSP encryption and SQL helpers, not the Comercial ones that ADD
            /// and Comercial share.
            /// </summary>
            public IEncryptUtil CryptoProvider { get { return new Utils.EncyptUtil.ComercialSP(); } }

            public ISQLUtil SQLUtil { get { return new Utils.SQLUtil.ComercialSP(); } }

        }

        public class Nominas : ProductBase, IProductContants
        {
            public string INSTALLED_NAME { get { return "BriteVex® Nóminas"; } }

            /// <summary>
            /// Public fields that hold a Windows Uninstall entry, the registry location where
            /// installed programs register. They keep the same WOW6432Node and plain split as the
            /// root paths, and as fields they can be reassigned on each instance.
            /// </summary>
            public string TYPE_INSTALL = @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{9F89E525-8F25-409C-B9AE-337F9E82CB5F}";
            public string TYPE_INSTALL_32 = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{9F89E525-8F25-409C-B9AE-337F9E82CB5F}";
            public string ROOT_REGISTRY_PATH { get { return @"SOFTWARE\WOW6432Node\Computación en Acción, SA CV\LORLEREL I NÓMINAS"; } }
            public string ROOT_REGISTRY_PATH_VERSION { get { return @"SOFTWARE\WOW6432Node\Computación en Acción, SA CV\LORLEREL I NÓMINAS"; } }
            public string ROOT_REGISTRY_PATH_32 { get { return @"SOFTWARE\Computación en Acción, SA CV\LORLEREL I NÓMINAS"; } }
            public string ROOT_REGISTRY_PATH_VERSION_32 { get { return @"SOFTWARE\Computación en Acción, SA CV\LORLEREL I NÓMINAS"; } }
            /// <summary>
            /// The properties file sits directly in the install directory, with no subfolder,
            /// unlike Contabilidad and ADD.
            /// </summary>
            public string CONFIGURATION_FILE_PATH { get { return @"BriteVexNOMINAS.properties"; } }
            public string CONFIGURATION_FILE_PATH_ADD { get { return @"ConfiguradorADD\ConfigurationClient.config"; } }
            public string BASE_DIRECTORY { get { return "DIRECTORIOBASE"; } }
            /// <summary>
            /// A data directory name in mixed case, different from the DIRECTORIODATOS and
            /// DIRECTORIOBASE names used by the other products.
            /// </summary>
            public string DATA_DIRECTORY { get { return "DirectorioDatosSQL"; } }

            public ConfigurationFileType CONFIG_TYPE { get { return ConfigurationFileType.PROPERTIES; } }

            public string SERVER_PROPERTY { get { return "Servidor"; } }
            public string SERVER_INSTANCE { get { return null; } }
            public string USER_PROPERTY { get { return "Usuario"; } }
            public string PASSWORD_PROPERTY { get { return "Password"; } }
            public string ISENCRYPTED_PROPERTY { get { return "encripPassword"; } }
            public int MAJOR_VERSION { get { return 12; } }
            public string EXE_NAME { get { return "LORLEREL_i_NOMINAS.exe"; } }

            public IEncryptUtil CryptoProvider { get { return new Utils.EncyptUtil.Nominas(); } }

            public ISQLUtil SQLUtil { get { return new Utils.SQLUtil.Nominas(); } }

        }

        /// <summary>
        /// Derives only from ProductBase and does not implement IProductContants, so it cannot be
        /// passed where that interface is expected, such as
        /// IProductManager.GetInstalledProductAsync. Its members carry BANCOS prefixes instead.
        /// </summary>
        public class BANCOS : ProductBase
        {
            public string ROOT_REGISTRY_PATH_BANCOS_VERSION { get { return @"SOFTWARE\WOW6432Node\Computación en Acción, SA CV\LORLEREL I BANCOS"; } }
            public string ROOT_REGISTRY_PATH_BANCOS_VERSION_32 { get { return @"SOFTWARE\Computación en Acción, SA CV\LORLEREL I BANCOS"; } }

            public string BANCOS_EXE_NAME { get { return "bancos_i.exe"; } }

            public string BASE_DIRECTORY { get { return "DIRECTORIOBASE"; } }
        }

    }
}
