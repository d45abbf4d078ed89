/*
 * Forwards an animation event to a named method on the target object, without requiring a
 * receiver.
 */
using UnityEngine;

public class AnimationEventHandler : MonoBehaviour 
{
	public GameObject target;

    public string functionName;

    public void TriggerEvent()
    {
        target.SendMessage(functionName, SendMessageOptions.DontRequireReceiver);
    }
}
