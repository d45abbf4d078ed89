/*
 * Slides a category panel in and out and fills it with one InteriorContentController for each
 * owned item of that category. It then handles clicks that place or remove items on the selected
 * InteriorSelectorMarker. Initialize must run before Show or Hide, because it stores the side that
 * sets the slide direction. Each placement keeps the put_quantity counts in
 * RoomInitializer.ownedInteriorData in step with the marker, and afterwards every button is
 * refreshed through UpdateInteriorContentButtonState.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InteriorEditUIController : MonoBehaviour
{
    [SerializeField]
    private Text title;

    [SerializeField]
    private Transform contentTop;

    [SerializeField]
    private InteriorContentController contentsPrefab;

    private bool isRight;
    private InteriorSelectorMarker currentTargetMarker;

    /// <summary>
    /// Maps category keys to panel titles. Initialize indexes this table directly, so a category
    /// not listed here throws KeyNotFoundException.
    /// </summary>
    private Dictionary<string, string> categoryNameDictionary = new Dictionary<string, string>() { 
        {"wall", "壁"},
        {"wallitem1", "壁掛けアイテムS"},
        {"wallitem2", "壁掛けアイテムM"},
        {"wallitemr", "窓"},
        {"walliteml", "ドア"},
        {"floor", "床"},
        {"flooritem1", "床置きアイテムS"},
        {"flooritem2", "床置きアイテムM"}
    };

    public void Initialize(InteriorSelectorMarker marker, string category, bool rightSide)
    {
        currentTargetMarker = marker;
        title.text = categoryNameDictionary[category];
        isRight = rightSide;

        // A marker holding nothing passes 0, so no button shows as selected unless an item has Id
        // 0.
        if (marker.CurrentData == null)
        {
            GenerateContent(category, 0);
        }
        else
        {
            GenerateContent(category, marker.CurrentData.Id);
        }
    }

    private void GenerateContent(string category, int id)
    {
        // 消す
        foreach (var generated in contentTop.GetComponentsInChildren<InteriorContentController>())
        {
            // Destroy takes effect at the end of the frame, so these old buttons are still
            // children when UpdateInteriorContentButtonState runs below, and they receive
            // SetButtonState as well.
            GameObject.Destroy(generated.gameObject);
        }

        // 所持しているこのカテゴリのものを表示
        foreach (var data in RoomInitializer.ownedInteriorData.Values)
        {
            var interiorData = KwMasterData.GetInteriorDataById(data.id);

            // Items with quantity 0 are skipped, so a category with nothing owned gives an empty
            // panel.
            if (interiorData.Category == category
                && data.quantity > 0)
            {
                AddContent(interiorData);
            }
        }

        UpdateInteriorContentButtonState(id);
    }

    private void AddContent(KwInteriorData data)
    {
        var go = GameObject.Instantiate(this.contentsPrefab.gameObject);
        go.transform.SetParent(contentTop);
        go.transform.localScale = Vector3.one;
        go.GetComponent<InteriorContentController>().Initialize(data, this);
    }

    public void SetInteriorData(KwInteriorData data)
    {
        // Clicking the item already on a nullable marker clears it. The marker gets an empty
        // KwInteriorData, that item's put count drops by one, and no button is left selected.
        if (currentTargetMarker.Nullable && currentTargetMarker.CurrentData != null && data.Id == currentTargetMarker.CurrentData.Id)
        {
            currentTargetMarker.SetInterior(new KwInteriorData());
            RoomInitializer.ownedInteriorData [data.Id].put_quantity--;  // プット数をデクリメント
			UpdateInteriorContentButtonState(0);
        }
        else if(RoomInitializer.ownedInteriorData[data.Id].Puttable_Quantity > 0)
        {
			int oldId = currentTargetMarker.CurrentData != null ? currentTargetMarker.CurrentData.Id : 0;

			if (oldId != 0) {
				RoomInitializer.ownedInteriorData [oldId].put_quantity--;  //置いてあったものをデクリメント
			}

            currentTargetMarker.SetInterior(data);
            RoomInitializer.ownedInteriorData[data.Id].put_quantity++;  // プット数をインクリメント
            UpdateInteriorContentButtonState(data.Id);
        }
    }

    /// <summary> ボタンの表示をきりかえ </summary>
    private void UpdateInteriorContentButtonState(int id)
    {
        foreach (var generated in contentTop.GetComponentsInChildren<InteriorContentController>())
        {
            generated.SetButtonState(id);
        }
    }

    /// <summary> 出てくる </summary>
    public void Show()
    {
        Vector3 from, to;
        if (isRight)
        {
            // The panel starts two screen widths off on its own side and eases, with overshoot, to
            // local x = ±200 over 0.3 s.
            from = Vector3.right * Screen.width * 2;
            to = new Vector3(200, 0, 0);
        }
        else
        {
            from = Vector3.left * Screen.width * 2;
            to = new Vector3(-200, 0, 0);
        }

        transform.localPosition = from;


        iTween.MoveTo(gameObject, iTween.Hash(
            "islocal", true,
            "time", 0.3f,
            "easetype", iTween.EaseType.easeOutBack,
            "position", to));
    }

    /// <summary> 出ていく </summary>
    public void Hide()
    {
        Vector3 target;
        if (isRight)
        {
            // The panel returns to the same off-screen point that Show starts from, so Show and
            // Hide always mirror each other.
            target = Vector3.right * Screen.width * 2;
        }
        else
        {
            target = Vector3.left * Screen.width * 2;
        }

        iTween.MoveTo(gameObject, iTween.Hash(
            "islocal", true,
            "time", 0.3f,
            "easetype", iTween.EaseType.easeOutBack,
            "position", target
        ));
    }
}
