/*
 * Turns comma-separated text into one dictionary per data row, keyed by the header row. ReadRows
 * splits the text into rows of fields with a quote-aware state machine, and Read pairs each later
 * row with the headers.
 */
using System.Collections.Generic;
using System.Text;

namespace SYLELIX
{
    public static class CSV
    {
        /// <summary>
        /// The rows after the header row, each as a dictionary from header to field. Fields may be
        /// quoted to hold commas, line breaks and doubled quotes; blank lines are skipped.
        /// </summary>
        public static List<Dictionary<string, string>> Read(string text)
        {
            var rows = ReadRows(text);
            var result = new List<Dictionary<string, string>>();
            // Row 0 holds the headers, so empty text or a header row alone gives an empty list;
            // short rows get empty strings, extra fields are dropped, and a repeated header keeps
            // the later column.
            for (int r = 1; r < rows.Count; r++)
            {
                var dict = new Dictionary<string, string>();
                for (int c = 0; c < rows[0].Count; c++)
                {
                    dict[rows[0][c]] = c < rows[r].Count ? rows[r][c] : string.Empty;
                }
                result.Add(dict);
            }
            return result;
        }

        static List<List<string>> ReadRows(string text)
        {
            var rows = new List<List<string>>();
            var row = new List<string>();
            var field = new StringBuilder();
            bool quoted = false;
            // One step past the end reads a made-up newline, which flushes the last field and row
            // when the text has no final line break.
            for (int i = 0; i <= text.Length; i++)
            {
                char c = i < text.Length ? text[i] : '\n';
                if (quoted)
                {
                    // Inside quotes a doubled quote adds one quote and skips the second, so "a""b"
                    // reads as a"b; a lone quote ends quoting, and commas, newlines and carriage
                    // returns are kept as text.
                    if (c == '"' && i + 1 < text.Length && text[i + 1] == '"')
                    {
                        field.Append(c);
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
                else if (c == ',' || c == '\n')
                {
                    row.Add(field.ToString());
                    field.Clear();
                    if (c == '\n')
                    {
                        // A line that yielded one empty field is blank and is dropped.
                        if (row.Count > 1 || row[0].Length > 0)
                        {
                            rows.Add(row);
                        }
                        row = new List<string>();
                    }
                }
                else if (c != '\r')
                {
                    field.Append(c);
                }
            }
            return rows;
        }
    }
}
