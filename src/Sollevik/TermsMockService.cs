using System;
using System.Collections.Generic;

namespace Sollevik
{
	/// <summary>
	/// Whether each user has agreed to the app's terms, off the phone; no one has until Agree.
	/// </summary>
	public class TermsMockService : ITermsService
	{
		private static HashSet<string> agreed = new HashSet<string>();

		public void GetStatus(Action<Terms> onSuccess, Action<Error> onError)
		{
			if (MockContext.Fails(true, onError)) {
				return;
			}
			if (onSuccess != null) onSuccess(new Terms() { App = agreed.Contains(MockContext.CurrentGuid()) });
		}

		public void Agree(Action<Terms> onSuccess, Action<Error> onError)
		{
			if (MockContext.Fails(true, onError)) {
				return;
			}
			agreed.Add(MockContext.CurrentGuid());
			if (onSuccess != null) onSuccess(new Terms() { App = true });
		}

		/// <summary>
		/// There is no web view to show the terms in.
		/// </summary>
		public void ShowTerms()
		{
			Logger.Log("TermsMockService", "show terms");
		}
	}
}
