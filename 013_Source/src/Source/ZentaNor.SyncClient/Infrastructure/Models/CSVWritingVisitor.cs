/*
 * Builds CSV text in memory: the caption line, the header line, then each row. A value is quoted
 * only when it contains a comma, a quote, CR or LF.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ZentaNor.SyncClient.Infrastructure.Models
{
    /// <summary>
    /// Writes a table (<see cref="IVisitable"/>) as CSV: its caption, the column headers, then one line a row.
    /// </summary>
    public class CSVWritingVisitor
    {
        private const string Separator = ",";

        public string Visit(IVisitable visitable)
        {
            var csv = new StringBuilder();

            // The caption is written as it is, without escaping.
            csv.AppendLine(visitable.TableHeader);
            csv.AppendLine(ToCsvLine(visitable.Headers));

            foreach (var row in visitable.GetAllData())
            {
                csv.AppendLine(ToCsvLine(row));
            }

            return csv.ToString();
        }

        private static string ToCsvLine(IEnumerable<string> values)
        {
            return string.Join(Separator, values.Select(ToCsvValue));
        }

        private static string ToCsvValue(string value)
        {
            // A null cell becomes an empty field.
            value = value ?? string.Empty;

            // Example: a"b,c is written as "a""b,c" with inner quotes doubled; plain text such as
            // abc stays unquoted.
            return value.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0
                ? value
                : "\"" + value.Replace("\"", "\"\"") + "\"";
        }
    }
}
