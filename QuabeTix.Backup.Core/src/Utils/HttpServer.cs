/*
 * Runs a one-shot local HTTP listener that waits for a single browser request, lets the caller
 * read chosen query-string values from it, then answers with an HTML page and shuts down. Start
 * registers the URL prefix, starts the listener and launches a worker thread that blocks until one
 * request arrives and stores its context and response in fields. The worker thread's liveness is
 * the shared signal between methods. While it is alive, the others report Listening or return
 * empty; once it has ended, GetRequestResponse can read the query and SetHtmlResponse can reply.
 * The expected order is Start, GetRequestResponse, SetHtmlResponse, with HttpServerStop used to
 * end a wait that is still pending.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace QuabeTix.Backup.Core.Utils
{
    public class HttpServer
    {
        /// <summary>
        /// Worker thread that runs Process. It is null before the first Start, and a finished
        /// thread means a request has been received.
        /// </summary>
        private Thread _ServerThread;
        private string _serverUrl;

        private HttpListener _httpListener;
        /// <summary>
        /// Both context fields are filled by the worker thread once a request arrives and are valid
        /// only after that thread has ended; SetHtmlResponse reads the response afterwards.
        /// </summary>
        private HttpListenerResponse _httpListenerResponse;
        private HttpListenerContext _httpListenerContext;

        public HttpServer()
        {
            _ServerThread = null;

            _httpListener = null;
            _httpListenerResponse = null; ;
            _httpListenerContext = null;
        }
        /// <summary>
        /// Recibe la URL del servidor a iniciar
        /// </summary>
        /// <param name="serverUrl"></param>
        public HttpServerResponses Start(string serverUrl)
        {
            _serverUrl = serverUrl;

            // A live worker means an earlier Start is still waiting for its request, so this call
            // reports Listening instead of adding a second prefix. A finished worker is discarded
            // so a new one can start.
            if (_ServerThread != null)
            {//Si ya hay un proceso servidor en ejecucion 
                if (_ServerThread.IsAlive)
                    return HttpServerResponses.Listening;
                else
                    _ServerThread = null;
            }

            // SetHtmlResponse's cleanup stops the listener and sets it to null, so a new listener
            // is normally created here for each session.
            if (_httpListener == null)
                _httpListener = new HttpListener();
            else
            {
                // A reused listener that is still listening is stopped and replaced by a new one,
                // which then gets the prefix and is started.
                if (_httpListener.IsListening)
                {
                    _httpListener.Stop();
                    _httpListener.Abort();
                    _httpListener = new HttpListener();
                }
            }

            // HttpListener requires the prefix to end in a forward slash; Prefixes.Add throws
            // otherwise, and Start throws if the listener cannot be started.
            _httpListener.Prefixes.Add(_serverUrl);
            _httpListener.Start();

            //inicia thread para recibir la respuesta
            ThreadStart ts = new ThreadStart(Process);
            // The thread handles exactly one request, because Process returns after its single
            // GetContext; the thread ending is the sign that the request is available.
            _ServerThread = new Thread(ts);

            _ServerThread.Start();

            return HttpServerResponses.Success;
        }
        /// <summary>
        /// Thread que maneja la respuesta del request
        /// </summary>
        public void Process()
        {
            //obtiene listener
            _httpListenerContext = _httpListener.GetContext();
            // The response is stored only after GetContext returns, which is why readers check
            // that the thread has ended before touching either field.
            _httpListenerResponse = _httpListenerContext.Response;
        }
        /// <summary>
        /// Retorna el estado del servidor 
        /// </summary>
        /// <returns></returns>
        public HttpServerResponses GetHttpServerState()
        {
            // Inicial means Start was never called. After the worker ends, the state stays Success
            // until the next Start.
            if (_ServerThread == null)
                return HttpServerResponses.Inicial;
            else
            {
                if (_ServerThread.IsAlive)
                    return HttpServerResponses.Listening;
                else
                    return HttpServerResponses.Success;
            }
        }
        /// <summary>
        /// Obtiene la respuesta de la peticion
        /// </summary>
        /// <param name="queryStrings"></param>
        /// <param name="timeoutSecconds"></param>
        /// <returns></returns>
        public Dictionary<string, string> GetRequestResponse(string[] queryStrings, int timeoutSecconds)
        {
            Dictionary<string, string> response = new Dictionary<string, string>();

            // Polls once per second for up to timeoutSecconds checks, e.g. 10 gives at most 10
            // checks and about 10 s of waiting. Zero or a negative value returns an empty
            // dictionary without checking, and a timeout also returns empty.
            for (int i = 0; i < timeoutSecconds; i++)
            {
                response = GetCurrentRequestResponse(queryStrings);

                if (response.Count > 0)
                    break;
                else
                    Thread.Sleep(1000);
            }

            return response;
        }
        /// <summary>
        /// Obtiene la respuesta de la peticion
        /// </summary>
        /// <param name="queryStrings"></param>
        /// <returns></returns>
        Dictionary<string, string> GetCurrentRequestResponse(string[] queryStrings)
        {
            Dictionary<string, string> response = new Dictionary<string, string>();

            // An empty result means "not yet". It is returned while the worker is still waiting,
            // and GetRequestResponse treats it as a reason to sleep and retry.
            if (_ServerThread != null)
            {
                if (_ServerThread.IsAlive)
                {
                    return response;
                }
            }

            // Each requested key maps to its query value, or to null when the request lacked it;
            // e.g. keys {"code","state"} against "?code=7" give code→"7" and state→null. A
            // repeated key makes Dictionary.Add throw. An empty key array gives an empty result
            // even after the request arrived, so the caller keeps polling until its timeout.
            foreach (string queryString in queryStrings)
            {
                var respuesta = _httpListenerContext.Request.QueryString.Get(queryString);
                response.Add(queryString, respuesta);
            }

            return response;
        }
        /// <summary>
        /// Envia respuesta a la pagina del navegador 
        /// </summary>
        /// <param name="webResponse"></param>
        /// <returns></returns>
        public HttpServerResponses SetHtmlResponse(string webResponse)
        {
            // Before a request has arrived there is no response object to write to, so the call
            // returns Listening and sends nothing.
            if (_ServerThread != null)
            {
                if (_ServerThread.IsAlive)
                {
                    return HttpServerResponses.Listening;
                }
            }

            var buffer = Encoding.UTF8.GetBytes(webResponse);
            // ContentLength64 must be set before the body is written. It is the byte count of the
            // UTF-8 text, not the character count; e.g. "ñ" counts as 2.
            _httpListenerResponse.ContentLength64 = buffer.Length;

            Stream responseOutput = _httpListenerResponse.OutputStream;

            // After the write completes, the continuation waits 2 s, closes the output stream to
            // finish the reply, stops the listener and clears it so the next Start builds a new
            // one.
            responseOutput.WriteAsync(buffer, 0, buffer.Length).ContinueWith((Task) =>
            {// "mata" el servidor 
                Thread.Sleep(2000);
                responseOutput.Close();
                _httpListener.Stop();
                _httpListener = null;
            });
            // The caller waits 3 s, longer than the continuation's 2 s pause, so shutdown normally
            // finishes before Success is returned. The write task itself is not awaited.
            Thread.Sleep(3000);

            return HttpServerResponses.Success;
        }
        /// <summary>
        /// Detiene el servidor
        /// </summary>
        /// <returns></returns>
        public bool HttpServerStop()
        {
            // Acts only while a request is still awaited; otherwise nothing is done and true is
            // returned.
            if (_ServerThread != null)
            {
                if (_ServerThread.IsAlive)//se cerro tiempo de espera, matamos proceso servidor
                {
                    // Opening the server URL through the shell makes the default browser send the
                    // request the listener is blocked on, which lets the worker thread finish.
                    var browserProcess = new System.Diagnostics.Process
                    {
                        StartInfo =
                        {
                        FileName = _serverUrl,
                        UseShellExecute = true,
                        Verb = ""
                        }
                    };

                    browserProcess.Start();

                    // The placeholder key only gives the poll something to look up; the call waits
                    // up to 10 s for the browser's request to end the worker.
                    string[] strings = { "N/A" };
                    GetRequestResponse(strings, 10);//Se usa para forzar el cierre del servidor  

                    // The browser that was just opened receives this timeout page, and
                    // SetHtmlResponse then shuts the listener down.
                    string message = "Sobrepasó el tiempo de inicio de sesión, debe solicitar un nuevo inicio desde la aplicación BriteVex Respaldos.";
                    string html = mensajeWeb(message);

                    //deshabilitamos el registro e stops
                    SetHtmlResponse(html);
                }
            }

            return true;
        }

        /// <summary>
        /// Builds the full HTML page around mensaje. mensaje goes into a paragraph and script into
        /// a script block exactly as given, without encoding; script defaults to empty, which
        /// leaves an empty script block.
        /// </summary>
        public string mensajeWeb(string mensaje, string script = "")
        {
            return "<head>" +
                        "<meta charset=\"utf-8\" />" +
                        "<meta name=\"viewport\" content=\"width=device-width, initial-scale=1.0\" />" +
                        "<style type=\"text/css\" media=\"screen\">" +
                        "body{" +
                        "background: linear-gradient(45deg, rgba(1, 95, 184, 1) 0%, rgba(44, 213, 196, 1) 100% );" +
                        "}" +
                        "#contenedor{" +
                        "display:flex;" +
                        "justify-content: center;" +
                        "align-items: center;" +
                        "height: 100%;" +
                        "}" +
                        "#ventanaMensaje{" +
                        "font-size: 16px;" +
                        "font-family: 'Titillium Web';" +
                        "/*text-align: center;*/" +
                        "background-color: white;" +
                        "width: 450px;" +
                        "border-radius: 20px;" +
                        "padding: 14px 20px 12px 24px" +
                        "}" +
                        ".logo-image {" +
                        "margin-bottom: 24px;" +
                        "}" +
                        ".logo-image img{" +
                        "height: 49px;" +
                        "}" +
                        "#registerfooter {" +
                        "font-size: 11px;" +
                        "font-family: 'Titillium Web';" +
                        "text-align: center;" +
                        "}" +
                        "</style>" +
                    "</head>" +
                    "<body>" +
                        "<div id=\"contenedor\">" +
                            "<div id=\"ventanaMensaje\">" +
                                "<div class=\"logo-image\"><img alt=\"BriteVex® nube\" src=\"https://cdn.example/img/logonew.png\"></div>" +
                                "<p class=\"mensaje\">" + mensaje + "</p>" +
                                "<div class=\"row text-center\" id=\"registerfooter\">" +
                                    "<span>Empresa Ejemplo S.A. de C.V. 1984 - 2021. Todos los derechos reservados</span>" +
                                    "<br>" +
                                    "<a href=\"https://terms.example/\" class=\"inube-link\">Términos y condiciones</a>" +
                                    "<span>&nbsp;&nbsp;&nbsp;</span>" +
                                    "<a href=\"https://privacy.example/privacy.html\" target=\"_blank\" class=\"inube-link\">Políticas de Privacidad</a>" +
                                "</div>" +
                            "</div>" +
                            "<script type=\"text/javascript\">" +
                                "" + script + "" +
                            "</script> " +
                        "</div>" +
                    "</body>" +
                "</html>";
        }
    }
}
