/*
 * Keeps app profiles in a static dictionary shared by every instance, keyed by guid, a slash and
 * the app id. Update writes the current user's profile in the current app, and Get and GetList
 * read profiles back by that key. Each method first returns if MockContext.Fails returns true.
 */
using System;
using System.Collections.Generic;

namespace Sollevik
{
	/// <summary>
	/// The users' app profiles, off the phone: a user writes its own profile in this app with Update.
	/// </summary>
	public class AppProfilesMockService : IAppProfilesService
	{
		// guid + "/" + appId -> profile
		private static Dictionary<string, AppProfile> profiles = new Dictionary<string, AppProfile>();

		public void Get(string guid, string appId, Action<AppProfile> onSuccess, Action<Error> onError)
		{
			if (MockContext.Fails(true, onError)) {
				return;
			}
			AppProfile profile;
			// With guid "u1" and appId "a1" the key is "u1/a1". A user who never called Update in
			// that app gets NotFound.
			if (!profiles.TryGetValue(guid + "/" + appId, out profile)) {
				if (onError != null) onError(new Error(ErrorType.NotFound, "No profile of " + guid + " in " + appId));
				return;
			}
			if (onSuccess != null) onSuccess(profile);
		}

		/// <summary>
		/// The profiles found among guids; users without one are left out.
		/// </summary>
		public void GetList(string[] guids, string appId, Action<ModelList<AppProfile>> onSuccess, Action<Error> onError)
		{
			if (MockContext.Fails(true, onError)) {
				return;
			}
			List<AppProfile> found = new List<AppProfile>();
			// A null guids array gives an empty list with TotalCount 0. A guid given twice adds
			// its profile twice.
			foreach (string guid in guids ?? new string[0]) {
				AppProfile profile;
				if (profiles.TryGetValue(guid + "/" + appId, out profile)) {
					found.Add(profile);
				}
			}
			if (onSuccess != null) onSuccess(new ModelList<AppProfile>() { List = found.ToArray(), TotalCount = found.Count });
		}

		public void Update(
			string level, string nickname, string url, string avatarUrl, string birthday,
			List<AppProfileModel.Param> paramList,
			Action<AppProfile> onSuccess, Action<Error> onError)
		{
			if (MockContext.Fails(true, onError)) {
				return;
			}
			string guid = MockContext.CurrentGuid();
			string appId = MockContext.AppId();
			AppProfile profile = new AppProfile() {
				Guid = guid,
				AppId = appId,
				Level = level,
				Nickname = nickname,
				Birthday = birthday,
				Url = url,
				AvatarUrl = avatarUrl,
				Params = paramList ?? new List<AppProfileModel.Param>()
			};
			// The whole profile is replaced, not merged. The same object is stored and handed to
			// onSuccess.
			profiles[guid + "/" + appId] = profile;
			if (onSuccess != null) onSuccess(profile);
		}
	}
}
