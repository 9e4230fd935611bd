/*
 * Groups resolved DLP policies for one repository, with a revision number.
 */
using System.Collections.Generic;

namespace ZentaNor.Rest.Contracts.Models.V2
{
	public class DlpPolicyInfoSet
    {
        public string RepositoryId { get; set; }

        public List<DlpPolicyInfo> Policies { get; set; }

        public int Revision { get; set; }

        public int SchemaVersion { get; set; }
    }
}
