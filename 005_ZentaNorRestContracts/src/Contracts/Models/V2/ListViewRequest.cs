using System.Collections.Generic;
using ZentaNor.Rest.Contracts.Enums.V2;

namespace ZentaNor.Rest.Contracts.Models.V2
{
	/// <summary>
	/// Requests one page of a list view with chosen attributes, flags, sorting, filters and search
	/// flags.
	/// </summary>
	public class ListViewRequest
    {
        public ICollection<string> AttributesToReturn { get; set; }
        public ListFlags ListFlags { get; set; }
        /// <summary>
        /// Count sets the page size; Skip gives an offset, or SkipToken continues from the token a
        /// ListViewResponse returned.
        /// </summary>
        public int Count { get; set; }
        public int? Skip { get; set; }
        public string SkipToken { get; set; }
        public ICollection<Sorting> SortBy { get; set; }
        public IEnumerable<string> Filter { get; set; }
        public FilterType FilterType { get; set; }
        public SearchFlags SearchFlags { get; set; }
    }
}
