/*
 * Forwards curtain close and open finish events to the top scene controller.
 */
using UnityEngine;

public class CartenEventReceive : MonoBehaviour {
    public TopSceneController topCtr;
    public void OnFinishClose(){
        topCtr.OnFinishClose();
    }

    public void OnFinishOpen(){
        topCtr.OnFinishOpen();
    }
}
