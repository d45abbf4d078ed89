namespace Sollevik
{
	/// <summary>
	/// An SNS account connected to a platform user, with the access token the SNS gave.
	/// </summary>
	public class UserSNS : Model
	{
		public string Guid { get; set; }
		public string Nickname { get; set; }
		public string Provider { get; set; }
		public string ExternalUid { get; set; }
		public string Token { get; set; }
		public string TokenSecret { get; set; }

		public string getToken()
		{
			return Token;
		}

		public string getTokenSecret()
		{
			return TokenSecret;
		}
	}
}
