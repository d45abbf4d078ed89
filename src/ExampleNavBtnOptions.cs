/*
 * ChatOption wraps one spawned option button together with its colour type, value and level. Lock
 * and Unlock swap its lock visuals and colour using a shared static palette. ExampleNavBtnOptions
 * builds one hidden button for each target location the player may see, plus a cancel button.
 * OpenLocationChoices fans the buttons out along a curved tween, and CloseLocationChoices tweens
 * them back and hides each one as it finishes. The palette is filled inside CreateOption, so Lock
 * and Unlock depend on at least one option having been created.
 */
using UnityEngine;
using System.Collections.Generic;

using pellaNo;
using pellaNo.Utility;
using pellaNo.GameSystems;
using pellaNo.Manager;
using pellaNo.Objects;
using pellaNo.UI;

// For custom chat options add them here.
// Copy paste to add new options

public class ChatOption
{
    public enum ChatOptionBouns
    {
        kChatBonus_Prof = 0,
        kChatBonus_Rom,
        kChatBonus_None,
        kChatBonus_Count
    }

    /// <summary>
    /// The values index chatOptionColours in order; Count equals 11, the palette's length.
    /// </summary>
    public enum ChatOptionType
    {
        kChatOption_Orange = 0,
        kChatOption_Green,
        kChatOption_Blue,
        kChatOption_Red,
        kChatOption_Purple,
        kChatOption_Yellow,
        kChatOption_ChatBlue,
        kChatOption_DateRed,
        kChatOption_Locked,
        kChatOption_Champagne,
        kChatOption_Cobalt,
        kChatOption_Count
    }

    public ExampleNavLocationOption option;
    public ChatOptionType type = ChatOptionType.kChatOption_Cobalt;
    public int value;
    public int level;
    public float width;
    public ChatButtonCallback callbackFunc;
    public object callbackData;

    /// <summary>
    /// Index 8 is the kChatOption_Locked entry of the palette.
    /// </summary>
    public void Lock()
    {
        // Icon switch on
        if (option.lockIcon != null)
            option.lockIcon.gameObject.SetActive(true);
        // Text switch
        if (option.lockText != null)
            option.lockText.gameObject.SetActive(true);
        // Colour switch
        option.mainBackground.image.color = ExampleNavBtnOptions.chatOptionColours[8];
    }

    /// <summary>
    /// Restores the palette colour for this option's own type.
    /// </summary>
    public void Unlock()
    {
        //Text private label
        if (option.lockText != null)
            option.lockText.gameObject.SetActive(false);
        //Icon to unlocked png
        if (option.lockIcon != null)
            option.lockIcon.gameObject.SetActive(false);
        // Colours
        option.mainBackground.image.color = ExampleNavBtnOptions.chatOptionColours[(int)type];
    }

    /// <summary>
    /// Only the button GameObject is destroyed; the ChatOption object itself is not.
    /// </summary>
    public void Cleanup()
    {
        if(option != null)
        {
            Object.Destroy(option.gameObject);
        }
    }

}

public class ExampleNavBtnOptions : NavButtonOptions
{
    //Dark orange, dull green, pastel blue, dark red, dark purple, dull yellow, light blue, red, grey, gold, cobalt blue
    public static Color[] chatOptionColours;

    // object to copy option from to generate buttons. Drop a nav button option object in here.
    public ExampleNavLocationOption locationObject;

    /// <summary>
    /// Holds the location buttons in target order, with the cancel button added last.
    /// </summary>
    private List<ChatOption> locationOptions = new List<ChatOption>(); // choice objects

    /// <summary>
    /// Destroys any previous buttons, then rebuilds them from navButton.targetLocationNames.
    /// </summary>
    public override void SetupLocationChoices()
    {
        // If location choice object is missing
        if(locationObject == null)
        {
            gtLogger.LogError("No location chat option");
            return;
        }

        // Clear out old ones
        for(int i = 0; i < locationOptions.Count; ++i)
        {
            // If option != null, destroy ref
            if(locationOptions[i] != null)
            {
                locationOptions[i].Cleanup();
            }
        }
        locationOptions.Clear();

        // Loop through canvas to find the main one to add options to
        gtCanvas parent = null;

        // The first direct child that carries a gtCanvas receives every button.
        for(int i = 0; i < transform.childCount; ++i)
        {
            if(transform.GetChild(i).gameObject.GetComponent<gtCanvas>() != null)
            {
                // Set main canvas to put options into
                parent = transform.GetChild(i).gameObject.GetComponent<gtCanvas>();
                break;
            }
        }
                                           
        string[] aNames = navButton.targetLocationNames;
        // Sorting starts at 1 and rises by 10 for each created location, so with three locations
        // they get 1, 11 and 21, and cancel gets 31.
        int sorting = 1;

        // Create main location button
        #region Locations       

        for(int i = 0; i < aNames.Length; ++i)
        {
            LocationData l2Load = gtGameManager.GetLocationDataFromSceneName(aNames[i]);

#region AlwaysShow
            // Unless alwaysShowLocationList is set, locations that are locked or above the
            // player's level are skipped entirely; with it set, they appear as locked buttons
            // below.
            if(!navButton.alwaysShowLocationList)
            {
                if(l2Load.locked || l2Load.levelReq > KwGameManager.Instance.PlayerLevel)
                {
                    continue;
                }
            }
         #endregion

            // Cost is the amount of the first entrance cost whose type is "cash", or 0 when there
            // is none.
            int cost = 0;
            for(int j = 0; j < l2Load.locationEntranceCosts.Length; ++j)
            {
                // Iff cost is cash
                if(l2Load.locationEntranceCosts[j].costType == "cash")
                {
                    cost = l2Load.locationEntranceCosts[j].amount;
                    break;
                }
            }

            ChatOption option;

            // A location is shown locked when the level is too high, the locked flag is set, or a
            // varLock variable exists and reads 0 in the variable table. Otherwise it is green
            // when it has a cash cost and costs are not ignored, and cobalt when free.
            if (l2Load.levelReq > KwGameManager.Instance.PlayerLevel || l2Load.locked || (!string.IsNullOrEmpty(l2Load.varLock) && gtVariableTable.GetValue(gtHelpers.Hash(l2Load.varLock)) == 0))
            {
                option = CreateOption(l2Load.LocationName, 350.0f,
                    ChatOption.ChatOptionType.kChatOption_Locked,
                    ChatOption.ChatOptionBouns.kChatBonus_None,
                    cost, sorting, l2Load.levelReq, "Hud", 0);
                option.Lock();
            }
            else if (cost > 0 && !IgnoreCosts)
            {
                option = CreateOption(l2Load.LocationName, 350.0f,
                    ChatOption.ChatOptionType.kChatOption_Green,
                    ChatOption.ChatOptionBouns.kChatBonus_None,
                    cost, sorting, l2Load.levelReq, "Hud", 0);
            }
            else
            {
                option = CreateOption(l2Load.LocationName, 350.0f,
                    ChatOption.ChatOptionType.kChatOption_Cobalt,
                    ChatOption.ChatOptionBouns.kChatBonus_None,
                    0, sorting, l2Load.levelReq, "Hud", 0);
            }
            // Zeroing the local position after reparenting starts every button at the canvas
            // origin before the open tween.
            option.option.gameObject.transform.SetParent(parent.transform);
            option.option.gameObject.transform.localPosition = Vector3.zero;

            // A click passes this location's data to navButton.OnOptionButtonClick.
            option.option.AddCallback(ETouchEvent_Type.Click, navButton.OnOptionButtonClick, l2Load);
            locationOptions.Add(option);
            // Hidden until OpenLocationChoices activates it.
            option.option.gameObject.SetActive(false);
            sorting += 10;
        }

        #endregion

        // Create cancel button
        ChatOption cancelOption = CreateOption(gtStringManager.Instance["cancel_text"], 350.0f, 
            ChatOption.ChatOptionType.kChatOption_Cobalt, ChatOption.ChatOptionBouns.kChatBonus_None,
             0, sorting, 0, "Hud", 0);

        // The cancel button uses the localized "cancel_text" string, and a click on it calls
        // CloseLocationChoices.
        cancelOption.option.gameObject.transform.SetParent(parent.transform);
        cancelOption.option.gameObject.transform.localPosition = Vector3.zero;
        cancelOption.option.AddCallback(ETouchEvent_Type.Click, CloseLocationChoices);
        locationOptions.Add(cancelOption);
        cancelOption.option.gameObject.SetActive(false);

    }

    public override void OpenLocationChoices()
    {
        // Prevents opening the list twice.
        if (isShowingOptions)
            return;

        SceneCamera cam = Camera.main.GetComponent<SceneCamera>();

        // Does nothing unless the scene camera's zoom is exactly 0.
        if (cam.GetZoom() != 0)
            return;

        isShowingOptions = true;

        Bounds bounds = gtGameManager.currentLocation.mainScene.GetBounds();

        Vector3 offset = new Vector3(30.0f, 40.0f);

        bool isLeft = true;

        // The condition reduces to this object's local x being greater than 0, so buttons right of
        // the origin fan out to the left with an x offset of -450.
        if ((bounds.max.x + this.transform.localPosition.x) > bounds.max.x)
        {
            isLeft = false;
            offset = new Vector3(-450.0f, 40.0f);
        }

        int index = 0;

        // Each button's list position is passed as the index to TweenCurved, which lays it out in
        // its own slot.
        foreach(ChatOption choice in locationOptions)
        {
            choice.option.gameObject.SetActive(true);

            // Tween the things!
            gtTweenObject tween = gtTweener.AddTween(choice.option, 300, gtTweener.EProgressStyle.Linear, false);
            // The arguments match those in CloseLocationChoices except the sixth flag, which is
            // false here and true there.
            tween.TweenCurved(index, offset.x, offset.y, new Rect(0, 0, 410.0f, 65.0f), 450.0f, false, isLeft);

            ++index;
        }
    }

    /// <summary>
    /// Returns the index of the first target location that has a project instance. It returns -1
    /// when there is none, when navButton is missing, or when the project manager does not exist.
    /// </summary>
    public override int CheckLocationForProject()
    {        
        if (navButton == null || !gtProjectManager.Exists())
            return -1;
        for (int i = 0; i < navButton.targetLocationNames.Length; i++)
        {
            string type = navButton.targetLocationNames[i];
            if (gtProjectManager.Instance.GetProjectInstanceForScene(type) != null)
            {
                return i;
            }


        }
        return -1;
    }

    public override void CloseLocationChoices(gtEvent pEvent)
    {
        if (!isShowingOptions)
            return;

        // Takes the first SceneCamera on the main camera.
        SceneCamera[] cams = Camera.main.GetComponents<SceneCamera>();
        SceneCamera cam = cams[0];

        if (cam.GetZoom() != 0)
            return;

        Bounds bounds = gtGameManager.currentLocation.mainScene.GetBounds();

        Vector3 offset = new Vector3(30.0f, 40.0f);

        bool isLeft = true;

        if ((bounds.max.x + this.transform.localPosition.x) > bounds.max.x)
        {
            offset = new Vector3(-450.0f, 40.0f);
            isLeft = false;
        }

        int index = 0;

        foreach(ChatOption choice in locationOptions)
        {
            // Tween the things!
            gtTweenObject tween = gtTweener.AddTween(choice.option, 300, gtTweener.EProgressStyle.Linear, false);
            tween.TweenCurved(index, offset.x, offset.y, new Rect(0, 0, 410.0f, 65.0f), 450.0f, true, isLeft);
            // RemoveOptionButton deactivates each button when its tween ends.
            tween.WithCallback(RemoveOptionButton);
            ++index;
        }

        // Cleared as soon as the close tweens start, so OpenLocationChoices can run again before
        // they finish.
        isShowingOptions = false;
    }

    public override void RemoveOptionButton(gtTweenEvent pEvent)
    {
        if(pEvent.Target != null)
        {
            pEvent.Target.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Clones locationObject, sets its width with a height of 0, its text, its colour for the type
    /// and its "lvl N" lock label. Returns a ChatOption carrying the button, level, value and type.
    /// </summary>
    public ChatOption CreateOption(string text, float width, 
        ChatOption.ChatOptionType type = ChatOption.ChatOptionType.kChatOption_Cobalt,
        ChatOption.ChatOptionBouns bonus = ChatOption.ChatOptionBouns.kChatBonus_None,
        int value = 0, int sortingLayer = 1, int level = 0, 
        string soryingLayerName = "Foreground", int valueType = 0)
    {
        // Rebuilding the palette here ensures it exists for the colour lookup below and for later
        // Lock and Unlock calls.
        InitializeOptionsPatches();

        ExampleNavLocationOption option = Object.Instantiate<ExampleNavLocationOption>(locationObject);

        option.Start();                

        option.rectTransform.sizeDelta = new Vector2(width, 0.0f);

        option.SetOptionText((text));
        option.mainBackground.image.color = chatOptionColours[(int)type];

        if (option.lockText != null)
            option.lockText.text.text = "lvl " + level.ToString();

        return new ChatOption()
        {
            option = option,
            level = level,
            value = value,
            type = type
        };
    }

    private void InitializeOptionsPatches()
    {
        // Each channel is a 0 to 255 value divided by 255 into Unity's 0 to 1 range, and the
        // three-argument Color constructor sets alpha to 1. The entry order must match
        // ChatOptionType.
        chatOptionColours = new Color[]
        {
        new Color(255.0f / 255.0f, 179.0f / 255.0f, 104.0f / 255.0f),   // kChatOption_Orange = 0,

        new Color(154.0f / 255.0f, 242.0f / 255.0f, 137.0f / 255.0f),   // kChatOption_Green,

        new Color(122.0f / 255.0f, 166.0f / 255.0f, 255.0f / 255.0f),   // kChatOption_Blue,

        new Color(255.0f / 255.0f, 98.0f / 255.0f, 104.0f / 255.0f),    // kChatOption_Red,

        new Color(192.0f / 255.0f, 121.0f / 255.0f, 239.0f / 255.0f),   // kChatOption_Purple,

        new Color(219.0f / 255.0f, 188.0f / 255.0f, 83.0f / 255.0f),    // kChatOption_Yellow,

        new Color(130.0f / 255.0f, 234.0f / 255.0f, 250.0f / 255.0f),   // kChatOption_ChatBlue

        new Color(252.0f / 255.0f, 148.0f / 255.0f, 204.0f / 255.0f),   // kChatOption_DateRed,

        new Color(167.0f / 255.0f, 176.0f / 255.0f, 182.0f / 255.0f),   // kChatOption_Locked,

        new Color(242.0f / 255.0f, 233.0f / 255.0f, 155.0f / 255.0f),   // kChatOption_Champagne

        new Color(221.0f / 255.0f, 247.0f / 255.0f, 254.0f / 255.0f),   // kChatOption_Cobalt
        };
    }
}
