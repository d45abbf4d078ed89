/*
 * List of photo booth items with a linear lookup by DataID that returns the first match, or null.
 */
using UnityEngine;

using System.Collections.Generic;

public class PhotoBoothDataList : List<PhotoBoothData>
{
	public void AddData(PhotoBoothData data)
	{
		Add (data);
	}

	public PhotoBoothData GetData(int dataID)
	{
		foreach (PhotoBoothData d in this) {
			if (d.DataID == dataID) {
				return d;
			}
		}
		return null;
	}
}
