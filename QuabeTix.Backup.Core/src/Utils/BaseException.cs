/*
 * Serializable, data-contract exception that carries a string Code, a numeric ErrorCode and a
 * TransactionID alongside the usual message. The getDefault overloads are instance factories. Each
 * builds a new exception whose Code is the calling MethodBase rendered with ToString and whose
 * message is either the caller's text or baseMessage. Because baseMessage and getDefault are
 * virtual, a subclass instance can act as a prototype that produces its own type and default text.
 * Overloads that a subclass does not override still return a plain BaseException.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace QuabeTix.Backup.Core.Utils
{
    [Serializable]
    [DataContract()]
    public class BaseException : Exception
    {
        /// <summary>
        /// Backing field for Code, set only through the property, including by every constructor
        /// that takes a code.
        /// </summary>
        private string _code;
        [DataMember()]
        public string Code
        {
            get
            {
                return this._code;
            }
            set
            {
                this._code = value;
            }
        }

        /// <summary>
        /// No constructor sets this and it is not marked DataMember, so it stays null unless a
        /// caller assigns it.
        /// </summary>
        public string TransactionID { get; set; }
        private int errorCode;

        public BaseException() : base()
        { }

        public BaseException(string code, string message)
            : base(message)
        {
            this.Code = code;
        }

        public BaseException(string code, string message, Exception innerException)
            : base(message, innerException)
        {
            this.Code = code;
        }

        /// <summary>
        /// Sets ErrorCode through the property; constructors that take no errorCode leave it at 0.
        /// </summary>
        public BaseException(string code, string message, int errorCode)
            : base(message)
        {
            this.Code = code;
            this.ErrorCode = errorCode;
        }

        public BaseException(int errorCode, string code, string message, Exception innerException)
            : base(message, innerException)
        {
            this.Code = code;
            this.ErrorCode = errorCode;
        }

        /// <summary>
        /// Code comes from the parameter, not from info, so a deserialized instance gets whatever
        /// code the deriving constructor passes in.
        /// </summary>
        protected BaseException(string code, System.Runtime.Serialization.SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            this.Code = code;
        }

        [DataMember()]
        public int ErrorCode
        {
            get
            {
                return this.errorCode;
            }
            set
            {
                this.errorCode = value;
            }
        }

        /// <summary>
        /// Read-only mirror of Message, so the text is included as a data member when serialized
        /// through the data contract.
        /// </summary>
        [DataMember()]
        public string DataMessage
        {
            get
            {
                return this.Message;
            }
        }

        /// <summary>
        /// Fixed Spanish fallback text used by the getDefault overloads that take no message;
        /// subclasses override it to change that default.
        /// </summary>
        public virtual string baseMessage
        {
            get
            {
                return "Error no controlado por favor intente de nuevo más tarde ó contacte a soporte técnico.";
            }
        }

        /// <summary>
        /// Code becomes methodBase.ToString(), which is the method's signature text, e.g. "Void
        /// Save(System.String)". The inner exception is kept as InnerException, and methodBase must
        /// not be null.
        /// </summary>
        public virtual BaseException getDefault(MethodBase methodBase, Exception innerException)
        {
            return new BaseException(methodBase.ToString(), this.baseMessage, innerException);
        }

        public virtual BaseException getDefault(MethodBase methodBase)
        {
            return new BaseException(methodBase.ToString(), this.baseMessage);
        }

        /// <summary>
        /// método que regresa un error default con el errorcode 
        /// por default buscar en la tabla Mx_CommonException
        /// </summary>
        /// <param name="methodBase"></param>
        /// <param name="errorCode"></param>
        /// <returns></returns>
        public virtual BaseException getDefault(MethodBase methodBase, int errorCode)
        {
            return new BaseException(methodBase.ToString(), this.baseMessage, errorCode);
        }

        /// <summary>
        /// método que regresa un error default 
        /// </summary>
        /// <param name="methodBase"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public virtual BaseException getDefault(MethodBase methodBase, string message)
        {
            return new BaseException(methodBase.ToString(), message);
        }

        /// <summary>
        /// método que regresa un error default con el errorcode 
        /// por default buscar en la tabla Mx_CommonException
        /// </summary>
        /// <param name="methodBase"></param>
        /// <param name="message"></param>
        /// <param name="errorCode"></param>
        /// <returns></returns>
        public virtual BaseException getDefault(MethodBase methodBase, string message, int errorCode)
        {
            return new BaseException(methodBase.ToString(), message, errorCode);
        }

        /// <summary>
        /// Same as the inner-exception overload but also sets ErrorCode; the parameter order starts
        /// with errorCode to match the constructor it calls.
        /// </summary>
        public virtual BaseException getDefault(int errorCode, MethodBase methodBase, Exception innerException)
        {
            return new BaseException(errorCode, methodBase.ToString(), this.baseMessage, innerException);
        }
    }
}
