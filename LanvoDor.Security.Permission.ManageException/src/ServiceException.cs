using LanvoDor.Common.Library.Public;
using LanvoDor.Common.ManageException;
using LanvoDor.Common.ManageException.Exceptions;
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace LanvoDor.Security.Permission.ManageException
{
    /// <summary>
    /// Error for service management. Each default is a new ServiceException, so catching this type
    /// catches them.
    /// </summary>
    public class ServiceException : SecurityException
    {
        public ServiceException()
        {
        }

        public ServiceException(string code, string message) : base(code, message)
        {
        }

        public ServiceException(string code, string message, Exception innerException) : base(code, message, innerException)
        {
        }

        protected ServiceException(string code, SerializationInfo info, StreamingContext context) : base(code, info, context)
        {
        }

        /// <summary>
        /// Default text of the first two overloads, so changing it changes all of them.
        /// </summary>
        public override string baseMessage => "Error en la gestión de servicios.";

        public override BaseException getDefault(MethodBase methodBase, Exception innerException)
        {
            return new ServiceException(HashUtils.getHash(methodBase), baseMessage, innerException);
        }

        public override BaseException getDefault(MethodBase methodBase)
        {
            return new ServiceException(HashUtils.getHash(methodBase), baseMessage);
        }

        public override BaseException getDefault(MethodBase methodBase, string message)
        {
            // Uses a custom message in place of baseMessage and attaches no inner exception.
            return new ServiceException(HashUtils.getHash(methodBase), message);
        }
    }
}
