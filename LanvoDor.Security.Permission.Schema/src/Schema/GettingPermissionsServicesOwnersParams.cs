using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanvoDor.Security.Permission.Schema
{
    /// <summary>
    /// Query for an identity's permissions across a list of services under one owner.
    /// </summary>
    [DataContract]
    public class GettingPermissionsServicesOwnersParams
    {


        /// <summary>
        /// Id de la identidad
        /// </summary>
        [DataMember]
        public Guid IdentityID { get; set; }

        /// <summary>
        /// Id de la Aplicacion o Service o Menu
        /// </summary>
        [DataMember]
        public Guid ResourceID { get; set; }

        /// <summary>
        /// Id del Owner
        /// </summary>
        [DataMember]
        public Guid OwnerID { get; set; }

        /// <summary>
        /// Lista de Servicios a de los Owners
        /// </summary>
        [DataMember]
        public List<Guid> ServiceList { get; set; }

        public GettingPermissionsServicesOwnersParams()
        {

        }
        /// <summary>
        /// The service list is stored by reference, not copied.
        /// </summary>
        public GettingPermissionsServicesOwnersParams(Guid _identityID,Guid ResourceID,Guid ownerID,List<Guid> _serviceList)
        {
            IdentityID = _identityID;
            this.ResourceID = ResourceID;
            ServiceList = _serviceList;
            OwnerID = ownerID;
        }
    }
}
