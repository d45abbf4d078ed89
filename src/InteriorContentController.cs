/*
 * Drives one button in the owned-interior list. Initialize reads the item's entry in
 * RoomInitializer.ownedInteriorData, shows it as puttable/total, and loads an external thumbnail,
 * or tints the thumbnail red when the item has no name. A click hands the item to the edit UI
 * controller, which then calls SetButtonState on every button so the counts refresh and the
 * selection background changes.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ↑ボタンリストのボタン
/// いったん全部これでやる
/// </summary>
public class InteriorContentController : MonoBehaviour
{
    [SerializeField]
    private Image thumb;

    [SerializeField]
    private Image bg;

    [SerializeField]
    private Button button;

    [SerializeField]
    private Text countText;

    private KwInteriorData data;
    private InteriorEditUIController editUIController;

    /// <summary>
    /// Holds the texture delivered by the load callback so OnDestroy can free it along with this
    /// button; it stays null if no load ever completed.
    /// </summary>
    private Texture2D cachedTextrue = null;

    private int count;

    public void Initialize(KwInteriorData dataStruct, InteriorEditUIController editUIController)
    {
        this.data = dataStruct;
        // Assumes dataStruct.Id is a key in ownedInteriorData; a missing key throws
        // KeyNotFoundException here.
        this.count = RoomInitializer.ownedInteriorData[dataStruct.Id].Puttable_Quantity;
        InitCountText(count, RoomInitializer.ownedInteriorData [dataStruct.Id].quantity);
        this.editUIController = editUIController;

        // データーのないものは×
        if (!string.IsNullOrEmpty(dataStruct.Name))
        {
            pellaNo.Manager.gtFileManager.LoadExternalTexture("Interior", dataStruct.Id.ToString(), (texture) =>
            { 
                    thumb.sprite = AppUtility.CreateSpriteByTexture2D(texture);
                    cachedTextrue = texture;
            });
        }
        else
        {
            thumb.color = Color.red;
        }
    }

    /// <summary> 現在の持ってる所持数を更新 </summary>
    private void InitCountText(int count, int total)
    {
        this.countText.text = string.Format("{0}/{1}", count, total);
    }

    private void OnDestroy()
    {
        // テクスチャ削除
        if (cachedTextrue != null)
        {
            GameObject.Destroy(cachedTextrue);
        }
    }

    public void OnClick()
    {
        editUIController.SetInteriorData(data);
    }

    public void SetButtonState(int id)
    {
        this.count = RoomInitializer.ownedInteriorData[data.Id].Puttable_Quantity;
        InitCountText(count, RoomInitializer.ownedInteriorData[data.Id].quantity);

        // Only the button whose item Id equals id gets the pressedSprite; every other button gets
        // the disabledSprite. Example: when id is 0 because nothing is placed, every button whose
        // item Id is not 0 shows disabled.
        if (data.Id == id)
        {
            bg.sprite = button.spriteState.pressedSprite;
        }
        else
        {
            bg.sprite = button.spriteState.disabledSprite;
        }
    }

}
