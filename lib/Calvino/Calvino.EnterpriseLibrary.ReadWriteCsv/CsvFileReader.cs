using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Calvino.EnterpriseLibrary.ReadWriteCsv
{
    /// <summary>
    /// A row of a delimited file: its values.
    /// </summary>
    public class CsvRow : List<string>
    {
    }

    /// <summary>
    /// Reads a delimited file row by row. A value may be quoted ("a, b"); a quote inside quotes is doubled and a quoted
    /// value may span lines.
    /// </summary>
    public class CsvFileReader : StreamReader
    {
        public CsvFileReader(string path)
            : base(path)
        {
        }

        public bool ReadRow(CsvRow row)
        {
            return ReadRow(row, ',');
        }

        /// <summary>
        /// Fills the row with the next row's values; false at the end of the file.
        /// </summary>
        public bool ReadRow(CsvRow row, char separator)
        {
            row.Clear();
            string line = ReadLine();
            if (line == null)
                return false;

            var value = new StringBuilder();
            bool quoted = false;
            for (int i = 0; ; i++)
            {
                if (i == line.Length)
                {
                    if (!quoted)
                        break;
                    string next = ReadLine();
                    if (next == null)
                        break;
                    value.Append('\n');
                    line = next;
                    i = -1;
                    continue;
                }

                char c = line[i];
                if (quoted && c == '"' && i + 1 < line.Length && line[i + 1] == '"')
                {
                    value.Append('"');
                    i++;
                }
                else if (c == '"')
                    quoted = !quoted;
                else if (c == separator && !quoted)
                {
                    row.Add(value.ToString());
                    value.Clear();
                }
                else
                    value.Append(c);
            }
            row.Add(value.ToString());
            return true;
        }
    }
}
