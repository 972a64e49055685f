using LanvoDor.Common.ManageException;

namespace LanvoDor.Layer2.Users.Schema.Exceptions
{
    /// <summary>
    /// Excepción de "Recuperación expirada"
    /// </summary>
    public class RecoveryExpirationException : BaseException
    {
        ///<inheritdoc/>
        private const string BASEMESSAGE = "La recuperación ha expirado.";

        ///<inheritdoc/>
        private const int ERRORCODE = 410;

        ///<inheritdoc/>
        public override string baseMessage
        {
            // Same 410 code as AccountExpiredException; tell them apart by type.
            get
            {
                // Fixed base text, separate from the detail passed in.
                return BASEMESSAGE;
            }
        }

        /// <summary>
        /// Constructor por omisión
        /// </summary>
        /// <param name="method"></param>
        /// <param name="detail"></param>
        public RecoveryExpirationException(string method, string detail)
            : base(method, detail, ERRORCODE)
        { }

        /// <summary>
        ///Constructor por omisión 
        /// </summary>
        /// <param name="method"></param>
        public RecoveryExpirationException(string method)
            : base(method, BASEMESSAGE, ERRORCODE)
        { }

    }
}
