/*
 * Copy command listing source items, a destination, and flags for copying all versions, adding to
 * recent and preserving ACL status.
 */
using System.Collections.Generic;

namespace ZentaNor.Rest.Contracts.Models.V2
{
	public class CopyCommand : Command
    {
        public List<SourceItem> SourceItems { get; set; }
        public string Destination { get; set; }
        public bool CopyAllVersions { get; set; }
        public bool AddToRecent { get; set; }
        public bool PreserveAclStatus { get; set; }
    }
}
