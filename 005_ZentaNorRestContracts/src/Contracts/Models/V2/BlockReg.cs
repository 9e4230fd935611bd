/*
 * Records a date, a RegBy value and a global id.
 */
using System;

namespace ZentaNor.Rest.Contracts.Models.V2
{
	public class BlockReg
    {
        public DateTime RegDate { get; set; }

        public string RegBy { get; set; }

        public string GlobalId { get; set; }
    }
}
