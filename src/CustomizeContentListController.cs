/*
 * Empties the list by destroying every child under this object, then calls the generator for the
 * given category; Initialize starts with "hairs".
 */
using UnityEngine;

public class CustomizeContentListController : MonoBehaviour {
    public CustomizeContentButtonController buttonPrefab;
    public OnClickAvatarPartsButtonCallBack callBack;

    public void Initialize()
    {
        InitalizeContent("hairs");
    }
    	
    public void InitalizeContent(string category)
    {
        // GetComponentsInChildren also returns this object's own Transform, so it is skipped to
        // keep the list root alive.
        foreach (Transform t in GetComponentsInChildren<Transform> ()) {
            if (transform == t) {
                continue;
            }
            GameObject.Destroy (t.gameObject);
		}

        DebugGenerateContent(category); 
    }
	
   private void DebugGenerateContent(string category)
    {
    }
}
