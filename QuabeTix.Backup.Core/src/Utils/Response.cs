using System;
using System.Collections.Generic;

namespace QuabeTix.Backup.Core.Utils
{
    /// <summary>
    /// Define la estructura de una respuesta 
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class Response<T>
    {
        private bool _success;
        private T _data;
        private List<ResponseMessage> _messages;

        /// <summary>
        /// Data starts as a new instance so it is never null. This requires T to have a public
        /// parameterless constructor; string is skipped because it has none, so it starts as null.
        /// </summary>
        public Response()
        {
            // A response counts as successful until a caller sets success to false.
            _success = true;
            if (typeof(T) != typeof(string))
                _data = (T)Activator.CreateInstance(typeof(T));
            _messages = new List<ResponseMessage>();

        }

        /// <summary>
        /// Estado de la ejecucion del servicio
        /// </summary>
        public bool success { get { return _success; } set { this._success = value; } }

        /// <summary>
        /// Datos optenidos en la ejecucion del servicio
        /// </summary>
        public T data { get { return _data; } set { _data = value; } }

        /// <summary>
        /// Lista de mensajes que se obtuvierion durante la ejecucion del codigo
        /// </summary>
        public List<ResponseMessage> messages { get { return _messages; } set { this._messages = value; } }
    }
}
