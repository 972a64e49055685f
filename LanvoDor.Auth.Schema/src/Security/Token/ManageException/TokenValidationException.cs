using System;
using System.Reflection;
using System.Runtime.Serialization;
using LanvoDor.Common.Library.Public;
using LanvoDor.Common.ManageException;
using LanvoDor.Common.ManageException.Exceptions;

namespace LanvoDor.Security.Token.ManageException
{
	/// <summary>
	/// Token validation errors. The factory overloads return a new instance and leave this one
	/// unchanged.
	/// </summary>
	public class TokenValidationException : BaseException
	{
        #region Constructors
        public TokenValidationException() { }
        public TokenValidationException(string code, string message) : base(code, message) { }
        public TokenValidationException(string code, string message, Exception innerException) : base(code, message, innerException) { }
        protected TokenValidationException(string code, SerializationInfo info, StreamingContext context) : base(code, info, context) { }
        #endregion

        #region Properties
        public override string baseMessage
		{
			get { return "Error en la validación del token"; }
		}
		#endregion

		#region By Default Methods
		/// <summary>
		/// The code is derived from the method via HashUtils.getHash, not from this instance's
		/// code.
		/// </summary>
		public override BaseException getDefault(MethodBase methodBase, Exception innerException)
		{
			return new TokenValidationException(HashUtils.getHash(methodBase), this.baseMessage, innerException);
		}

		public override BaseException getDefault(MethodBase methodBase)
		{
			return new TokenValidationException(HashUtils.getHash(methodBase), this.baseMessage);
		}

		/// <summary>
		/// The caller's message replaces baseMessage, and no inner exception is kept.
		/// </summary>
		public override BaseException getDefault(MethodBase methodBase, string message)
		{
			return new TokenValidationException(HashUtils.getHash(methodBase), message);
		}
		#endregion
	}
} 
