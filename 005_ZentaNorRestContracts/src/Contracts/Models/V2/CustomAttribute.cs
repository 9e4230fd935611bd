/*
 * A custom attribute by id; Value and Description are lists, so one attribute can hold several
 * entries.
 */
using System.Collections.Generic;

namespace ZentaNor.Rest.Contracts.Models.V2
{
	public class CustomAttribute
    {
        public int Id { get; set; }
        public IList<string> Value { get; set; }
        public IList<string> Description { get; set; }
    }
}
