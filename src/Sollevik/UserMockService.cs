using System;
using System.Collections.Generic;

namespace Sollevik
{
	/// <summary>
	/// The platform's users, off the phone: one for each user signed in through AuthorizationMockService.
	/// </summary>
	public class UserMockService : IUserService
	{
		private static Dictionary<string, User> users = new Dictionary<string, User>();

		public void Get(string guid, Action<User> onSuccess, Action<Error> onError)
		{
			if (MockContext.Fails(true, onError)) {
				return;
			}
			User user = Find(guid);
			if (user == null) {
				if (onError != null) onError(new Error(ErrorType.NotFound, "No user " + guid));
				return;
			}
			if (onSuccess != null) onSuccess(user);
		}

		/// <summary>
		/// The users found among guids; unknown ones are left out.
		/// </summary>
		public void GetList(string[] guids, Action<ModelList<User>> onSuccess, Action<Error> onError)
		{
			if (MockContext.Fails(true, onError)) {
				return;
			}
			List<User> found = new List<User>();
			foreach (string guid in guids ?? new string[0]) {
				User user = Find(guid);
				if (user != null) {
					found.Add(user);
				}
			}
			if (onSuccess != null) onSuccess(new ModelList<User>() { List = found.ToArray(), TotalCount = found.Count });
		}

		internal static User Find(string guid)
		{
			User user;
			return guid != null && users.TryGetValue(guid, out user) ? user : null;
		}

		/// <summary>
		/// The user of guid, made at its first sign-in.
		/// </summary>
		internal static User Ensure(string guid)
		{
			User user = Find(guid);
			if (user == null) {
				user = Generator.GetUser();
				user.Guid = guid;
				users[guid] = user;
			}
			return user;
		}

		internal static void Remove(string guid)
		{
			users.Remove(guid);
		}
	}
}
