/// <summary>
/// A command run in the event detail page once it has loaded: an action and its parameter.
/// </summary>
public class EventDetaiWebViewCommand
{
	public EventDetaiWebViewAction action;
	public string param;
}
