/*
 * Describes a container's description, top-level flag, type, logo and search criteria, with sort
 * orders grouped by sort type.
 */
using System.Collections.Generic;
using ZentaNor.Rest.Contracts.Enums.V2;

namespace ZentaNor.Rest.Contracts.Models.V2
{
	public class ContainerModel
    {
        public string Description { get; set; }
        public bool TopLevel { get; set; }
        public ContainerType Type { get; set; }
        /// <summary>
        /// Each SortType key maps to its own ordered sequence of Sorting entries.
        /// </summary>
        public IDictionary<SortType, IEnumerable<Sorting>> Sorting { get; set; }
        public string Logo { get; set; }
        public SearchCriteria Criteria { get; set; }
        public bool FolderTreeProcessed { get; set; }
    }
}
