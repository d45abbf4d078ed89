/*
 * Reads a JSON text resource of lists grouped by category into SList entries, then serves lookups,
 * indexed reads and random picks from them. Init loads the file, builds the lists with LoadData
 * and subscribes OnLanguageChange, which reparses the same stored text so localized items are
 * rebuilt. GetRandomItem shares a per-category anchor table, so a pick in one list can hand its
 * index to a later pick from another list in the same category. Destroy unsubscribes and drops all
 * state, while Free and ClearLastCategoryTables reset only parts of it.
 */
using System;
using System.Collections.Generic;
using pellaNo.Collections;
using pellaNo.Objects;
using UnityEngine;
using SimpleJSON;

namespace pellaNo.Manager
{
  /// <summary>
  /// One category of one JSON list: name is the hash of "listKey:categoryKey", category is the hash
  /// of the category key alone, and numItems matches the items length set at load.
  /// </summary>
  public class SList
  {
    public int name;
    public int category;
    public int numItems;
    public string[] items;

    public string this[int index]
    {
      get
      {
        if (index >= numItems)
        {
          gtLogger.LogError("managers", BlErrorCode.kIndexOutOfBounds, string.Empty);
          throw new gtException("This index is out of bounds", BlErrorCode.kIndexOutOfBounds);
        }

        return items[index];
      }
    }
  }

  /// <summary>
  /// Records, for one category hash, which list last picked (anchorName) and the index it picked.
  /// </summary>
  public class SListReferenceAnchor
  {
    public int anchorName;
    public int index;
  }

  public sealed class gtListManager
  {
    TextAsset loadedFile;
    int maxCategories;
    int numLists;
    List<SList> lists;
    /// <summary>
    /// Keyed by category hash, with capacity taken from Init's maxCategories.
    /// </summary>
    gtHashTable<SListReferenceAnchor> lastCategoryRefAnchor;

    public SList this[int listName]
    {
      get { return GetList(listName); }
    }

    public BlErrorCode Init (string directory, string fileName, int maxCategories)
    {
      // Created before loading, so the table exists even when the file fails to load.
      lastCategoryRefAnchor = new gtHashTable<SListReferenceAnchor>(maxCategories);

      BlErrorCode err = gtFileManager.LoadTextFileFromResource(directory, fileName, out loadedFile);
      if (err == BlErrorCode.kSuccess)
      {
        err = LoadData(loadedFile);
        // Subscribed only after a successful load, because the handler reparses loadedFile.
        gtLocalizationManager.AddLanguageChangeListener(OnLanguageChange);
      }
      return err;
    }

    public void Destroy()
    {
      gtLocalizationManager.RemoveLanguageChangeListener(OnLanguageChange);
      if (lists != null) lists.Clear();
      lists = null;
      loadedFile = null;
      lastCategoryRefAnchor = null;
    }

    /// <summary>
    /// Linear scan where the first matching hash wins; a list with no items is reported as missing,
    /// though loading never adds empty ones.
    /// </summary>
    public SList GetList(int listName)
    {
      for (int i = 0; i < numLists; ++i)
      {
        SList list = lists[i];

        if (list.name != listName)
        {
          continue;
        }

        if (list.numItems <= 0)
        {
          return null;
        }

        return list;
      }

      return null;
    }
      
    public void ClearLastCategoryTables()
    {
      lastCategoryRefAnchor.Clear();
    }

    /// <summary>
    /// The listener and loadedFile are kept, so a later language change rebuilds the lists after
    /// this.
    /// </summary>
    public void Free()
    {
      lastCategoryRefAnchor.Clear();
      // destroy all data
      lists = null;
      numLists = 0;
    }

    public string GetItemAtIndex(int name, int index)
    {
      SList list = GetList(name);

      if (list == null)
      {
        gtLogger.LogError("managers", BlErrorCode.kBadHash, string.Empty);
        throw new gtException("List doesn't exist", BlErrorCode.kBadHash);
      }

      if (index >= list.numItems)
      {
        gtLogger.LogError("managers", BlErrorCode.kIndexOutOfBounds, string.Empty);
        throw new gtException("This index is out of bounds", BlErrorCode.kIndexOutOfBounds);
      }

      return list.items[index];
    }

    /// <summary>
    /// An unknown name yields 0 instead of throwing.
    /// </summary>
    public int GetListSize(int name)
    {
      SList list = GetList(name);
      if (list != null)
      {
        return list.numItems;
      }
      return 0;
    }

    public string GetRandomItem(int name)
    {
      for (int i = 0; i < numLists; ++i)
      {
        SList list = lists[i];

        if (list.name != name)
        {
          continue;
        }

        if (list.numItems == 0)
        {
          return null;
        }

        // The int overload excludes the upper bound, giving 0 to numItems - 1.
        int listIndex = UnityEngine.Random.Range(0, list.numItems);

        // Category hash 0 skips anchoring. Example: "food:fruit" picks index 3 and stores anchor
        // (food:fruit, 3); a later "color:fruit" pick finds a different anchor name and 3 below
        // its count, so it returns its item 3 and removes the anchor. A repeat "food:fruit" pick
        // would instead overwrite the anchor with its new index.
        if (list.category != 0)
        {
          SListReferenceAnchor refAnchor = lastCategoryRefAnchor[list.category];

          // When the stored index is too large for this list, the else branch replaces the anchor
          // with this list's own pick.
          if (refAnchor != null && refAnchor.index < list.numItems && refAnchor.anchorName != name)
          {
            listIndex = refAnchor.index;
            lastCategoryRefAnchor.Remove((object)list.category);
          }
          else if (refAnchor != null)
          {
            refAnchor.anchorName = name;
            refAnchor.index = listIndex;
          }
          else
          {
            SListReferenceAnchor newAnchor = new SListReferenceAnchor();
            newAnchor.anchorName = name;
            newAnchor.index = listIndex;
            lastCategoryRefAnchor.Add(list.category, newAnchor);
          }
        }

        return list.items[listIndex];
      }
      return null;
    }

    BlErrorCode LoadData(TextAsset file)
    {
    	// Each top-level key is a list and each of its members is a category that maps to an array
    	// of item strings.
    	JSONClass jsonData = JSON.Parse (file.text).AsObject;

    	lists = new List<SList>();

    	foreach (var list in jsonData)
    	{
    		// Only logged; the inner loop simply adds nothing for it.
    		if (list.Value.AsObject.Count == 0)
    			gtLogger.LogError("managers", "In your JSON lists file there is a list with no items at [" + list.Key + "]");

    		foreach (var category in list.Value.AsObject)
    		{
    			int categoryHash = gtHelpers.Hash(category.Key);
    			JSONArray itemArray = category.Value.AsArray;

    			if (itemArray == null || itemArray.Count == 0)
    			{
    				gtLogger.LogWarning("managers", "In your JSON lists file there is a list with no items at [" + list.Key + "][" + category.Key + "]");
    			}
    			else
    			{
    				SList newList = new SList();
    				// Callers must hash the same "listKey:categoryKey" string to find this list.
    				newList.name = gtHelpers.Hash(list.Key + ":" + category.Key);
    				newList.category = categoryHash;
    				newList.numItems = itemArray.Count;
    				newList.items = new string[itemArray.Count];

    				for (int i = 0; i < itemArray.Count; ++i)
    				{
    					// The slot stays null while numItems still counts it.
    					if (itemArray[i] == null)
    					{
    						gtLogger.LogWarning("managers", "In your JSON lists file there is a null element at [" + list.Key + "][" + category.Key + "][" + i + "]");
    					}
    					else
    					{
								// With a localization manager present, each item is treated as a
								// key and replaced by its localized string; otherwise the raw text
								// is kept.
								if(gtLocalizationManager.Exists())
    							newList.items[i] = gtLocalizationManager.Instance.GetLocalizedString(itemArray[i]);
								else
									newList.items[i] = itemArray[i];
    					}
    				}
    				lists.Add(newList);
    			}
    		}
    	}
      numLists = lists.Count;

      if (lists.Count == 0)
      {
        gtLogger.LogWarning("managers", "Your JSON lists file contained no lists" );
      }

      // Returns success even when no lists were built.
      return BlErrorCode.kSuccess;
    }

    void OnLanguageChange(gtEvent locEvent)
    {
      // Rebuilds every list from the stored text exactly as LoadData does, replacing the old
      // collection; the anchor table is not cleared, so stored indices carry over.
      JSONClass jsonData = JSON.Parse(loadedFile.text).AsObject;

      lists = new List<SList>();

      foreach (var list in jsonData)
      {
        if (list.Value.AsObject.Count == 0)
          gtLogger.LogError("managers", "In your JSON lists file there is a list with no items at [" + list.Key + "]");

        foreach (var category in list.Value.AsObject)
        {
          int categoryHash = gtHelpers.Hash(category.Key);
          JSONArray itemArray = category.Value.AsArray;

          if (itemArray == null || itemArray.Count == 0)
          {
            gtLogger.LogWarning("managers", "In your JSON lists file there is a list with no items at [" + list.Key + "][" + category.Key + "]");
          }
          else
          {
            SList newList = new SList();
            newList.name = gtHelpers.Hash(list.Key + ":" + category.Key);
            newList.category = categoryHash;
            newList.numItems = itemArray.Count;
            newList.items = new string[itemArray.Count];

            for (int i = 0; i < itemArray.Count; ++i)
            {
              if (itemArray[i] == null)
              {
                gtLogger.LogWarning("managers", "In your JSON lists file there is a null element at [" + list.Key + "][" + category.Key + "][" + i + "]");
              }
              else
              {
                if(gtLocalizationManager.Exists())
                  newList.items[i] = gtLocalizationManager.Instance.GetLocalizedString(itemArray[i]);
                else
                  newList.items[i] = itemArray[i];
              }
            }
            lists.Add(newList);
          }
        }
      }
      // Updated last, since lookups loop up to numLists.
      numLists = lists.Count;

      if (lists.Count == 0)
      {
        gtLogger.LogWarning("managers", "Your JSON lists file contained no lists" );
      }
    }
  }
}
