using System;
using System.Reflection;
using System.Runtime.Serialization;
using LanvoDor.Common.Library.Public;
using LanvoDor.Common.ManageException;
using LanvoDor.Common.ManageException.Exceptions;

namespace LanvoDor.Session.ManageException
{
	/// <summary>
	/// Session failures. Unlike the token and ACS exceptions, this one derives from
	/// SecurityException rather than from BaseException directly.
	/// </summary>
	public class SessionException : SecurityException
	{
		#region Constructors
        public SessionException() { }
        public SessionException(string code, string message) : base(code, message) { }
        public SessionException(string code, string message, Exception innerException) : base(code, message, innerException) { }
		protected SessionException(string code, SerializationInfo info, StreamingContext context) : base(code, info, context) { }
		#endregion

		#region Properties
		/// <summary>
		/// Fixed Spanish text, used by the getDefault overloads that take no message.
		/// </summary>
		public override string baseMessage
		{
			get { return "Error en el proveedor de sesión. Por favor intente más tarde o contacte a soporte técnico."; }
		}
		#endregion

		#region By Default Methods
		public override BaseException getDefault(MethodBase methodBase, Exception innerException)
		{
			return new SessionException(HashUtils.getHash(methodBase), this.baseMessage, innerException);
		}

		public override BaseException getDefault(MethodBase methodBase)
		{
			return new SessionException(HashUtils.getHash(methodBase), this.baseMessage);
		}

		/// <summary>
		/// Uses the caller's message instead of baseMessage. The code still comes from the method
		/// via HashUtils.getHash.
		/// </summary>
		public override BaseException getDefault(MethodBase methodBase, string message)
		{
			return new SessionException(HashUtils.getHash(methodBase), message);
		}
		#endregion
	}
} 
