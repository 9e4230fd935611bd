/*
 * Records who checked an item out, their guid, when, and the comment given.
 */
using System;

namespace ZentaNor.Rest.Contracts.Models.V2
{
	public class CheckOutInformation
    {
        public string Name { get; set; }
        public string Guid { get; set; }
        public DateTime When { get; set; }
        public string Comment { get; set; }
    }
}
