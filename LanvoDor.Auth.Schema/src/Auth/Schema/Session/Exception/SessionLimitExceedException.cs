/*
 * Carries the error raised when an identity has reached its allowed number of sessions. It uses
 * code 403 and a message built from the fixed text plus the identity and the limit. Both values
 * are also kept as data members, so they travel with the serialized exception.
 */
using LanvoDor.Common.ManageException;
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace LanvoDor.Auth.Schema.Session.Exception
{
    [DataContract]
    public class SessionLimitExceedException : BaseException
    {
        #region Atributos
        private Guid _identityid;

        private int _maxAllowedSessions;

        public const string ERRORMESSAGE = "Se ha alcanzado el máximo de sesiones permitidas para la identidad. ";
        public const int ERRORCODE = 403;
        #endregion

        #region Propiedades

        [DataMember]
        public Guid IdentityID
        {
            get
            {
                return _identityid;
            }

            set
            {
                _identityid = value;
            }
        }

        [DataMember]
        public int MaxAllowedSessions
        {
            get
            {
                return _maxAllowedSessions;
            }

            set
            {
                _maxAllowedSessions = value;
            }
        }
        #endregion

        #region Constructores
        /// <summary>
        /// Reads method.Name, so a null method throws before the base constructor runs. With a
        /// limit of 3, the message ends in "IdentityID: &lt;guid&gt;, MaxAllowedSessions: 3,".
        /// </summary>
        public SessionLimitExceedException(
            MethodBase method,
            Guid identityid,
            int maxAllowedSessions)
            : base(ERRORCODE,
                method.Name,
                ERRORMESSAGE
                + string.Format("IdentityID: {0}, MaxAllowedSessions: {1},", identityid, maxAllowedSessions),
            null)
        {
            _identityid = identityid;
            _maxAllowedSessions = maxAllowedSessions;
        }

        /// <summary>
        /// Leaves IdentityID as an empty Guid and MaxAllowedSessions at zero.
        /// </summary>
        public SessionLimitExceedException() { }
        #endregion
    }
}
