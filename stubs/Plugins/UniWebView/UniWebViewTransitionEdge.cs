// Stands in for the UniWebView 2 plug-in (global UniWebViewTransitionEdge): the edge Show/Hide would slide from;
// the game only leaves it at None.
public enum UniWebViewTransitionEdge
{
	None
}
