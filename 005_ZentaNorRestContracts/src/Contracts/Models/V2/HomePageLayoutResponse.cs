/*
 * Home page layout as a list of columns.
 */
using System.Collections.Generic;

namespace ZentaNor.Rest.Contracts.Models.V2
{
	public class HomePageLayoutResponse
    {
        public List<Column> Columns { get; set; }
    }
}
