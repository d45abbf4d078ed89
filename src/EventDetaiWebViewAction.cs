/// <summary>
/// What an EventDetaiWebViewCommand does in the event page.
/// </summary>
public enum EventDetaiWebViewAction
{
	/// <summary>Clicks the page element whose id is the command's param.</summary>
	BtnClick,
}
