/*
 * Request to create a named container; the constructor passes the repository type ID and the work
 * identity to BaseParamsStorage, in that order.
 */
using LanvoDor.Storage.Schema.Parameters.Base;
using System;
using System.Runtime.Serialization;

namespace LanvoDor.Storage.Schema.Parameters.Files
{

    [DataContract]
    public class CreateContainersParams : BaseParamsStorage
    {
        public CreateContainersParams() { }
        public CreateContainersParams(string name, int typeRepoID, Guid identityWorkID) :base( typeRepoID, identityWorkID) {
            this.Name = name;
        }

        [DataMember]
        public string Name { get; set; }
    }
}
