/*
 * HUD label that shows the current location's name and sizes its own width to fit the text.
 */
using UnityEngine;

using pellaNo;
using pellaNo.Manager;
using pellaNo.UI;

public class ExampleLocationHud : gtUIObject
{
    public gtUIText locationText;
    public float minWidth = 137.2f;

    public void Start()
    {
        base.Start();

        if (locationText != null)
        {
            locationText.Start();
        }

        if (gtGameManager.currentLocation != null)
        {
            SetLocationText(gtGameManager.currentLocation.LocationName);
        }
    }

    public void SetLocationText(string text)
    {
        locationText.text.text = text;

        Vector2 size = this.rectTransform.sizeDelta;
        // Width is the text's preferred width plus 50, never less than minWidth. A 60-wide text
        // gives 110, which is raised to 137.2.
        size.x = locationText.text.preferredWidth + 50;

        if (size.x < minWidth)
        {
            size.x = minWidth;
        }

        this.rectTransform.sizeDelta = size;
    }

}
