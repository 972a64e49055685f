using System;

namespace LanvoDor.Common.Proxy
{
    /// <summary>
    /// The platform parts' name for the core's QuabeTix.Backup.Core.Utils.CallServiceParams.
    /// </summary>
    public class CallServiceParams : QuabeTix.Backup.Core.Utils.CallServiceParams
    {
        public CallServiceParams() { }

        public CallServiceParams(string authorizationHeader, Uri requestUri, Guid transactionKey, params object[] parameters)
            : base(authorizationHeader, requestUri, transactionKey, parameters) { }
    }
}
