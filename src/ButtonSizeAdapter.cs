/*
 * Sets the width of the button it sits on from its label: SizeAapter adds horizontal padding to
 * the text's preferred width, keeps a minimum width, and leaves the height unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonSizeAdapter : MonoBehaviour
{
    public Text text;

    private float horizontalAddSpace = 90;
    private float horizontalBottonMinSpace = 200;   // メニュー全体の最低

    void Start() {
    }

    void Update() {
    }

    public void SetHorizontalAddSpace(float value)
    {
        horizontalAddSpace = value;
    }

    public void SetHorizontalBottonMinSpace(float value)
    {
        horizontalBottonMinSpace = value;
    }


	// サイズを調整する
    public void SizeAapter()
    {
        Button button = gameObject.GetComponent<Button>();

        // Without a Button or RectTransform on the same object the call does nothing; text must be
        // assigned.
        if (button == null) {
            return;
        }

        RectTransform rect = gameObject.GetComponent<RectTransform>();
        if (rect == null) {
            return;
        }

        //テキストに対して空きスペースができるようにしています
        float totalButtonNowHorizontal = text.preferredWidth + horizontalAddSpace;

        //メニュー全体の最低ホリゾン空きスペースの縦よりも下回っていたら、最低のサイズにしちゃいます
        if (totalButtonNowHorizontal <= horizontalBottonMinSpace) {
            // With padding 90 and minimum 200, a label 80 wide gives 170, so the width becomes
            // 200; a label 150 wide gives 240.
            rect.sizeDelta = new Vector2(horizontalBottonMinSpace, rect.sizeDelta.y);
        } 
        else {
            rect.sizeDelta = new Vector2(totalButtonNowHorizontal, rect.sizeDelta.y);
        }
    }
}
