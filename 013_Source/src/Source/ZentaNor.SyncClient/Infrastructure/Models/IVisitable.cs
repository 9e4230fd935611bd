/*
 * Contract for tabular data with a title and headers that a CSV visitor renders to a string.
 */
using System.Collections.Generic;

namespace ZentaNor.SyncClient.Infrastructure.Models
{
    public interface IVisitable
    {
        string TableHeader { get; }
        List<string> Headers { get; }

        List<string>[] GetAllData();
        string Accept(CSVWritingVisitor visitor);
    }
}
