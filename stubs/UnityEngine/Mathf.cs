// Stands in for the Unity engine (UnityEngine.Mathf, UnityEngine.Random): plain math helpers.
using System;

namespace UnityEngine
{
	public struct Mathf
	{
		public static float Abs(float f) { return Math.Abs(f); }
		public static float Min(float a, float b) { return a < b ? a : b; }
		public static int Min(int a, int b) { return a < b ? a : b; }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static int Max(int a, int b) { return a > b ? a : b; }
		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Cos(float f) { return (float)Math.Cos(f); }
		public static float Round(float f) { return (float)Math.Round(f); }
		public static float Floor(float f) { return (float)Math.Floor(f); }
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }

		// Halves go to the even neighbour, as the engine rounds.
		public static int RoundToInt(float f) { return (int)Math.Round(f); }

		public static int Clamp(int value, int min, int max)
		{
			if (value < min)
				return min;
			if (value > max)
				return max;
			return value;
		}

		public static float Clamp(float value, float min, float max)
		{
			if (value < min)
				return min;
			if (value > max)
				return max;
			return value;
		}

		public static float Clamp01(float value)
		{
			return Clamp(value, 0f, 1f);
		}

		// t is kept between 0 and 1.
		public static float Lerp(float a, float b, float t)
		{
			return a + (b - a) * Clamp01(t);
		}
	}

	public static class Random
	{
		private static System.Random generator = new System.Random();

		// From 0 to 1, both included.
		public static float value { get { return (float)(generator.Next(0, 16777217) / 16777216.0); } }

		// The same seed gives the same numbers after it.
		public static void InitState(int seed)
		{
			generator = new System.Random(seed);
		}

		// The upper bound is left out for whole numbers.
		public static int Range(int min, int max)
		{
			if (max <= min)
				return min;
			return generator.Next(min, max);
		}

		// Both bounds may come out for fractions.
		public static float Range(float min, float max)
		{
			return min + (float)generator.NextDouble() * (max - min);
		}
	}
}
