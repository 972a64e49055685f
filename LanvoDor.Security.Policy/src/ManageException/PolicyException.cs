using LanvoDor.Common.Library.Public;
using LanvoDor.Common.ManageException;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace LanvoDor.Security.Policy.ManageException
{
    /// <summary>
    /// Policy-management failure. The getDefault overloads build instances whose code is a hash of
    /// the failing method.
    /// </summary>
    public class PolicyException : BaseException
    {
        /// <summary>
        /// Constructor por defecto.
        /// </summary>
        public PolicyException() : base() { }

        public PolicyException(string code, string message) : base(code, message) { }

        public PolicyException(string code, string message, Exception innerException) : base(code, message, innerException) { }

        /// <summary>
        /// This is the serialization constructor; the code is passed through to the base type
        /// alongside the serialized data.
        /// </summary>
        protected PolicyException(string code, SerializationInfo info, StreamingContext context) : base(code, info, context) { }

        public override string baseMessage
        {
            get { return "Error en la gestión de las políticas."; }
        }

        public List<PolicyExpressionException> policyExpressionExceptionList { get; set; }

        /// <summary>
        /// Without a message argument, the overloads use baseMessage; the string overload replaces
        /// it with the given text.
        /// </summary>
        public override BaseException getDefault(MethodBase methodBase, Exception innerException)
        {
            return new PolicyException(HashUtils.getHash(methodBase), baseMessage, innerException);
        }

        public override BaseException getDefault(MethodBase methodBase)
        {
            return new PolicyException(HashUtils.getHash(methodBase), baseMessage);
        }

        public override BaseException getDefault(MethodBase methodBase, string message)
        {
            return new PolicyException(HashUtils.getHash(methodBase), message);
        }
    }
}
