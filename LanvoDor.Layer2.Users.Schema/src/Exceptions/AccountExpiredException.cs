using LanvoDor.Common.ManageException;

namespace LanvoDor.Layer2.Users.Schema.Exceptions
{
    /// <summary>
    /// Excepción de "Confirmación expirada"
    /// </summary>
    public class AccountExpiredException : BaseException
    {
        ///<inheritdoc/>
        private const string BASEMESSAGE = "El tiempo vigencia de la confirmación ha expirado.";

        /// <summary>
        /// 410 is shared with RecoveryExpirationException, so the code alone does not tell the two
        /// apart.
        /// </summary>
        private const int ERRORCODE = 410;

        ///<inheritdoc/>
        public override string baseMessage
        {
            get
            {
                return BASEMESSAGE;
            }
        }

        /// <summary>
        /// Constructor por omisión
        /// </summary>
        /// <param name="method"></param>
        /// <param name="detail"></param>
        public AccountExpiredException(string method, string detail)
            : base(method, detail, ERRORCODE)
        { }

        /// <summary>
        ///Constructor por omisión 
        /// </summary>
        /// <param name="method"></param>
        public AccountExpiredException(string method)
            : base(method, BASEMESSAGE, ERRORCODE)
        { }

    }
}
