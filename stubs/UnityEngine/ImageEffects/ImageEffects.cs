// Stands in for Unity's standard assets (UnityStandardAssets.ImageEffects): camera effects that can be switched
// on and off; nothing is drawn, so they change no picture.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class PostEffectsBase : MonoBehaviour
	{
	}

	public class Bloom : PostEffectsBase
	{
	}

	public class VignetteAndChromaticAberration : PostEffectsBase
	{
	}
}
