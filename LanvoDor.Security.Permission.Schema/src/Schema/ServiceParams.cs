/*
 * Request contracts for service records, each carrying an identity work ID through
 * IdentityWorkParams. ServiceParams sends a list of Service objects. UpdateServiceParams sends
 * UpdateServiceAttributes entries, whose id, name, description and status ID go straight to
 * UpdateCatalogParams.
 */
using LanvoDor.Common.Base.Schema.Parameters.Base;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanvoDor.Security.Permission.Schema
{
    [Serializable]
    [DataContract]
    public class ServiceParams : IdentityWorkParams
    {
        /// <summary>
        /// Lista de servicios
        /// </summary>
        [DataMember]
        public List<Service> ServiceList { get; set; }
    }

    [Serializable]
    [DataContract]
    public class UpdateServiceParams : IdentityWorkParams
    {
        public UpdateServiceParams()
        {
            // Starting with an empty list lets callers add entries without a null check;
            // ServiceParams.ServiceList has no such default.
            ServiceList = new List<UpdateServiceAttributes>();
        }
        public UpdateServiceParams(List<UpdateServiceAttributes> serviceList, Guid identityWorkID) : base(identityWorkID)
        {
            // Stores the caller's list reference as given, so a null argument stays null.
            ServiceList =  serviceList;
        }
        [DataMember]
        public List<UpdateServiceAttributes> ServiceList { get; set; }
    }

    [Serializable]
    [DataContract]
    public class UpdateServiceAttributes : UpdateCatalogParams
    {
        public UpdateServiceAttributes()
        {
        }
        public UpdateServiceAttributes(Guid id, string name, string description, int statusID) : base(id, name, description, statusID)
        {
        }
    }
}
