/*
 * A single DLP rule with Guid id, name, description, stamps, an enabled flag and the source type
 * it applies to.
 */
using System;
using ZentaNor.Rest.Contracts.Enums.V2;

namespace ZentaNor.Rest.Contracts.Models.V2
{
	public class DlpRule
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public TimeStamp Creation { get; set; }

        public TimeStamp Modification { get; set; }

        public bool Enabled { get; set; }

        public SourceType SourceType { get; set; }

        public int SchemaVersion { get; set; }
    }
}
