/*
 * A data classification identified by a Guid, with name, description, creation and modification
 * stamps, a rank, linked policy Guids and a schema version.
 */
using System;
using System.Collections.Generic;

namespace ZentaNor.Rest.Contracts.Models.V2
{
	public class DataClassification
    {
        public Guid ClassificationId { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public TimeStamp Creation { get; set; }

        public TimeStamp Modification { get; set; }

        public int Rank { get; set; }

        public List<Guid> Policies { get; set; }

        public int SchemaVersion { get; set; }
    }
}
