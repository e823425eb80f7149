// Stand-in for I2 Localization (I2.Loc): a small replacement that reads the English column of
// Resources/I2Languages.csv ("term,English" lines) next to the program. A term that is not in the
// file gives "".
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace I2.Loc
{
	public static class ScriptLocalization
	{
		private static Dictionary<string, string> s_terms;

		public static string Get(string term)
		{
			if (s_terms == null)
			{
				s_terms = Load(Path.Combine(AppContext.BaseDirectory, "Resources", "I2Languages.csv"));
			}
			string text;
			if (term != null && s_terms.TryGetValue(term, out text))
			{
				return text;
			}
			return string.Empty;
		}

		public static string GetFormat(string term, params object[] args)
		{
			return string.Format(Get(term), args);
		}

		private static Dictionary<string, string> Load(string path)
		{
			Dictionary<string, string> terms = new Dictionary<string, string>();
			if (!File.Exists(path))
			{
				return terms;
			}
			string[] lines = File.ReadAllLines(path);
			// The first line is the header: term,English.
			for (int i = 1; i < lines.Length; i++)
			{
				List<string> fields = SplitLine(lines[i]);
				if (fields.Count >= 2 && fields[0] != string.Empty)
				{
					terms[fields[0]] = fields[1];
				}
			}
			return terms;
		}

		// Comma-separated fields; a field in double quotes may hold commas, and "" inside it is one quote.
		private static List<string> SplitLine(string line)
		{
			List<string> fields = new List<string>();
			StringBuilder field = new StringBuilder();
			bool quoted = false;
			for (int i = 0; i < line.Length; i++)
			{
				char c = line[i];
				if (quoted)
				{
					if (c == '"' && i + 1 < line.Length && line[i + 1] == '"')
					{
						field.Append('"');
						i++;
					}
					else if (c == '"')
					{
						quoted = false;
					}
					else
					{
						field.Append(c);
					}
				}
				else if (c == '"')
				{
					quoted = true;
				}
				else if (c == ',')
				{
					fields.Add(field.ToString());
					field.Clear();
				}
				else
				{
					field.Append(c);
				}
			}
			fields.Add(field.ToString());
			return fields;
		}
	}
}
