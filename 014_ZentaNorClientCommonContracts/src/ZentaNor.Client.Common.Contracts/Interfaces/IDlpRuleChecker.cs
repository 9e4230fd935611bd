/*
 * Checks DLP rules for one envelope or for many, either online with an optional repository id or
 * offline against several rules at once.
 */
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models;

using System.Collections.Generic;

namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface IDlpRuleChecker
    {
        OperationResult<DlpRuleCheckResult> CheckRule(EnvelopeIdDescription envelopeId, DlpRules rule, string repositoryId = null);

        OperationResult<BulkDlpRuleCheckResult> CheckRule(IEnumerable<EnvelopeIdDescription> envelopeIds, DlpRules rule, string repositoryId = null);

        /// <summary>
        /// rules is a params array, so a call that names no rules passes an empty array.
        /// </summary>
        OperationResult<DlpRuleCheckResult> CheckRulesOffline(EnvelopeIdDescription envelopeId, params DlpRules[] rules);

        bool IsMipEnabled(string repositoryId);

    }
}
