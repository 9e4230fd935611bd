/*
 * A session summary plus its top-level item tree in RootItems.
 */
using System.Collections.Generic;

namespace ZentaNor.DocumentImport.Contracts.Models
{
    public class ImportSession : ImportSessionShort
    {
        public List<ImportSessionItem> RootItems { get; set; }
    }
}
