/*
 * Raw path tree of the kind that IImportSessionManager.CreateNewItems accepts.
 */
using System.Collections.Generic;

namespace ZentaNor.DocumentImport.Contracts.Models
{
    public class TreeItem
    {
        public string Path { get; set; }

        public List<TreeItem> ChildItems { get; set; }

        public bool IsFolder { get; set; }
    }
}
