/*
 * Pairs an event type with a chat UI object, passing its GameObject to gtEvent and keeping the
 * component for handlers.
 */
using pellaNo;
using pellaNo.Sound;
using pellaNo.Tools;
using pellaNo.Manager;
using UnityEngine;
using pellaNo.Objects;
using pellaNo.UI;

public class stKwChatEvent : gtEvent
{
	public KwChatUIObject chatObject;

	public stKwChatEvent ( stKwChatEventType type, KwChatUIObject _chatObject )
		: base( type, _chatObject.gameObject )
	{
		chatObject = _chatObject;
	}

}
