using UnityEngine;

public class ListItemController : MonoBehaviour {

    //index of item in list
    public int indexRow;

    //Check object is cached or not
    public bool isCacheObject;

    //Parent of all item's componenmt
    [SerializeField]
    GameObject baseObject;

    public virtual void SetVisible(bool isVisible)
    {
        baseObject.SetActive(isVisible);
        // Hiding a row marks it as pooled and renames it.
        isCacheObject = !isVisible;
        if (!isVisible)
        {
            name = "Cached";
        }
    }

    /// <summary>
    /// Only the visuals change; isCacheObject and the name stay as they are.
    /// </summary>
    public void SetBaseVisible(bool isVisible)
    {
        baseObject.SetActive(isVisible);
    }
}
