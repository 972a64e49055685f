using LanvoDor.Common.Library.Public;
using LanvoDor.Common.ManageException;
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace LanvoDor.LocalStorage.ManageException
{
    /// <summary>
    /// Excepcion para errores del manejador de base de datos
    /// </summary>
    public class LocalStorageException : BaseException
    {
        public LocalStorageException() { }
        public LocalStorageException(string code, string message) : base(code, message) { }
        public LocalStorageException(string code, string message, int errorCode) : base(code, message, errorCode) { }
        public LocalStorageException(string code, string message, Exception innerException) : base(code, message, innerException) { }
        public LocalStorageException(int errorCode, string code, string message, Exception innerException) : base(errorCode, code, message, innerException) { }
        /// <summary>
        /// Protected so that only derived types can rebuild this exception from serialized data.
        /// </summary>
        protected LocalStorageException(string code, SerializationInfo info, StreamingContext context) : base(code, info, context) { }
        public override string baseMessage => "Ocurrió un error al ejecutar la operación de base de datos";

        /// <summary>
        /// The code comes from a hash of the failing method, so the same method always yields the
        /// same code. The text stays generic and the original exception is kept as the inner
        /// exception.
        /// </summary>
        public override BaseException getDefault(MethodBase methodBase, Exception innerException)
        {
            return new LocalStorageException(HashUtils.getHash(methodBase), baseMessage, innerException);
        }
        /// <summary>
        /// The caller's message replaces baseMessage, and no inner exception is attached.
        /// </summary>
        public override BaseException getDefault(MethodBase methodBase, string message)
        {
            return new LocalStorageException(HashUtils.getHash(methodBase), message);
        }
        public override BaseException getDefault(MethodBase methodBase)
        {
            return new LocalStorageException(HashUtils.getHash(methodBase), baseMessage);
        }

    }

}
