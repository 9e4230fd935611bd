/*
 * Asks the server whether a DLP rule allows an action on one document version. It maps the action
 * to its rule id, builds a rule-check request naming the document, and sends it through the
 * wrapper so that failures come back as results.
 */
using System;
using System.Threading.Tasks;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.NdClick.Contracts.Interfaces.Api;
using ZentaNor.NdClickClient.BusinessLogic.Infrastructure.Interfaces;
using ZentaNor.Rest.Contracts.Controllers;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Helpers;
using ZentaNor.Rest.Contracts.Models.V2;

namespace ZentaNor.NdClickClient.Api
{
    public class Dlp : IDlp
    {
        private readonly IRestApiFacade restApiFacade;
        private readonly IRestApiWrapper restApiWrapper;

        public Dlp(IRestApiFacade restApiFacade, IRestApiWrapper restApiWrapper)
        {
            this.restApiFacade = restApiFacade;
            this.restApiWrapper = restApiWrapper;
        }

        /// <summary>
        /// Whether the repository's DLP rules permit the action on the document version; a repository that answers no
        /// rule check permits it.
        /// </summary>
        public async Task<bool> CheckDlpRule(string envId, int version, int docNum, string repositoryGuid, DlpRules action)
        {
            DlpRulesHelper.TryGetGuid(action, out Guid ruleId);
            var request = new DlpRuleCheckRequest
            {
                DlpRuleId = ruleId,
                ObjectType = ObjectType.Document,
                ObjectReference = envId.SetDocNumAndVersion(version, docNum),
                RequestId = Guid.NewGuid()
            };

            var response = await restApiWrapper.MakeRequestSafe(() => restApiFacade.V2.DataProtection.RuleCheck(repositoryGuid, request));
            // A REST error and an exception caught by the wrapper both count as permitted; only an
            // answer whose RulePermitted is false blocks the action.
            return !response.HasResult || response.Result.RulePermitted;
        }
    }
}
