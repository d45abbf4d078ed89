namespace Sollevik
{
	/// <summary>
	/// A device's push notification token.
	/// </summary>
	public class PushToken : Model
	{
		public string Uiid { get; set; }
		public string Guid { get; set; }
		public string Platform { get; set; }
		public string Token { get; set; }
		public string InsDate { get; set; }
		public string LastModDate { get; set; }
	}
}
