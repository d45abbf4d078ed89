/*
 * When an animator state is entered, a layer 0 clip named "1", or no clip at all, leads to writing
 * the "type" parameter; any other clip leaves it untouched.
 */
using UnityEngine;

public class JumpObjectBehaviour : StateMachineBehaviour {

	public int[] animTypes = {1};
	public int randomRatio = 5;

	public void SetMotionType (int[] animTypes) {
		this.animTypes = animTypes;
	}
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){

		string defaultAnim = "1";
		if(animator.GetCurrentAnimatorClipInfo(0).Length != 0){
			defaultAnim = animator.GetCurrentAnimatorClipInfo(0)[0].clip.name;
		}
		if(defaultAnim != "1"){
			defaultAnim = "1";
		}else
		{
			// With randomRatio 5, about one entry in twenty switches away from type 1.
			if(Random.Range(0,100)<randomRatio){
				// The value is a number from 1 to animTypes.Length - 1, not an array element; with
				// four entries it is 1, 2 or 3.
				defaultAnim = Random.Range(1,animTypes.Length).ToString();
			}
			animator.SetInteger("type",int.Parse(defaultAnim));		
		}
	}
}
