using System;

namespace pellaNo
{
	namespace Objects
	{		
		/// <summary>
		/// Says how many pieces make up a button's graphics: 1, 3 or 9.
		/// </summary>
		public enum EButtonObjectType
		{
			Single,			// Just request single object
			ThreePatch,		// Request left,middle,right
			NinePatch,		// Left,middle,right,topleft,topmid,topright...etc
		};
		
		public enum EButtonStyle
		{
			Standard,		// Push button
			Toggle,			// Multi-state toggle
		};
		
		public enum EButtonCallbackType
		{
			Both,			// Send callback and activate commandList
			Method,			// Only callback
			Commandlist,	// Only commandList
		};
		
		/// <summary>
		/// None is 0 and Count is the number of styles, so Count is valid only as a bound.
		/// </summary>
		public enum ERenderStyle_Type
		{
			None = 0,
			BlFont,
			Bl2D,
			BlSprite,
			ThreePatch,
			NinePatch,
			Count
		}
	}
}
