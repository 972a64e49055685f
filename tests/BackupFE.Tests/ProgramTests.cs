using System;
using System.IO;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace BackupFE.Tests
{
    // Main changes the process's working directory, so these run one at a time.
    [Collection("BackupFE")]
    public class ProgramTests
    {
        /// <summary>
        /// Runs the non-public Main in process and parses everything it prints as one JSON object.
        /// </summary>
        static JObject RunMain(params string[] args)
        {
            MethodInfo main = typeof(resultSDK).Assembly.GetType("BackupFE.Program")
                .GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
            // Main changes the working directory and writes to the console. Both are restored in
            // finally so that a throwing run does not leak into the next test.
            string directory = Directory.GetCurrentDirectory();
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                main.Invoke(null, new object[] { args });
            }
            finally
            {
                Console.SetOut(console);
                Directory.SetCurrentDirectory(directory);
            }
            return JObject.Parse(output.ToString());
        }

        [Fact]
        public void BacksUpTheCompanyFolderIntoTheDestination()
        {
            string root = Directory.CreateTempSubdirectory().FullName;
            string sdk = Directory.CreateDirectory(Path.Combine(root, "sdk")).FullName;
            // The company folder is the parent of "datos". The backup is expected to keep that
            // layout under the destination, named after the company folder.
            string company = Directory.CreateDirectory(Path.Combine(root, "empresa", "datos")).Parent.FullName;
            string destination = Directory.CreateDirectory(Path.Combine(root, "respaldo")).FullName;
            File.WriteAllText(Path.Combine(company, "datos", "MGW10000.dat"), "registro");

            JObject result = RunMain(sdk, company, destination);

            // Success is exitCode 1 with a null message, not 0.
            Assert.Equal(1, (int)result["exitCode"]);
            Assert.Equal(JTokenType.Null, result["message"].Type);
            Assert.Equal("registro", File.ReadAllText(Path.Combine(destination, "empresa", "datos", "MGW10000.dat")));
        }

        [Fact]
        public void ReportsTheSdkErrorTextWhenTheBackupFails()
        {
            string root = Directory.CreateTempSubdirectory().FullName;

            JObject result = RunMain(root, Path.Combine(root, "no-existe"), root);

            Assert.NotEqual(1, (int)result["exitCode"]);
            // A failed backup reports the SDK's own error text in the message.
            Assert.Contains("LORLEREL I Facturacion", (string)result["message"]);
        }

        [Fact]
        public void ChecksItsArguments()
        {
            JObject none = RunMain();
            // With no arguments Main returns -1 before doing any work. One argument is also too
            // few.
            Assert.Equal(-1, (int)none["exitCode"]);
            Assert.Equal("No se recibieron parametros", (string)none["message"]);

            JObject tooFew = RunMain("solo-uno");
            Assert.Equal(-1, (int)tooFew["exitCode"]);
        }
    }
}
