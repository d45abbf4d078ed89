/*
 * Indexes an inspector-assigned array of interior entries two ways on Awake: grouped into
 * per-category lists in array order, and keyed by id. The object then survives scene loads. The
 * most recently awakened instance is reachable through the static accessor, and both lookups throw
 * for a missing key.
 */
using System.Collections.Generic;
using UnityEngine;

public class DebugTool_InteriorBl2dManager : MonoBehaviour
{
    public DebugInteriorDataStruct[] dataArray;
    private Dictionary<string, List<DebugInteriorDataStruct>> dataDictionary;
    private Dictionary<int, DebugInteriorDataStruct> indexedDictionary;
    private static DebugTool_InteriorBl2dManager sharedInstance;

    public static DebugTool_InteriorBl2dManager GetInstance()
    {
        return sharedInstance;
    }

    void Awake()
    {
        sharedInstance = this;

        dataDictionary = new Dictionary<string, List<DebugInteriorDataStruct>>();
        indexedDictionary = new Dictionary<int, DebugInteriorDataStruct>();
        foreach (DebugInteriorDataStruct element in dataArray)
        {
            if (dataDictionary.ContainsKey(element.category) == false)
            {
                dataDictionary.Add(element.category, new List<DebugInteriorDataStruct>());
            }
            dataDictionary[element.category].Add(element);

            // A duplicate id only produces a warning. The assignment below overwrites the earlier
            // entry, so the last one wins in the id index while both stay in their category list.
            if (indexedDictionary.ContainsKey(element.id))
            {
                Debug.LogWarning(element.id);
            }
            indexedDictionary[element.id] = element;
        }

        DontDestroyOnLoad(this.gameObject);
    }

    public DebugInteriorDataStruct GetDataById(int id)
    {
        return indexedDictionary[id];
    }

    public List<DebugInteriorDataStruct> GetDataList(string category)
    {
        return dataDictionary[category];
    }

}
