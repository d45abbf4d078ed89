using System;
using UnityEngine;
using pellaNo.Objects;

namespace pellaNo.Manager
{
	public enum TaskTypes
	{
		Quest,
		Project
	}
	
	public enum GoalStatus
	{
		Incomplete,
		Complete,
		Failed,
	}
	
	public enum HintStatus
	{
		Incomplete,
		Complete,
	}
	
	/// <summary>
	/// Set assigns the value and Change presumably adjusts the current one.
	/// </summary>
	[Serializable]
	public enum VarChangeType
	{
		Set,
		Change
	}
	
	public enum EButtonType
	{
		None,				// Normal button with 3-state highlight + callback/commandlist
		BL2D,				// Normal with custom BL2D notations
		ObjectColoured,
		SpriteColoured,
		ObjectColouredText,
		ThreePatch,			// part of a ThreePatch (not functional)
		Custom,				// Custom subclass defined button has 3-state highlight (+callback/commandlist)
		Toggle,				// Toggle button (like in settings)
		Tab,				// Tab button (like in settings)
		Count,
	}
	
	/// <summary>
	/// Hud is 0 and Count is 7, a bound for arrays indexed by camera.
	/// </summary>
	public enum ECamera_Type
	{
		Hud			= 0,
		MiscCamera1,	// The generic camera you can use to render any viewport
		MiscCamera2,	// The generic camera you can use to render any viewport
		MiscCamera3,	// The generic camera you can use to render any viewport
		MiscCamera4,	// The generic camera you can use to render any viewport
		MiscCamera5,	// The generic camera you can use to render any viewport
		MiscCamera6,	// The generic camera you can use to render any viewport
		Count
	}
	
	public enum EButtonSoundType
	{
		None,
		Select,
		Cancel,
		EquipArmor,
		EquipWeapon
	}
}
