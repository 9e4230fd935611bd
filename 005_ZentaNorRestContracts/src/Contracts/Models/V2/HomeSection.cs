/*
 * A home section listing its items; ItemsTotalCount is separate from Items, so it can exceed the
 * list's length.
 */
using System.Collections.Generic;

namespace ZentaNor.Rest.Contracts.Models.V2
{
	public class HomeSection
    {
        public string Id { get; set; }
        public int Column { get; set; }
        public string Name { get; set; }
        public bool Hidden { get; set; }
        public List<HomeItem> Items { get; set; }
        public int ItemsTotalCount { get; set; }
    }
}
