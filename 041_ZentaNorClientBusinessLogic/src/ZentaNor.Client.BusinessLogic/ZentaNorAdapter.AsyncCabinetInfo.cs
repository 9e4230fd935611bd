/*
 * Builds the cabinet model for a cabinet id from the session client and adds either custom
 * attribute definitions fetched over the REST API or the client configuration. Each method returns
 * early with a failed OperationResult carrying the exception of the step that failed, so callers
 * get the model or one error.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Rest.Contracts.Models;

namespace ZentaNor.Client.BusinessLogic
{
    public partial class ZentaNorAdapter : IZentaNorAdapter, ICacheControl
    {

        /// <summary>
        /// Uses the cabinet record's RepositoryId and Id to find the matching repository and
        /// cabinet through the REST API, then fills LegacyCustomAttributeData on that record.
        /// </summary>
        public async Task<OperationResult<Common.Contracts.Models.CabinetInfoWithWorkspaceOrganizedAttributeData>>
            GetCabinetInfoWithWorkspaceOrganizedAttributeData(string cabinetId)
        {
            var cabinetInfoWithWorkspaceOrganizedAttributeData =
                await m_sessionHosts.Client.GetCabinetInfoWithWorkspaceOrganizedAttributeData(cabinetId);

            if (cabinetInfoWithWorkspaceOrganizedAttributeData.IsFailure)
            {
                return OperationResult.Fail<Common.Contracts.Models.CabinetInfoWithWorkspaceOrganizedAttributeData>(
                    cabinetInfoWithWorkspaceOrganizedAttributeData.Exception);
            }

            // Fetches every repository so the one matching the cabinet's RepositoryId can be
            // picked by Guid.
            var repositoryResult = await restApiFacade.V2.Repositories.Repositories();
            if (repositoryResult.IsFailure)
            {
                return OperationResult.Fail<Common.Contracts.Models.CabinetInfoWithWorkspaceOrganizedAttributeData>(
                    repositoryResult.Exception);
            }

            var repository =
                repositoryResult.Result.FirstOrDefault(i => i.Guid == cabinetInfoWithWorkspaceOrganizedAttributeData.Result.RepositoryId);
            // No repository with a matching Guid ends the call as a failure, even when other
            // repositories were returned.
            if (repository is null)
            {
                return OperationResult.Fail<Common.Contracts.Models.CabinetInfoWithWorkspaceOrganizedAttributeData>(
                    new Exception("No repositories found."));
            }

            // Cabinets are listed per repository, so the repository Guid found above is needed
            // here.
            var cabinetResult = await restApiFacade.V2.Cabinets.Cabinets(repository.Guid, CancellationToken.None);
            if (cabinetResult.IsFailure)
            {
                return OperationResult.Fail<Common.Contracts.Models.CabinetInfoWithWorkspaceOrganizedAttributeData>(
                    cabinetResult.Exception);
            }

            var cabinet =
                cabinetResult.Result.FirstOrDefault(i => i.Guid == cabinetInfoWithWorkspaceOrganizedAttributeData.Result.Id);

            // If no cabinet matches or it has no custom attributes, the record is still returned
            // as a success without LegacyCustomAttributeData.
            if (cabinet is not null)
            {
                if (cabinet.CustomAttributes is not null)
                {
                    var reuslt = await restApiFacade.V2.CabinetAttributes.CabinetAttributes(repository.Guid, cabinet.BasicFileCabinetInfo.Id);
                    // A failed attribute request is not reported; the method still succeeds
                    // without legacy attributes.
                    if (reuslt.IsSuccessful)
                    {
                        // Keeps only attributes whose Id appears in the cabinet's
                        // CustomAttributes: for ids {3, 7} and fetched attributes 1, 3 and 5, only
                        // attribute 3 is mapped.
                        cabinetInfoWithWorkspaceOrganizedAttributeData.Result.LegacyCustomAttributeData =
                            reuslt.Result.Where(i => cabinet.CustomAttributes.Contains(i.Id)).Select(attribute => CreateProfileAttributeDefinition(attribute, cabinetInfoWithWorkspaceOrganizedAttributeData.Result)).ToList();
                    }
                }
            }

            return OperationResult.Success(cabinetInfoWithWorkspaceOrganizedAttributeData.Result);
        }

        /// <summary>
        /// Passes markAsRead through to the session client, then attaches the client configuration
        /// to the returned record.
        /// </summary>
        public async Task<OperationResult<Common.Contracts.Models.CabinetInfoWithWorkspaceOrganizedAttributeData>>
            GetCabinetInfoMarkAsReadWorkspaceOrganized(string cabinetId, bool markAsRead)
        {
            var cabinetInfoWithWorkspaceOrganizedAttributeData =
                await m_sessionHosts.Client.GetCabinetInfoWithWorkspaceOrganizedAttributeData(cabinetId, markAsRead);

            if (cabinetInfoWithWorkspaceOrganizedAttributeData.IsFailure)
            {
                return OperationResult.Fail<Common.Contracts.Models.CabinetInfoWithWorkspaceOrganizedAttributeData>(
                    cabinetInfoWithWorkspaceOrganizedAttributeData.Exception);
            }

            var configurationResult = await m_sessionHosts.Client.GetConfiguration();

            if (configurationResult.IsFailure)
            {
                return OperationResult.Fail<Common.Contracts.Models.CabinetInfoWithWorkspaceOrganizedAttributeData>(
                    configurationResult.Exception);
            }

            // Set on the same record that is returned, so a failure loading the configuration
            // discards the fetched cabinet data.
            cabinetInfoWithWorkspaceOrganizedAttributeData.Result.ConfigurationBase = configurationResult.Result;

            return OperationResult.Success(cabinetInfoWithWorkspaceOrganizedAttributeData.Result);
        }
    }
}
