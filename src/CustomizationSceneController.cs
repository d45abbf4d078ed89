/*
 * Runs the customization scene's two screens, customization and photo booth, behind a full-screen
 * black Image that acts as a fade curtain. Start makes the curtain opaque at once, hides the HUD
 * overlay and initializes both screen controllers. It then picks the first screen from the
 * "GoToPhotobooth" PlayerPrefs value and fades the curtain out. To reach the photo booth later,
 * CustomizationToPhotobooth sets a flag and fades in; the fade-in completion reads that flag,
 * shows the matching screen and fades out again. Every fade is an iTween value tween whose updates
 * go through UpdateHandler, and CloseScene queues HUD restoration before leaving the scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class CustomizationSceneController : MonoBehaviour
{
    [SerializeField]
    private PhotoBoothScreenController photoBoothScreenController;
    [SerializeField]
    private CustomizeScreenController customizationScreenController;   
    public Image fadeObj;

    /// <summary>
    /// Read by FadeInComplete to choose the screen shown behind the curtain; only
    /// CustomizationToPhotobooth sets it, and nothing in this class sets it back to false.
    /// </summary>
    private bool isChangeToPhotoBooth = false;

    /// <summary>
    /// Runs as a coroutine, so each short wait lets the next step run in a later frame: first the
    /// opaque curtain, then the HUD overlay change, then screen setup.
    /// </summary>
    IEnumerator Start()
    {
        FadeInNow();
        yield return new WaitForSeconds(0.01f);

        if(HudController.GetInstance() != null)
        {
            HudController.GetInstance().SetOverlayUIView(false);
        }

        yield return new WaitForSeconds(0.01f);
        photoBoothScreenController.Initialize();
        customizationScreenController.Initialize();
               
        // A missing key or a stored 0 opens customization; any other value opens the photo booth.
        int isGoToPhotobooth = PlayerPrefs.GetInt("GoToPhotobooth", 0);
        if(isGoToPhotobooth == 0)
        {
            ShowCustomization();
        }
        else
        {
            ShowPhotoBooth();
        }
        
        // Fades from 1 to 0, which relies on FadeInNow having already made the curtain opaque.
        FadeOut();
    }

    /// <summary>
    /// Sets the curtain to opaque black at once, without a tween, so the setup done during Start is
    /// never visible.
    /// </summary>
    public void FadeInNow()
    {
        fadeObj.gameObject.SetActive(true);
        fadeObj.color = new Color(0f, 0f, 0f, 1);
    }

    /// <summary>
    /// Same tween as FadeIn but with no completion callback, so the curtain stays opaque and no
    /// screen switch or fade-out follows.
    /// </summary>
    public void FadeInNoCallBack(float tweenDurtation = 0.5f)
    {
        fadeObj.gameObject.SetActive(true);
        fadeObj.color = new Color(0f, 0f, 0f, 0);
        iTween.ValueTo(fadeObj.gameObject, iTween.Hash(
            "from", 0f,
            "to", 1f,
            "time", tweenDurtation,
            "onupdatetarget", this.gameObject,
            "onupdate", "UpdateHandler"));
    }

    /// <summary>
    /// Starts from alpha 0 and tweens to 1 over tweenDurtation seconds; when done, iTween calls
    /// FadeInComplete on this object, which swaps screens and fades back out.
    /// </summary>
    public void FadeIn(float tweenDurtation = 0.5f)
    {
        fadeObj.gameObject.SetActive(true);
        fadeObj.color = new Color(0f, 0f, 0f, 0);
        iTween.ValueTo(fadeObj.gameObject, iTween.Hash(
            "from", 0f,
            "to", 1f,
            "time", tweenDurtation,
            "onupdatetarget", this.gameObject,
            "onupdate", "UpdateHandler",
            "oncompletetarget", this.gameObject,
            "oncomplete", "FadeInComplete"));
    }

    /// <summary>
    /// iTween calls this by name on every update with the current tweened value, which is written
    /// as alpha while the RGB stays black.
    /// </summary>
    public void UpdateHandler(float alpha)
    {
        Color c = fadeObj.color;
        fadeObj.color = new Color(c.r, c.g, c.b, alpha);
    }

    /// <summary>
    /// Runs while the screen is fully covered, so the screen swap is hidden before FadeOut reveals
    /// it.
    /// </summary>
    public void FadeInComplete()
    {
        if (isChangeToPhotoBooth)
        {
            ShowPhotoBooth();
        }
        else
        {
            ShowCustomization();
        }
        FadeOut();
    }

    /// <summary>
    /// Turns the curtain off after it reaches alpha 0, so it no longer covers the screen.
    /// </summary>
    public void FadeOutComplete()
    {
        fadeObj.gameObject.SetActive(false);
    }

    public void FadeOut(float tweenDurtation = 0.5f)
    {
        iTween.ValueTo(fadeObj.gameObject, iTween.Hash(
            "from", 1f,
            "to", 0f,
            "time", tweenDurtation,
            "onupdatetarget", this.gameObject,
            "onupdate", "UpdateHandler",
            "oncompletetarget", this.gameObject,
            "oncomplete", "FadeOutComplete"));
    }

    /// <summary>
    /// HideSetUpAvatar is a coroutine, so the avatar reset finishes a frame later, after the UI has
    /// already been switched.
    /// </summary>
    public void ShowCustomization()
    {
        StartCoroutine(customizationScreenController.HideSetUpAvatar());
        customizationScreenController.ShowUI();
        photoBoothScreenController.HideMenu();
        photoBoothScreenController.HideUI();
    }

    /// <summary>
    /// ResetUI runs before ShowUI so the photo booth opens in its initial state each time.
    /// </summary>
    public void ShowPhotoBooth()
    {
        HudController.GetInstance().ShowDirectiveTutorialByType(DirectiveTutorialType.Photobooth);
        photoBoothScreenController.ResetUI();
        customizationScreenController.HideUI();
        photoBoothScreenController.ShowUI();
    }

    /// <summary>
    /// Called by CustomizeScreenController.CloseMenu when the player chose the photo booth; the
    /// switch itself happens in FadeInComplete.
    /// </summary>
    public void CustomizationToPhotobooth()
    {
        isChangeToPhotoBooth = true;
        FadeIn();
    }

    public void CloseScene()
    {
        // Registered before any transition starts; it brings back the avatar, top HUD and overlay
        // that the customization screens hid.
        KwGameManager.GetInstance().InitPreSceneChangeAction(() => 
        {
            if (HudController.GetInstance() != null)
            {
                HudController.GetInstance().UpdatePlayerAvatar();
                HudController.GetInstance().ShowTopHud();
                HudController.GetInstance().SetOverlayUIView(true);
            }
        });

        if(HudController.GetInstance())
        {
            HudController.GetInstance().CloseCustomizeShopScene();
        }
        
        // If no previous location can be loaded, the scene falls back to a fixed scene name.
        if (!KwGameManager.GetInstance().LoadPreviousLocation())
        {
            pellaNo.Manager.gtGameManager.StartSceneTransition("Shibuya_Building_3", null, true);
        }
    }
}
