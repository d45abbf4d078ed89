/*
 * Reports whether a community screen opened, using two one-shot static events. DidOpen ignores its
 * JSON and sends a new empty Model. DidFail parses an Error, or wraps the parse exception if
 * parsing fails. Both clear both events after notifying.
 */
using System;
using UnityEngine;
using JsonFx;

namespace Sollevik
{
/// <summary>
/// コミュニティハンドラ
/// </summary>
public class CommunityHandler : MonoBehaviour
{
	// 画面表示成功のイベント
	public static event Action<Model> didOpenEvent;
	// 失敗時のイベント
	public static event Action<Error> didFailEvent;
	
	/// <summary>
	/// 画面表示成功時のコールバック
	/// </summary>
	/// <param name="json">Json.</param>
	public void DidOpen(string json)
	{
		// Without a subscriber nothing is cleared, so a pending failure delegate stays registered.
		if(didOpenEvent == null)
		{
			return;
		}
			
		didOpenEvent (new Model());

		didOpenEvent = null;
		didFailEvent = null;
	}

	/// <summary>
	/// 画面表示失敗時のコールバック
	/// </summary>
	/// <param name="json">Json.</param>
	public void DidFail(string json)
	{
		if (didFailEvent == null) {
			Debug.Log ("No delegate for DidFail");
			return;
		}
		
		try {
			Error model = JsonReader.Deserialize<Error> (json);
			didFailEvent (model);
		} catch (JsonDeserializationException e) {
			didFailEvent (new Error(e));
		}
		
		didOpenEvent = null;
		didFailEvent = null;
	}
}
}
