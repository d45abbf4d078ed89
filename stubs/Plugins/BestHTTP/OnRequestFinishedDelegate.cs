// Stands in for the BestHTTP plug-in (BestHTTP.OnRequestFinishedDelegate): the callback of a finished request.
namespace BestHTTP
{
	public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);
}
