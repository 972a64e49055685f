using LanvoDor.Common.Library.Public;
using LanvoDor.Common.ManageException;
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace LanvoDor.LocalStorage.ManageException
{
    /// <summary>
    /// Excepcion para errores al querer recuperar el tipo de un objeto referente a base de datos
    /// </summary>
    public class ObjectException : BaseException
    {
        public ObjectException() { }
        public ObjectException(string code, string message) : base(code, message) { }
        public ObjectException(string code, string message, Exception innerException) : base(code, message, innerException) { }
        protected ObjectException(string code, SerializationInfo info, StreamingContext context) : base(code, info, context) { }
        /// <summary>
        /// This shares its text with ConstantsException, so editing that constant changes this
        /// default message.
        /// </summary>
        public override string baseMessage => ConstantsException.baseMessageObjectException;

        /// <summary>
        /// This follows the LocalStorageException pattern: a code hashed from the method and the
        /// cause kept as the inner exception. No overload here takes a numeric error code.
        /// </summary>
        public override BaseException getDefault(MethodBase methodBase, Exception innerException)
        {
            return new ObjectException(HashUtils.getHash(methodBase), baseMessage, innerException);
        }
        public override BaseException getDefault(MethodBase methodBase, string message)
        {
            return new ObjectException(HashUtils.getHash(methodBase), message);
        }
        public override BaseException getDefault(MethodBase methodBase)
        {
            return new ObjectException(HashUtils.getHash(methodBase), baseMessage);
        }
    }
}
