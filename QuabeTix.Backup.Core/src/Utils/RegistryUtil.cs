/*
 * Reads the Windows registry under HKEY_LOCAL_MACHINE to find installed products and to answer
 * lookups by name. GetAllProductsInstalled lists the subkeys of a product path chosen by OS
 * bitness and keeps the result in a static cache shared by all instances. The name-based lookups
 * read that cache unless told to refresh. ExistsProductInstalledByName first maps a known display
 * name to the key name it expects in the registry. Errors are sent to telemetry and then either
 * rethrown or, during enumeration, absorbed.
 */
using QuabeTix.Backup.Core.Constants;
using QuabeTix.Backup.Schema;
using Microsoft.Win32;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace QuabeTix.Backup.Core.Utils
{
    public class RegistryUtil : IRegistryUtil
    {
        /// <summary>
        /// Static cache shared by every instance. It starts empty and is replaced only when an
        /// enumeration completes without an outer error.
        /// </summary>
        private static IEnumerable<string> _productsInstalled;

        #region Registry path and value path
        private const string DISPLAY_NAME = "DisplayName";
        #endregion

        static RegistryUtil()
        {
            _productsInstalled = new List<string>();
        }

        /// <summary>
        /// Returns the named value of an HKLM subkey as text. A missing key or missing value gives
        /// an empty string, while access errors are reported and rethrown.
        /// </summary>
        public string GetKeyByPath(string path, string value)
        {
            string data = string.Empty;

            try
            {
                using (RegistryKey rk = Registry.LocalMachine.OpenSubKey(path))
                {
                    if (rk == null) return String.Empty;
                    object oValue = rk.GetValue(value);
                    if (oValue != null)
                        data = oValue.ToString();
                }
            }
            catch (Exception ex)
            {
                Telemetry.TrackException(ex);
                throw ex;
            }

            return data;
        }

        public IEnumerable<string> GetAllProductsInstalled(bool useCache = true)
        {
            // An empty cache counts as "not loaded", so with useCache true an enumeration that
            // found nothing is repeated on every call.
            if (useCache && _productsInstalled.Any())
                return _productsInstalled;

            ConcurrentBag<string> result = new ConcurrentBag<string>();

            try
            {
                string REGISTRY_PRODUCT_PATH = new ProductContants.Contabilidad().REGISTRY_PRODUCT_PATH;

                // On a 32-bit OS the alternate path constant is used; on a 64-bit OS the default
                // one is kept.
                if (Environment.Is64BitOperatingSystem == false)
                {
                    REGISTRY_PRODUCT_PATH = new ProductContants.Contabilidad().REGISTRY_PRODUCT_PATH_32;
                };

               TrackingUtil.WriteLog(new Tracking(TrackingType.Log, $"64or32 {REGISTRY_PRODUCT_PATH}"));

                using (RegistryKey rk = Registry.LocalMachine.OpenSubKey(REGISTRY_PRODUCT_PATH))
                {
                    // A missing product key returns the existing cache unchanged, which is empty
                    // unless an earlier call filled it.
                    if (rk == null)
                    {
                        return _productsInstalled;
                    }

                    // Subkeys are opened in parallel, so results go into a ConcurrentBag and their
                    // order is not fixed. GetSubKeyNames is called again inside each iteration.
                    Parallel.For(0, rk.GetSubKeyNames().Length, i =>
                    {
                        try
                        {                            
                            using (RegistryKey sk = rk.OpenSubKey(rk.GetSubKeyNames()[i]))
                            {
                                // Only subkeys that have children of their own count as products.
                                // The product name is the last segment of the key's full path,
                                // e.g. "HKEY_LOCAL_MACHINE\A\B\Prod" gives "Prod".
                                if (sk.SubKeyCount == 0) return;//sin registros donde obtener los datos
                                result.Add(sk.Name.Split('\\').Last());
                            }
                        }
                        catch (Exception ex)
                        {
                            // A subkey that fails to open or read is logged and skipped, so one
                            // bad entry does not stop the enumeration.
                            Telemetry.TrackException(ex);
                            string respuesta = "";
                            try
                            {
                                respuesta = "No fue posible leer el registro de programas de producto: " + rk.GetSubKeyNames()[i];
                            }
                            catch
                            {
                                respuesta = "No fue posible leer las propiedades de uno de los registros de programas de producto.";
                            }
                            

                            TrackingUtil.WriteLog(new Tracking(TrackingType.Error, respuesta));
                        };
                    });
                }
            }
            catch (Exception ex)
            {
                // Any error outside the loop, such as being unable to open the product key, leaves
                // the cache as it was and returns it.
                Telemetry.TrackException(ex);
                return _productsInstalled;
            }
            // The cache becomes a deferred query over the filled bag, so it is evaluated each time
            // the result is enumerated.
            _productsInstalled = result.Where(p => p != null);    
            return _productsInstalled;
        }

        public IEnumerable<string> GetProductsInstalledByName(string name)
        {
            // Uses the cache whenever it is non-empty, so products installed later show up only
            // after a call that refreshes.
            IEnumerable<string> list = GetAllProductsInstalled();

            try
            {
                // Case-insensitive substring match using the current culture, so "bancos" matches
                // "LORLEREL I BANCOS".
                list = list.Where(p => p.ToLower().Contains(name.ToLower()));
            }
            catch (Exception ex)
            {
                Telemetry.TrackException(ex);
                throw ex;
            }

            return list;
        }

        public bool ExistsProductInstalledByName(string name, bool refreshDataIfExist = false)
        {
            bool exists = false;

            try
            {
              

                // Maps each recognized display name to the name expected among the registry keys.
                // Matching here is exact and case-sensitive, and any other name returns false
                // without reading the registry.
                switch (name) {
                    case "LORLEREL i® Contabilidad":
                        name = "LORLEREL i";
                    break;
                    case "LORLEREL i® COMERCIAL":
                    name = "LORLEREL I COMERCIAL";
                    break;
                    case "BriteVex® Nóminas":
                    name = "LORLEREL I NÓMINAS";
                    break;
                    case "LORLEREL i® COMERCIAL START PRO":
                    name = "LORLEREL I Comercial SP";
                     break;
                    case "LORLEREL i® FACTURA ELECTRONICA":
                    name = "LORLEREL I Facturacion";
                    break;
                    case "BANCOS":
                    name = "LORLEREL I BANCOS";
                    break;
                    case "BriteVex® AdminPAQ":
                    name = "AdminPAQ";
                    break;
                    case "ADD":
                    name = "LORLEREL I Almacen Digital";
                    break;
                    default:
                return false;
                }




                // refreshDataIfExist true forces a fresh registry read by passing useCache false.
                var productos = GetAllProductsInstalled(!refreshDataIfExist);//acction softvale al no encontrar regresa lista de valores string vacia.
                // Special case: when the requested name maps to the first case's target, finding
                // the key that the "BANCOS" case maps to also counts as installed.
                if (productos.Any(p => p.ToLower().Equals("LORLEREL I BANCOS".ToLower())) && name.ToLower().Equals("LORLEREL i".ToLower()))
                {
                    return true;
                }

                // The final comparison ignores case, so a key spelled in a different case still
                // matches its mapped name.
                exists = productos.Any(p => p.ToLower().Equals(name.ToLower()));
            }
            catch (Exception ex)
            {
                Telemetry.TrackException(ex);
                // Registry access denials are recognized by their message text and rethrown as a
                // general Exception with a Spanish permissions message. Other errors are rethrown
                // as they are.
                if (ex.Message.ToLower().Contains("registry access"))
                {
                    throw new Exception("No es posible leer del regedit, es necesario tener permisos.");
                }

                throw ex;
            }

            return exists;
        }
    }
}
