using System;

namespace Sollevik
{
	/// <summary>
	/// The community page, off the phone: it has no web view, so it is only open or closed.
	/// </summary>
	public class CommunityMockService : ICommunityService
	{
		private bool opened;

		public void Open(Action<Model> onSuccess, Action<Error> onError)
		{
			if (MockContext.Fails(true, onError)) {
				return;
			}
			opened = true;
			if (onSuccess != null) onSuccess(new Model());
		}

		public void Close()
		{
			if (opened) {
				Logger.Log("CommunityMockService", "closed");
			}
			opened = false;
		}
	}
}
