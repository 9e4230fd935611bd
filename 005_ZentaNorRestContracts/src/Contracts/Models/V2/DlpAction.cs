/*
 * A DLP action with id, name, description, creation and modification stamps, an enabled flag and a
 * schema version.
 */
namespace ZentaNor.Rest.Contracts.Models.V2
{
	public class DlpAction
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public TimeStamp Creation { get; set; }

        public TimeStamp Modification { get; set; }

        public bool Enabled { get; set; }

        public int SchemaVersion { get; set; }
    }
}
