using System;
using UnityEngine;

namespace pellaNo.Manager
{
	/// <summary>
	/// The invite button shown at a project's invite spot. A click opens the friend list, and the
	/// contact picked there is handed to the callback given to Initialize.
	/// </summary>
	public class ProjectInviteButtonController : MonoBehaviour
	{
		private Action<ContactsContentController> onSelectContact;

		public void Initialize(Action<ContactsContentController> onSelect)
		{
			onSelectContact = onSelect;
		}

		/// <summary>
		/// The button's click handler.
		/// </summary>
		public void OnClick()
		{
			KwAudioManager.GetInstance().PlayAudioByName("button_positive");
			HudController.GetInstance().ShowInviteUI(ContactMode.ContactModeInviteFriend, (contactContent) =>
			{
				if (onSelectContact != null)
				{
					onSelectContact(contactContent);
				}
			});
		}
	}
}
