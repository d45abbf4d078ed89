/*
 * Holds one lazily created ClothService and can build a two-level dictionary of ClothModel entries
 * from a FlashScene. The outer key is the slot name and the inner key is an index.
 */
using System.Collections.Generic;
using UnityEngine;
using pellaNo.Rendering;

public class ClothService : ServiceBase
{
	#region REQUESTER

	static KwServerRequest request;
	#endregion

	#region SHARED INSTANCE

	protected static ClothService sharedInstance;

	Dictionary<string, Dictionary<int, ClothModel>> clothDictionary;

	public static void Initialize(){
		// Repeated calls keep the existing instance; GetInstance returns null until this has run.
		if (sharedInstance == null) {
			sharedInstance = new ClothService();
		}
	}

	public static ClothService GetInstance()
	{
		return sharedInstance;
	}

	/// <summary>
	/// Only Editor.
	/// </summary>
	/// <param name="flash">Flash.</param>
	private void DebugGenerateClothMasterByFlashScene(FlashScene flash)
	{
		clothDictionary = new Dictionary<string, Dictionary<int, ClothModel>>();

		foreach (var item in flash.GetSceneData().slots) {
			clothDictionary.Add(item.name, new Dictionary<int, ClothModel>());
			int index = 1;
			// Index 0 is a "None" entry in every slot. Customizations follow from 1, so a slot
			// with two customizations yields keys 0, 1 and 2. A repeated slot name makes
			// Dictionary.Add throw.
			clothDictionary[item.name].Add(0, new ClothModel(item.name, "None", 0));
			foreach (var cloth in item.customizations)
			{
				// Arguments evaluate left to right: the key reads index, and then index++ passes
				// the same value as the id before incrementing, so key and id match.
				clothDictionary[item.name].Add(index, new ClothModel(item.name, cloth.name, index++));
			}
		}

	}

	#endregion
}
