using System;
using System.Collections.Generic;
using System.Globalization;

namespace Sollevik
{
	/// <summary>
	/// Age verification, off the phone: a user registers a birth month ("YYYY-MM") once; until then
	/// Verify answers not verified. It also keeps what the user paid this month, against which
	/// PurchaseMockService holds the monthly limit of the user's age.
	/// </summary>
	public class AgeVerificationMockService : IAgeVerificationService
	{
		// Error code for a birth month in the future (IAPHudController tells it apart).
		public const int FutureBirthmonth = 10012;

		private static Dictionary<string, AgeVerification> registered = new Dictionary<string, AgeVerification>();
		// The month ("yyyy-MM") that MonthlyTotalPayment counts.
		private static Dictionary<string, string> paymentMonths = new Dictionary<string, string>();

		public void Verify(Action<AgeVerification> onVerified, Action onNotVerified, Action<Error> onError)
		{
			if (MockContext.Fails(true, onError)) {
				return;
			}
			AgeVerification verification = Find(MockContext.CurrentGuid());
			if (verification == null) {
				if (onNotVerified != null) onNotVerified();
				return;
			}
			if (onVerified != null) onVerified(verification);
		}

		public void Register(string birthmonth, Action<AgeVerification> onSuccess, Action<Error> onError)
		{
			if (MockContext.Fails(true, onError)) {
				return;
			}
			string guid = MockContext.CurrentGuid();
			if (registered.ContainsKey(guid)) {
				if (onError != null) onError(new Error(ErrorType.AlreadyExists, "The birth month is registered already"));
				return;
			}
			DateTime month;
			if (birthmonth == null || !DateTime.TryParseExact(birthmonth, "yyyy-MM", CultureInfo.InvariantCulture, DateTimeStyles.None, out month)) {
				if (onError != null) onError(new Error(ErrorType.InvalidParameters, "The birth month must be YYYY-MM"));
				return;
			}
			DateTime now = DateTime.Now;
			if (month > new DateTime(now.Year, now.Month, 1)) {
				if (onError != null) onError(new Error(FutureBirthmonth, "The birth month is in the future"));
				return;
			}

			AgeVerification verification = new AgeVerification() {
				AppId = MockContext.AppId(),
				Birthmonth = birthmonth,
				MonthlyTotalPayment = 0,
				Platform = MockContext.PlatformName()
			};
			registered[guid] = verification;
			paymentMonths[guid] = CurrentMonth();
			if (onSuccess != null) onSuccess(verification);
		}

		/// <summary>
		/// The registration of guid, with this month's payments; null when it has none.
		/// </summary>
		internal static AgeVerification Find(string guid)
		{
			AgeVerification verification;
			if (guid == null || !registered.TryGetValue(guid, out verification)) {
				return null;
			}
			if (paymentMonths[guid] != CurrentMonth()) {
				verification.MonthlyTotalPayment = 0;
				paymentMonths[guid] = CurrentMonth();
			}
			return verification;
		}

		/// <summary>
		/// How much a user of this registration may pay in a month: 5000 under 16, 10000 under 20,
		/// no limit from 20.
		/// </summary>
		internal static int MonthlyLimit(AgeVerification verification)
		{
			DateTime birth = DateTime.ParseExact(verification.Birthmonth, "yyyy-MM", CultureInfo.InvariantCulture);
			DateTime now = DateTime.Now;
			int age = now.Year - birth.Year - (now.Month < birth.Month ? 1 : 0);
			if (age < 16) {
				return 5000;
			}
			if (age < 20) {
				return 10000;
			}
			return int.MaxValue;
		}

		internal static void AddPayment(string guid, int payment)
		{
			AgeVerification verification = Find(guid);
			if (verification != null) {
				verification.MonthlyTotalPayment += payment;
			}
		}

		private static string CurrentMonth()
		{
			return DateTime.Now.ToString("yyyy-MM", CultureInfo.InvariantCulture);
		}
	}
}
