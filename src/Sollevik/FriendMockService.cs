/*
 * Keeps friend lists in memory, keyed by the owner's guid, so adding, getting, removing and paging
 * friends work without a device. Every public method first lets MockContext.Fails inject a
 * configured failure or a NotAuthenticated error, and only touches the store when that passes.
 * Each outcome goes to at most one callback, and only if that callback is not null. Friendships
 * run one way: adding B to A's list puts nothing in B's.
 */
using System;
using System.Collections.Generic;

namespace Sollevik
{
	/// <summary>
	/// Each user's friends, off the phone.
	/// </summary>
	public class FriendMockService : IFriendService
	{
		/// <summary>
		/// Static, so every instance shares the same lists for as long as the app runs.
		/// </summary>
		private static Dictionary<string, List<Friend>> friends = new Dictionary<string, List<Friend>>();

		public void Add(string friendId, Action<Friend> onSuccess, Action<Error> onError)
		{
			if (MockContext.Fails(true, onError)) {
				return;
			}
			string guid = MockContext.CurrentGuid();
			// Rejects a null or empty id and the user's own guid. The user is known to be signed
			// in here because Fails(true, ...) returned false.
			if (string.IsNullOrEmpty(friendId) || friendId == guid) {
				if (onError != null) onError(new Error(ErrorType.InvalidParameters, "Not a friend id: " + friendId));
				return;
			}
			if (Find(guid, friendId) != null) {
				if (onError != null) onError(new Error(ErrorType.AlreadyExists, "Already a friend: " + friendId));
				return;
			}
			Friend friend = new Friend() {
				Apps = new Dictionary<string, object>(),
				Externals = new Dictionary<string, object>(),
				Guid = guid,
				FriendGuid = friendId
			};
			Friends(guid).Add(friend);
			if (onSuccess != null) onSuccess(friend);
		}

		public void Get(string friendId, Action<Friend> onSuccess, Action<Error> onError)
		{
			if (MockContext.Fails(true, onError)) {
				return;
			}
			Friend friend = Find(MockContext.CurrentGuid(), friendId);
			if (friend == null) {
				if (onError != null) onError(new Error(ErrorType.NotFound, "Not a friend: " + friendId));
				return;
			}
			if (onSuccess != null) onSuccess(friend);
		}

		public void Remove(string friendId, Action<Delete> onSuccess, Action<Error> onError)
		{
			if (MockContext.Fails(true, onError)) {
				return;
			}
			string guid = MockContext.CurrentGuid();
			Friend friend = Find(guid, friendId);
			if (friend == null) {
				if (onError != null) onError(new Error(ErrorType.NotFound, "Not a friend: " + friendId));
				return;
			}
			Friends(guid).Remove(friend);
			if (onSuccess != null) onSuccess(new Delete() { DelDate = Generator.Now() });
		}

		/// <summary>
		/// A page of guid's friends: limit entries after the first offset. The mock keeps no app or
		/// external data to filter by, so filter selects nothing out.
		/// </summary>
		public void GetList(string guid, int limit, int offset, string filter, Action<ModelList<Friend>> onSuccess, Action<Error> onError)
		{
			if (MockContext.Fails(true, onError)) {
				return;
			}
			List<Friend> all = Friends(guid ?? MockContext.CurrentGuid());
			List<Friend> page = new List<Friend>();
			// Negative offsets start at 0, and a limit of 0 or less gives an empty page. For
			// example, 5 friends with offset 3 and limit 10 copies entries 3 and 4, with
			// TotalCount 5.
			for (int i = Math.Max(offset, 0); i < all.Count && page.Count < limit; i++) {
				page.Add(all[i]);
			}
			if (onSuccess != null) onSuccess(new ModelList<Friend>() { List = page.ToArray(), TotalCount = all.Count });
		}

		private static List<Friend> Friends(string guid)
		{
			List<Friend> list;
			// A guid seen for the first time gets an empty list stored, so lookups such as Find
			// also create entries.
			if (!friends.TryGetValue(guid, out list)) {
				list = new List<Friend>();
				friends[guid] = list;
			}
			return list;
		}

		private static Friend Find(string guid, string friendId)
		{
			return Friends(guid).Find(friend => friend.FriendGuid == friendId);
		}
	}
}
