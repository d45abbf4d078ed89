/*
 * Waits 0.01 seconds, hides the HUD overlay if the HUD exists, waits again, then initializes the
 * shop screen and resets the player avatar's local position.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class ShopSceneController : MonoBehaviour
{
    [SerializeField]
    ShopScreenController shopScreenController;

    IEnumerator Start()
    {
        yield return new WaitForSeconds(0.01f);
        if (HudController.GetInstance() != null)
        {
            HudController.GetInstance().SetOverlayUIView(false);
        }

        yield return new WaitForSeconds(0.01f);
        shopScreenController.Initialize();
        shopScreenController.PlayerAvatar.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
    }
}
