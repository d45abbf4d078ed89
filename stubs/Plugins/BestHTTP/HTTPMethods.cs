// Stands in for the BestHTTP plug-in (BestHTTP.HTTPMethods): the request methods the game sends.
namespace BestHTTP
{
	public enum HTTPMethods
	{
		Get,
		Post,
		Put,
		Delete
	}
}
