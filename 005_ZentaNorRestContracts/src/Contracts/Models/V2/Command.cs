/*
 * Abstract base for commands; each carries an id and its type.
 */
using ZentaNor.Rest.Contracts.Enums.V2;

namespace ZentaNor.Rest.Contracts.Models.V2
{
	public abstract class Command
    {
        public string Id { get; set; }
        public CommandType CommandType { get; set; }
    }
}
