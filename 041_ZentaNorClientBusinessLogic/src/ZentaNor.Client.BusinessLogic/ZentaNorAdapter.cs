/*
 * Clears cached REST results so that later reads fetch fresh data. Most helpers rebuild a full
 * call expression and pass it to InvalidateCacheDataForMethod, which picks the entry by that call
 * and its arguments. Those arguments must therefore equal the ones used when the result was
 * cached, or a different entry is cleared. The last two helpers instead remove every key with a
 * given prefix through InvalidateKeys.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Contracts.Models.V2;
using System.Collections.Generic;

namespace ZentaNor.Client.BusinessLogic
{
    public partial class ZentaNorAdapter : IZentaNorAdapter, ICacheControl
    {
        private void InvalidateCabinetFolders(string cabinetId, bool invalidateMembership)
        {
            // Membership is cleared only when asked, because it holds cabinet folder and option
            // attributes; the cabinet's top-level folder list is cleared in every case.
            if (invalidateMembership)
            {
                cacheManager.InvalidateCacheDataForMethod<OperationResult<MembershipModel>>(
                    () => restApiFacade.V2.User.GetMembership(
                        new List<OptionalAttributes>
                        {
                            OptionalAttributes.CabinetFolders,
                            OptionalAttributes.CabinetOptions
                        },
                        new List<Membership>
                        {
                            Membership.Cabinets,
                            Membership.Repositories,
                            Membership.Groups
                        },
                        default));
            }

            cacheManager.InvalidateCacheDataForMethod<OperationResult<ListViewResponse>>(() => restApiFacade.V2.Cabinet.GetCabinetFolders(cabinetId, OptionalAttributesHolder.CabinetTopLevelFolders, true));
        }

        private void InvalidateRecentWorkspaces(string cabinetId)
        {
            cacheManager.InvalidateCacheDataForMethod<OperationResult<ListViewResponse>>(
                () => restApiFacade.V2.User.GetRecentWorkspaces(
                    cabinetId,
                    OptionalAttributesHolder.ZentaNorAdapterFavoriteAndRecentWorkspaces,
                    default));
        }

        private void InvalidateFavoriteWorkspaces(string cabinetId)
        {
            // The "ndws" filter, AnyMatch, the two nulls and the default token must match the
            // favorites read exactly, or another entry is targeted.
            cacheManager.InvalidateCacheDataForMethod<OperationResult<ListViewResponse>>(
                () => restApiFacade.V2.User.GetFavorites(
                    OptionalAttributesHolder.ZentaNorAdapterFavoriteAndRecentWorkspaces,
                    new List<string> { "ndws" },
                    FilterType.AnyMatch,
                    cabinetId,
                    null,
                    null,
                    default));
        }

        private void InvalidateDocumentInfoWithVersionsFromCache(string id)
        {
            // Clears the plain info entry through the sibling helper first, then the variant
            // fetched with current version and version list attributes.
            InvalidateDocumentInfoFromCache(id);

            cacheManager.InvalidateCacheDataForMethod<OperationResult<DocumentModel>>(
                () => restApiFacade.V2.Document.Info(
                    id,
                    new List<OptionalAttributes>
                    {
                        OptionalAttributes.CurrentVersion,
                        OptionalAttributes.Versions
                    },
                    default));
        }

        /// <summary>
        /// Clears both the document's version list view and the V1 details of versionNumber, so
        /// neither is served stale after a version change.
        /// </summary>
        private void InvalidateDocumentVersionInfo(string id, int versionNumber)
        {
            cacheManager.InvalidateCacheDataForMethod<OperationResult<DocumentModel>>(
                () => restApiFacade.V2.Document.Info(
                    id,
                    new List<OptionalAttributes>
                    {
                        OptionalAttributes.CurrentVersion,
                        OptionalAttributes.Versions
                    },
                    default));

            cacheManager.InvalidateCacheDataForMethod<OperationResult<NdVersionInformation>>(
                () => restApiFacade.V1.Document.GetVersionInfo(id, versionNumber, default, true));
        }

        private void InvalidateContainerContent(string containerId, bool isWorkspaceContainer)
        {
            // Matches on key text, not on a call: a key is removed when it starts with the
            // workspace or container content prefix and contains containerId anywhere. This clears
            // every cached variant for that container. Null keys are skipped before the string
            // calls.
            cacheManager.InvalidateKeys(key => key != null && key.Contains(containerId) && key.StartsWith(isWorkspaceContainer ? GetWorkspaceContentOperationKey : GetContainerContentOperationKey));
        }

        private void InvalidateHomePageContent()
        {
            // Two passes, one for the home page and one for its section info, each removing every
            // key with that prefix.
            cacheManager.InvalidateKeys(key => key != null && key.StartsWith(GetUserHomePageOperationKey));
            cacheManager.InvalidateKeys(key => key != null && key.StartsWith(GetUserHomePageSectionInfoKey));
        }
    }
}
