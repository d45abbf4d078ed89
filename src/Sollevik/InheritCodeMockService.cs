using System;
using System.Collections.Generic;

namespace Sollevik
{
	/// <summary>
	/// Transfer codes, off the phone. A code with its password moves its user to another device once
	/// (AuthorizationMockService.AuthorizeWithCode); a user's new code replaces the old one.
	/// </summary>
	public class InheritCodeMockService : IInheritCodeService
	{
		private static Dictionary<string, InheritCode> codes = new Dictionary<string, InheritCode>();
		private static Dictionary<string, string> passwords = new Dictionary<string, string>();

		public void CreateWithPassword(string password, Action<InheritCode> onSuccess, Action<Error> onError)
		{
			if (MockContext.Fails(true, onError)) {
				return;
			}
			if (string.IsNullOrEmpty(password)) {
				if (onError != null) onError(new Error(ErrorType.InvalidParameters, "A password is needed"));
				return;
			}
			string guid = MockContext.CurrentGuid();
			foreach (InheritCode old in codes.Values) {
				if (old.Guid == guid) {
					old.Available = false;
				}
			}

			string code;
			do {
				code = Generator.RandomString(8);
			} while (codes.ContainsKey(code));
			InheritCode inheritCode = new InheritCode() {
				AppId = MockContext.AppId(),
				Available = true,
				Code = code,
				Guid = guid
			};
			codes[code] = inheritCode;
			passwords[code] = password;
			if (onSuccess != null) onSuccess(inheritCode);
		}

		public void UpdatePassword(string inhertCode, string password, Action<InheritCode> onSuccess, Action<Error> onError)
		{
			if (MockContext.Fails(true, onError)) {
				return;
			}
			InheritCode inheritCode;
			if (inhertCode == null || !codes.TryGetValue(inhertCode, out inheritCode)
			    || !inheritCode.Available || inheritCode.Guid != MockContext.CurrentGuid()) {
				if (onError != null) onError(new Error(ErrorType.NotFound, "No such transfer code"));
				return;
			}
			if (string.IsNullOrEmpty(password)) {
				if (onError != null) onError(new Error(ErrorType.InvalidParameters, "A password is needed"));
				return;
			}
			passwords[inhertCode] = password;
			if (onSuccess != null) onSuccess(inheritCode);
		}

		/// <summary>
		/// The user of an available code whose password matches, and the code is used up; else null.
		/// </summary>
		internal static string Redeem(string code, string password)
		{
			InheritCode inheritCode;
			if (code == null || !codes.TryGetValue(code, out inheritCode) || !inheritCode.Available
			    || passwords[code] != password) {
				return null;
			}
			inheritCode.Available = false;
			return inheritCode.Guid;
		}
	}
}
