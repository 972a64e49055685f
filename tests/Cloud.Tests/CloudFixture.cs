using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using QuabeTix.Backup.Core.Utils;

namespace Cloud.Tests
{
    /// <summary>
    /// The local S3 (moto_server on 127.0.0.1:5090) and the cloud services' stand-in (CloudApi on
    /// 127.0.0.1:5080, the address the core's settings hold), started for the tests and stopped
    /// after them; the core reaches the S3 through the AWS SDK's AWS_ENDPOINT_URL_S3.
    /// </summary>
    public class CloudFixture : IDisposable
    {
        private readonly List<Process> _started = new List<Process>();

        /// <summary>Where the stand-in delivers each mail as a file.</summary>
        public string MailFolder { get; } = Directory.CreateTempSubdirectory().FullName;

        public CloudFixture()
        {
            // No telemetry leaves the machine during tests.
            Telemetry.Enabled = false;
            Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_S3", "http://127.0.0.1:5090");
            Start("moto_server", "-H 127.0.0.1 -p 5090", 5090);
            Start("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "CloudApi.dll")}\" --MailFolder \"{MailFolder}\"", 5080);
        }

        private void Start(string program, string arguments, int port)
        {
            var process = Process.Start(new ProcessStartInfo(program, arguments) { RedirectStandardOutput = true, RedirectStandardError = true });
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            _started.Add(process);
            for (int i = 0; i < 120; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", port))
                    {
                        return;
                    }
                }
                catch (SocketException)
                {
                    if (process.HasExited)
                    {
                        break;
                    }
                    Thread.Sleep(250);
                }
            }
            throw new Exception($"{program} is not listening on 127.0.0.1:{port}.");
        }

        public void Dispose()
        {
            foreach (Process process in _started)
            {
                process.Kill(true);
                process.WaitForExit();
            }
        }
    }

    [CollectionDefinition("Cloud", DisableParallelization = true)]
    public class CloudCollection : ICollectionFixture<CloudFixture> { }
}
