// Stands in for the Adjust SDK (com.adjust.sdk.AdjustConfig): only named by IAdjust.start in
// src/com/adjust/sdk/AdjustTypes.cs; the game never builds one.
namespace com.adjust.sdk
{
	public class AdjustConfig
	{
	}
}
