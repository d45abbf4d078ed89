// Stands in for the SimpleJSON plug-in (SimpleJSON.JSON): JSON.Parse reads text (through System.Text.Json) into
// JSONClass / JSONArray / JSONData nodes; blank text gives null, text that is not JSON throws.
using System.Text.Json;

namespace SimpleJSON
{
	public static class JSON
	{
		private static readonly JsonDocumentOptions options = new JsonDocumentOptions
		{
			AllowTrailingCommas = true,
			CommentHandling = JsonCommentHandling.Skip
		};

		public static JSONNode Parse(string aJSON)
		{
			if (string.IsNullOrWhiteSpace(aJSON))
			{
				return null;
			}
			using (JsonDocument doc = JsonDocument.Parse(aJSON, options))
			{
				return ToNode(doc.RootElement);
			}
		}

		private static JSONNode ToNode(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					{
						JSONClass node = new JSONClass();
						foreach (JsonProperty p in e.EnumerateObject())
						{
							node.Add(p.Name, ToNode(p.Value));
						}
						return node;
					}
				case JsonValueKind.Array:
					{
						JSONArray node = new JSONArray();
						foreach (JsonElement item in e.EnumerateArray())
						{
							node.Add(ToNode(item));
						}
						return node;
					}
				case JsonValueKind.String:
					return new JSONData(e.GetString());
				case JsonValueKind.Null:
				case JsonValueKind.Undefined:
					return JSONData.Null();
				default:
					// Numbers and true/false keep the text they were written with.
					return new JSONData(e.GetRawText());
			}
		}
	}
}
