/*
 * Holds an identity's alias, status, blocked flag, one-character type code and creation date as a
 * serializable data contract, with Company, User and ServiceIdentity registered as known subtypes.
 * Clone gives a shallow copy.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

using LanvoDor.Common.Base.Schema;

namespace LanvoDor.Identity.Schema
{
	/// <summary>
	/// The KnownType entries let a data contract serializer accept these derived types wherever an
	/// Identity is declared.
	/// </summary>
	[Serializable,
	DataContract,
	KnownType(typeof(Company)),
	KnownType(typeof(User)),
	KnownType(typeof(ServiceIdentity))]
	public class Identity : LanvoDor.Common.Base.Schema.BaseEntity, ICloneable
	{
		#region Properties
		[DataMember]
		public virtual string Alias { get; set; }

		private int statusIDField;

		private Status statusField;

		private bool isBlockedField;

		private string typeField;

		private System.DateTime creationDateField;

		[DataMember, Required]
		public virtual int StatusID
		{
			get { return this.statusIDField; }
			set { this.statusIDField = value; }
		}

		/// <summary>
		/// StatusID and Status have separate backing fields, so setting one does not update the
		/// other.
		/// </summary>
		[DataMember]
		public virtual Status Status
		{
			get { return this.statusField; }
			set { this.statusField = value; }
		}

		[DataMember, Required]
		public virtual bool IsBlocked
		{
			get { return this.isBlockedField; }
			set { this.isBlockedField = value; }
		}

		[DataMember, Required, MaxLength(1)]
		public virtual string Type
		{
			get { return this.typeField; }
			set { this.typeField = value; }
		}

		[DataMember,
		Required]
		public virtual System.DateTime CreationDate
		{
			get { return this.creationDateField; }
			set { this.creationDateField = value; }
		}
		#endregion Properties

		#region Methods
		/// <summary>
		/// MemberwiseClone copies fields shallowly, so the clone shares the same Status instance.
		/// </summary>
		public object Clone()
		{
			return MemberwiseClone();
		}
		#endregion Methods
	}

}
