/*
 * Result of a DLP rule check: whether the rule permits it, a transaction id, when it was decided,
 * and a reason code. MIP permission and error are reported separately.
 */
using System;
using ZentaNor.Rest.Contracts.Enums.V2;

namespace ZentaNor.Rest.Contracts.Models.V2
{
	public class DlpRuleCheckResult
    {
        public bool RulePermitted { get; set; }

        public Guid TransactionId { get; set; }

        public TimeStamp DeterminedOn { get; set; }

        public Guid RequestId { get; set; }

        public bool MIPRulePermitted { get; set; }

        public string MIPErrorMessage { get; set; }

        public ReasonCode ReasonCode { get; set; }

        public int SchemaVersion { get; set; }
    }
}
