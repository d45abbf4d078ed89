using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// To leave luck in your hands.
/// </summary>
/// <example>using System;
///using System.Linq; 
/// public class Test
/// {
///     public static void Main()
///     {
///         LotteryMachine.AddContent(20, "Contents1");      // 1:20の確率で[Contents1]が取得できる
///         LotteryMachine.AddContent(30, "Contents2");      // 1:30の確率で[Contents2]が取得できる
///         LotteryMachine.AddContent(50, "Contents3");      // 1:50の確率で[Contents3]が取得できる 
///         string reward = LotteryMachine.LotContents&lt;string&gt;();
///         Console.WriteLine(string.Format("あなたはギャンブルで[{0}]が当たりました！", reward));
///     }
/// }
/// </example>
public class LotteryMachine
{
	/// <summary>
	/// Contents are the keys, so adding the same content twice throws from Dictionary.Add.
	/// </summary>
	public static Dictionary<object, int> pool = new Dictionary<object, int>();

	/// <summary>
	/// Add new bet pool.
	/// </summary>
	/// <param name="weight"> Weight. </param>
	/// <param name="content"> Content. </param>
	public static void AddContent (int weight, object content)
	{
		pool.Add (content, weight);
	}

	/// <summary>
	/// Reset Lottery Pool.
	/// </summary>
	public static void ClearContent ()
	{
		pool.Clear ();
	}

	/// <summary>
	/// Return a lottery with a weighting process.
	/// </summary>
	/// <returns> Type of T. </returns>
	public static T LotContents<T> ()
	{
		// Weights must be non-negative and sum within int range. With weights 20, 30 and 50 the
		// total is 100.
		var totalWeight = pool.Values.Sum ();
		// The int overload of Random.Range excludes its upper bound, so value lies in
		// 0..totalWeight-1 (0..99 in the example).
		var value = UnityEngine.Random.Range (0, totalWeight);
		object result = null;
		// Keys are shuffled by sorting on fresh Guids, so the cumulative ranges fall in a random
		// order on each draw.
		var shuffledKeys = pool.Keys.OrderBy (i => Guid.NewGuid ()).ToArray ();
		var sum = 0;
		
		// Running sums are compared against value. The first key whose cumulative weight exceeds
		// value wins. On an empty pool, result stays null.
		foreach (var i in shuffledKeys) {
			result = i;
			sum += pool [i];
			if (sum > value) {
				break;
			}
		}

		// Every draw empties the pool, so entries must be added again before the next call.
		ClearContent ();
		return (T)result;
	}

	/// <summary>
	/// Return an array at random.
	/// </summary>
	/// <returns> An array of a specified type. </returns>
	public static List<T> LotContentsArray<T> ()
	{
		var drawnContents = new List<T> ();

		// Draws without replacement until the pool is empty. The returned list holds every content
		// once, in weighted random order.
		while (pool.Count > 0) {
			var totalWeight = pool.Values.Sum ();
			var value = UnityEngine.Random.Range (0, totalWeight);
			object result = null;
			var keyArray = pool.Keys.OrderBy (i => Guid.NewGuid ()).ToArray ();
			var sum = 0;

			foreach (var i in keyArray) {
				result = i;
				sum += pool [i];
				// A pool left with zero weights only takes its first key.
				if (sum > value || sum == totalWeight) {
					drawnContents.Add ((T)result);
					// Removing the winner shrinks totalWeight for the next round.
					pool.Remove (i);
					break;
				}
			}
		}
		
		ClearContent ();
		return drawnContents;
	}
}
