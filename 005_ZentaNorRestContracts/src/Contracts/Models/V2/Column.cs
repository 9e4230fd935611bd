/*
 * A numbered layout column with the sections it contains.
 */
using System.Collections.Generic;

namespace ZentaNor.Rest.Contracts.Models.V2
{
	public class Column
    {
        public int Number { get; set; }
        public List<HomeSection> Sections { get; set; }
    }
}
