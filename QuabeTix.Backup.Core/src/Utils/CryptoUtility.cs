/*
 * Prepares a backup for sending: it zips a backup folder, packs the matching files into an
 * AES-protected zip under a random password, and encrypts that password with the public key of a
 * certificate that is downloaded and chain-checked at run time. EncryptInterface and
 * EncryptInterfaceFE drive that path, calling GeneratePassword, EncryptFiles and EncryptPasswordPK
 * in turn, and return the RSA-encrypted key with the protected zip's path and name.
 * EncryptRijndael and DecryptRijndael form a separate pair keyed by the static Inputkey and a
 * caller-supplied salt, which CalculatedComputerRelatedSalt can bind to the current machine.
 * EncryptL3 and DecryptL3 form a third pair keyed entirely by static fields. Exceptions, durations
 * and sizes are reported to telemetry throughout.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using ICSharpCode.SharpZipLib.Zip;
using System.IO.Compression;
using Microsoft.ApplicationInsights.DataContracts;
using System.Collections.Generic;

namespace QuabeTix.Backup.Core.Utils
{
    /// <summary>
    /// Holds no mutable state; its only fields are read-only key material shared by the Rijndael
    /// and L3 methods.
    /// </summary>
    public static class CryptoUtility
    {
        /// <summary>
        /// ASCII salt for PasswordDeriveBytes in EncryptL3 and DecryptL3; changing it, or any other
        /// L3 field below, makes earlier L3 ciphertext undecryptable.
        /// </summary>
        static readonly string saltValue = "SALT_PLACEHOLDER";
        /// <summary>
        /// Hash name passed to PasswordDeriveBytes for L3 key derivation.
        /// </summary>
        static readonly string hashAlgorithm = "SHA1";
        /// <summary>
        /// Iteration count for the L3 PasswordDeriveBytes derivation.
        /// </summary>
        static readonly int passwordIterations = 2;
        /// <summary>
        /// IV for both L3 methods, taken as ASCII; CBC with a 128-bit block needs it to encode to
        /// exactly 16 bytes.
        /// </summary>
        static readonly string initVector = "IV_PLACEHOLDER16";
        /// <summary>
        /// L3 key length in bits; keySize / 8 gives the 32 key bytes pulled from
        /// PasswordDeriveBytes.
        /// </summary>
        static readonly int keySize = 256;
        /// <summary>
        /// Passphrase from which the L3 key is derived.
        /// </summary>
        static readonly string passPhrase = "PASSPHRASE_PLACEHOLDER";
        /// <summary>
        /// Password for Rfc2898DeriveBytes in NewRijndaelManaged, so every Rijndael ciphertext
        /// depends on it and the salt; EncryptPasswordPK also passes it as the salt when decrypting
        /// its configuration values.
        /// </summary>
        internal const string Inputkey = "INPUT_KEY_PLACEHOLDER";

        /// <summary>
        /// Returns Length characters, exactly NonAlphaNumericChars of them from the symbol set and
        /// the rest from the letter-and-digit set, at shuffled positions; EncryptInterface asks for
        /// 20 with 8, giving 12 letters or digits and 8 symbols. Zero symbols is allowed; a
        /// non-positive Length, a negative count or more symbols than Length throws
        /// ArgumentOutOfRangeException, which is logged and rethrown.
        /// </summary>
        public static string GeneratePassword(int Length, int NonAlphaNumericChars)
        {
            string password = string.Empty;
            try
            {
                string allowedChars = "abcdefghijkmnopqrstuvwxyzABCDEFGHJKLMNOPQRSTUVWXYZ0123456789";
                string allowedNonAlphaNum = "!@#$%^&*()_-+=[{]};:<>|./?";
                // Cryptographic source for every draw, sampled through NextRandomInt.
                RandomNumberGenerator rd = RandomNumberGenerator.Create();

                if (NonAlphaNumericChars > Length || Length <= 0 || NonAlphaNumericChars < 0)
                    throw new ArgumentOutOfRangeException();

                char[] pass = new char[Length];
                int[] pos = new int[Length];
                int i = 0, j = 0, temp = 0;
                bool flag = false;

                // Random the position values of the pos array for the string Pass
                while (i < Length - 1)
                {
                    // Builds pos as a permutation of 0..Length-1: unfilled slots still hold 0, so
                    // a drawn 0 always counts as taken and is redrawn, and the loop fills only the
                    // first Length-1 slots with distinct values 1..Length-1, leaving pos[Length-1]
                    // at 0. For Length 3, pos ends as [1,2,0] or [2,1,0].
                    j = 0; flag = false;
                    temp = NextRandomInt(rd, Length);
                    for (j = 0; j < Length; j++)
                        if (temp == pos[j])
                        {
                            flag = true;
                            // Setting j to Length ends the scan as soon as a duplicate is found.
                            j = Length;
                        }

                    // Only a new value advances i; a duplicate is simply drawn again.
                    if (!flag)
                    {
                        pos[i] = temp;
                        i++;
                    }
                }

                // Random the AlphaNumericChars
                for (i = 0; i < Length - NonAlphaNumericChars; i++)
                    pass[i] = allowedChars[NextRandomInt(rd, allowedChars.Length)];

                // Random the NonAlphaNumericChars
                for (i = Length - NonAlphaNumericChars; i < Length; i++)
                    pass[i] = allowedNonAlphaNum[NextRandomInt(rd, allowedNonAlphaNum.Length)];

                // Set the sorted array values by the pos array for the rigth posistion
                char[] sorted = new char[Length];
                // Reads pass through pos, so the symbols grouped at the end of pass land at random
                // positions in the result.
                for (i = 0; i < Length; i++)
                    sorted[i] = pass[pos[i]];

                String Pass = new String(sorted);
                password = Pass;
            }
            catch (Exception ex)
            {
                Telemetry.TrackException(ex);
                throw ex;
            }


            return password;
        }

        /// <summary>
        /// Returns a uniform value in 0..maxExclusive-1 by rejection sampling: raw 32-bit draws at
        /// or above limit, the largest multiple of maxExclusive not above uint.MaxValue, are
        /// discarded so every remainder is equally likely. For maxExclusive 26, uint.MaxValue % 26
        /// is 21, limit is 4294967274, and only the top 22 raw values are redrawn. maxExclusive
        /// must be positive; zero makes the modulo throw DivideByZeroException.
        /// </summary>
        private static int NextRandomInt(RandomNumberGenerator rng, int maxExclusive)
        {
            byte[] bytes = new byte[4];
            uint limit = uint.MaxValue - (uint.MaxValue % (uint)maxExclusive);
            uint value;
            do
            {
                rng.GetBytes(bytes);
                // Byte order does not matter here because all four bytes are uniformly random.
                value = BitConverter.ToUInt32(bytes, 0);
            } while (value >= limit);

            return (int)(value % (uint)maxExclusive);
        }

        /// <summary>
        /// Folds stringtoAdd into originalString one character at a time, wrapping the caret to the
        /// start when it runs off the end, so a long stringtoAdd mixes into the same positions
        /// repeatedly. Only positions holding characters from '0' to 'Z' (codes 48 to 90, which
        /// includes ':' through '@') are rewritten; lowercase letters and other characters stay as
        /// they are. The output keeps originalString's length; an empty originalString with a
        /// non-empty stringtoAdd throws on the first index.
        /// </summary>
        private static string addStrings(string originalString, string stringtoAdd)
        {
            StringBuilder strB = new StringBuilder(originalString);
            int iCarretPos = 0;

            foreach(var chr in stringtoAdd)
            {
                char c = chr;
                char origChar = strB[iCarretPos];
                int val;

                // Worked example: origChar 'A' (65) plus c 'B' (66) is 131; subtracting 36 three
                // times leaves 23; adding 48 gives 71, which is above 57, so adding 7 gives 78,
                // 'N'.
                if (origChar >= '0' && origChar <= 'Z')
                {
                    val = origChar + c;
                    // Reduces the sum modulo 36 so val lands in 0..35, one slot per digit or
                    // uppercase letter.
                    while (val >= 36)
                    {
                        val -= 36;
                    }
                    val += 48;
                    // Values 10..35 would otherwise land on the punctuation between '9' and 'A';
                    // adding 7 moves them to 'A'..'Z'.
                    if(val > 57)
                    {
                        val += 7;
                    }
                    // The character is replaced in place, so a later wrap-around mixes into the
                    // already changed value.
                    strB.Remove(iCarretPos, 1);
                    strB.Insert(iCarretPos, (Char)val);
                }
                iCarretPos++;
                if(iCarretPos >= originalString.Length)
                {
                    iCarretPos = 0;
                }
            }

            return strB.ToString();
        }

        /// <summary>
        /// Produces a machine-bound variant of salt by mixing the machine name, followed by the
        /// BIOS serial number when it can be read, into salt through addStrings. Reading the serial
        /// is best effort: if WMIC cannot start, exits non-zero or prints nothing matching, the
        /// machine name alone is mixed in. Any other failure returns salt unchanged, so a non-null
        /// result keeps salt's length. Ciphertext made with the result can be decrypted only where
        /// the same result is computed again.
        /// </summary>
        public static string CalculatedComputerRelatedSalt(string salt)
        {
            string sComputerName = "";
            try
            {
                string strSalt = Environment.MachineName;

                try
                {
                    using (System.Diagnostics.Process pProcess = new System.Diagnostics.Process())
                    {
                        // Asks WMIC for the BIOS serial number; the output is captured rather than
                        // shown.
                        pProcess.StartInfo.FileName = "WMIC";
                        pProcess.StartInfo.Arguments = "BIOS GET SERIALNUMBER";
                        pProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                        pProcess.StartInfo.UseShellExecute = false;
                        pProcess.StartInfo.RedirectStandardOutput = true;
                        pProcess.StartInfo.CreateNoWindow = true;
                        pProcess.StartInfo.RedirectStandardOutput = true;
                        pProcess.StartInfo.RedirectStandardError = true;
                        pProcess.StartInfo.RedirectStandardError = true;
                        pProcess.StartInfo.Verb = "runas";

                        pProcess.Start();
                        // Both streams are read to the end before WaitForExit, so the exit code is
                        // checked after all output has been collected.
                        string output = pProcess.StandardOutput.ReadToEnd();
                        pProcess.StandardError.ReadToEnd();
                        pProcess.WaitForExit();
                        if (pProcess.ExitCode == 0)
                        {
                            // Without Multiline, ^ anchors at the start of the whole output, so
                            // the pattern skips the header word and the whitespace after it and
                            // captures the first run of word characters or hyphens as the serial.
                            string patternSerial = @"^[A-Za-z]+\s+[^\w]+([\w\-]+)";

                            Match regSearch = Regex.Match(output, patternSerial);
                            string regSerial = "";
                            // If the match fails, no serial is appended and strSalt remains the
                            // machine name.
                            if (regSearch.Groups.Count > 1)
                            {
                                // The last group is the single capture group, holding the serial.
                                regSerial = regSearch.Groups[regSearch.Groups.Count - 1].Value.ToString();
                            }

                            strSalt += regSerial;
                        }
                    }
                }
                catch (Exception osEx)
                {
                    // A failure here is only logged; strSalt still holds the machine name and
                    // mixing goes ahead.
                    Telemetry.TrackException(osEx);
                };

                sComputerName = addStrings(salt, strSalt);
            }
            catch (Exception ex)
            {
                Telemetry.TrackException(ex);

                sComputerName = salt;
            }

            return sComputerName;
        }

        /// <summary>
        /// Writes each file in fileFullPath's directory whose name contains zipName into
        /// zipEncryptedPath\zipName_Protected.zip, stored without compression (level 0) and
        /// AES-encrypted under password, and returns that zip's path. fileFullPath is cut at its
        /// last backslash to get the directory, so it must contain one; otherwise Remove gets -1
        /// and throws. The match is a substring test, so any other file whose name contains zipName
        /// is packed too. Errors are logged and rethrown.
        /// </summary>
        public static string EncryptFiles(string zipEncryptedPath, string fileFullPath, string zipName, string password, string dateTime)
        {
            DirectoryInfo directory = new DirectoryInfo(fileFullPath.Remove(fileFullPath.LastIndexOf("\\"), fileFullPath.Length - fileFullPath.LastIndexOf("\\")));
            FileInfo[] files = directory.GetFiles();
            // Total size of the files to be packed, gathered first so the finally block can report
            // it even if writing fails.
            long fileSize = 0;
            foreach (FileInfo file in files)
            {
                if (file.Name.Contains(zipName))
                {
                    fileSize += file.Length;
                }
            }
            Stopwatch sw = Stopwatch.StartNew();
            string zipfilesDest = string.Empty;
            var dStart = DateTime.UtcNow;
            try
            {
                // File.Create overwrites an existing protected zip of the same name.
                zipfilesDest = zipEncryptedPath + "\\" + zipName + "_Protected.zip";
                using (ZipOutputStream zipStream = new ZipOutputStream(File.Create(zipfilesDest)))
                {
                    // Set compression level
                    zipStream.SetLevel(0);
                    // With a password set, the AESKeySize given to each entry makes SharpZipLib
                    // use AES rather than the older ZipCrypto scheme.
                    zipStream.Password = password;
                    byte[] buffer = new byte[4096];
                    // Go through our list of files...
                    foreach (FileInfo file in files)
                    {
                        if (!file.Name.Contains(zipName))
                            continue;
                        // Create the actual entry to compress and provide the _filePath as the relative path in the zip so it doesn't store the full path
                        ZipEntry zipEntry = new ZipEntry(Path.GetFileName(file.FullName));
                        // Set the time of the entry to now
                        zipEntry.DateTime = DateTime.Now;
                        // Entries are named by file name alone; since all come from one directory,
                        // the names cannot collide.
                        zipEntry.AESKeySize = 256; //128, 192 (default) and 256
                        zipStream.PutNextEntry(zipEntry);
                        using (FileStream fs = File.OpenRead(file.FullName))
                        {
                            int count;
                            do
                            {
                                // Copies in 4096-byte chunks; the last pass reads 0 bytes and
                                // writes nothing before the loop ends.
                                count = fs.Read(buffer, 0, buffer.Length);
                                zipStream.Write(buffer, 0, count);
                            } while (count > 0);
                        }
                    }
                    // Finish compressing
                    zipStream.Finish();
                    zipStream.Close();
                }

                return zipfilesDest;
            }
            catch (Exception e)
            {
                Telemetry.TrackException(e);

                throw e;
            }
            finally
            {
                sw.Stop();
                // Runs after success and failure alike, and the entry is timestamped with the
                // start time.
                Telemetry.TrackTrace(new TraceTelemetry()
                {
                    Message = ExtensionClass.GetMethodName("EncryptFiles"),
                    SeverityLevel = SeverityLevel.Information,
                    Properties = {
                    { "Ellapsed Time", sw.Elapsed.TotalSeconds.ToString()},
                        { "File Size", fileSize.ToString()},
                    },
                    Timestamp = dStart
                });
            }
        }

        /// <summary>
        /// Encrypts password with the RSA public key of an end-user certificate fetched from a
        /// configured base URL, after checking that the downloaded root matches a configured
        /// thumbprint and that the end-user certificate chains to that root, and returns the result
        /// as Base64. Any failure along the way is logged and replaced by one generic exception, so
        /// callers see neither the cause nor a partial result. The finally block always sends a
        /// request item with success and duration, plus a trace with the collected chain
        /// properties.
        /// </summary>
        public static string EncryptPasswordPK(RSAEncryptionPadding padding, byte[] password)
        {
            bool success = false;            
            var date = DateTime.UtcNow;
            var sw = Stopwatch.StartNew();
            var uri = string.Empty;
            IDictionary<string, string> properties = new Dictionary<string, string>();
            properties.Add("Type", "Certificates");

            byte[] encryptedPassword = new byte[0]; 
            try
            {
                #region GENERA EL PASSWORD ENCRIPTADO CON LOS CERTIFICADOS PK
                // Both settings are read encrypted from Configuration, falling back to
                // ConfigurationInstall when the first is empty, and are decrypted with Inputkey as
                // the salt, which must match how they were encrypted.
                uri = CryptoUtility.DecryptRijndael(string.IsNullOrEmpty(SettingsUtil.Configuration["Certificates:BaseURL"]) ? SettingsUtil.ConfigurationInstall["Certificates:BaseURL"].Trim() : SettingsUtil.Configuration["Certificates:BaseURL"].Trim(), CryptoUtility.Inputkey);
                string Thumbprint = CryptoUtility.DecryptRijndael(string.IsNullOrEmpty(SettingsUtil.Configuration["Certificates:RootFingerprint"]) ? SettingsUtil.ConfigurationInstall["Certificates:RootFingerprint"].Trim() : SettingsUtil.Configuration["Certificates:RootFingerprint"].Trim(), CryptoUtility.Inputkey);
                var thumprintLength = Thumbprint.Length;

                X509Certificate2 GCERTRoot;
                X509Certificate2 GCERT;
                X509Certificate2 EndUserCert;
                 
                using (var webClient = new WebClient())
                {
                    #region TRUST ROOT CERTIFICATE
                    // Certificate file names are appended directly to uri, so the configured base
                    // URL must end with its path separator.
                    GCERTRoot = new X509Certificate2(webClient.DownloadData(uri + "caroot-cert.cer"));
                    Console.WriteLine(GCERTRoot.Thumbprint);
                    // The comparison ignores case, so the configured fingerprint may use either
                    // hex case; a mismatch stops before the certificate store is touched.
                    if (!GCERTRoot.Thumbprint.Equals(Thumbprint, StringComparison.OrdinalIgnoreCase))
                        throw new Exception("Error de identificación de certificados");

                    // STORING THE CERTIFICATE as ROOT IF NOT PRESENT get the list of trusted root
                    var root = new X509Store(StoreName.Root, StoreLocation.LocalMachine);
                    root.Open(OpenFlags.ReadOnly);
                    // The LocalMachine root store is checked read-only first, so write access is
                    // needed only when the root is missing.
                    var certified = root.Certificates.Contains(GCERTRoot);
                    root.Close();
                    if (!certified)
                    {
                        // Writing to the LocalMachine root store needs administrative rights;
                        // without them this step throws and the call ends with the generic error.
                        root.Open(OpenFlags.ReadWrite);
                        root.Add(GCERTRoot); //register as trusted
                        root.Close();
                    }
                    #endregion
                }

                #region GCERT CERTIFICATE
                using (var webClient = new WebClient())
                {
                    // Intermediate certificate, used only as an extra store entry when the chain
                    // is built.
                    GCERT = new X509Certificate2(webClient.DownloadData(uri + "ca-cert.cer"));
                }
                #endregion

                using (var webclient = new WebClient())
                {
                    #region END USER CERTIFICATE
                    // The certificate whose public key encrypts the password.
                    EndUserCert = new X509Certificate2(webclient.DownloadData(uri + "backups-recovery-cert.cer"));
                    #endregion
                }

                #region Build X509 chain
                X509Chain chain = new X509Chain();
                // NoFlag relaxes no check, so an expired or untrusted certificate fails the build.
                chain.ChainPolicy.VerificationFlags = X509VerificationFlags.NoFlag;
                chain.ChainPolicy.VerificationTime = DateTime.Now;
                // Revocation is checked online for the end-user certificate only; a status
                // reported from this check, like any other, makes the loop below throw.
                chain.ChainPolicy.RevocationMode = X509RevocationMode.Online; //check revocation status 
                chain.ChainPolicy.RevocationFlag = X509RevocationFlag.EndCertificateOnly;
                //Add the root and intermediate certificates to the extra store
                chain.ChainPolicy.ExtraStore.Add(GCERTRoot);
                // ExtraStore lets the chain engine find the intermediate and root without
                // installing them; the root must still be trusted, which the store step above
                // provides.
                chain.ChainPolicy.ExtraStore.Add(GCERT);

                var valid = chain.Build(EndUserCert);
                #endregion

                #region Check chain elements
                // The 'Chain build' key is added either here or at the later Add, never both,
                // because an invalid build always throws before the later one.
                if (!valid)
                    properties.Add("Chain build", valid.ToString());
                // Any status entry at all counts as failure: the first is recorded in properties
                // and thrown at once, so later entries are not examined.
                for (int index = 0; index < chain.ChainStatus.Length; index++)
                {
                    var errors = chain.ChainStatus[index].Status;
                    properties.Add("Chain Status: " + index.ToString(), errors.ToString());

                    throw new Exception("Invalid certificate chain status: " + errors.ToString());
                }
                #endregion

                if (!valid)
                    throw new Exception("Chain trust was invalid");

                // Past this point the top of the built chain must also be the downloaded root by
                // exact thumbprint; both strings come from the same Thumbprint property, so an
                // ordinal comparison is enough.
                properties.Add("Chain build", valid.ToString());
                // check trusted root match root Cert 
                if (!chain.ChainElements[chain.ChainElements.Count - 1].Certificate.Thumbprint.Equals(GCERTRoot.Thumbprint))
                    throw new Exception("Invalid root on trusted chain");

                // Padding comes from the caller, and EncryptInterface passes PKCS#1. That padding
                // caps the input at the key size in bytes minus 11, for example 245 bytes for a
                // 2048-bit key, so the 40-byte password fits.
                encryptedPassword = EndUserCert.GetRSAPublicKey().Encrypt(password, padding);
                success = true;
                return Convert.ToBase64String(encryptedPassword);
                
                #endregion
            }
            catch (Exception ex)
            {
                Telemetry.TrackException(ex);
                throw new Exception("Error de cifrado");
            }
            finally
            {
                sw.Stop();

                var method = new RequestTelemetry();
                {
                    // Url is set only when the decrypted base address parses as absolute; if
                    // decryption failed, uri is still empty and Url stays null.
                    method.Success = success; method.Duration = sw.Elapsed; method.Name = ExtensionClass.GetMethodName("EncryptPasswordPK"); method.Url = Uri.TryCreate(uri, UriKind.Absolute, out Uri requestUri) ? requestUri : null; method.Timestamp = date;
                }; Telemetry.TrackRequest(method);
                Telemetry.TrackTrace(ExtensionClass.GetMethodName("EncryptPasswordPK"), SeverityLevel.Information, properties);
            }

        }

        /// <summary>
        /// Packs a backup for sending: zips zippedPath into Backups{ResourceOrigin} under
        /// companyAlias+RFC+dateTime, packs the files of that name into a password-protected zip
        /// inside zippedPath\Encrypted, and encrypts the password for the certificate holder.
        /// Returns the RSA-encrypted key, the protected zip's full path and its file name. Steps
        /// run in this order and any exception is logged and rethrown, so a failure in
        /// EncryptPasswordPK leaves the protected zip on disk without a returned key.
        /// </summary>
        public static (string encrypedKey, string encrypedFilePath, string fileNamePath) EncryptInterface((string bkpFile, string controlFile, string zippedPath, string statsFile) zippedResult, string dateTime, string RFC, string companyAlias, string ResourceOrigin)
        {
            var sw = Stopwatch.StartNew();
            bool success = false;
            string keycrypted = string.Empty;
            string fileToSendPath = string.Empty;
            string fileToSendName = string.Empty;
            string zipName = string.Empty;
            try
            {
                string zipPath = Path.Combine(AssemblyHelper.GetSpecifiedDirectory(), $"Backups{ResourceOrigin}");
                // CreateFromDirectory throws if the target zip already exists, so repeating a call
                // with the same alias, RFC and dateTime fails here.
                System.IO.Compression.ZipFile.CreateFromDirectory(zippedResult.zippedPath, zipPath + "\\" + companyAlias + RFC + dateTime + ".zip");
                // exe is the zip path without its .zip extension; EncryptFiles takes its directory
                // and its last segment, zipName, to select files, so the zip just created is among
                // them.
                var exe = zipPath + "\\" + companyAlias + RFC + dateTime;

                // 20 characters, 8 of them symbols.
                string passwordZip = CryptoUtility.GeneratePassword(20, 8);

                var path = Path.Combine(zippedResult.zippedPath, "Encrypted");
                zipName = exe.Split('\\').Last();
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                // The password is used as UTF-16 bytes, so 20 characters give 40 bytes. The zip is
                // locked with the Base64 text of those bytes while the raw bytes go to RSA, so a
                // recipient must decrypt the key, Base64-encode the result and use that as the zip
                // password.
                byte[] pass = System.Text.Encoding.Unicode.GetBytes(passwordZip);
                fileToSendPath = EncryptFiles(path, exe, zipName, Convert.ToBase64String(pass), dateTime);
                keycrypted = EncryptPasswordPK(RSAEncryptionPadding.Pkcs1, pass);
                // Last backslash segment of the returned path, the name ending in _Protected.zip.
                fileToSendName = fileToSendPath.Split('\\').Last();
                success = true;
                return (keycrypted, fileToSendPath, fileToSendName);

            }
            catch (Exception ex)
            {
                Telemetry.TrackException(ex);
                throw ex;
            }
            finally
            {
                sw.Stop();
                IDictionary<string, string> properties = new Dictionary<string, string>();
                properties.Add("Success", success.ToString());
                properties.Add("Ellapsed Time", sw.Elapsed.TotalSeconds.ToString());
                Telemetry.TrackTrace(ExtensionClass.GetMethodName("EncryptInterface"), SeverityLevel.Information, properties);
            }

        }

        /// <summary>
        /// Runs the same steps as EncryptInterface, except that companyAlias passes through
        /// ExtensionClass.RemoveSpecialCharacters before it is used in the names and the trace is
        /// labelled EncryptInterfaceFE.
        /// </summary>
        public static (string encrypedKey, string encrypedFilePath, string fileNamePath) EncryptInterfaceFE((string bkpFile, string controlFile, string zippedPath, string statsFile) zippedResult, string dateTime, string RFC, string companyAlias, string ResourceOrigin)
        {
            var sw = Stopwatch.StartNew();
            bool success = false;
            string keycrypted = string.Empty;
            string fileToSendPath = string.Empty;
            string fileToSendName = string.Empty;
            string zipName = string.Empty;
            try
            {
                string zipPath = Path.Combine(AssemblyHelper.GetSpecifiedDirectory(), $"Backups{ResourceOrigin}");
                // The zip name and exe both use the cleaned alias, so EncryptFiles still selects
                // the zip just written.
                System.IO.Compression.ZipFile.CreateFromDirectory(zippedResult.zippedPath, zipPath + "\\" + ExtensionClass.RemoveSpecialCharacters(companyAlias) + RFC + dateTime + ".zip");
                var exe = zipPath + "\\" + ExtensionClass.RemoveSpecialCharacters(companyAlias) + RFC + dateTime;

                string passwordZip = CryptoUtility.GeneratePassword(20, 8);

                var path = Path.Combine(zippedResult.zippedPath, "Encrypted");
                zipName = exe.Split('\\').Last();
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                // The same password encoding applies: Base64 of the UTF-16 bytes locks the zip,
                // and the raw bytes go to RSA.
                byte[] pass = System.Text.Encoding.Unicode.GetBytes(passwordZip);
                fileToSendPath = EncryptFiles(path, exe, zipName, Convert.ToBase64String(pass), dateTime);
                keycrypted = EncryptPasswordPK(RSAEncryptionPadding.Pkcs1, pass);
                fileToSendName = fileToSendPath.Split('\\').Last();
                success = true;
                return (keycrypted, fileToSendPath, fileToSendName);

            }
            catch (Exception ex)
            {
                Telemetry.TrackException(ex);
                throw ex;
            }
            finally
            {
                sw.Stop();
                IDictionary<string, string> properties = new Dictionary<string, string>();
                properties.Add("Success", success.ToString());
                properties.Add("Ellapsed Time", sw.Elapsed.TotalSeconds.ToString());
                Telemetry.TrackTrace(ExtensionClass.GetMethodName("EncryptInterfaceFE"), SeverityLevel.Information, properties);
            }

        }

        /// <summary>
        /// Encrypts text written as UTF-8 through a CryptoStream, with the key and IV that
        /// NewRijndaelManaged derives from Inputkey and salt, and returns Base64. The same text and
        /// salt always give the same ciphertext, and only DecryptRijndael with the same salt
        /// reverses it. Null or empty text throws ArgumentNullException.
        /// </summary>
        public static string EncryptRijndael(string text, string salt)
        {
            if (string.IsNullOrEmpty(text))
                throw new ArgumentNullException("text");

            RijndaelManaged aesAlg = NewRijndaelManaged(salt);
            ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

            // msEncrypt is read only after the using blocks dispose the CryptoStream, which writes
            // the final padded block; ToArray still works on the closed MemoryStream.
            var msEncrypt = new MemoryStream();
            using (var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
            using (var swEncrypt = new StreamWriter(csEncrypt))
            {
                swEncrypt.Write(text);
            }
            return Convert.ToBase64String(msEncrypt.ToArray());
        }

        /// <summary>
        /// Checks shape only: after trimming, the length must be a multiple of 4 and the text must
        /// be Base64 alphabet characters followed by at most three '='. 'QUJD' passes, while 'QUJ'
        /// fails on length. A null argument throws from Trim.
        /// </summary>
        public static bool IsBase64String(string base64String)
        {
            base64String = base64String.Trim();
            return (base64String.Length % 4 == 0) && Regex.IsMatch(base64String, @"^[a-zA-Z0-9\+/]*={0,3}$", RegexOptions.None);
        }

        /// <summary>
        /// Extension method that reverses EncryptRijndael: it validates the input, rebuilds the
        /// same key and IV from salt, and reads the plaintext back as UTF-8. A wrong salt or
        /// altered ciphertext normally fails padding removal with a CryptographicException, and
        /// non-Base64 input throws before any decryption.
        /// </summary>
        public static string DecryptRijndael(this string cipherText, string salt)
        {
            if (string.IsNullOrEmpty(cipherText))
                throw new ArgumentNullException("cipherText");
            if (!IsBase64String(cipherText))
                throw new Exception("The cipherText input parameter is not base64 encoded");

            string text;
            RijndaelManaged aesAlg = NewRijndaelManaged(salt);
            ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

            using (var msDecrypt = new MemoryStream(Convert.FromBase64String(cipherText)))
            using (var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
            using (var srDecrypt = new StreamReader(csDecrypt))
            {
                // Read the decrypted bytes from the decrypting stream and place them in a string.
                text = srDecrypt.ReadToEnd();
            }

            return text;
        }

        /// <summary>
        /// Rfc2898DeriveBytes over Inputkey and the ASCII bytes of salt, at its default iteration
        /// count, gives a byte stream from which the first KeySize/8 bytes become the key and the
        /// next BlockSize/8 bytes the IV. With RijndaelManaged's default 256-bit key and 128-bit
        /// block, that is 32 key bytes and then 16 IV bytes; swapping the two GetBytes calls would
        /// change both. A salt under 8 bytes makes Rfc2898DeriveBytes throw, and non-ASCII
        /// characters become '?' in the salt bytes.
        /// </summary>
        private static RijndaelManaged NewRijndaelManaged(string salt)
        {
            if (salt == null) throw new ArgumentNullException("salt");
            var saltBytes = Encoding.ASCII.GetBytes(salt);
            var key = new Rfc2898DeriveBytes(Inputkey, saltBytes);

            var aesAlg = new RijndaelManaged();
            aesAlg.Key = key.GetBytes(aesAlg.KeySize / 8);
            aesAlg.IV = key.GetBytes(aesAlg.BlockSize / 8);

            return aesAlg;
        }

        /// <summary>
        /// Encrypts the specified input using the AES algorithm for L3 key
        /// </summary>
        /// <param name="plainText"><see cref="string"/></param>
        /// <returns><see cref="string"/></returns>
        public static string EncryptL3(string plainText)
        {
            // Convert strings defining encryption key characteristics into byte array
            string vector = initVector;
            // Salt, IV and passphrase are all fixed fields, so the key and IV are identical on
            // every call and DecryptL3 needs nothing but the ciphertext.
            byte[] initVectorBytes = Encoding.ASCII.GetBytes(vector);
            byte[] saltValueBytes = Encoding.ASCII.GetBytes(saltValue);
            // Plaintext is encoded as UTF-8, matching the decode in DecryptL3.
            byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);

            // First generate password from passphrase
            var password = new PasswordDeriveBytes(passPhrase, saltValueBytes, hashAlgorithm, passwordIterations);

            // Use password to generate key 
            byte[] keyBytes = password.GetBytes(keySize / 8);
            // A 128-bit block matches the 16-byte IV, and DecryptL3 also sets CBC mode.
            RijndaelManaged symmetricKey = new RijndaelManaged();
            symmetricKey.Mode = CipherMode.CBC;
            symmetricKey.BlockSize = 128;

            //Create encryptor from the symmetric key object
            ICryptoTransform encryptor = symmetricKey.CreateEncryptor(keyBytes, initVectorBytes);

            // Define memory stream which will be used to hold encrypted data.
            MemoryStream memoryStream = new MemoryStream();
            // FlushFinalBlock must run before ToArray so the PKCS7-padded last block is in the
            // stream; padding makes the output a multiple of 16 bytes, so 5 input bytes give 16.
            CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write);
            cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
            // Finish the encryption
            cryptoStream.FlushFinalBlock();
            // Prepare the output
            byte[] cipherTextBytes = memoryStream.ToArray();
            memoryStream.Close();
            cryptoStream.Close();
            return Convert.ToBase64String(cipherTextBytes);
        }

        /// <summary>
        /// Decrypts the specified input using the AES algorithm for L3 key
        /// </summary>
        /// <param name="cipherText"><see cref="string"/></param>
        /// <returns><see cref="string"/></returns>
        public static string DecryptL3(string cipherText)
        {
            // Convert strings defining encryption key characteristics into byte array
            string vector = initVector;
            // Repeats EncryptL3's derivation exactly. Text that is not valid Base64 makes
            // FromBase64String below throw FormatException.
            byte[] initVectorBytes = Encoding.ASCII.GetBytes(vector);
            byte[] saltValueBytes = Encoding.ASCII.GetBytes(saltValue);

            // Convert our ciphertext into a byte array
            byte[] cipherTextBytes = Convert.FromBase64String(cipherText);

            // First generate password from passphrase
            var password = new PasswordDeriveBytes(passPhrase, saltValueBytes, hashAlgorithm, passwordIterations);

            // Use password to generate key 
            byte[] keyBytes = password.GetBytes(keySize / 8);

            // BlockSize is left at its 128-bit default, which equals the value EncryptL3 sets
            // explicitly.
            RijndaelManaged symmetricKey = new RijndaelManaged();
            symmetricKey.Mode = CipherMode.CBC;

            // Create cryptographic transform that can be used to decrypt data
            ICryptoTransform decryptor = symmetricKey.CreateDecryptor(keyBytes, initVectorBytes);

            // Define memory stream which will be used to hold encrypted data.
            MemoryStream memoryStream = new MemoryStream(cipherTextBytes);

            // Define cryptographic stream (always use Read mode for decryption)
            CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read);

            // Since we do not know how large decripted data will be, allow enougth space for them
            var plainTextBytes = new byte[cipherTextBytes.Length];
            // The buffer has the ciphertext's length, which is enough because padding only
            // lengthens; Read repeats until it returns 0 because one call may return fewer bytes
            // than asked.
            int decryptedByteCount = 0;
            int readCount;
            while ((readCount = cryptoStream.Read(plainTextBytes, decryptedByteCount, plainTextBytes.Length - decryptedByteCount)) > 0)
                decryptedByteCount += readCount;
            memoryStream.Close();
            cryptoStream.Close();

            // Only the bytes actually decrypted are decoded, leaving the unused tail of the buffer
            // out.
            return Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);
        }

    }
}
