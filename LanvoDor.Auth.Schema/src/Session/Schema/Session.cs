using LanvoDor.Common.ManageException.Exceptions;
using LanvoDor.Session.ManageException;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace LanvoDor.Session.Schema
{
	public class Session
	{
		private Guid _id;
		private int _status;
		private ClientInformation _clientInformation;
		private DateTime _creationDate;
		private DateTime _expirationDate;
		private Guid? _identityID;
		private Dictionary<string, string> _attributes;

		#region Constructors
		/// <summary>
		/// ClientInformation and Attributes start non-null. The setters accept null, so values
		/// assigned later may still be null.
		/// </summary>
		public Session()
		{
			this._clientInformation = new ClientInformation();
			this._attributes = new Dictionary<string, string>();
		}
		#endregion

		#region Properties
		[Required]
		public Guid ID
		{
			set { this._id = value; }
			get { return this._id; }
		}
		[Required]
		public int Status
		{
			set { this._status = value; }
			get { return this._status; }
		}
		public ClientInformation ClientInformation
		{
			set { this._clientInformation = value; }
			get { return this._clientInformation; }
		}
		/// <summary>
		/// Unset dates stay DateTime.MinValue. Nothing here checks that ExpirationDate follows
		/// CreationDate.
		/// </summary>
		public DateTime CreationDate
		{
			set { this._creationDate = value; }
			get { return this._creationDate; }
		}
		public DateTime ExpirationDate
		{
			set { this._expirationDate = value; }
			get { return this._expirationDate; }
		}
		/// <summary>
		/// Required rejects a null IdentityID during validation, even though the type allows null.
		/// </summary>
		[Required]
		public Guid? IdentityID
		{
			set { this._identityID = value; }
			get { return this._identityID; }
		}
		public Dictionary<string, string> Attributes
		{
			set { this._attributes = value; }
			get { return this._attributes; }
		}
		#endregion
	}
}
