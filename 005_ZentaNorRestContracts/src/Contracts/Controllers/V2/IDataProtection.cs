using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V2;

namespace ZentaNor.Rest.Contracts.Controllers.V2
{
    /// <summary>
    /// A 200 from RuleCheck only confirms that the tags and extensions are valid. Check ruleName in
    /// the result before treating the rule as applicable to the given criteria.
    /// </summary>
    public interface IDataProtection
    {
        /// <summary>
        /// Checks whether the specified rule can be applied to the given attributes and files.
        /// If this method returns 200, this means that the tags and extensions are valid,
        /// but the ruleName value should be checked against the message body for success.
        /// One possible error response contains a message body of "The specified rule cannot be applied to the given criteria.
        /// Rules must contain only extensions with tags [Profile Tag1 (IC), Profile Tag2] and a location of [All documents] with an inclusion of [Include only those with the following extension(s)]."
        /// This indicates a mismatch between the specified extensions and tags and the rules criteria
        /// </summary>
        /// <param name="repositoryId">the ID of the repository</param>
        /// <param name="request">is the body of the request. see <see cref="DlpRuleCheckRequest"/> for more details.</param>
        OperationResult<DlpRuleCheckResult> RuleCheck(string repositoryId, DlpRuleCheckRequest request, System.Threading.CancellationToken token = default);
    }
}
