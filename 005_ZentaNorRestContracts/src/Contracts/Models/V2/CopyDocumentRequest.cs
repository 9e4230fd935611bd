/*
 * Asks for one version of a document to be copied into a destination cabinet and environment. It
 * carries created and modified stamps, a new name, a recent-list flag, an index priority and
 * replacement custom attribute values.
 */
using System;
using System.Collections.Generic;

namespace ZentaNor.Rest.Contracts.Models.V2
{
	public class CopyDocumentRequest
    {
        public int DocumentVersion { get; set; }

        public string DestinationCabId { get; set; }

        public string DestinationEnvId { get; set; }

        public DateTime Created { get; set; }

        public string CreatedBy { get; set; }

        public DateTime Modified { get; set; }

        public string ModifiedBy { get; set; }

        public string NewName { get; set; }

        public bool AddToRecent { get; set; }
        public int IndexPriority { get; set; }

        public List<CustomAttribute> NewProfile { get; set; }
    }
}
