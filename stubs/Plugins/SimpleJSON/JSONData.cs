// Stands in for the SimpleJSON plug-in (SimpleJSON.JSONData): a scalar (string, number, bool) kept as its text,
// or a JSON null.
namespace SimpleJSON
{
	internal class JSONData : JSONNode
	{
		private readonly string data;
		private readonly bool isNull;

		internal JSONData(string aData)
		{
			data = aData;
		}

		internal static JSONData Null()
		{
			return new JSONData(null, true);
		}

		private JSONData(string aData, bool isNull)
		{
			data = aData;
			this.isNull = isNull;
		}

		public override string Value
		{
			get { return isNull ? "" : data; }
		}

		internal override bool IsNullLike
		{
			get { return isNull; }
		}

		public override string ToString()
		{
			return isNull ? "null" : Quote(data);
		}
	}
}
