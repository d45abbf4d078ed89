using UnityEngine;

namespace pellaNo.GameSystems
{
	/// <summary>
	/// The effect a task plays at its spot when it is completed: the object is shown and its
	/// Animation plays from the start.
	/// </summary>
	public class HuntPeck : MonoBehaviour
	{
		public void PlayAnimation()
		{
			gameObject.SetActive(true);

			UnityEngine.Animation anim = GetComponent<UnityEngine.Animation>();
			if (anim != null)
			{
				anim.Stop();
				anim.Play();
			}
		}
	}
}
