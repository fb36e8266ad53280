// Stand-in for thelab.core's CSVFile: a spreadsheet table in CSV text whose header row names the
// columns; cells read typed (int, float, string) by row and column name, invariant culture.
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace thelab.core
{
	public class CSVFile
	{
		List<string[]> m_rows = new List<string[]>();
		Dictionary<string, int> m_columns = new Dictionary<string, int>();

		/// <summary>Header names.</summary>
		public string[] keys { get; private set; }
		/// <summary>Number of data rows.</summary>
		public int length { get { return m_rows.Count; } }

		public CSVFile(string p_text)
		{
			List<string[]> lines = Parse(p_text ?? "");
			keys = lines.Count > 0 ? lines[0] : new string[0];
			for (int i = 0; i < keys.Length; i++)
				if (!m_columns.ContainsKey(keys[i])) m_columns[keys[i]] = i;
			for (int i = 1; i < lines.Count; i++) m_rows.Add(lines[i]);
		}

		/// <summary>Cell of p_row under p_column; default(T) when missing, empty or unparsable.</summary>
		public T Get<T>(int p_row, string p_column)
		{
			return Get<T>(p_row, p_column, default(T));
		}

		/// <summary>Cell of p_row under p_column; p_default when missing, empty or unparsable.</summary>
		public T Get<T>(int p_row, string p_column, T p_default)
		{
			int col;
			if (p_row < 0 || p_row >= m_rows.Count || !m_columns.TryGetValue(p_column, out col)) return p_default;
			string[] row = m_rows[p_row];
			string cell = col < row.Length ? row[col] : "";
			if (cell.Length == 0) return p_default;
			if (typeof(T) == typeof(string)) return (T)(object)cell;
			NumberStyles style = NumberStyles.Float | NumberStyles.AllowThousands;
			if (typeof(T) == typeof(int))
			{
				int i;
				return int.TryParse(cell, style, CultureInfo.InvariantCulture, out i) ? (T)(object)i : p_default;
			}
			if (typeof(T) == typeof(float))
			{
				float f;
				return float.TryParse(cell, style, CultureInfo.InvariantCulture, out f) ? (T)(object)f : p_default;
			}
			return p_default;
		}

		/// <summary>Splits CSV text into rows of cells: quoted cells may hold commas, line breaks and doubled quotes.</summary>
		static List<string[]> Parse(string p_text)
		{
			var rows = new List<string[]>();
			var row = new List<string>();
			var cell = new StringBuilder();
			bool quoted = false, any = false;
			int start = p_text.Length > 0 && p_text[0] == '\uFEFF' ? 1 : 0;
			for (int i = start; i < p_text.Length; i++)
			{
				char c = p_text[i];
				if (quoted)
				{
					if (c != '"') cell.Append(c);
					else if (i + 1 < p_text.Length && p_text[i + 1] == '"') { cell.Append('"'); i++; }
					else quoted = false;
				}
				else if (c == '"') { quoted = true; any = true; }
				else if (c == ',') { row.Add(cell.ToString()); cell.Length = 0; any = true; }
				else if (c == '\r' || c == '\n')
				{
					if (c == '\r' && i + 1 < p_text.Length && p_text[i + 1] == '\n') i++;
					if (any || cell.Length > 0) { row.Add(cell.ToString()); rows.Add(row.ToArray()); }
					row.Clear(); cell.Length = 0; any = false;
				}
				else { cell.Append(c); any = true; }
			}
			if (any || cell.Length > 0) { row.Add(cell.ToString()); rows.Add(row.ToArray()); }
			return rows;
		}
	}
}
