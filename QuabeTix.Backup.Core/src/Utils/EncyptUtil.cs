using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using System.Runtime.CompilerServices;

namespace QuabeTix.Backup.Core.Utils
{
    public class EncyptUtil
    {

        public class Contabilidad : IEncryptUtil
        {
            public string Encrypt(string password)
            {
                StringBuilder passwordBuilder = new StringBuilder();
                try
                {

                    byte[] toEncryptArray = Encoding.UTF8.GetBytes(password);
                    byte[] keyEc = Array.ConvertAll(new sbyte[] { 1, 2, 3, 4, 5, 6, 7, 8 }, a => (byte)a);
                    string encryptedPassword = Convert.ToBase64String(new DESCryptoServiceProvider()
                    {
                        Key = keyEc,
                        Mode = CipherMode.ECB,
                        Padding = PaddingMode.PKCS7
                    }.CreateEncryptor()
                    .TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length));

                    for (var i = 0; i < encryptedPassword.Length; i++)
                    {
                        var intconvert = (int)encryptedPassword[i];
                        string index = intconvert.ToString("00000");
                        passwordBuilder.Append(index);
                    }

                }
                catch (Exception exception)
                {
                    Telemetry.TrackException(exception);
                    throw new Exception("Error de cifrado en Contabilidad");
                }
                return passwordBuilder.ToString();

            }

            public string Decrypt(string encryptedPassword)
            {
                StringBuilder encodedPassord = new StringBuilder();
                string password = string.Empty;
                try
                {
                    int length = encryptedPassword.Length / 5;
                    for (int i = 0; i < length; i++)
                    {
                        int index = int.Parse(encryptedPassword.Substring(i * 5, 5));
                        encodedPassord.Append((char)index);
                    }

                    byte[] toDecryptArray = Convert.FromBase64String(encodedPassord.ToString());
                    byte[] keyDec = Array.ConvertAll(new sbyte[] { 1, 2, 3, 4, 5, 6, 7, 8 }, a => (byte)a);
                    System.Security.Cryptography.ICryptoTransform icrypto = new DESCryptoServiceProvider()
                    {
                        Key = keyDec,
                        Mode = CipherMode.ECB,
                        Padding = PaddingMode.PKCS7
                    }.CreateDecryptor();
                    byte[] decypterText = icrypto.TransformFinalBlock(toDecryptArray, 0, toDecryptArray.Length);
                    password = Encoding.UTF8.GetString(decypterText);
                }
                catch (Exception exception)
                {
                    Telemetry.TrackException(exception);
                    throw new Exception("Error de descifrado en Contabilidad");
                }
                return password;
            }


        }


        public class ComercialSP : IEncryptUtil
        {
            public string Decrypt(string encryptedText)
            {
                StringBuilder sb = new StringBuilder();

                for (int i = 0; i < encryptedText.Length; i++)
                {
                    var val = ((int)encryptedText[i]) + 10;

                    if (val == 137 || val == 127)
                    {
                        sb.Append("*");
                        continue;
                    }

                    char caracter = (char)val;
                    sb.Append(caracter);
                }

                string decrypt = "";
                if (sb.Length >= 3)
                {
                    decrypt = sb.ToString().Replace("**/", string.Empty).Replace("\\u0089\\u0089/", string.Empty);
                }

                return decrypt;
            }

            public string Encrypt(string password)
            {
                throw new NotSupportedException();
            }
        }


        public class Comercial : IEncryptUtil
        {
            private static readonly string saltValue = "SALT_PLACEHOLDER";
            private static readonly string hashAlgorithm = "SHA1";
            private static readonly int passwordIterations = 2;
            private static readonly string initVector = "IV_PLACEHOLDER16";
            private static readonly int keySize = 256;
            private static readonly string passPhrase = "PASSPHRASE_PLACEHOLDER";

            public string Encrypt(string plainText)
            {
                string EncryptedValue = string.Empty;

                try
                {

                    byte[] initVectorBytes = Encoding.ASCII.GetBytes(initVector);
                    byte[] saltValueBytes = Encoding.ASCII.GetBytes(saltValue);
                    byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);

                    PasswordDeriveBytes password = new PasswordDeriveBytes(passPhrase, saltValueBytes, hashAlgorithm, passwordIterations);
                    byte[] keyBytes = password.GetBytes(keySize / 8);

                    RijndaelManaged symmetricKey = new RijndaelManaged();
                    symmetricKey.Mode = CipherMode.CBC;
                    symmetricKey.BlockSize = 128;
                    ICryptoTransform encryptor = symmetricKey.CreateEncryptor(keyBytes, initVectorBytes);
                    MemoryStream memoryStream = new MemoryStream();
                    CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write);

                    cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
                    cryptoStream.FlushFinalBlock();
                    byte[] CipherTextBytes = memoryStream.ToArray();

                    memoryStream.Close();
                    cryptoStream.Close();

                    EncryptedValue = Convert.ToBase64String((CipherTextBytes));
                }
                catch (Exception exception)
                {
                    Telemetry.TrackException(exception);
                    throw new Exception("Error de cifrado en Comercial");
                }

                return EncryptedValue;
            }

            public string EncryptL1(string password, string key)
            {
                string encryptedValue = null;

                try
                {
                    byte[] passwordBytes = Encoding.UTF8.GetBytes(password);
                    MD5 md5provider = MD5.Create();
                    byte[] keyBytes = md5provider.ComputeHash(Encoding.UTF8.GetBytes(key));
                    md5provider.Dispose();

                    TripleDES tripleDES3 = TripleDES.Create();
                    tripleDES3.Key = keyBytes;
                    tripleDES3.Mode = CipherMode.ECB;
                    byte[] cipherText = tripleDES3.CreateEncryptor().TransformFinalBlock(passwordBytes, 0, passwordBytes.Length);
                    tripleDES3.Dispose();
                    encryptedValue = Convert.ToBase64String(cipherText, 0, cipherText.Length);
                }
                catch (Exception exception)
                {
                    Telemetry.TrackException(exception);
                    throw new Exception("Error de cifrado Comercial");
                }

                return encryptedValue;
            }

            public string DecryptL1(string password, string key)
            {
                string encryptedValue = null;
                try
                {
                    MD5 md5provider = MD5.Create();
                    byte[] keyBytes = md5provider.ComputeHash(Encoding.UTF8.GetBytes(key));
                    md5provider.Dispose();

                    TripleDES tripleDES3 = TripleDES.Create();
                    tripleDES3.Key = keyBytes;
                    tripleDES3.Mode = CipherMode.ECB;
                    ICryptoTransform cryptoTransform = tripleDES3.CreateDecryptor();
                    byte[] passwordBytes = Convert.FromBase64String(password);

                    tripleDES3.Dispose();
                    encryptedValue = Encoding.UTF8.GetString(cryptoTransform.TransformFinalBlock(passwordBytes, 0, passwordBytes.Length));

                }
                catch (Exception exception)
                {
                    Telemetry.TrackException(exception);
                    throw new Exception("Error de descifrado Comercial");
                }
                return encryptedValue;
            }

            public string Decrypt(string cipherText)
            {
                string PlainText = string.Empty;
                try
                {


                    byte[] initVectorBytes = Encoding.ASCII.GetBytes(initVector);
                    byte[] saltValueBytes = Encoding.ASCII.GetBytes(saltValue);
                    byte[] cipherTextBytes = Convert.FromBase64String(cipherText);

                    var password = new PasswordDeriveBytes(passPhrase, saltValueBytes, hashAlgorithm, passwordIterations);
                    byte[] keyBytes = password.GetBytes(keySize / 8);

                    RijndaelManaged symmetricKey = new RijndaelManaged();
                    symmetricKey.Mode = CipherMode.CBC;
                    ICryptoTransform decryptor = symmetricKey.CreateDecryptor(keyBytes, initVectorBytes);

                    using (MemoryStream memoryStream = new MemoryStream(cipherTextBytes))
                    {
                        using (CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                        {

                            byte[] plainTextBytes = new byte[cipherTextBytes.Length];
                            int decryptedByteCount = 0;
                            int readCount;
                            while ((readCount = cryptoStream.Read(plainTextBytes, decryptedByteCount, plainTextBytes.Length - decryptedByteCount)) > 0)
                                decryptedByteCount += readCount;
                            string value = Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);
                            PlainText = DecryptFinal(value);
                        }
                    }
                }
                catch (Exception exception)
                {
                    Telemetry.TrackException(exception);
                    throw new Exception("Error de descifrado Comercial");
                }
                return PlainText;
            }


            private string DecryptFinal(string cipherText)
            {
                StringBuilder sb = new StringBuilder();
                try
                {
                    UInt16 key = 12345;
                    for (int i = 0; i < cipherText.Length; ++i)
                    {
                        sb.Append((char)(cipherText[i] ^ key >> 9));
                        key = (ushort)(key + (sbyte)cipherText[i]);
                    }

                }
                catch (Exception exception)
                {
                    Telemetry.TrackException(exception);
                    throw new Exception("Error de descifrado Comercial");
                }

                return sb.ToString();
            }

        }


        public class Nominas : IEncryptUtil
        {
            static readonly int key11 = 11;

            public string Decrypt(string strToDecrypt)
            {
                int contador = 2;
                int c1 = 1;
                string result = string.Empty;
                try
                {
                    while (contador < strToDecrypt.Length)
                    {
                        result += ((char)(strToDecrypt[contador] ^ key11)).ToString();
                        contador = contador + ++c1;
                    }
                }
                catch (Exception exception)
                {
                    Telemetry.TrackException(exception);
                    throw new Exception("Error en descifrado de Nóminas");
                }
                return result;
            }

            private char GetRandomCharacter(Random rng)
            {
                string chars = "$%#@!*abcdefghijklmnopqrstuvwxyz1234567890?;:ABCDEFGHIJKLMNOPQRSTUVWXYZ^&";
                int index = rng.Next(chars.Length);
                return chars[index];
            }

            public string Encrypt(string strToEncrypt)
            {
                int contador = 0;
                int c1 = 1;
                int c2 = 2;
                StringBuilder result = new StringBuilder();
                try
                {
                    while (contador < strToEncrypt.Length)
                    {

                        for (int index = c2 - result.Length, i = 0; i < index; i++)
                        {
                            result.Append(GetRandomCharacter(new Random()));
                        }
                        result.Append(((char)(strToEncrypt[contador] ^ key11)).ToString());
                        contador++;
                        c2 = c2 + ++c1;
                    }

                }
                catch (Exception exception)
                {
                    Telemetry.TrackException(exception);
                    throw new Exception("Error en cifrado de Nóminas");
                }
                return result.ToString();
            }


        }

    }


}
