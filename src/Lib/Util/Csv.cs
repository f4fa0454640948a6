/*
 * Writes and reads simple CSV text. Line quotes a value only when it holds a comma, quote or line
 * break. Read parses such text back into rows of cells, keeping quoted commas and line breaks
 * inside a cell.
 */
using System.Collections.Generic;
using System.Text;

namespace GalveVan.Lib.Util
{
    /// <summary>CSV（逗号分隔，含逗号、引号或换行的值加引号，引号写两次）。</summary>
    public static class Csv
    {
        public static string Line(IEnumerable<string> values)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string value in values)
            {
                // A null value is written as an empty cell.
                string v = value ?? "";
                if (v.IndexOfAny(new char[] { ',', '"', '\r', '\n' }) >= 0)
                {
                    // Example: a"b becomes "a""b" once the inner quote is doubled and the whole
                    // value is wrapped.
                    v = "\"" + v.Replace("\"", "\"\"") + "\"";
                }
                sb.Append(v).Append(',');
            }
            // Drops the trailing comma. An empty sequence gives an empty string.
            if (sb.Length > 0) sb.Length--;
            return sb.ToString();
        }

        /// <summary>读出全部行；空行略过。</summary>
        public static List<string[]> Read(string text)
        {
            List<string[]> rows = new List<string[]>();
            List<string> row = new List<string>();
            StringBuilder cell = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted)
                {
                    // Inside quotes, a doubled quote stands for one quote character, and the index
                    // skips its partner.
                    if (c == '"' && i + 1 < text.Length && text[i + 1] == '"') { cell.Append('"'); i++; }
                    else if (c == '"') quoted = false;
                    else cell.Append(c);
                }
                else if (c == '"') quoted = true;
                else if (c == ',') { row.Add(cell.ToString()); cell.Length = 0; }
                else if (c == '\n' || c == '\r')
                {
                    // CRLF is consumed as a single line end.
                    if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
                    row.Add(cell.ToString());
                    cell.Length = 0;
                    // A row with one empty cell is a blank line and is dropped, but a line holding
                    // only commas is kept.
                    if (row.Count > 1 || row[0] != "") rows.Add(row.ToArray());
                    row = new List<string>();
                }
                else cell.Append(c);
            }
            // Text without a final line break still yields its last row, and empty text yields no
            // rows.
            row.Add(cell.ToString());
            if (row.Count > 1 || row[0] != "") rows.Add(row.ToArray());
            return rows;
        }
    }
}
