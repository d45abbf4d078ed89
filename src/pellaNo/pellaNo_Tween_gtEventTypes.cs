/*
 * Event type enums for the event system. Each family starts at its own base (tween 100, timer 200,
 * serialization 300, touch 400, sprite 500, audio 600, localization 700), so their values do not
 * overlap. EObjectEvent_Type is the only one that starts at 0.
 */
using System;

namespace pellaNo
{
	public enum ESpriteEvent_Type
	{
		TouchDown		= 500,
		TouchUp,
		TouchMove,
		TouchMoveOff,
		TouchOver,
		TouchOff,
	}
	
	public enum ETouchEvent_Type
	{
		Down			= 400,
		Up,
		Off,
		Move,
		Pinch,
		Click,
		SwipeLeft,
		SwipeRight,
		SwipeUp,
		SwipeDown,
	}
	
	public enum ETweenEvent_Type
	{
		Progress		= 100,
		Complete,
		EarlyTermination,
	}
	
	public enum ELocalizationEvent_Type
	{
		LanguageChanged	= 700,
	}
	
	public enum ETimerEvent_Type
	{
		Default			= 200,
		Persistent,
	}
	
	public enum EObjectEvent_Type
	{
		LoadComplete	= 0,
		Destroyed,
		Deleted,
		NoParent,
	}
	
	public enum EAudioEvent_Type
	{
		AudioComplete	= 600,
	}
	
	public enum ESerializationEvent_Type
	{
		VersionConflict = 300,
		DataDestroyed,
	}
}
