/*
 * Batches a list of commands under one request id.
 */
using System.Collections.Generic;

namespace ZentaNor.Rest.Contracts.Models.V2
{
	public class CommandRequest
    {
        public string Id { get; set; }
        public List<Command> Commands { get; set; }
    }
}
