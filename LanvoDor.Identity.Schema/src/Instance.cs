using System;
using System.Runtime.Serialization;
using LanvoDor.Common.Base.Schema;

namespace LanvoDor.Identity.Schema
{
	/// <summary>
	/// An instance (a company's copy of an application, on one resource).
	/// </summary>
	[Serializable, DataContract]
	public class Instance : BaseEntity
	{
		[DataMember]
		public virtual string Name { get; set; }

		[DataMember]
		public virtual Guid CompanyID { get; set; }

		[DataMember]
		public virtual Guid ResourceID { get; set; }
	}

	/// <summary>
	/// The link of a user to an instance, with the user's alias, favorite mark and status there.
	/// </summary>
	[Serializable, DataContract]
	public class UserInstance : BaseEntity
	{
		[DataMember]
		public virtual Guid InstanceID { get; set; }

		[DataMember]
		public virtual Guid UserID { get; set; }

		[DataMember]
		public virtual string Alias { get; set; }

		[DataMember]
		public virtual bool Favorite { get; set; }

		[DataMember]
		public virtual int StatusID { get; set; }
	}

	public static class IdentityConstants
	{
		/// <summary>
		/// Company type by its RFC: 13 characters for a natural person, 12 for a legal person.
		/// </summary>
		public enum CompanyType
		{
			Fisica = 1,
			Moral = 2
		}
	}

	public static class GetIdentityRelationshipsEnum
	{
		/// <summary>
		/// Which side of the relationships to search from the given identity.
		/// </summary>
		public enum Hierarchy
		{
			Parent = 1,
			Child = 2
		}

		/// <summary>
		/// Kind of the related identities.
		/// </summary>
		public enum Type
		{
			User = 1,
			Company = 2,
			Service = 3
		}
	}
}
