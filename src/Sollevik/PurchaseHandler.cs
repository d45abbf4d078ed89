/*
 * Holds purchase state and delivers purchase results to one-shot static events. A product list
 * result is parsed, cached in productList and then passed to listeners. A create result is parsed
 * into CurrencyInfo and ends the current selection by nulling currentProductId. Failures parse an
 * Error and clear every event and currentProductId; a parse failure does the same when a failure
 * listener exists.
 */
using System;
using UnityEngine;
using JsonFx;

namespace Sollevik
{
/// <summary>
/// 購入ハンドラ
/// </summary>
public class PurchaseHandler : MonoBehaviour
{
	// 取得済みのプロダクトリスト
	public static ModelList<Product> productList;

	// 選択中のプロダクトID
	public static string currentProductId;
	
	// 通貨コード
	public static string currencyCode = "JPY";
	
	// プロダクトリスト取得完了イベント
	public static event Action<ModelList<Product>> didGetProductListEvent;
	
	// プロダクト購入まで完了イベント
	public static event Action<CurrencyInfo> didCreateEvent;
	
	// 失敗時のイベント
	public static event Action<Error> didFailEvent;
	
	/// <summary>
	/// プロダクトリスト取得時のコールバック
	/// </summary>
	/// <param name="json">Json.</param>
	public void DidGetProductList(string json)
	{
		if(didGetProductListEvent == null)
		{
			Debug.Log ("No delegate for DidGetProductList");
			return;
		}
		
		try {
			ModelList<Product> model = JsonReader.Deserialize<ModelList<Product>> (json);
			// The cache is updated before listeners run, so they can read productList; a failed
			// parse leaves the previous cache in place.
			productList = model;
			didGetProductListEvent (model);
		} catch (JsonDeserializationException e) {
			JsonDeserializationFail (e);
		}

		didGetProductListEvent = null;
		didFailEvent = null;
	}
	
	/// <summary>
	/// プロダクト購入時のコールバック
	/// </summary>
	/// <param name="json">Json.</param>
	public void DidCreate(string json)
	{
		if (didCreateEvent == null) {
			Debug.Log ("No delegate for DidCreate");
			return;
		}
		
		Debug.Log ("PurchaseHandler DidCreate :::::: " + json);
		
		try {
			CurrencyInfo model = JsonReader.Deserialize<CurrencyInfo> (json);
			didCreateEvent (model);
		} catch (JsonDeserializationException e) {
			JsonDeserializationFail (e);
		}
		
		didCreateEvent = null;
		// The selected product is reset whether or not the result parsed, as long as a create
		// listener existed.
		currentProductId = null;
		didFailEvent = null;
	}
	
	/// <summary>
	/// 失敗時のコールバック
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
		
		RemoveAllDelegates ();
	}
	
	/// <summary>
	/// エラーハンドリング
	/// </summary>
	/// <param name="e">E.</param>
	protected void JsonDeserializationFail(Exception e)
	{
		if (didFailEvent == null) {
			return;
		}
		
		didFailEvent(new Error(e));
		RemoveAllDelegates ();
	}
	
	/// <summary>
	/// デリゲート初期化
	/// </summary>
	protected void RemoveAllDelegates(){
		didGetProductListEvent = null;
		didCreateEvent = null;
		// currentProductId is reset along with the events, while productList and currencyCode are
		// kept.
		currentProductId = null;
		didFailEvent = null;
	}
}
}
