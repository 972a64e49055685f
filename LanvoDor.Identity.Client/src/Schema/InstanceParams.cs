using System;
using System.Collections.Generic;
using PlatformInput = LanvoDor.Platform.Layer2.Company.Schema.Input;

namespace LanvoDor.Identity.Schema
{
    /// <summary>
    /// Body of an instance creation.
    /// </summary>
    public class InstanceCreationParams
    {
        public InstanceCreationParams() { }

        public InstanceCreationParams(string name, Guid companyID, Guid resourceID)
        {
            Name = name;
            CompanyID = companyID;
            ResourceID = resourceID;
        }

        public string Name { get; set; }
        public Guid CompanyID { get; set; }
        public Guid ResourceID { get; set; }
    }

    /// <summary>
    /// The platform's alias change, with the user-instance it applies to in the body.
    /// </summary>
    public class UserInstanceUpdateAliasParams : PlatformInput.UserInstanceUpdateAliasParams
    {
        /// <summary>
        /// Chains to the base parameterless constructor, so the alias stays unset until it is
        /// assigned.
        /// </summary>
        public UserInstanceUpdateAliasParams() { }

        /// <summary>
        /// Only the alias reaches the platform base. UserInstanceID is the single field this type
        /// adds to it.
        /// </summary>
        public UserInstanceUpdateAliasParams(Guid userInstanceID, string alias) : base(alias)
        {
            UserInstanceID = userInstanceID;
        }

        public Guid UserInstanceID { get; set; }
    }

    /// <summary>
    /// The platform's favorite change, with the user-instance it applies to in the body.
    /// </summary>
    public class UserInstanceUpdateFavoriteParams : PlatformInput.UserInstanceUpdateFavoriteParams
    {
        public UserInstanceUpdateFavoriteParams() { }

        /// <summary>
        /// As with the alias change, the base receives the flag and this type adds only the
        /// user-instance id.
        /// </summary>
        public UserInstanceUpdateFavoriteParams(Guid userInstanceID, bool favorite) : base(favorite)
        {
            UserInstanceID = userInstanceID;
        }

        public Guid UserInstanceID { get; set; }
    }

    public class UserInstanceUpdateStatusParams
    {
        public UserInstanceUpdateStatusParams() { }

        public UserInstanceUpdateStatusParams(Guid userInstanceID, int statusID)
        {
            UserInstanceID = userInstanceID;
            StatusID = statusID;
        }

        public Guid UserInstanceID { get; set; }
        public int StatusID { get; set; }
    }

    public class InstancesIDsParams
    {
        /// <summary>
        /// Not initialized, so it stays null until a list is assigned.
        /// </summary>
        public List<Guid> InstancesIDs { get; set; }
    }
}
