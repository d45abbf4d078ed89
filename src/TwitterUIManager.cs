/*
 * Singleton that shows a twitter panel prefab on a canvas named "twitterUI". SetQuestUiObject
 * stores the prefab once and Initialize finds the canvas once; both must run before Show. Show
 * instantiates the panel if none exists and starts its animation, and destroys the instance when
 * the animation finishes or the user cancels.
 */
using UnityEngine;
using pellaNo.Objects;
using pellaNo.UI;

public class TwitterUIManager : gtSingleton<TwitterUIManager>
{
    GameObject m_twitterUIObject;

    TwitterUIController twitterUIController;
    GameObject baseObject;
    gtCanvas m_twitterUICanvas;
    bool m_initialized;
    bool m_uiObjSet;

    public void SetQuestUiObject(GameObject objectForUi)
    {
        // Null is ignored, and only the first non-null prefab is kept.
        if (objectForUi == null || m_uiObjSet)
        {
            return;
        }
        m_twitterUIObject = objectForUi;
        m_uiObjSet = true;
    }

    public void Initialize()
    {
        if (m_initialized)
        {
            return;
        }
        m_twitterUICanvas = GameObject.Find("twitterUI").GetComponent<gtCanvas>();
        m_initialized = true;
    }

    public void Show(string defualtMessage = "", bool withImage = false)
    {
        if (baseObject == null)
        {
            // An existing instance is reused if Show is called again before that instance is
            // destroyed.
            baseObject = GameObject.Instantiate(m_twitterUIObject) as GameObject;
            baseObject.transform.SetParent(m_twitterUICanvas.transform, false);
        }
        twitterUIController = baseObject.GetComponent<TwitterUIController>();
        twitterUIController.StartShowAnimation(defualtMessage, withImage, () =>
        {
            // Clearing the references lets the next Show create a fresh instance.
            Object.Destroy(baseObject);   //destroy when animation finish
            baseObject = null;
            twitterUIController = null;
        }, () =>
        {
            Object.Destroy(baseObject);   //destroy when press cancel
            baseObject = null;
            twitterUIController = null;
        });
    }

    protected override void Cleanup()
    {
        base.Cleanup();
    }

}
