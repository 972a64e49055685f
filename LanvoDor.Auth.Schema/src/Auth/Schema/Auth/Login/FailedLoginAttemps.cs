using System;

namespace LanvoDor.Auth.Schema.Auth.Login
{
	/// <summary>
	/// FailedAttempsNumber starts at zero and BlockedUntil at null, and nothing in this class
	/// updates either.
	/// </summary>
	public class FailedLoginAttemps
	{
		private Guid _id;
		private String _username;
		private int _failedAttempsNumber;
		private DateTime? _blockedUntil;

		public Guid ID
		{
			set { this._id = value; }
			get { return this._id; }
		}
		public String Username
		{
			set { this._username = value; }
			get { return this._username; }
		}
		public int FailedAttempsNumber
		{
			set { this._failedAttempsNumber = value; }
			get { return this._failedAttempsNumber; }
		}
		public DateTime? BlockedUntil
		{
			set { this._blockedUntil = value; }
			get { return this._blockedUntil; }
		}
	}
}
