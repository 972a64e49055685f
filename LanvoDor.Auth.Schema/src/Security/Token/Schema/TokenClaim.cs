using System;

namespace LanvoDor.Security.Token.Schema
{
	public class TokenClaim
	{
		#region Constructors		
		public TokenClaim()
		{
		}
		/// <summary>
		/// Stores key and value as given, with no null or empty check.
		/// </summary>
		public TokenClaim(String key, String value)
		{
			this.Key = key;
			this.Value = value;
		}
		#endregion

		#region Properties	
		public String Key { get; set; }
		public String Value { get; set; }
		#endregion
	}
} 
