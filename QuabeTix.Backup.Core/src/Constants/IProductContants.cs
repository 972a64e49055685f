/*
 * Declares the per-product settings an implementation exposes: registry paths, directories,
 * configuration file paths, property names, a version number, an endpoint and an executable name.
 * It also provides the encryption and SQL helpers tied to that product.
 */
using QuabeTix.Backup.Core.Utils;
using QuabeTix.Backup.Schema;

namespace QuabeTix.Backup.Core.Constants
{

    public interface IProductContants
    {
        string INDEX_LOCATION_PATH { get; }

        string APPLICATION_SERVER_DIGITAL_STORAGE { get; }

        string DATA_DIRECTORY { get; }

        string BASE_DIRECTORY { get; }

        string INSTALLED_NAME { get; }

        string ROOT_REGISTRY_PATH { get; }

        /// <summary>
        /// A property ending in _32 pairs with the property of the same name without that suffix,
        /// giving a second path to look up.
        /// </summary>
        string ROOT_REGISTRY_PATH_32 { get;  }

        string CONFIGURATION_FILE_PATH { get;  }

        string CONFIGURATION_FILE_PATH_ADD { get; }

        string SACI_ENDPOINT { get; }

        string ROOT_REGISTRY_PATH_VERSION { get;  }
        string ROOT_REGISTRY_PATH_VERSION_32 { get;  }

        int MAJOR_VERSION { get; }

        string EXE_NAME { get; }

        ConfigurationFileType CONFIG_TYPE { get; }

        string SERVER_PROPERTY { get;  }

        string SERVER_INSTANCE { get; }

        string USER_PROPERTY { get; }

        string PASSWORD_PROPERTY { get; }

        string ISENCRYPTED_PROPERTY { get;  }

        string APPLICATION_SERVER_PATH { get;  }

        string APPLICATION_SERVER_IP_PROPERTY { get;  }

        string APPLICATION_SERVER_ROOT_REGISTRY_PATH { get;  }
        string APPLICATION_SERVER_ROOT_REGISTRY_PATH_32 { get;  }

        string APPLICATION_SERVER_BASE_DIRECTORY { get; }

        /// <summary>
        /// CryptoProvider and SQLUtil hand out helper implementations, so callers reach encryption
        /// and SQL access through the product constants.
        /// </summary>
        IEncryptUtil CryptoProvider { get;  }

        ISQLUtil SQLUtil {get;}
    }
}
