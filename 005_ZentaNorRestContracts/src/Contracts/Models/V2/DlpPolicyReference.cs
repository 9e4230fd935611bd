/*
 * Points into a repository by listing DLP policy Guids.
 */
using System;
using System.Collections.Generic;

namespace ZentaNor.Rest.Contracts.Models.V2
{
	public class DlpPolicyReference
    {
        public string RepositoryId { get; set; }

        public List<Guid> PolicyIds { get; set; }

        public int SchemaVersion { get; set; }
    }
}
