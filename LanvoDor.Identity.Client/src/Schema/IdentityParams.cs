using System;
using System.Collections.Generic;
using LanvoDor.Identity.Schema;

namespace LanvoDor.Identity.Client.Schema
{
    /// <summary>
    /// An identity serialized as JSON, with the full name of its type.
    /// </summary>
    public class IdentityParams
    {
        /// <summary>
        /// A parameterless constructor lets the type be created empty and filled through its
        /// setters, as a deserializer does.
        /// </summary>
        public IdentityParams() { }

        public IdentityParams(string serializedIdentity, string identityType)
        {
            SerializedIdentity = serializedIdentity;
            IdentityType = identityType;
        }

        public string SerializedIdentity { get; set; }
        public string IdentityType { get; set; }
    }

    /// <summary>
    /// A search: a serialized expression over the identity type named by Type.
    /// </summary>
    public class GetIdentityParams
    {
        public string Expression { get; set; }
        public string Type { get; set; }
    }

    /// <summary>
    /// Holds the same two values as GetIdentityParams but under other property names, so a JSON
    /// body written for one leaves the other's properties unset.
    /// </summary>
    public class GetIdentitiesByExpressionParams
    {
        public string SerializedExpression { get; set; }
        public string IdentityType { get; set; }
    }

    /// <summary>
    /// ResultIdentities holds the found identities as a JSON array.
    /// </summary>
    public class IdentitiesSearchResult
    {
        public string ResultIdentities { get; set; }
    }

    /// <summary>
    /// Same payload as IdentitiesSearchResult, but the property is IdentitiesResult rather than
    /// ResultIdentities. In JSON the two names do not fill each other.
    /// </summary>
    public class IdentitiesGetResult
    {
        public string IdentitiesResult { get; set; }
    }

    public class GetRelationshipParams
    {
        public Guid IdentityID { get; set; }
        public GetIdentityRelationshipsEnum.Hierarchy HierarchySearch { get; set; }
        public GetIdentityRelationshipsEnum.Type Type { get; set; }
        /// <summary>
        /// Nullable, unlike the status in RelationshipResult, so a request may leave it unset.
        /// </summary>
        public int? IdentityRelationshipStatusID { get; set; }
    }

    /// <summary>
    /// Same values as GetRelationshipParams, but Identity and Hierarchy take the place of
    /// IdentityID and HierarchySearch as property names.
    /// </summary>
    public class IdentityRelationshipsParams
    {
        public Guid Identity { get; set; }
        public GetIdentityRelationshipsEnum.Hierarchy Hierarchy { get; set; }
        public GetIdentityRelationshipsEnum.Type Type { get; set; }
        public int? IdentityRelationshipStatusID { get; set; }
    }

    /// <summary>
    /// A relationship of the searched identity: its id, the related identity and its status.
    /// </summary>
    public class RelationshipResult
    {
        public Guid RelationshipID { get; set; }
        public Guid IdentityID { get; set; }
        public int IdentityRelationshipStatusID { get; set; }
    }

    /// <summary>
    /// Adds no members and has exactly the shape of RelationshipResult.
    /// </summary>
    public class IdentityRelationshipsResult : RelationshipResult
    {
    }

    public class ChangeRelationshipStatusParams
    {
        public Guid RelationshipID { get; set; }
        public int StatusToChange { get; set; }
    }

    public class RelationshipParams
    {
        public RelationshipParams() { }

        public RelationshipParams(Guid sourceIdentity, List<Guid> targetIdentities)
        {
            SourceIdentity = sourceIdentity;
            // Stores the caller's list reference, so later changes to that list show through here.
            TargetIdentities = targetIdentities;
        }

        public Guid SourceIdentity { get; set; }
        public List<Guid> TargetIdentities { get; set; }
    }

    public class CreateServiceIdentityParams
    {
        public CreateServiceIdentityParams() { }

        public CreateServiceIdentityParams(string username, string description, string password)
        {
            Username = username;
            Description = description;
            Password = password;
        }

        /// <summary>
        /// NOTSTANDAR_USERNAME_SERVICEIDENTITY asks for the ACS prefix in this name.
        /// </summary>
        public string Username { get; set; }
        public string Description { get; set; }
        public string Password { get; set; }
    }

    public class ServiceIdentityResult
    {
        public Guid IdentityID { get; set; }
    }

    public class EditEmailParams
    {
        public EditEmailParams() { }

        public EditEmailParams(Guid identityID, string email)
        {
            IdentityID = identityID;
            Email = email;
        }

        public Guid IdentityID { get; set; }
        public string Email { get; set; }
    }
}
