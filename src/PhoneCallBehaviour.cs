/*
 * Animator state hook whose constructor and state-entry handler do nothing.
 */
using UnityEngine;

public class PhoneCallBehaviour : StateMachineBehaviour {
	public PhoneCallBehaviour() {
	}

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){
 
	}
}
