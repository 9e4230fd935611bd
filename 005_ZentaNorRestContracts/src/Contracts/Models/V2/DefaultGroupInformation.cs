/*
 * Describes a group's default rights, with id, name, external and hidden flags, list visibility
 * and an optional CollabSpace value.
 */
namespace ZentaNor.Rest.Contracts.Models.V2
{
	public class DefaultGroupInformation
    {
        public string Rights { get; set; }
        public string Id { get; set; }
        public string Name { get; set; }
        public bool External { get; set; }
        public string CollabSpace { get; set; }
        public bool Hidden { get; set; }
        public bool ShowInLists { get; set; }
        public int SchemaVersion { get; set; }
    }
}
