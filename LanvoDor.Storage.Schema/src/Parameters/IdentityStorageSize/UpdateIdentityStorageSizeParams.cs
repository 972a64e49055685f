/*
 * Plain holder, without data contract attributes, of a size update for one resource of an
 * identity: the resource ID, name, type ID and size.
 */
using System;

namespace LanvoDor.Storage.Schema.Parameters.IdentityStorageSize
{
    public class UpdateIdentityStorageSizeParams
    {

        public UpdateIdentityStorageSizeParams() { }

        public UpdateIdentityStorageSizeParams(Guid identityID, Guid? resourceID, string resourceName, int resourceTypeID, double size) { 
            this.IdentityID = identityID;
            this.ResourceID = resourceID;
            this.ResourceName = resourceName;
            this.ResourceTypeID = resourceTypeID;
            this.Size = size;
        }


        public Guid IdentityID { get; set; }
        /// <summary>
        /// Nullable, so a size entry can be made with no resource ID.
        /// </summary>
        public Guid? ResourceID { get; set; }
        public string ResourceName { get; set; }
        public int ResourceTypeID { get; set; }
        public double Size { get; set; }
    }
}
