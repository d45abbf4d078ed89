/*
 * Re-rolls the "type" integer parameter when a state is entered while clip "1" plays on layer 0.
 * The motion list comes from the avatar's AvatarRandomAnimator unless isExtraMotionAvatar is set.
 */
using UnityEngine;

public class NpcBehaviour : StateMachineBehaviour {
	public bool isExtraMotionAvatar = false;
	public int[] animTypes = {1};
	public int changeRatio = 30;

	/// <summary>
	/// Copies the elements so later changes to the caller's array are not seen here; the anim
	/// argument is not used.
	/// </summary>
	public void SetMotionType (int[] _animTypes,AvatarRandomAnimator anim) {
		animTypes = new int[_animTypes.Length];
		for(int i=0;i<_animTypes.Length;i++){
			animTypes[i] = _animTypes[i];
		}
	}
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){
		if(!isExtraMotionAvatar){
			AvatarRandomAnimator avatarAnim = animator.GetComponent<AvatarRandomAnimator>();
			if(avatarAnim != null){
				// Assigns the component's array reference itself, replacing any copy made by
				// SetMotionType.
				animTypes = avatarAnim.animtype;
			}
		}
		string defaultAnim = "1";
		if(animator.GetCurrentAnimatorClipInfo(0).Length != 0){
			defaultAnim = animator.GetCurrentAnimatorClipInfo(0)[0].clip.name;
		}
		if(defaultAnim != "1"){
			defaultAnim = "1";
		}else{
			if(Random.Range(0,100)<changeRatio){
				if(animTypes==null || animTypes.Length==0){
					// With no motion list, the upper bound is exclusive, giving types 2 to 8.
					defaultAnim = Random.Range(2,9).ToString();
				}else if(animTypes.Length>1){
					// Index 0 is never chosen; a one-entry list keeps type 1.
					defaultAnim = animTypes[Random.Range(1,animTypes.Length)].ToString();
				}
			}
			animator.SetInteger("type",int.Parse(defaultAnim));
		}
	
	}

 

}
