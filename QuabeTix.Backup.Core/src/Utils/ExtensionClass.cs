/*
 * Static helpers for the backup core. They clean up strings, GZip and Base64 text, read timestamps
 * and executable versions, and check product installations through the registry. They also control
 * Windows services, prune log files, read a version from JSON inside a zip, and enforce free disk
 * space. Many methods report exceptions through Telemetry.TrackException, then either rethrow or
 * return a default such as an empty string, false or -1, so callers must know which failure style
 * each one uses. The installation checks choose 64-bit or 32-bit registry paths by
 * Environment.Is64BitOperatingSystem, then branch on substrings of the product's INSTALLED_NAME.
 * The class holds no fields of its own.
 */
using QuabeTix.Backup.Core.Constants;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Security.Principal;
using System.ServiceProcess;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace QuabeTix.Backup.Core.Utils
{
    public static class ExtensionClass
    {
        /// <summary>
        /// Remove special Characters from string
        /// </summary>
        /// <param name="str">string to remove special characters</param>
        /// <returns>String without special characters</returns>
        public static string RemoveSpecialCharacters(this string str)
        {
            // Each run of one or more characters outside ASCII letters, digits, underscore, space
            // and the listed accented vowels and ñ collapses into a single underscore. For
            // example, "a#$b" becomes "a_b", while "año 1" is left unchanged.
            return Regex.Replace(str, "[^a-zA-Z0-9_áÁéÉíÍóÓúÚñÑ ]+", "_", RegexOptions.Compiled);
        }
        /// <summary>
        /// Replace the simple space with '_'
        /// </summary>
        /// <param name="str">String to replace char in it</param>
        /// <returns>String replaced</returns>
        public static string ReplaceSpaceToUnderscore(this string str)
        {
            // Only the ordinary space is replaced, so "a b" becomes "a_b". Tabs and other
            // whitespace pass through untouched.
            return str.Replace(" ", "_");
        }
        /// <summary>
        /// Replace the accents characters to remove accents
        /// </summary>
        /// <param name="str">String to replace characters from</param>
        /// <returns>String without accents</returns>
        public static string ReplaceAccents(this string str)
        {
            // Only lowercase accented vowels are folded, so "Nóminas" becomes "Nominas". Uppercase
            // accented letters and ñ pass through unchanged.
            return str.Replace("ó", "o").Replace("á", "a").Replace("é", "e").Replace("í", "i").Replace("ú", "u");
        }
        /// <summary>
        /// Compress a String
        /// </summary>
        /// <param name="s">String to convert to compress bytes</param>
        /// <returns>A compressed string</returns>
        public static string Compress(this string s)
        {
            string result = string.Empty;
            try
            {
                // The text is encoded as UTF-16 (Encoding.Unicode), so the result only round-trips
                // through Decompress, which decodes with the same encoding.
                using (var msi = new MemoryStream(System.Text.Encoding.Unicode.GetBytes(s)))
                using (var mso = new MemoryStream())
                {
                    // The GZipStream must be disposed before mso is read, because disposal writes
                    // the final compressed block and the gzip footer. Reading inside this block
                    // would give truncated data.
                    using (var gs = new GZipStream(mso, CompressionMode.Compress))
                    {
                        msi.CopyTo(gs);
                    }
                    // ToArray still works after the GZipStream has closed mso, because
                    // MemoryStream.ToArray is allowed on a closed stream. The compressed bytes are
                    // returned as Base64 text.
                    result = Convert.ToBase64String(mso.ToArray());

                }
            }
            catch (Exception exception)
            {
                // Unlike Decompress, a failure here is recorded and then rethrown, so the caller
                // sees it.
                Telemetry.TrackException(exception);
                throw exception;
            }

            return result;
        }
        /// <summary>
        /// Decompress a string
        /// </summary>
        /// <param name="s">String compressed</param>
        /// <returns>String decompressed</returns>
        public static string Decompress(this string s)
        {
            // On any failure, such as invalid Base64 or data that is not gzip, the exception goes
            // to telemetry and this empty string is returned. Callers therefore cannot tell a
            // failed decompression from an empty original.
            string result = string.Empty;
            try
            {
                using (var msi = new MemoryStream(Convert.FromBase64String(s)))
                using (var mso = new MemoryStream())
                {
                    using (var gs = new GZipStream(msi, CompressionMode.Decompress))
                    {
                        // The inner using ends the GZipStream before mso is read, so all
                        // decompressed bytes are in mso when ToArray runs.
                        gs.CopyTo(mso);
                    }
                    // Decodes as UTF-16 to match the encoding Compress used.
                    result = System.Text.Encoding.Unicode.GetString(mso.ToArray());
                }
            }
            catch (Exception exception)
            {
                Telemetry.TrackException(exception);
            }

            return result;
        }
        /// <summary>
        /// Gets the name of a method using the special 'CallerMemberName' attribute
        /// </summary>
        /// <param name="name">Callercarrier name if no have value use __FUNCTION__</param>
        /// <returns>Name of the method where the call was maked</returns>
        public static string GetMethodName([CallerMemberName] string name = "") => name;

        public static string GetDateTime()
        {
            // The sortable "s" format yields yyyy-MM-ddTHH:mm:ss in local time. Removing colons
            // and dashes gives a compact stamp such as yyyyMMddTHHmmss, with the 'T' kept.
            var result = System.DateTime.Now.ToString("s").Replace(":", string.Empty);
            result = result.Replace("-", string.Empty);
            result = result.Replace(" ", string.Empty);
            return result;
        }

        /// <summary>
        /// Get version of a exe
        /// </summary>
        /// <param name="pathToExe"> path to exe file </param>
        /// <returns> return version </returns>
        public static int GetVersion(string pathToExe)
        {
            // On any failure the method returns -1 rather than this 0, so callers can tell an
            // unreadable file from a real version.
            int majorVersion = 0;
            try
            {
                string version = FileVersionInfo.GetVersionInfo(pathToExe).ProductVersion;

                // Takes the digits before the first dot, so ProductVersion "12.3.0" gives 12. A
                // missing file, a version with no dot, or a non-numeric prefix all end in the
                // catch and return -1.
                majorVersion = int.Parse(version.Substring(0, version.IndexOf('.')));
            }
            catch (Exception exception)
            {
                Telemetry.TrackException(exception);
                return -1;
            }

            return majorVersion;
        }

        public static string CalculateMD5(this string filename)
        {
            try
            {
                using (var md5 = MD5.Create())
                {
                    using (var stream = File.OpenRead(filename))
                    {
                        // BitConverter gives "AB-CD-..." form, so dashes are stripped and letters
                        // lowered to produce 32 lowercase hex characters.
                        return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "").ToLowerInvariant();
                    }
                }
            }
            catch (Exception exception)
            {

                // Any failure, such as a missing or locked file, returns an empty string and is
                // not sent to telemetry.
                return "";
            }
        }

        public static async Task<bool> ValidateTypeInstallAsync(IProductContants productConstant)
        {
            // Stays false and is returned when no name substring matches or when an exception is
            // caught.
            bool validateType = false;

            RegistryUtil registryUtil = new RegistryUtil();
            ConfigFileUtil configFileUtil = new ConfigFileUtil();
            try
            {
                if (Environment.Is64BitOperatingSystem)
                {
                    // Tests are first-match on the lowercased name. "comercial pro" must stay
                    // ahead of "comercial", or the broader test would take those names. "add" is
                    // checked last, so a name matching an earlier substring never reaches it.
                    if (productConstant.INSTALLED_NAME.ToLower().Contains("contabilidad"))
                    {
                        string patch = new ProductContants.Contabilidad().ROOT_REGISTRY_PATH_VERSION;
                        string tipoInstalacion = registryUtil.GetKeyByPath(patch, "TIPOINSTALACION");
                        // The install-type value read from the registry is compared as text. Most
                        // branches expect "3", some expect "303", and the branch at the adminpaq
                        // test accepts "4" or "5".
                        return tipoInstalacion.ToString() == "3" ? true : false;

                    }
                    else if (productConstant.INSTALLED_NAME.ToLower().Contains("bancos"))
                    {
                        string patch = new ProductContants.BANCOS().ROOT_REGISTRY_PATH_BANCOS_VERSION;
                        string tipoInstalacion = registryUtil.GetKeyByPath(patch, "TIPOINSTALACION");
                        return tipoInstalacion.ToString() == "3" ? true : false;

                    }
                    else if (productConstant.INSTALLED_NAME.ToLower().Contains("comercial pro"))
                    {

                        // Only on 64-bit systems does a name containing "comercial pro" pass
                        // without any registry read.
                        return true;
                    }
                    else if (productConstant.INSTALLED_NAME.ToLower().Contains("comercial"))
                    {
                        string patch = new ProductContants.Comercial().ROOT_REGISTRY_PATH_VERSION;
                        string tipoInstalacion = registryUtil.GetKeyByPath(patch, "TIPOINSTALACION");
                        return tipoInstalacion.ToString() == "303" ? true : false;

                    }
                    else if (productConstant.INSTALLED_NAME.ToLower().Contains("nóminas"))
                    {
                        // This branch reads its path from TYPE_INSTALL and the value name
                        // "TipoInstalacion" in mixed case, unlike the other branches.
                        string patch = new ProductContants.Nominas().TYPE_INSTALL;
                        string tipoInstalacion = registryUtil.GetKeyByPath(patch, "TipoInstalacion").ToString();
                        return tipoInstalacion == "3" ? true : false;

                    }
                    else if (productConstant.INSTALLED_NAME.ToLower().Contains("factura"))
                    {
                        string patch = new ProductContants.Facturacion().ROOT_REGISTRY_PATH_VERSION;
                        string tipoInstalacion = registryUtil.GetKeyByPath(patch, "TIPOINSTALACION");
                        return tipoInstalacion.ToString() == "3" ? true : false;

                    }
                    else if (productConstant.INSTALLED_NAME.ToLower().Contains("adminpaq"))
                    {
                        string patch = new ProductContants.AdminPAQ().ROOT_REGISTRY_PATH_VERSION;
                        string tipoInstalacion = registryUtil.GetKeyByPath(patch, "TIPOINSTALACION");
                        if (tipoInstalacion == "4" || tipoInstalacion == "5")
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }

                    }
                    else if (productConstant.INSTALLED_NAME.ToLower().Contains("add"))
                    {
                        string patch = new ProductContants.ADD().ROOT_REGISTRY_PATH_VERSION;
                        string tipoInstalacion = registryUtil.GetKeyByPath(patch, "TIPOINSTALACION");
                        return tipoInstalacion.ToString() == "303" ? true : false;

                    }

                }
                else
                {
                    // The 32-bit branch mirrors the 64-bit one with the _32 registry paths. It has
                    // no "comercial pro" case, so such names fall into the "comercial" test and
                    // need "303".
                    if (productConstant.INSTALLED_NAME.ToLower().Contains("contabilidad"))
                    {
                        string patch = new ProductContants.Contabilidad().ROOT_REGISTRY_PATH_VERSION_32;
                        string tipoInstalacion = registryUtil.GetKeyByPath(patch, "TIPOINSTALACION");
                        return tipoInstalacion.ToString() == "3" ? true : false;

                    }
                    else if (productConstant.INSTALLED_NAME.ToLower().Contains("bancos"))
                    {
                        string patch = new ProductContants.BANCOS().ROOT_REGISTRY_PATH_BANCOS_VERSION_32;
                        string tipoInstalacion = registryUtil.GetKeyByPath(patch, "TIPOINSTALACION");
                        return tipoInstalacion.ToString() == "3" ? true : false;

                    }
                    else if (productConstant.INSTALLED_NAME.ToLower().Contains("comercial"))
                    {
                        string patch = new ProductContants.Comercial().ROOT_REGISTRY_PATH_VERSION_32;
                        string tipoInstalacion = registryUtil.GetKeyByPath(patch, "TIPOINSTALACION");
                        return tipoInstalacion.ToString() == "303" ? true : false;

                    }
                    else if (productConstant.INSTALLED_NAME.ToLower().Contains("nóminas"))
                    {
                        string patch = new ProductContants.Nominas().TYPE_INSTALL_32;
                        string tipoInstalacion = registryUtil.GetKeyByPath(patch, "TipoInstalacion").ToString();
                        return tipoInstalacion == "3" ? true : false;

                    }
                    else if (productConstant.INSTALLED_NAME.ToLower().Contains("factura"))
                    {
                        string patch = new ProductContants.Facturacion().ROOT_REGISTRY_PATH_VERSION_32;
                        string tipoInstalacion = registryUtil.GetKeyByPath(patch, "TIPOINSTALACION");
                        return tipoInstalacion.ToString() == "3" ? true : false;

                    }
                    else if (productConstant.INSTALLED_NAME.ToLower().Contains("adminpaq"))
                    {
                        string patch = new ProductContants.AdminPAQ().ROOT_REGISTRY_PATH_VERSION_32;
                        string tipoInstalacion = registryUtil.GetKeyByPath(patch, "TIPOINSTALACION");
                        if (tipoInstalacion == "4" || tipoInstalacion == "5")
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else if (productConstant.INSTALLED_NAME.ToLower().Contains("add"))
                    {
                        string patch = new ProductContants.ADD().ROOT_REGISTRY_PATH_VERSION_32;
                        string tipoInstalacion = registryUtil.GetKeyByPath(patch, "TIPOINSTALACION");
                        return tipoInstalacion.ToString() == "303" ? true : false;
                    }
                }
            }
            catch (Exception exception)
            {
                // Exceptions are recorded and swallowed, so the method then returns false.
                Telemetry.TrackException(exception);
            }

            return validateType;
        }

        /// <summary>
        /// Validate the major version installed if is >= what is waiting send true, else false
        /// </summary>
        /// <param name="productConstant"> Product constant with information </param>
        /// <returns> a tuple with the validation result and the major version get </returns>
        public static (bool, int) ValidateMajorVersion(IProductContants productConstant, IRegistryUtil registryUtil = null)
        {
            bool validMajorVersion = true;
            // Callers may pass an IRegistryUtil. Otherwise a fresh RegistryUtil is used for every
            // registry read in this call.
            registryUtil = registryUtil ?? new RegistryUtil();

            int major;

            try
            {
                if (Environment.Is64BitOperatingSystem)
                {
                    if (productConstant.INSTALLED_NAME.Contains("ADD"))
                    {
                        Console.WriteLine("ADD");
                    }
                    if (productConstant.INSTALLED_NAME.Contains("START PRO"))
                    {
                        Console.WriteLine("stop");
                    }
                    // Reads the install directory: the value named by BASE_DIRECTORY under
                    // ROOT_REGISTRY_PATH_VERSION.
                    string directory = registryUtil.GetKeyByPath(productConstant.ROOT_REGISTRY_PATH_VERSION, productConstant.BASE_DIRECTORY);

                    // This "ADD" test is case-sensitive, unlike ValidateTypeInstallAsync. For such
                    // names the registry value itself is treated as the file path; for others
                    // EXE_NAME is appended to the directory.
                    if (productConstant.INSTALLED_NAME.Contains("ADD"))
                    {
                        major = GetVersion(directory);
                    }
                    else
                    {
                        major = GetVersion(Path.Combine(directory, productConstant.EXE_NAME));
                    }

                    // GetVersion returns -1 when the executable cannot be read, so that case falls
                    // through to the fallbacks below. For example, installed 12 with MAJOR_VERSION
                    // 13 goes on to the name tests.
                    if (major >= productConstant.MAJOR_VERSION)
                    {
                        validMajorVersion = true;
                    }
                    else if (productConstant.INSTALLED_NAME.ToLower().Contains("contabilidad"))
                    {
                        if (registryUtil.ExistsProductInstalledByName("BANCOS", false))
                        {
                            var verMajor = GetVersion(Path.Combine(registryUtil.GetKeyByPath(new ProductContants.BANCOS().ROOT_REGISTRY_PATH_BANCOS_VERSION, new ProductContants.BANCOS().BASE_DIRECTORY), new ProductContants.BANCOS().BANCOS_EXE_NAME));
                            if (verMajor >= productConstant.MAJOR_VERSION)
                            {
                                validMajorVersion = true;
                            }
                            else
                            {
                                validMajorVersion = false;
                            }
                        }
                        else
                        {
                            validMajorVersion = false;
                        }
                    }
                    else if (productConstant.INSTALLED_NAME.ToLower().Contains("comercial start sp"))
                    {
                        // Here BASE_DIRECTORY is combined directly as a filesystem path, not used
                        // as a registry value name.
                        if (GetVersion(Path.Combine(productConstant.BASE_DIRECTORY, productConstant.EXE_NAME)) >= productConstant.MAJOR_VERSION)
                        {
                            validMajorVersion = true;
                        }
                    }
                    else
                    {
                        validMajorVersion = false;
                    }
                }
                else
                {
                    string directory = registryUtil.GetKeyByPath(productConstant.ROOT_REGISTRY_PATH_VERSION_32, productConstant.BASE_DIRECTORY);

                    // Same choice as the 64-bit branch: the raw registry value for "ADD" names,
                    // otherwise the directory plus EXE_NAME.
                    major = productConstant.INSTALLED_NAME.Contains("ADD") ? GetVersion(directory) : GetVersion(Path.Combine(directory, productConstant.EXE_NAME));

                    if (major >= productConstant.MAJOR_VERSION)
                    {
                        validMajorVersion = true;
                    }
                    else if (productConstant.INSTALLED_NAME.Contains("Contabilidad"))
                    {
                        if (registryUtil.ExistsProductInstalledByName("BANCOS", false))
                        {
                            var verMajor = GetVersion(Path.Combine(registryUtil.GetKeyByPath(new ProductContants.BANCOS().ROOT_REGISTRY_PATH_BANCOS_VERSION_32, new ProductContants.BANCOS().BASE_DIRECTORY), new ProductContants.BANCOS().BANCOS_EXE_NAME));
                            if (verMajor >= productConstant.MAJOR_VERSION)
                            {
                                validMajorVersion = true;
                            }
                            else
                            {
                                validMajorVersion = false;
                            }
                        }
                        else
                        {
                            validMajorVersion = false;
                        }
                    }
                    else
                    {
                        validMajorVersion = false;
                    }
                }
            }
            catch (Exception exception)
            {
                // Unlike ValidateTypeInstallAsync, failures are recorded and then rethrown to the
                // caller.
                Telemetry.TrackException(exception);
                throw exception;
            }

            // The returned major is always the product's own version, even when the BANCOS
            // fallback decided the flag.
            return (validMajorVersion, major);
        }

        /// <summary>
        /// Convert a standar unix timestamp format in second to DateTime value
        /// </summary>
        public static DateTime UnixTimeStampToDateTimeSeconds(double unixTimeStamp)
        {
            // Unix timestamp is seconds past epoch
            DateTime dateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
            // Seconds are added to the UTC epoch and then converted to the machine's local zone.
            // For example, 86400 gives one day after the epoch in UTC, shown in local time.
            dateTime = dateTime.AddSeconds(unixTimeStamp).ToLocalTime();
            return dateTime;
        }

        /// <summary>
        /// Convert a standar unix timestamp format to milliseconds to DateTime value
        /// </summary>
        public static DateTime UnixTimeStampToDateTimeMilliseconds(double unixTimeStamp)
        {
            DateTime dateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
            // Same conversion in milliseconds, so 1500 gives one and a half seconds after the
            // epoch.
            dateTime = dateTime.AddMilliseconds(unixTimeStamp).ToLocalTime();
            return dateTime;
        }

        public static bool IsUserAdministrator()
        {
            //bool value to hold our return value
            bool isAdmin;
            try
            {
                //get the currently logged in user
                WindowsIdentity user = WindowsIdentity.GetCurrent();
                WindowsPrincipal principal = new WindowsPrincipal(user);
                // The check uses the current process token. Under UAC, an unelevated process of an
                // administrator account therefore reports false.
                isAdmin = principal.IsInRole(WindowsBuiltInRole.Administrator);
            }
            catch (UnauthorizedAccessException ex)
            {
                Telemetry.TrackException(ex);
                isAdmin = false;
            }
            catch (Exception ex)
            {
                Telemetry.TrackException(ex);
                // Any failure counts as not administrator. The result is traced either way before
                // returning.
                isAdmin = false;
            }
            Telemetry.TrackTrace("isAdmin: " + isAdmin.ToString());
            return isAdmin;
        }

        public static void StartService(this string serviceName)
        {
            try
            {
                ServiceController service = new ServiceController(serviceName);
                service.Start();
                TimeSpan timeout = new TimeSpan(0, 0, 4);
                // Waits at most 4 seconds for Running. A timeout, an already-running service or a
                // missing service all raise exceptions that the empty catch discards, so the
                // caller gets no signal of the outcome.
                service.WaitForStatus(ServiceControllerStatus.Running, timeout);
            }
            catch (Exception exception) { }
        }

        public static void StopService(this string serviceName)
        {
            try
            {
                ServiceController service = new ServiceController(serviceName);
                service.Stop();
                TimeSpan timeout = new TimeSpan(0, 0, 4);
                // Waits at most 4 seconds for Stopped, with the same silent handling of every
                // failure as StartService.
                service.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
            }
            catch (Exception exception) { }

        }

        public static string StatusService(this string serviceName)
        {
            var status = "";
            ServiceController service = new ServiceController(serviceName);

            // Maps the service state to Spanish display text. ContinuePending and PausePending
            // fall to the default text. Status throws if the service does not exist, and nothing
            // here catches that.
            switch (service.Status)
            {
                case ServiceControllerStatus.Running:
                    return status + "En ejecución";
                case ServiceControllerStatus.Stopped:
                    return status + "Detenido";
                case ServiceControllerStatus.Paused:
                    return status + "Pausado";
                case ServiceControllerStatus.StopPending:
                    return status + "Deteniéndose";
                case ServiceControllerStatus.StartPending:
                    return status + "Iniciando";
                default:
                    return status + "En estado de cambio";
            }
        }

        public static void DeleteLog()
        {
            try
            {
                string path = "";
                int logInMb = 0;
                // With a debugger attached, the method resolves the folder five levels up and
                // reads the "DeleteLogInDebbug:MB" setting. Otherwise it uses the current
                // directory and "DeleteLog:MB".
                if (System.Diagnostics.Debugger.IsAttached)
                {
                    path = Path.GetFullPath(@"..\..\..\..\..\");
                    // The Configuration value is preferred, and ConfigurationInstall is used when
                    // it is empty. The chosen value is trimmed and decrypted with
                    // CryptoUtility.DecryptRijndael.
                    var encriptedValue = CryptoUtility.DecryptRijndael(String.IsNullOrEmpty(SettingsUtil.Configuration["DeleteLogInDebbug:MB"]) ? SettingsUtil.ConfigurationInstall["DeleteLogInDebbug:MB"].Trim() : SettingsUtil.Configuration["DeleteLogInDebbug:MB"].Trim(), "SETTINGS_KEY_PLACEHOLDER");
                    // Commas are stripped before parsing, so a decrypted "1,024" gives 1024 MB. An
                    // empty decrypted value gives -1, which disables pruning.
                    logInMb = string.IsNullOrEmpty(encriptedValue) ? -1 : Int32.Parse(encriptedValue.Replace(",", ""));
                }
                else
                {
                    path = System.IO.Directory.GetCurrentDirectory();
                    var encryptedValue = CryptoUtility.DecryptRijndael(string.IsNullOrEmpty(SettingsUtil.Configuration["DeleteLog:MB"]) ? SettingsUtil.ConfigurationInstall["DeleteLog:MB"].Trim() : SettingsUtil.Configuration["DeleteLog:MB"].Trim(), "SETTINGS_KEY_PLACEHOLDER");
                    logInMb = string.IsNullOrEmpty(encryptedValue) ? -1 : Int32.Parse(encryptedValue.Replace(",", ""));
                }

                // A limit of zero or below skips the size check entirely.
                if (logInMb > 0)
                {
                    string logPath = Path.Combine(path, "Logs");
                    long kilobytesCount = 0;
                    DirectoryInfo directory = new DirectoryInfo(logPath);
                    foreach (FileInfo file in directory.GetFiles())
                    {
                        FileInfo info = new FileInfo(file.FullName);
                        // Integer division truncates each file on its own, so files under 1 KB add
                        // nothing. For example, three 900-byte files total 0 KB.
                        kilobytesCount += info.Length / 1024;
                    }

                    // The long cast keeps the product from overflowing int for large limits. For
                    // example, 50 MB becomes a 51200 KB threshold. When it is exceeded, every file
                    // directly in Logs is deleted, not only the oldest.
                    if (kilobytesCount > (long)logInMb * 1024)
                    {
                        foreach (FileInfo file in directory.GetFiles())
                        {
                            File.Delete(file.FullName);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // A missing Logs folder, a parse failure or a locked file all end here. The
                // exception is discarded, and deletion stops at the first file that fails.
                exception.ToString();
            }
        }

        /// <summary>
        /// Allow to read a string from HKEY_LOCAL_MACHINE
        /// </summary>
        /// <param name="path">General path</param>
        /// <param name="key">Name key</param>
        public static string HKLM_GetString(String path, String key)
        {
            try
            {
                RegistryKey rk = Registry.LocalMachine.OpenSubKey(path);
                // A missing key gives an empty string, and any exception in the try also returns
                // an empty string.
                if (rk == null) return "";
                // A missing value name makes GetValue return null, so null rather than "" comes
                // back. A non-string value, such as a DWORD, fails the cast and yields "".
                return (String)rk.GetValue(key);
            }
            catch { return ""; }
        }

        /// <summary>
        /// Returns a friendly name to the System Operative that contains a complete name, with the reference of Microsoft 
        /// "Microsoft Windows XP Professional" or "Microsoft Windows 7 Starter".
        /// </summary>
        /// <returns>Friendly name to the System Operative</returns>
        public static string FriendlyNameSO()
        {
            String ProductName = HKLM_GetString(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ProductName");
            String CSDVersion = HKLM_GetString(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "CSDVersion");


            // Adds "Microsoft " when absent and appends CSDVersion after a space. For example,
            // "Windows 7 Professional" with "Service Pack 1" gives "Microsoft Windows 7
            // Professional Service Pack 1".
            if (ProductName != "")
                return (ProductName.StartsWith("Microsoft") ? "" : "Microsoft ") + ProductName +
                            (CSDVersion != "" ? " " + CSDVersion : "");
            else
                return "";
        }

        public static string MessageRepleace(this string str)
        {
            // Known English error fragments are translated to Spanish in order, and text that
            // matches nothing passes through unchanged. "The server was not found or was not
            // accessible" must stay before "The server was not found", or the longer phrase would
            // be only partly translated.
            return str.Replace("One or more errors occurred.", "Uno o más errores ocurrieron.")
                        .Replace("Unable to read data from the transport connection", "No se pueden transportar los datos por la conexión")
                        .Replace("A network-related or instance-specific error occurred while establishing a connection to SQL Server", $"Se produjo un error relacionado con la red o {Environment.NewLine}la instancia al establecer una conexión con SQL Server")
                        .Replace("The server was not found or was not accessible", $"El servidor no se encontró o no estaba accesible.")
                        .Replace("The server was not found", "No se encontró el servidor.")
                        .Replace("Verify that the instance name is correct and that SQL Server is configured to allow remote connections.", $"Verifique que el nombre de la instancia sea correcto y {Environment.NewLine}que SQL Server esté configurado para permitir conexiones remotas.")
                        .Replace("(provider: Named Pipes Provider, error: 40 – Could not open a connection to SQL Server)", $"(proveedor: proveedor de canalizaciones con nombre, {Environment.NewLine}error: 40 - No se pudo abrir una conexión a SQL Server)")
                        .Replace("Could not find a part of the path", "No se pudo encontrar la ruta");
        }

        public static string GetADDVersion(string path, string file)
        {
            string version = string.Empty;
            try
            {
                string file_path = path + "\\" + file + ".zip";

                string json_path = AssemblyHelper.GetSpecifiedDirectory() + "\\jsonFile.json";

                if (!File.Exists(json_path))
                {
                    File.Create(json_path).Close();
                }

                using (ZipArchive archive = ZipFile.OpenRead(file_path))
                {
                    // Every entry ending in .json is extracted in turn to the same file. When
                    // several exist, the last one read decides the result.
                    foreach (ZipArchiveEntry entry in archive.Entries)
                    {
                        if (entry.FullName.EndsWith(".json", StringComparison.OrdinalIgnoreCase))
                        {
                            // The overwrite flag lets each JSON entry replace the previous
                            // extraction.
                            entry.ExtractToFile(json_path, true);

                            using (StreamReader f = new StreamReader(json_path))
                            {
                                // A JSON entry without a ProductVersion token sets version to
                                // null, which overwrites any earlier value found.
                                version = (string)JObject.Parse(f.ReadToEnd()).SelectToken("ProductVersion");
                            }
                        }
                    }
                }

            }
            catch (Exception exception)
            {
                Telemetry.TrackException(exception);
            }
            finally
            {
                // The extracted file is removed whether or not reading succeeded.
                if (File.Exists(AssemblyHelper.GetSpecifiedDirectory() + "\\jsonFile.json"))
                {
                    File.Delete(AssemblyHelper.GetSpecifiedDirectory() + "\\jsonFile.json");
                }
            }

            // Returns an empty string when the archive cannot be read or holds no JSON entry.
            return version;
        }

        /// <summary>
        /// Verifica el espacio en disco del path donde se encuentra corriendo la utilidad
        /// espacio libre de  10GB minimo
        ///</summary>
        ///<exception cref="Exception">Es necesario tener mínimo 10GB de espacio libre en disco duro.</exception>
        ///<exception cref="Exception">No fué posible leer la información de la unidad {unidad}</exception>
        ///<exception cref="Exception">No fué posible acceder a la unidad {unidad}</exception>
        public static void ValidateHDSpace()
        {
            string path = AssemblyHelper.GetSpecifiedDirectory();

            try
            {
                DriveInfo[] AllDrives = DriveInfo.GetDrives();
                bool flag = false;

                foreach (DriveInfo d in AllDrives)
                {
                    // Matches a drive when its root name, such as "c:\", appears
                    // case-insensitively in the application directory. The first drive in
                    // GetDrives order that matches decides the result.
                    if (path.ToLower().Contains(d.Name.ToLower()))
                    {
                        flag = true;
                        bool FreeSpace = true;

                        try
                        {
                            // The threshold is 10,000,000,000 bytes in decimal units, which is
                            // about 9.31 GiB.
                            if (d.TotalFreeSpace < 10000000000) // 10GB
                            {
                                FreeSpace = false;
                            }
                        }
                        catch (Exception)
                        {
                            // Errors reading drive data, such as a drive that is not ready, are
                            // rethrown with a message naming the drive.
                            throw new Exception("No fue posible leer la información de la unidad " + d.Name + ".");
                        }

                        if (!FreeSpace)
                        {
                            throw new Exception("Es necesario tener mínimo 10GB de espacio libre en disco duro.");
                        }

                        // Only the first matching drive is checked.
                        break;
                    }
                }

                if (!flag)
                {
                    // Takes the path up to and including the first backslash, so "D:\App" reports
                    // "D:\".
                    string unidad = path.Substring(0, (path.IndexOf("\\") + 1));
                    throw new Exception("No fue posible acceder a la unidad " + unidad + ".");
                }
            }
            catch (Exception exception)
            {
                // Both the method's own messages and unexpected errors are recorded and rethrown
                // to the caller.
                Telemetry.TrackException(exception);
                throw exception;
            }
        }

        public static string CleanString(string str)
        {
            // Removes only the characters ( ) & # and $, so "A&B (x)" becomes "AB x". A null
            // argument throws.
            return str.Replace("(", "")
                      .Replace(")", "")
                      .Replace("&", "")
                      .Replace("#", "")
                      .Replace("$", "");
        }
    }
}
