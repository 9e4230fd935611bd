/*
 * Ties a DLP policy reference to the resolved policy, its resolution source and a comment.
 */
using ZentaNor.Rest.Contracts.Enums.V2;

namespace ZentaNor.Rest.Contracts.Models.V2
{
	public class DlpPolicyInfo
    {
        public DlpPolicyReference DlpPoliciesReference { get; set; }

        public DlpPolicy DlpPolicy { get; set; }

        public ResolutionSource ResolutionSource { get; set; }

        public string Comment { get; set; }

        public int SchemaVersion { get; set; }
    }
}
