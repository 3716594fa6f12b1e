using System.Collections.Generic;

namespace CSVTool
{
    // One row of a data table: its cells by column name, as text (callers parse them).
    public class CsvRow
    {
        internal Dictionary<string, string> cells = new Dictionary<string, string>();

        protected string Cell(string column) => cells.TryGetValue(column, out string value) ? value : null;
    }
}
