/*
 * Simulates joining, leaving and registering events in memory. A static set of channel names is
 * shared by every instance for the life of the app. Each call ends at once when
 * MockContext.Fails(true, onError) returns true.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Sollevik
{
	/// <summary>
	/// Real-time messaging, off the phone: the channels joined are kept. No one sends here, so the event
	/// callbacks are never called.
	/// </summary>
	public class RmsMockService : IRmsService
	{
		private static HashSet<string> joined = new HashSet<string>();

		public void JoinTo(string channel, Action<RmsResult> onSuccess, Action<Error> onError)
		{
			if (MockContext.Fails(true, onError)) {
				return;
			}
			if (string.IsNullOrEmpty(channel)) {
				if (onError != null) onError(new Error(ErrorType.InvalidParameters, "No channel"));
				return;
			}
			// A HashSet ignores duplicates, so joining twice still succeeds, and a single leave
			// then removes the channel.
			joined.Add(channel);
			if (onSuccess != null) onSuccess(new RmsResult());
		}

		public void LeaveFrom(string channel, Action<RmsResult> onSuccess, Action<Error> onError)
		{
			if (MockContext.Fails(true, onError)) {
				return;
			}
			// Remove returns false for a channel that was never joined, so a second leave of the
			// same channel answers NotFound.
			if (channel == null || !joined.Remove(channel)) {
				if (onError != null) onError(new Error(ErrorType.NotFound, "Not in channel " + channel));
				return;
			}
			if (onSuccess != null) onSuccess(new RmsResult());
		}

		public void RegisterEvent(string channel, string eventName, Action<RmsResult> onSuccess, Action<Error> onError, Action<Hashtable> callback)
		{
			if (MockContext.Fails(true, onError)) {
				return;
			}
			// Registration only checks that the channel was joined. The callback is not stored, so
			// no event will ever reach it.
			if (channel == null || !joined.Contains(channel)) {
				if (onError != null) onError(new Error(ErrorType.NotFound, "Not in channel " + channel));
				return;
			}
			if (onSuccess != null) onSuccess(new RmsResult());
		}
	}
}
