/*
 * Helpers used when loading a filing location. They assemble location metadata together with the
 * cabinet's default profile template, find the collaboration space that holds a document or
 * container, and decide whether the current user may file to closed attributes. The default
 * template is found by asking the cabinet adapter for its name and matching that name against the
 * cabinet's profile templates. Collaboration-space lookups go through the file explorer adapter,
 * using a document's containers or a container's path. The four public closed-attribute overloads
 * wrap their cabinet and user-group sources in delegates and share one private check.
 */
using System;
using System.Linq;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Presentation.Infrastructure;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Contracts.Models.V2;

namespace ZentaNor.Client.Presentation.Helpers
{
    public static class LocationMetadataLoadingHelper
    {
        #region Public Methods

        public static LoadLocationMetadataResult BuildLoadLocationMetadataResultWithDefaultProfile(
            CabinetInfo locationCabinetInfo,
            CabinetMetadata locationCabinetMetadata,
            NdCabinetSettings locationCabinetSettings,
            System.Collections.Generic.List<ProfileAttribute> locationProfile,
            ICabinetManagementAdapter cabinetManagementAdapter,
            IExceptionLogger exceptionLogger,
            bool allowClosedAttributes = false)
        {
            // The result is built first and is returned even if the template lookup below is
            // skipped or fails.
            var result = new LoadLocationMetadataResult(locationCabinetInfo,
                locationCabinetMetadata,
                locationCabinetSettings,
                locationProfile,
                allowClosedAttributes: allowClosedAttributes);

            if (locationCabinetMetadata != null)
            {
                // A failure in the template lookup is logged and swallowed, so the caller still
                // gets the result with whatever template data was set before the failure.
                try
                {
                    // Only the first default-template entry is used. A null result or an empty
                    // list skips loading the profile templates.
                    var defaultProfile = cabinetManagementAdapter.GetDefaultTemplate(locationCabinetMetadata.Id)
                        .ToResult<System.Collections.Generic.List<DefaultCabinetTemplate>>()
                        ?.FirstOrDefault();

                    if (defaultProfile != null)
                    {
                        result.ProfileTemplates = cabinetManagementAdapter.GetProfileTemplates(locationCabinetMetadata.Id)
                            .ToResult();

                        // Matching by name ignores case; if no template matches,
                        // DefaultProfileTemplate stays null.
                        result.DefaultProfileTemplate = result.ProfileTemplates?.FirstOrDefault(
                            i => string.Equals(i.Name, defaultProfile.Template, StringComparison.OrdinalIgnoreCase));

                        result.DefaultProfileTemplate.NullCheck(x => x.IsDefault = true, false);
                    }
                }
                catch (Exception e)
                {
                    exceptionLogger.Log(e, true, false);
                }
            }

            return result;
        }

        public static bool CheckCollabSpaceIsContainerForDocumentSaving(INdFileExplorerAdapter ndFileExplorerAdapter, DocumentInfo documentItem, ViewModels.ItemContent.Navigation.ItemViewModel containerItem, bool isSavingToDocument)
        {
            // When saving into an existing document, the document's containers decide. Otherwise
            // the target container's path decides, so containerItem must then be non-null.
            if (documentItem != null && isSavingToDocument)
            {
                return !string.IsNullOrWhiteSpace(GetDocumentsCollabSpaceId(ndFileExplorerAdapter, documentItem));
            }

            return !string.IsNullOrWhiteSpace(GetContainersCollabSpaceId(ndFileExplorerAdapter, containerItem.Model));
        }

        public static string GetParentCollabSpaceId(INdFileExplorerAdapter ndFileExplorerAdapter, StorageItemInfo storageItem)
        {
            // A collaboration space is its own answer, so its id is returned directly. A document
            // is resolved through its containers, and any other item through its path.
            if (storageItem.ItemType == StorageItemType.CollaborationSpace)
            {
                return storageItem.Id;
            }

            if (storageItem.ItemType == StorageItemType.Document)
            {
                return GetDocumentsCollabSpaceId(ndFileExplorerAdapter, storageItem);
            }

            return GetContainersCollabSpaceId(ndFileExplorerAdapter, storageItem);
        }

        public static bool CheckFilingToClosedAttributesAllowed(CabinetInfo cabinetInfo, IEchoingServiceAdapter echoingServiceAdapter)
        {
            return CheckFilingToClosedAttributesAllowed(() => cabinetInfo, () => echoingServiceAdapter.GetUserGroups().ToResult());
        }

        public static bool CheckFilingToClosedAttributesAllowed(string cabinetId, IEchoingServiceAdapter echoingServiceAdapter)
        {
            return CheckFilingToClosedAttributesAllowed(() => echoingServiceAdapter.GetCabinetInfo(cabinetId).ToResult(), () => echoingServiceAdapter.GetUserGroups().ToResult());
        }

        public static bool CheckFilingToClosedAttributesAllowed(CabinetInfo cabinetInfo, IZentaNorAdapter zentaNorAdapter)
        {
            return CheckFilingToClosedAttributesAllowed(() => cabinetInfo, () => zentaNorAdapter.GetUserGroups().ToResult());
        }

        public static bool CheckFilingToClosedAttributesAllowed(string cabinetId, IZentaNorAdapter zentaNorAdapter)
        {
            return CheckFilingToClosedAttributesAllowed(() => zentaNorAdapter.GetCabinetInfo(cabinetId).ToResult(), () => zentaNorAdapter.GetUserGroups().ToResult());
        }

        #endregion

        #region Methods

        private static bool CheckFilingToClosedAttributesAllowed(Func<CabinetInfo> getCabinetInfoFunc, Func<System.Collections.Generic.List<string>> getUserGroupsFunc)
        {
            var cabinetInfo = getCabinetInfoFunc();

            // Without a configured allowed group the answer is false, and user groups are never
            // fetched.
            if (!string.IsNullOrWhiteSpace(cabinetInfo?.ClosedAttributeFilingAllowedUserGroup))
            {
                var userGroups = getUserGroupsFunc();

                // A null group list means not allowed. Example: allowed group "Legal" with user
                // groups "legal" and "hr" returns true, because the comparison ignores case.
                if (userGroups == null)
                {
                    return false;
                }

                return userGroups.Contains(cabinetInfo?.ClosedAttributeFilingAllowedUserGroup, StringComparer.OrdinalIgnoreCase);
            }

            return false;
        }

        private static string GetDocumentsCollabSpaceId(INdFileExplorerAdapter ndFileExplorerAdapter, StorageItemInfo documentItem)
        {
            // Takes the first container of collaboration-space type. Gives null if the lookup
            // returns nothing or no container matches.
            var containers = ndFileExplorerAdapter.GetDocumenContainers(documentItem.Id).ToResult();

            if (containers == null)
            {
                return null;
            }

            return containers.FirstOrDefault(i => i.Type == ContainerType.CollaborationSpace)?.Id;
        }

        private static string GetContainersCollabSpaceId(INdFileExplorerAdapter ndFileExplorerAdapter, StorageItemInfo containerItem)
        {
            // Searches the item's path for the first collaboration-space entry. A null path or no
            // such entry gives null.
            var path = ndFileExplorerAdapter.GetItemPath(containerItem).ToResult();

            if (path == null)
            {
                return null;
            }

            return path.FirstOrDefault(i => i.Type == StorageItemType.CollaborationSpace)?.Id;
        }

        #endregion
    }
}
