/*
 * Extra per-result data: highlights, errors and an optional relevance score.
 */
using System.Collections.Generic;

namespace ZentaNor.Rest.Contracts.Models.V2
{
	public class MiscellaneousInformation
    {
        public IList<string> Highlights { get; set; }
        public IList<ErrorModel> Errors { get; set; }
        public float? Relevance { get; set; }
    }
}
