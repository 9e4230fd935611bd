/*
 * Decides whether documents pass a data-loss-prevention rule and its MIP sensitivity check. When
 * the machine is online and offline mode is off, the single-document CheckRule resolves the
 * document's repository and skips the check if sensitivity is disabled there. Otherwise it asks
 * the data protection service. In every other case it falls back to CheckRulesOffline, which tests
 * rule bit flags on locally cached document and MIP policy data. The bulk CheckRule runs the
 * single check for each document in parallel and sorts the results into passed and failed lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Rest.Contracts.Controllers.V2;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Helpers;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V2;
using DlpRuleCheckResult = ZentaNor.Client.Common.Contracts.Models.DlpRuleCheckResult;

namespace ZentaNor.Client.BusinessLogic
{
    public class DlpRuleChecker : IDlpRuleChecker
    {
        private readonly IInternetConnectionAdapter internetConnectionAdapter;
        private readonly IDataProtection dataProtection;
        private readonly IEchoingDataAdapter echoingDataAdapter;
        private readonly IMipPoliciesDataAdapter mipPoliciesDataAdapter;
        private readonly IZentaNorAdapter zentaNorAdapter;
        private readonly IVisualSettings visualSettings;
        private readonly IExceptionLogger exceptionLogger;
        private readonly IOfflineModeManager offlineModeManager;

        public DlpRuleChecker(IInternetConnectionAdapter internetConnectionAdapter, IDataProtection dataProtection,
            IEchoingDataAdapter echoingDataAdapter, IMipPoliciesDataAdapter mipPoliciesDataAdapter,
            IZentaNorAdapter zentaNorAdapter, IVisualSettings visualSettings, IExceptionLogger exceptionLogger, 
            IOfflineModeManager offlineModeManager)
        {
            this.internetConnectionAdapter = internetConnectionAdapter;
            this.dataProtection = dataProtection;
            this.echoingDataAdapter = echoingDataAdapter;
            this.mipPoliciesDataAdapter = mipPoliciesDataAdapter;
            this.zentaNorAdapter = zentaNorAdapter;
            this.visualSettings = visualSettings;
            this.exceptionLogger = exceptionLogger;
            this.offlineModeManager = offlineModeManager;
        }

        public OperationResult<DlpRuleCheckResult> CheckRule(EnvelopeIdDescription envelopeId, DlpRules rule, string repositoryId = null)
        {
            // With a version number, the request id carries the document number and version
            // through SetDocNumAndVersion; the DocumentId in the result still uses the plain
            // StringRepresentation.
            var id = envelopeId.VersionNumber.HasValue
                ? envelopeId.StringRepresentation.SetDocNumAndVersion(envelopeId.VersionNumber.Value, envelopeId.DocumentNumber)
                : envelopeId.StringRepresentation;

            if (internetConnectionAdapter.IsInternetConnected() && !offlineModeManager.IsOfflineMode())
            {
                if (string.IsNullOrWhiteSpace(repositoryId))
                {
                    // The locally cached document's repository is used first. The server lookup
                    // runs only when there is no cached document or repository id, and it yields
                    // an empty string on error.
                    repositoryId = echoingDataAdapter.GetNdDocument(id)?.RepositoryId ?? GetDocumentRopository(id);
                }

                // A repository that cannot be resolved, or that has sensitivity disabled, lets the
                // document pass both checks without any service call.
                if (string.IsNullOrWhiteSpace(repositoryId) || !IsDlpEnabled(repositoryId))
                {
                    return new DlpRuleCheckResult
                        {
                            PassedDlpRuleCheck = true,
                            PassedMipCheck = true,
                            DocumentId = envelopeId.StringRepresentation,
                            VersionNumber = envelopeId.VersionNumber,
                        }
                        .ToOperationResult();
                }

                DlpRulesHelper.TryGetGuid(rule, out Guid ruleId);

                // Each call gets a fresh RequestId, and ObjectReference is the versioned id built
                // above.
                var dlpRegionRequest = new DlpRuleCheckRequest
                {
                    DlpRuleId = ruleId,
                    ObjectType = ObjectType.Sync,
                    ObjectReference = id,
                    RequestId = Guid.NewGuid()
                };

                var ruleCheckResult = dataProtection.RuleCheck(repositoryId, dlpRegionRequest);
                // The service's MIPErrorMessage is returned as MipPolicyName in the result.
                return ruleCheckResult.ContinueWith(result =>
                    new DlpRuleCheckResult
                    {
                        DocumentId = envelopeId.StringRepresentation,
                        VersionNumber = envelopeId.VersionNumber,
                        PassedDlpRuleCheck = result.RulePermitted,
                        MipPolicyName = result.MIPErrorMessage,
                        PassedMipCheck = result.MIPRulePermitted,
                    });
            }

            return CheckRulesOffline(envelopeId, rule);
        }

        public OperationResult<BulkDlpRuleCheckResult> CheckRule(IEnumerable<EnvelopeIdDescription> envelopeIds, DlpRules rule, string repositoryId = null)
        {
            var result = new BulkDlpRuleCheckResult();

            // A given repository with sensitivity disabled passes every document without
            // contacting the service. A null repositoryId instead lets each document resolve its
            // own repository.
            if (repositoryId != null && !IsDlpEnabled(repositoryId))
            {
                result.PassedDocuments.AddRange(envelopeIds.Select(id => new DlpRuleCheckResult
                {
                    DocumentId = id.StringRepresentation,
                    VersionNumber = id.VersionNumber,
                    PassedDlpRuleCheck = true,
                    PassedMipCheck = true
                }));
            }
            else
            {
                // PLINQ runs the single checks concurrently, so their dependencies are called from
                // several threads, and the list order is not guaranteed to match the input. A
                // failed operation result becomes a record that fails both checks.
                var ruleResults = envelopeIds
                    .AsParallel()
                    .Select(id => CheckRule(id, rule, repositoryId).ToResult(null) ?? new DlpRuleCheckResult
                    {
                        DocumentId = id.StringRepresentation,
                        VersionNumber = id.VersionNumber,
                        PassedDlpRuleCheck = false,
                        PassedMipCheck = false
                    })
                    .ToList();

                // HasPassed decides the split, and each result is added to one of the two lists.
                var passedResults = ruleResults.Where(checkResult => checkResult.HasPassed);
                result.PassedDocuments.AddRange(passedResults);

                var notPassedResults = ruleResults.Where(checkResult => !checkResult.HasPassed);
                result.FailedDocuments.AddRange(notPassedResults);
            }

            return result.ToOperationResult();
        }

        public OperationResult<DlpRuleCheckResult> CheckRulesOffline(EnvelopeIdDescription envelopeId, params DlpRules[] rules)
        {
            // Offline lookups use the plain StringRepresentation, not the versioned id.
            var ndDocument = echoingDataAdapter.GetNdDocument(envelopeId.StringRepresentation);
            var mipInfo = GetGetMipPolicyInfo(envelopeId);

            return new DlpRuleCheckResult
            {
                PassedDlpRuleCheck = ndDocument != null && rules.All(i => (ndDocument.DLPRules & (int) i) == 0),
                PassedMipCheck = mipInfo != null && rules.All(i => (mipInfo.MipRules & (int) i) == 0),
                MipPolicyName = mipInfo?.MipPolicyName,
                DocumentId = envelopeId.StringRepresentation,
                VersionNumber = envelopeId.VersionNumber,
            }.ToOperationResult();
        }
        
        public bool IsMipEnabled(string repositoryId)
        {
            try
            {
                // MIP counts as enabled only when the visual setting is on and the repository has
                // sensitivity enabled; any exception gives false.
                return visualSettings.MIPEnabled &&
                       IsDlpEnabled(repositoryId);
            }
            catch (Exception e)
            {
                exceptionLogger.Log(e);
                return false;
            }
        }

        private bool IsDlpEnabled(string repositoryId)
        {
            try
            {
                var repositories = zentaNorAdapter.GetMembership()?.Result?.Repositories;
                var matchingRepository = repositories?.FirstOrDefault(repository => repositoryId.Equals(repository.Guid));
                var options = matchingRepository?.Options;

                // Missing membership, no matching repository or no options all leave options null,
                // which counts as enabled. False comes only from a matched repository whose
                // options lack IsSensitivityEnabled. Exceptions return true, so an error leads to
                // the check being run rather than skipped.
                var isSensitivityEnabled = (!options.HasValue || options
                    .Value.HasFlag(RepositoryOptions.IsSensitivityEnabled));

                return isSensitivityEnabled;
            }
            catch (Exception e)
            {
                exceptionLogger.Log(e);
                return true;
            }
        }

        private string GetDocumentRopository(string envelopeId)
        {
            try
            {
                return zentaNorAdapter.GetDocumentRepositoryId(envelopeId).ToResult();
            }
            catch (Exception e)
            {
                exceptionLogger.Log(e);
                // The empty string on failure makes CheckRule treat the repository as unresolved
                // and pass the document.
                return string.Empty;
            }
        }

        private MipPolicyInfo GetGetMipPolicyInfo(EnvelopeIdDescription envelopeId)
        {
            // Without a version number no MIP record is looked up, so the offline MIP check fails.
            if (!envelopeId.VersionNumber.HasValue)
            {
                return null;
            }

            return mipPoliciesDataAdapter.GetMipPolicyInfo(envelopeId.StringRepresentation,
                envelopeId.VersionNumber.Value);
        }
    }
}
