/*
 * Picks the player's animation state from the PlayerAvatarController on the Animator's object,
 * using its motion level and its left and right hand motion levels. ForceUpdateMotion works out
 * the base state name, writes it to the "type" integer and plays it at once. OnStateEnter works
 * out the same name plus a list of variant clip numbers. It then either returns to the base state
 * or writes a random variant to "type". clipName keeps its value between calls on the same
 * behaviour instance.
 */
using UnityEngine;
using System.Collections.Generic;
public class PlayerBehaviour:StateMachineBehaviour
{
	/// <summary>
	/// Holds numeric text only, because it is passed to int.Parse before being written to the
	/// "type" parameter.
	/// </summary>
	string clipName = "1";
	string defaultClipName = "1";

    public void ForceUpdateMotion(Animator animator)
    {
        defaultClipName = "1";

        PlayerAvatarController playerCharactor = animator.GetComponent<PlayerAvatarController>();
        int motionLevel = playerCharactor.motionLevel;
        int rightHandType = playerCharactor.rightHandMotionLevel;
        int leftHandType = playerCharactor.leftHandMotionLevel;

        // Motion levels 1 and 2 both give "7"; any other value gives "1".
        if (motionLevel == 2)
        {
            defaultClipName = "7";
        }
        else if (motionLevel == 1)
        {
            defaultClipName = "7";
        }
        else
        {
            defaultClipName = "1";
        }


        // Listed hand combinations override the motion-level choice, e.g. right 2 with left 0
        // gives "14". Unlisted ones, such as right 0 with left 0 or a right value above 3, keep
        // it.
        if (rightHandType == 0)
        {
            if (leftHandType == 1)
            {
                defaultClipName = "7";
            }
            else
                if (leftHandType == 2)
            {
                defaultClipName = "12";
            }
        }
        else
            if (rightHandType == 1)
        {
            if (leftHandType == 0)
            {
                defaultClipName = "7";
            }
            else
                if (leftHandType == 1)
            {
                defaultClipName = "7";
            }
            else
                if (leftHandType == 2)
            {
                defaultClipName = "12";
            }
        }
        else
            if (rightHandType == 2)
        {
            if (leftHandType == 0 || leftHandType == 1)
            {
                defaultClipName = "14";
            }
            else
                if (leftHandType == 2)
            {
                defaultClipName = "16";
            }
        }
        else
            if (rightHandType == 3)
        {
            if (leftHandType == 0 || leftHandType == 1)
            {
                defaultClipName = "18";
            }
            else
                if (leftHandType == 2)
            {
                defaultClipName = "20";
            }
        }
        clipName = defaultClipName;
        // "type" is set before Play so the Animator's parameter matches the state being forced.
        animator.SetInteger("type", int.Parse(clipName));
        animator.Play(defaultClipName);
    }

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		defaultClipName = "1";
		PlayerAvatarController playerCharactor = animator.GetComponent<PlayerAvatarController>();
		int motionLevel = playerCharactor.motionLevel;
		int rightHandType = playerCharactor.rightHandMotionLevel;
		int leftHandType = playerCharactor.leftHandMotionLevel;
		// Variant clip numbers for the chosen base state; it is always replaced by one of the
		// branches below, so it is never empty.
		List<int> clipList = new List<int>();
		if (motionLevel == 2) {
			defaultClipName = "7";
			clipList = new List<int>{11};
		} else if (motionLevel == 1) {
			defaultClipName = "7";
			clipList = new List<int>{7,8,9,10};
		} else {
			defaultClipName = "1";
			clipList = new List<int>{2,3,4,5,6};
		}


		if (rightHandType == 0) {
			if (leftHandType == 1) {
					defaultClipName = "7";
					clipList = new List<int>{11};
			} else if (leftHandType == 2) {
					defaultClipName = "12";
					clipList = new List<int>{13};
			}
		} else if (rightHandType == 1) {
				if (leftHandType == 0) {
						defaultClipName = "7";
						clipList = new List<int>{11};
				} else if (leftHandType == 1) {
						defaultClipName = "7";
						clipList = new List<int>{11};
				} else if (leftHandType == 2) {
						defaultClipName = "12";
						clipList = new List<int>{13};
				}
		} else if (rightHandType == 2) {
				if (leftHandType == 0 || leftHandType == 1){
						defaultClipName = "14";
						clipList = new List<int>{15};
				} else if (leftHandType == 2) {
						defaultClipName = "16";
						clipList = new List<int>{17};
				}
		} else if (rightHandType == 3) {
				if (leftHandType == 0 || leftHandType == 1){
						defaultClipName = "18";
						clipList = new List<int>{19};
				} else if (leftHandType == 2) {
						defaultClipName = "20";
						clipList = new List<int>{21};
				}
		}
		// Reads layer 0 only; when no clip is playing, clipName keeps its previous value.
		if (animator.GetCurrentAnimatorClipInfo(0).Length > 0) {
			clipName = animator.GetCurrentAnimatorClipInfo(0)[0].clip.name;
		}
		// A clip other than the base is playing. The base state is replayed only when "onupdate"
		// is set, and that flag is cleared so it fires once.
		if (clipName != defaultClipName) {
			if (animator.GetBool("onupdate")) {
				animator.Play(defaultClipName);
				animator.SetBool("onupdate", false);
			}
			clipName = defaultClipName;
		} else {
			// Random.Range with ints excludes the maximum, giving 0 to 99, so this test passes for
			// every roll.
			if (Random.Range(0, 100) < 100) {
				// Picks one variant, e.g. motion level 1 with no hand override draws from 7, 8, 9
				// or 10.
				clipName = clipList[Random.Range(0, clipList.Count)].ToString();
			}
			animator.SetInteger ("type", int.Parse (clipName));
		}
	}

}
