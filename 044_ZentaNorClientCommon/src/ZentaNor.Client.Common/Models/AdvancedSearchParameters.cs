/*
 * Plain settable bag of advanced search criteria, all held as unparsed strings (dates included),
 * plus profile attribute values keyed by an integer.
 */
using System.Collections.Generic;
using ZentaNor.Client.Dal.Models;

namespace ZentaNor.Client.Common.Models
{
    public class AdvancedSearchParameters
    {
        public string DocumentName { get; set; }

        public string DocumentId { get; set; }

        public string ModifiedBy { get; set; }

        public string ModifiedDate { get; set; }

        public string CreatedBy { get; set; }

        public string CreatedDate { get; set; }

        public string FullTextSearchString { get; set; }

        public Dictionary<int, string> ProfileAttributes { get; set; }
    }
}
