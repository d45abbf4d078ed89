/*
 * Chat option button with an optional lock icon and lock label, each started after the base
 * initialization when present.
 */
using UnityEngine;

using pellaNo.UI;
using pellaNo.Manager;

public class ExampleNavLocationOption : KwChatOptionUIObject
{
    public gtImage lockIcon;
    public gtUIText lockText;

    protected override void Init()
    {
        base.Init();
        
        if(lockIcon != null)
        {
            lockIcon.Start();
        }

        if(lockText != null)
        {
            lockText.Start();
        }
    }
}
