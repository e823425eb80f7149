// Stand-in for the PlayFab SDK's JSON helper (PlayFab.Json, SimpleJson): parsing through
// System.Text.Json into PlayFab's shapes: objects as JsonObject, arrays as JsonArray, whole
// numbers as boxed ulong (negative ones as long), other numbers as double.
using System.Collections.Generic;
using System.Text.Json;

namespace PlayFab.Json
{
	public class JsonObject : Dictionary<string, object>
	{
	}

	public class JsonArray : List<object>
	{
	}

	public static class PlayFabSimpleJson
	{
		public static bool TryDeserializeObject(string json, out object obj)
		{
			obj = null;
			if (json == null)
				return false;
			try
			{
				using (JsonDocument document = JsonDocument.Parse(json))
				{
					obj = FromElement(document.RootElement);
				}
				return true;
			}
			catch (JsonException)
			{
				return false;
			}
		}

		// Sends a value through JSON text and back, as a value crossing to the server and back does.
		internal static object RoundTrip(object value)
		{
			object obj;
			TryDeserializeObject(JsonSerializer.Serialize(value), out obj);
			return obj;
		}

		private static object FromElement(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					JsonObject jsonObject = new JsonObject();
					foreach (JsonProperty property in element.EnumerateObject())
						jsonObject[property.Name] = FromElement(property.Value);
					return jsonObject;
				case JsonValueKind.Array:
					JsonArray jsonArray = new JsonArray();
					foreach (JsonElement item in element.EnumerateArray())
						jsonArray.Add(FromElement(item));
					return jsonArray;
				case JsonValueKind.String:
					return element.GetString();
				case JsonValueKind.Number:
					string text = element.GetRawText();
					if (text.IndexOfAny(new[] { '.', 'e', 'E' }) < 0)
					{
						if (text.StartsWith("-"))
							return long.Parse(text);
						return ulong.Parse(text);
					}
					return element.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}
	}
}
