using System;
using pellaNo.Objects;

namespace pellaNo.Manager
{
	/// <summary>
	/// Turns the game's texts into the player's language. A text may begin with a localization tag,
	/// "[[tag]]", which names it for translation and is never shown. The game is made in one
	/// language and carries no translation tables, so a text's localized form is the text without
	/// its tag. Managers that hold texts listen for a language change (ELocalizationEvent_Type
	/// LanguageChanged, whose user data says whether the language was switched) to load them anew.
	/// </summary>
	public class gtLocalizationManager : gtScriptableObject<gtLocalizationManager>
	{
		private const string kTagStart = "[[";
		private const string kTagEnd = "]]";

		private static gtEventHandler languageChangeListeners = new gtEventHandler();

		public string GetLocalizedString(string text)
		{
			return RemoveTagFromString(text);
		}

		/// <summary>
		/// The text without a leading "[[tag]]"; a text without one is given back as it is.
		/// </summary>
		public static string RemoveTagFromString(string text)
		{
			if (string.IsNullOrEmpty(text) || !text.StartsWith(kTagStart, StringComparison.Ordinal))
			{
				return text;
			}

			int end = text.IndexOf(kTagEnd, kTagStart.Length, StringComparison.Ordinal);
			return end < 0 ? text : text.Substring(end + kTagEnd.Length);
		}

		public static void AddLanguageChangeListener(gtEventHandler.CallbackFunction listener)
		{
			languageChangeListeners.AddCallback(ELocalizationEvent_Type.LanguageChanged, listener, null, true);
		}

		public static void RemoveLanguageChangeListener(gtEventHandler.CallbackFunction listener)
		{
			languageChangeListeners.RemoveCallbacks(ELocalizationEvent_Type.LanguageChanged, listener);
		}

		public static void ClearLanguageChangeListeners()
		{
			languageChangeListeners.RemoveCallbacks(ELocalizationEvent_Type.LanguageChanged);
		}
	}
}
