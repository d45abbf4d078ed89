using UnityEngine;

/// <summary>
/// ストレージだけ取得を担当するクラス
/// </summary>
public class StorageChecker {

	/// <summary>
	/// Always returns the fixed value 1000. No storage is queried.
	/// </summary>
	public static int GetStorageCapacity() {
		return 1000;
	}
}
