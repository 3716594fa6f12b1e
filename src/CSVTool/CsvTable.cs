/*
 * Load has Parse split the text into lines of cells; each line after the header becomes a row of
 * T, whose cells map header names to values. Each row is added to Rows and indexed by its first
 * cell. Rows and Get load the table the first time they are used.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace CSVTool
{
    // A data table read from Resources/<path>.csv: the first line names the columns, each further line is a row,
    // keyed by its first cell. A "quoted" cell may hold commas, line breaks and doubled quotes.
    // Loaded on Load() (DataRegistry.PreloadAll) or on first use.
    public class CsvTable<T> where T : CsvRow, new()
    {
        private readonly string path;
        private readonly List<T> rows = new List<T>();
        private readonly Dictionary<string, T> byKey = new Dictionary<string, T>();
        private bool loaded;

        public CsvTable(string path)
        {
            this.path = path;
        }

        public List<T> Rows
        {
            get
            {
                if (!loaded) Load();
                return rows;
            }
        }

        public T Get(string key)
        {
            if (!loaded) Load();
            // A null key or an unknown key gives null.
            return key != null && byKey.TryGetValue(key, out T row) ? row : null;
        }

        public void Load()
        {
            // Set before reading, so a missing file is reported once and later calls see an empty
            // table; calling Load again clears the table and reads it again.
            loaded = true;
            rows.Clear();
            byKey.Clear();
            TextAsset asset = Resources.Load<TextAsset>(path);
            if (asset == null)
            {
                Debug.LogError("CSVTool: no table " + path);
                return;
            }
            List<List<string>> lines = Parse(asset.text);
            for (int i = 1; i < lines.Count; i++)
            {
                T row = new T();
                // Cells past the header's width are dropped, and columns a short line lacks stay
                // out of the row, so Cell gives null for them.
                for (int c = 0; c < lines[0].Count && c < lines[i].Count; c++) row.cells[lines[0][c]] = lines[i][c];
                rows.Add(row);
                // A repeated first cell keeps both rows in Rows, but the key points to the later
                // one.
                byKey[lines[i][0]] = row;
            }
        }

        private static List<List<string>> Parse(string text)
        {
            List<List<string>> lines = new List<List<string>>();
            List<string> line = new List<string>();
            StringBuilder cell = new StringBuilder();
            bool quoted = false;
            // The pass past the end acts as a final line break, so a last line without one is
            // still kept.
            for (int i = 0; i <= text.Length; i++)
            {
                char ch = i < text.Length ? text[i] : '\n';
                if (quoted)
                {
                    // Inside quotes, a doubled quote becomes one quote, and commas, line breaks
                    // and carriage returns stay part of the cell.
                    if (ch != '"') cell.Append(ch);
                    else if (i + 1 < text.Length && text[i + 1] == '"') cell.Append(text[++i]);
                    else quoted = false;
                }
                else if (ch == '"') quoted = true;
                else if (ch == ',') { line.Add(cell.ToString()); cell.Clear(); }
                else if (ch == '\n')
                {
                    line.Add(cell.ToString());
                    cell.Clear();
                    // A blank line parses as one empty cell and is skipped.
                    if (line.Count > 1 || line[0].Length > 0) lines.Add(line);
                    line = new List<string>();
                }
                else if (ch != '\r') cell.Append(ch);
            }
            return lines;
        }
    }
}
