/*
 * Holds one owner's Guid, full type name and connection string as a serializable record, with all
 * three set by the constructor and publicly settable afterwards.
 */
using System;

namespace LanvoDor.LocalStorage
{
    [Serializable]
    public class ConnectionStringOwner
    {
        public ConnectionStringOwner(Guid _ownerId, string _fullType, string _connectionString)
        {
            OwnerId = _ownerId;
            FullType = _fullType;
            ConnectionString = _connectionString;
        }

        public Guid OwnerId { get; set; }

        public string FullType { get; set; }

        public string ConnectionString { get; set; }

    }
}
