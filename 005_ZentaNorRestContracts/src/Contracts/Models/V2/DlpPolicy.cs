/*
 * A DLP policy identified by a Guid, listing classifier Guids and its rules, with description,
 * stamps and an enabled flag.
 */
using System;
using System.Collections.Generic;

namespace ZentaNor.Rest.Contracts.Models.V2
{
	public class DlpPolicy
    {
        public Guid PolicyId { get; set; }

        public string Name { get; set; }

        public List<Guid> Classifiers { get; set; }

        public string Description { get; set; }

        public TimeStamp Creation { get; set; }

        public TimeStamp Modification { get; set; }

        public bool Enabled { get; set; }

        public List<DlpRule> Rules { get; set; }

        public int SchemaVersion { get; set; }
    }
}
