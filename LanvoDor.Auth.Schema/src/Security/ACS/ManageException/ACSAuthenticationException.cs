using System;
using System.Reflection;
using System.Runtime.Serialization;
using LanvoDor.Common.Library.Public;
using LanvoDor.Common.ManageException;
using LanvoDor.Common.ManageException.Exceptions;

namespace LanvoDor.Security.ACS.ManageException
{
	/// <summary>
	/// Platform authentication failures, with the same code and message scheme as the other
	/// exceptions here.
	/// </summary>
	public class ACSAuthenticationException : BaseException
	{
		#region Constructors
        public ACSAuthenticationException() { }
        public ACSAuthenticationException(string code, string message) : base(code, message) { }
        public ACSAuthenticationException(string code, string message, Exception innerException) : base(code, message, innerException) { }
        protected ACSAuthenticationException(string code, SerializationInfo info, StreamingContext context) : base(code, info, context) { }
        #endregion

        #region Properties
        /// <summary>
        /// Fixed Spanish text, returned by the overloads that take no message.
        /// </summary>
        public override string baseMessage
		{
			get { return "Error de autenticación en la plataforma."; }
        }
		#endregion

		#region By Default Methods
		/// <summary>
		/// Keeps innerException as the cause. The code comes from the method via HashUtils.getHash.
		/// </summary>
		public override BaseException getDefault(MethodBase methodBase, Exception innerException)
		{
			return new ACSAuthenticationException(HashUtils.getHash(methodBase), this.baseMessage, innerException);
		}

		public override BaseException getDefault(MethodBase methodBase)
		{
			return new ACSAuthenticationException(HashUtils.getHash(methodBase), this.baseMessage);
		}

		public override BaseException getDefault(MethodBase methodBase, string message)
		{
			return new ACSAuthenticationException(HashUtils.getHash(methodBase), message);
		}
		#endregion
	}
} 
