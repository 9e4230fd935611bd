/*
 * Answers a command request under its id with one result per command, each giving that command's
 * id, type and any errors.
 */
using System.Collections.Generic;
using ZentaNor.Rest.Contracts.Enums.V2;

namespace ZentaNor.Rest.Contracts.Models.V2
{
	public class CommandResponse
    {
        public string Id { get; set; }
        public List<CommandResult> Results { get; set; }
    }

    public class CommandResult
    {
        public string Id { get; set; }
        public CommandType CommandType { get; set; }
        public List<ErrorModel> Errors { get; set; }
    }
}
