/*
 * Message carrying the strings of the items to import, set once through the constructor. Outside
 * code can only read them because the setter is private.
 */
using System.Collections.Generic;

namespace ZentaNor.Client.Common.Contracts.Models.Messages.DocumentImport
{
    public class InitializeDocumentImportSession
    {
        public InitializeDocumentImportSession(IEnumerable<string> itemsForImporting)
        {
            ItemsForImporting = itemsForImporting;
        }

        public IEnumerable<string> ItemsForImporting { get; private set; }
    }
}
