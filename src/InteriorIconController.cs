/*
 * Shows the sprite for an interior category on a marker icon. When a click's camera ray hits this
 * object's BoxCollider, it asks the HUD controller to open the edit panel for that category. The
 * panel goes to the right side when the parent's local x is negative.
 */
using UnityEngine;

public class InteriorIconController : MonoBehaviour
{
    [SerializeField]
    private CategorySpritesPack[] sprites;

    [SerializeField]
    private SpriteRenderer icon;
    string category;

    public void Initialize(string category)
    {
        this.category = category;
        foreach (var pair in sprites)
        {
            if (category == pair.category)
            {
                // The first matching pair wins; if none matches, the sprite is left unchanged.
                icon.sprite = pair.sprite;
                break;
            }
        }
    }

    public void OnClickIcon(MyRoomHudController hudController)
    {
        hudController.ShowEditUI(this, category, transform.parent.localPosition.x < 0);
    }

    public void CheckHit(MyRoomHudController hudController)
    {
        var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;

        // The test uses only this object's own BoxCollider, so other colliders in front of it do
        // not block the hit.
        if (GetComponent<BoxCollider>().Raycast(ray, out hit, float.PositiveInfinity))
        {
            OnClickIcon(hudController);
        }
    }
}
