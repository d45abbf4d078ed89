/*
 * Keeps a static, in-memory list of connected accounts for each user guid, taken from
 * MockContext.CurrentGuid. The list is shared by all instances. Connect reuses the user's account
 * for a provider or makes one with random ids and tokens, taking the nickname from UserMockService
 * when that user exists. Disconnect, GetInfo and Post answer NotFound when the provider has no
 * account. Post ignores what is posted. Every call ends at once when MockContext.Fails(true,
 * onError) returns true.
 */
using System;
using System.Collections.Generic;

namespace Sollevik
{
	/// <summary>
	/// The SNS accounts (Facebook, Twitter) connected to each user, off the phone. A connection gets a
	/// made-up account and access token; posting needs the connection and goes nowhere.
	/// </summary>
	public class SnsMockService : ISnsService
	{
		/// <summary>
		/// These strings are stored in UserSNS.Provider and matched exactly by Find.
		/// </summary>
		public const string Facebook = "facebook";
		public const string Twitter = "twitter";

		private static Dictionary<string, List<UserSNS>> connections = new Dictionary<string, List<UserSNS>>();

		public void ConnectedProviders(Action<ModelList<UserSNS>> onSuccess, Action<Error> onError)
		{
			if (MockContext.Fails(true, onError)) {
				return;
			}
			List<UserSNS> connected = Connected(MockContext.CurrentGuid());
			// TotalCount always equals the array length; there is no paging here.
			if (onSuccess != null) onSuccess(new ModelList<UserSNS>() { List = connected.ToArray(), TotalCount = connected.Count });
		}

		public void ConnectToFacebook(Action<Model> onSuccess, Action<Error> onError)
		{
			Connect(Facebook, onSuccess, onError);
		}

		public void ConnectToTwitter(Action<Model> onSuccess, Action<Error> onError)
		{
			Connect(Twitter, onSuccess, onError);
		}

		public void DisconnectFacebook(Action<Delete> onSuccess, Action<Error> onError)
		{
			Disconnect(Facebook, onSuccess, onError);
		}

		public void DisconnectTwitter(Action<Delete> onSuccess, Action<Error> onError)
		{
			Disconnect(Twitter, onSuccess, onError);
		}

		public void GetFacebookInfo(Action<UserSNS> onSuccess, Action<Error> onError)
		{
			GetInfo(Facebook, onSuccess, onError);
		}

		public void GetTwitterInfo(Action<UserSNS> onSuccess, Action<Error> onError)
		{
			GetInfo(Twitter, onSuccess, onError);
		}

		public void PostToFacebook(string message, Action<Model> onSuccess, Action<Error> onError)
		{
			// The message is discarded; only the connection is checked.
			Post(Facebook, onSuccess, onError);
		}

		public void PostToTwitter(string message, Action<Model> onSuccess, Action<Error> onError)
		{
			Post(Twitter, onSuccess, onError);
		}

		public void PostToFacebook(PostFacebook post, Action<Model> onSuccess, Action<Error> onError)
		{
			Post(Facebook, onSuccess, onError);
		}

		public void PostToTwitter(PostTwitter post, Action<Model> onSuccess, Action<Error> onError)
		{
			Post(Twitter, onSuccess, onError);
		}

		private void Connect(string provider, Action<Model> onSuccess, Action<Error> onError)
		{
			if (MockContext.Fails(true, onError)) {
				return;
			}
			string guid = MockContext.CurrentGuid();
			// Connect returns an existing account unchanged, so a user has at most one account per
			// provider, and connecting twice gives the same tokens.
			UserSNS account = Find(guid, provider);
			if (account == null) {
				// When UserMockService does not know the guid, the nickname becomes a random
				// five-character string.
				User user = UserMockService.Find(guid);
				account = new UserSNS() {
					Guid = guid,
					Nickname = user != null ? user.Nickname : Generator.RandomString(5),
					Provider = provider,
					ExternalUid = Generator.RandomId(),
					Token = Generator.RandomString(32),
					TokenSecret = Generator.RandomString(32)
				};
				// Connected returns the stored list, creating it if needed, so this adds the
				// account to the kept state.
				Connected(guid).Add(account);
			}
			if (onSuccess != null) onSuccess(account);
		}

		private void Disconnect(string provider, Action<Delete> onSuccess, Action<Error> onError)
		{
			if (MockContext.Fails(true, onError)) {
				return;
			}
			string guid = MockContext.CurrentGuid();
			UserSNS account = Find(guid, provider);
			if (account == null) {
				if (onError != null) onError(new Error(ErrorType.NotFound, "No " + provider + " account is connected"));
				return;
			}
			// Removing by reference works because the account was found in this same list.
			Connected(guid).Remove(account);
			// The answer carries only the deletion time from Generator.Now.
			if (onSuccess != null) onSuccess(new Delete() { DelDate = Generator.Now() });
		}

		/// <summary>
		/// Without a connection: ErrorType.NotFound (KwSystemManager then connects Twitter).
		/// </summary>
		private void GetInfo(string provider, Action<UserSNS> onSuccess, Action<Error> onError)
		{
			if (MockContext.Fails(true, onError)) {
				return;
			}
			UserSNS account = Find(MockContext.CurrentGuid(), provider);
			if (account == null) {
				if (onError != null) onError(new Error(ErrorType.NotFound, "No " + provider + " account is connected"));
				return;
			}
			if (onSuccess != null) onSuccess(account);
		}

		private void Post(string provider, Action<Model> onSuccess, Action<Error> onError)
		{
			if (MockContext.Fails(true, onError)) {
				return;
			}
			// Find is enough here: the post succeeds whenever an account for the provider exists.
			if (Find(MockContext.CurrentGuid(), provider) == null) {
				if (onError != null) onError(new Error(ErrorType.NotFound, "No " + provider + " account is connected"));
				return;
			}
			if (onSuccess != null) onSuccess(new Model());
		}

		private static List<UserSNS> Connected(string guid)
		{
			List<UserSNS> connected;
			// The list is created and stored on first use, so even a read such as
			// ConnectedProviders adds an empty entry for the guid. A null guid makes the
			// Dictionary throw ArgumentNullException.
			if (!connections.TryGetValue(guid, out connected)) {
				connected = new List<UserSNS>();
				connections[guid] = connected;
			}
			return connected;
		}

		private static UserSNS Find(string guid, string provider)
		{
			// Returns the first account whose Provider matches, or null if none does.
			return Connected(guid).Find(account => account.Provider == provider);
		}
	}
}
