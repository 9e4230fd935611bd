using System.Collections.Generic;

namespace ZentaNor.Rest.Contracts.Models.V2
{
	/// <summary>
	/// One page of document results, with an optional total and a SkipToken for the next page.
	/// </summary>
	public class ListViewResponse
    {
        public IEnumerable<DocumentModel> Results { get; set; }
        public long? TotalFound { get; set; }
        public string SkipToken { get; set; }
    }
}
