using System;
using System.Collections.Generic;

namespace QuabeTix.Backup.Core.Utils
{
    /// <summary>
    /// Parametros del request
    /// </summary>
    public class RequestParams
    {
        /// <summary>
        /// Parameters, headers and output start non-null; callers may still set them to null.
        /// </summary>
        private Dictionary<string, string> _parameters;
        private Dictionary<string, string> _headers;
        private RequestOutput _output;

        public RequestParams()
        {
            _parameters = new Dictionary<string, string>();
            _headers = new Dictionary<string, string>();
            _output = new RequestOutput();
        }

        /// <summary>
        /// URL del servicio
        /// </summary>
        public string url { get; set; }
        /// <summary>
        /// Diccionario de parametros
        /// </summary>
        public Dictionary<string, string> parameters { get { return _parameters; } set { _parameters = value; } }
        /// <summary>
        /// Diccionario de Headers del request
        /// </summary>
        public Dictionary<string, string> headers { get { return _headers; } set { _headers = value; } }
        /// <summary>
        /// Metodo del servicio
        /// </summary>
        public RequestMethods method { get; set; }
        /// <summary>
        /// Tipo de salida
        /// </summary>
        public RequestOutput output { get { return _output; } set { _output = value; } }
        /// <summary>
        /// Contetnt Type del Request
        /// </summary>
        public string contentType { get; set; }
        /// <summary>
        /// Largo maximo de respuesta
        /// </summary>
        public int requestTimeout { get; set; }
        /// <summary>
        /// Parametros ya formateados de antemano y magaeados como texto plano
        /// </summary>
        public string preFormatedParameters { get; set; }
    }
}
