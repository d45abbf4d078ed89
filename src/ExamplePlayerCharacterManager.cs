/*
 * Tracks the locked state of every customization listed in the boy and girl scene data. Start
 * registers the save data, or creates a fresh copy, and then finds or adds a state for each slot
 * customization. Each state is indexed by uuid in one lookup shared by both scenes. Unlocks can be
 * queued statically with QueneUnlock and are applied on the next Update, or they can be applied
 * directly by name or uuid. The save format is a count-prefixed boy list followed by a
 * count-prefixed girl list.
 */
using UnityEngine;
using System.Collections.Generic;

using pellaNo;
using pellaNo.Manager;
using pellaNo.Rendering;
using pellaNo.Objects;

///<summary>
/// This state handles a single customization indexed by uuid.
///</summary>
[System.Serializable]
public class CustomizationState
{
    //Name uuid and lock state. Name only first use.
    public string name;
    /// <summary>
    /// This is the key used in CustomizationLookup.
    /// </summary>
    public int uuid;
    //Is this locked 
    public bool locked;
    //Display notification in dressing room and tag it new
    public bool newCust;

    //Construct state to keep track of locked or unlocked.
    public CustomizationState( string nName, int nUuid, bool isLocked)
    {
        // New states always start marked as new.
        name = nName;
        uuid = nUuid;
        locked = isLocked;
        newCust = true;        
    }
}

///<summary>
///This manages the player character, we use this to store which customizations the player has unlocked.
///</summary>
public class ExamplePlayerCharacterManager : gtStaticComponent<ExamplePlayerCharacterManager>
{
#region VariableTable
    /// <summary>
    /// The type id, name and version passed to RegisterSerializedData.
    /// </summary>
    public static readonly string kVariableTableTypeId = "PCCD";
    public static readonly string kVariableTableName = "player_customizations";
    public static readonly int kVariableTableVersion = 1;
#endregion
    public GameObject boy;
    public GameObject girl;

    //Mask out of inspector. Stored but not useful!
    [SerializeField]
    [HideInInspector]
    private bool Gender = new bool();

    //Use for quick lookup, enables us to store data in a serializable list, once we initialize this at start.
    private Dictionary<int, CustomizationState> CustomizationLookup;

    /// <summary>
    /// Static queue shared across instances, with room for 10 names; it doubles when full, and
    /// itemsToUnlockCount tracks how many entries are pending.
    /// </summary>
    private static string[] itemsToUnlock = new string[10];
    private static int itemsToUnlockCount = 0;

    //Various states to be tracked from this object!
    private SSaveData m_saveData;

    [System.Serializable]
    public class SSaveData
    {
        /// <summary>
        /// The states in these lists are the same objects stored in CustomizationLookup, so
        /// unlocking through the lookup changes the saved entries.
        /// </summary>
        public List<CustomizationState> BoyCustomizationList;
        public List<CustomizationState> GirlCustomizationList;

        public SSaveData()
        {
            BoyCustomizationList = new List<CustomizationState>();
            GirlCustomizationList = new List<CustomizationState>();
        }

        /// <summary>
        /// Writes an Int32 count and then each boy state, followed by a count and each girl state;
        /// SerializeIn reads them back in the same order.
        /// </summary>
        public BlErrorCode SerializeOut(gtBuffer buffer)
        {
            buffer.AppendValue(BoyCustomizationList.Count);

            //Add Boy
            for (int i = 0; i < BoyCustomizationList.Count; i++)
            {
                buffer.AppendObject(BoyCustomizationList[i]);
            }

            buffer.AppendValue(GirlCustomizationList.Count);
             
            //Add Girl
            for (int i = 0; i < GirlCustomizationList.Count; i++)
            {
                buffer.AppendObject(GirlCustomizationList[i]);
            }

            return BlErrorCode.kSuccess;
        }

        /// <summary>
        /// Appends to the lists without clearing them first.
        /// </summary>
        public BlErrorCode SerializeIn(gtBuffer buffer)
        {
            int numCustomizations = buffer.ReadInt32();

            //Add Boy
            for (int i = 0; i < numCustomizations; ++i)
            {
                CustomizationState state = buffer.ReadObject<CustomizationState>();
                BoyCustomizationList.Add(state);
            }

            numCustomizations = buffer.ReadInt32();

            //Add Girl
            for (int i = 0; i < numCustomizations; ++i)
            {
                CustomizationState state = buffer.ReadObject<CustomizationState>();
                GirlCustomizationList.Add(state);
            }

            return BlErrorCode.kSuccess;
        }
    }

    void Start()
    {
        CustomizationLookup = new Dictionary<int, CustomizationState>();
        base.Start();

        // register with serialization manager
        if (gtSerializationManager.Exists())
        {
            var serializationManager = gtSerializationManager.Instance;
            // Fills m_saveData through the out parameter; without a serialization manager, the
            // data starts empty.
            serializationManager.RegisterSerializedData<SSaveData>(kVariableTableTypeId, kVariableTableName, kVariableTableVersion, out m_saveData);
        }
        else
        {
            m_saveData = new SSaveData();
        }


        if (boy != null)
        {
            FlashScene flashObj = boy.GetComponent<FlashScene>();
            FlashSceneData meta = flashObj != null ? flashObj.GetSceneData() : null;
            if (flashObj != null)
            {
                flashObj.InitFlashScene();
            }

            if (meta != null)
            {
                for (int i = 0; i < meta.slots.Count; ++i)
                {
                    for (int j = 0; j < meta.slots[i].customizations.Count; ++j)
                    {                        
                        // Every slot customization reuses its saved state, or is added as locked
                        // when the save data holds none for it.
                        CustomizationState boyState = FindOrAddState(m_saveData.BoyCustomizationList, meta.slots[i].customizations[j].name, meta.slots[i].customizations[j].uuid);
                        // Dictionary.Add throws if a uuid appears twice in the boy scene.
                        CustomizationLookup.Add(meta.slots[i].customizations[j].uuid, boyState);
                    }
                }
            }
        }

        if (girl != null)
        {
            FlashScene flashObj = girl.GetComponent<FlashScene>();
            FlashSceneData meta = flashObj != null ? flashObj.GetSceneData() : null;
            if (flashObj != null)
            {
                flashObj.InitFlashScene();
            }

            if (meta != null)
            {
                for (int i = 0; i < meta.slots.Count; ++i)
                {
                    for (int j = 0; j < meta.slots[i].customizations.Count; ++j)
                    {
                        CustomizationState girlState = FindOrAddState(m_saveData.GirlCustomizationList, meta.slots[i].customizations[j].name, meta.slots[i].customizations[j].uuid);
                        // The lookup is shared, so a uuid that appears in both the boy and the
                        // girl scene also throws here.
                        CustomizationLookup.Add(meta.slots[i].customizations[j].uuid, girlState);
                    }
                }
            }
        }
    }

    private static CustomizationState FindOrAddState(List<CustomizationState> list, string name, int uuid)
    {
        // Matches on uuid only and skips null entries; the name is used only when a new locked
        // state is created.
        CustomizationState state = list.Find(s => s != null && s.uuid == uuid);
        if (state == null)
        {
            state = new CustomizationState(name, uuid, true);
            list.Add(state);
        }
        return state;
    }

    void Update()
    {
        base.Update();
        // Applies every queued unlock once per frame, then resets the count; old strings stay in
        // the array but are not read.
        if (itemsToUnlockCount > 0)
        {
            for (int i = 0; i < itemsToUnlockCount; ++i)
            {
                UnlockOption(itemsToUnlock[i]);
            }
            itemsToUnlockCount = 0;
        }
    }

    //For future use, storing something where we don't know the unlock ID at launch of customizations.
    public bool IsCustomizationLocked(string optionname)
    {
        // Names not present in the lookup report as unlocked.
        if (CustomizationLookup.ContainsKey(gtHelpers.Hash(optionname)))
        {
            CustomizationState state = CustomizationLookup[gtHelpers.Hash(optionname)];
            if (state != null)
                return state.locked;
        }

        return false;
    }

    public static void QueneUnlock(string toQuene)
    {
        if (!string.IsNullOrEmpty(toQuene))
        {
            // Example: queuing an 11th name grows the array from 10 to 20 slots.
            if (itemsToUnlockCount >= itemsToUnlock.Length)
                System.Array.Resize(ref itemsToUnlock, itemsToUnlock.Length * 2);
            itemsToUnlock[itemsToUnlockCount] = toQuene;
            ++itemsToUnlockCount;
        }
        else
        {
            // Empty strings trigger this warning as well as null ones.
            gtLogger.LogWarning("ExamplePCM", "Warning! Tried to add a null string to the QueneUnlock function");
        }
    }

    /// <summary>
    /// Looks up the hash of the name, clears the lock and marks the state as new; unknown names
    /// return false.
    /// </summary>
    public bool UnlockOption(string optionname)
    {
        if (CustomizationLookup.ContainsKey(gtHelpers.Hash(optionname)))
        {
            CustomizationState state = CustomizationLookup[gtHelpers.Hash(optionname)];
            if (state != null)
            {
                state.locked = false;
                state.newCust = true;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Uses the value directly as the lookup key, without hashing it.
    /// </summary>
    public bool UnlockOption(int optionname)
    {
        if (CustomizationLookup.ContainsKey(optionname))
        {
            CustomizationState state = CustomizationLookup[optionname];
            if (state != null)
            {
                state.locked = false;
                state.newCust = true;
                return true;
            }
        }

        return false;
    }
}
