// Stands in for the SimpleJSON plug-in (the node it gives for a key or index that is not there): it equals
// null, reads as "" / 0 / false, and AsObject/AsArray give a new empty container so loops over it run zero
// times. The tree itself is left unchanged, so threads may read one tree at the same time.
namespace SimpleJSON
{
	internal class JSONMissing : JSONNode
	{
		public override JSONNode this[int aIndex]
		{
			get { return new JSONMissing(); }
		}

		public override JSONNode this[string aKey]
		{
			get { return new JSONMissing(); }
		}

		public override JSONArray AsArray
		{
			get { return new JSONArray(); }
		}

		public override JSONClass AsObject
		{
			get { return new JSONClass(); }
		}

		internal override bool IsNullLike
		{
			get { return true; }
		}
	}
}
