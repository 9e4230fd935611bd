/*
 * Points into a repository by listing classification Guids.
 */
using System;
using System.Collections.Generic;

namespace ZentaNor.Rest.Contracts.Models.V2
{
	public class DataClassificationReference
    {
        public string RepositoryId { get; set; }

        public List<Guid> ClassificationIds { get; set; }

        public int SchemaVersion { get; set; }
    }
}
