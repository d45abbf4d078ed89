namespace pellaNo
{
	namespace Rendering
	{
		// Toggles for ExporterBatchMeshFlags
		public static class Batch2DFlags
		{
			/// <summary>
			/// kNone is 0 and flags are combined with bitwise or.
			/// </summary>
			public const int kNone					= (0 << 0);
			public const int kUnscaledSprites		= (1 << 0);
		};

		// Toggles on the bits states of the exporter file for msBl2d files
		public static class FlashExporterBitStates
		{
			/// <summary>
			/// Bit 0 is unused here; the flags start at 1 &lt;&lt; 1, which is 2.
			/// </summary>
			public const int kNone						= (0 << 0);
			public const int kCustomizationSprites		= (1 << 1);
			public const int KHasUnscaledSprites		= (1 << 2);
			public const int KSoftScale					= (1 << 3);
		};

	}
}
