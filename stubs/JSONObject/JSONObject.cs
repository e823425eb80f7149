// Stand-in for the JSONObject library (a JSON parser, global namespace): a small working
// replacement that hands the parsing to System.Text.Json. An object keeps its names in `keys` and
// its values in `list` (same order); an array keeps its items in `list`. As in the library,
// string values keep their JSON escapes, and text that is not JSON gives an empty value.
using System.Collections.Generic;
using System.Text.Json;

public class JSONObject
{
	public List<string> keys = new List<string>();
	public List<JSONObject> list = new List<JSONObject>();

	private JsonValueKind m_kind = JsonValueKind.Undefined;
	private string m_text = string.Empty;

	public JSONObject(string str) : this(str, -2, false, false)
	{
	}

	public JSONObject(string str, int maxDepth, bool storeExcessLevels, bool strict)
	{
		try
		{
			using (JsonDocument document = JsonDocument.Parse(str))
			{
				Read(document.RootElement);
			}
		}
		catch (JsonException)
		{
		}
	}

	private JSONObject(JsonElement element)
	{
		Read(element);
	}

	private void Read(JsonElement element)
	{
		m_kind = element.ValueKind;
		m_text = element.GetRawText();
		if (m_kind == JsonValueKind.String)
			m_text = m_text.Substring(1, m_text.Length - 2);
		if (m_kind == JsonValueKind.Object)
		{
			foreach (JsonProperty property in element.EnumerateObject())
			{
				keys.Add(property.Name);
				list.Add(new JSONObject(property.Value));
			}
		}
		else if (m_kind == JsonValueKind.Array)
		{
			foreach (JsonElement item in element.EnumerateArray())
				list.Add(new JSONObject(item));
		}
	}

	public bool HasField(string name)
	{
		return keys.Contains(name);
	}

	public JSONObject this[string name]
	{
		get
		{
			int index = keys.IndexOf(name);
			return index < 0 ? null : list[index];
		}
	}

	public int AsInt
	{
		get
		{
			if (m_kind == JsonValueKind.True)
				return 1;
			double value;
			double.TryParse(m_text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value);
			return (int)value;
		}
	}

	public string AsString
	{
		get { return m_text; }
	}
}
