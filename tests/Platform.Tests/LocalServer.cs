using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Platform.Tests
{
    /// <summary>
    /// An HTTP listener on 127.0.0.1 that answers every request with the handler's status and body
    /// and keeps what it received.
    /// </summary>
    public sealed class LocalServer : IDisposable
    {
        public record Request(string Method, string Path, string Body, WebHeaderCollection Headers);

        private readonly HttpListener _listener = new HttpListener();
        private readonly Func<Request, (int, string)> _handler;
        public ConcurrentQueue<Request> Requests { get; } = new ConcurrentQueue<Request>();
        public string Url { get; }

        public LocalServer(Func<Request, (int, string)> handler)
        {
            _handler = handler;
            // Port 0 makes the system pick a free port. The probe is stopped so the listener can
            // bind that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // HttpListener prefixes have to end with "/".
            Url = $"http://127.0.0.1:{port}/";
            _listener.Prefixes.Add(Url);
            _listener.Start();
            // Serve runs in the background and is not awaited.
            Task.Run(Serve);
        }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                // GetContextAsync throws once Dispose closes the listener, which ends the loop.
                try { context = await _listener.GetContextAsync(); } catch { return; }
                var request = new Request(context.Request.HttpMethod, context.Request.Url.AbsolutePath,
                    new StreamReader(context.Request.InputStream).ReadToEnd(), (WebHeaderCollection)context.Request.Headers);
                // Requests are recorded before the handler runs, so their order matches arrival.
                Requests.Enqueue(request);
                var (status, body) = _handler(request);
                context.Response.StatusCode = status;
                // A null body sends an empty response.
                var bytes = Encoding.UTF8.GetBytes(body ?? string.Empty);
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        /// <summary>
        /// Closing the listener ends Serve.
        /// </summary>
        public void Dispose() => _listener.Close();
    }
}
