/// <summary>
/// Action names the event detail page sends back to the game as the path of its messages.
/// </summary>
public static class EventDetaiWebViewUIActCallBack
{
	/// <summary>A like for a shop of an improve event; args event_key and shop_id.</summary>
	public const string PostFeatureLike = "PostFeatureLike";
	/// <summary>Opens the gift box.</summary>
	public const string OpenGiftbox = "OpenGiftbox";
}
