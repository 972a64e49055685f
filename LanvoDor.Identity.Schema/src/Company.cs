using System;
using System.Runtime.Serialization;

namespace LanvoDor.Identity.Schema
{
	/// <summary>
	/// A company identity, known by its RFC (Code).
	/// </summary>
	[Serializable, DataContract]
	public class Company : Identity
	{
		/// <summary>
		/// RFC of the company.
		/// </summary>
		[DataMember]
		public virtual string Code { get; set; }

		[DataMember]
		public virtual string BusinessName { get; set; }

		[DataMember]
		public virtual int CountryID { get; set; }

		/// <summary>
		/// 1 for a natural person (13-character RFC), 2 for a legal person (12 characters).
		/// </summary>
		[DataMember]
		public virtual int CompanyTypeID { get; set; }
	}

	/// <summary>
	/// A user identity.
	/// </summary>
	[Serializable, DataContract]
	public class User : Identity
	{
	}

	/// <summary>
	/// The identity of a service (a program that signs in with its own credentials).
	/// </summary>
	[Serializable, DataContract]
	public class ServiceIdentity : Identity
	{
	}
}
