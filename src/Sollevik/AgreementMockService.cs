/*
 * Answers policy requests at once, without the platform. Each Get and Show method passes its
 * document's type string to one shared helper. The helper stops when MockContext.Fails returns
 * true and otherwise calls back synchronously.
 */
using System;

namespace Sollevik
{
	/// <summary>
	/// The platform's policy documents, off the phone. There is no web view to show them in, so a Show
	/// call closes at once.
	/// </summary>
	public class AgreementMockService : IAgreementService
	{
		public void GetUsePolicy(Action<Agreement> onSuccess, Action<Error> onError)
		{
			Get("use_policy", onSuccess, onError);
		}

		public void GetTradeLaw(Action<Agreement> onSuccess, Action<Error> onError)
		{
			Get("trade_law", onSuccess, onError);
		}

		public void GetPrivacyPolicy(Action<Agreement> onSuccess, Action<Error> onError)
		{
			Get("privacy_policy", onSuccess, onError);
		}

		public void GetCurrency(Action<Agreement> onSuccess, Action<Error> onError)
		{
			Get("currency", onSuccess, onError);
		}

		public void ShowUsePolicy(Action<Model> onClose, Action<Error> onError)
		{
			Show("use_policy", onClose, onError);
		}

		public void ShowTradeLaw(Action<Model> onClose, Action<Error> onError)
		{
			Show("trade_law", onClose, onError);
		}

		public void ShowPrivacyPolicy(Action<Model> onClose, Action<Error> onError)
		{
			Show("privacy_policy", onClose, onError);
		}

		public void ShowCurrency(Action<Model> onClose, Action<Error> onError)
		{
			Show("currency", onClose, onError);
		}

		private void Get(string type, Action<Agreement> onSuccess, Action<Error> onError)
		{
			if (MockContext.Fails(false, onError)) {
				return;
			}
			// The Agreement carries only Type; for example, GetTradeLaw gives Type "trade_law". No
			// other field is set.
			if (onSuccess != null) onSuccess(new Agreement() { Type = type });
		}

		private void Show(string type, Action<Model> onClose, Action<Error> onError)
		{
			if (MockContext.Fails(false, onError)) {
				return;
			}
			// Nothing is shown. The log line and an empty Model passed to onClose take the place
			// of a page the user closed.
			Logger.Log("AgreementMockService", "show " + type);
			if (onClose != null) onClose(new Model());
		}
	}
}
