using UnityEngine;

public class AmountTypeNum {
	/// <summary>
	/// Begin and End bound a range from 1 to 4. PROJECT is 5, which lies outside it.
	/// </summary>
	public const int Begin = 1;
	public const int Cash = 1;
	public const int XP = 2;
	public const int STARS = 3;
	public const int PROJECT = 5;
	public const int ENERGY = 4;
	public const int End = 4;
}
