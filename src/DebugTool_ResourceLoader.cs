/*
 * Holds a public name-to-TextAsset dictionary and has no behavior of its own.
 */
using System.Collections.Generic;
using UnityEngine;

public class DebugTool_ResourceLoader : MonoBehaviour {
	public Dictionary<string, TextAsset> bl2dDictionary = new Dictionary<string, TextAsset>();
}
