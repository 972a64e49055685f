/*
 * Backs up a folder through native calls and prints the result as one JSON line. The arguments
 * give the product directory, which becomes the working directory, then the source and destination
 * folders.
 */
using System;
using Newtonsoft.Json;

namespace BackupFE
{
    class Program
    {
        static void Main(string[] args)
        {
            resultSDK result = new resultSDK();
            if (args.Length > 0)
            {
                try
                {
                    string product = args[0];
                    // With only one argument this index throws, and the catch reports exit code -1
                    // with the exception text.
                    string companyDirectory = args[1];
                    string destinationDirectory = args[2];
                    result.exitCode = SDK.SetCurrentDirectory(product);
                    SDK.fSetNombrePAQ("LORLEREL I Facturacion");
                    
                    // Otherwise the directory call's return is printed with a null message.
                    if (result.exitCode == SDK.SUCCESS)
                    {
                        result.exitCode = SDK.fRespaldarCarpeta(5, companyDirectory, destinationDirectory, false);

                        // A return equal to FAILURE is rewritten to SUCCESS; any other value stays
                        // as the exit code, and fError supplies its text.
                        if (result.exitCode == SDK.FAILURE)
                        {
                            result.exitCode = SDK.SUCCESS;
                        }
                        else
                        {
                            System.Text.StringBuilder mensaje = new System.Text.StringBuilder(512);
                            SDK.fError(result.exitCode, mensaje, 512);
                            result.message = mensaje.ToString();
                        }
                    }
                }
                catch (Exception ex)
                {
                    result.exitCode = -1;
                    result.message = ex.ToString();
                }
            }
            else
            {
                result.exitCode = -1;
                result.message = "No se recibieron parametros";
            }

            Console.WriteLine(JsonConvert.SerializeObject(result));
        }

    }
}
