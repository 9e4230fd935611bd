/*
 * Maps cabinet descriptions from the REST contract models onto the client's cabinet models,
 * copying fields one to one with a few adjustments for ids, flags and optional settings.
 */
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Rest.Contracts.Helpers;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Contracts.Models.V2;
using System;

namespace ZentaNor.Client.BusinessLogic.Extensions
{
    public static class CabinetInfoExtensions
    {
        /// <summary>
        /// When defaultCabinetId is non-empty it replaces the source id. All other fields are
        /// copied from the source.
        /// </summary>
        public static CabinetInfoWithWorkspaceOrganizedAttributeData ConvertToCabinetInfoWithWorkspaceOrganizedAttributeData(
            this NdCabinetInfo ndCabinetInfo, string defaultCabinetId = null)
        {
            // The collaboration-space flag is converted to a 16-bit integer before it becomes a
            // boolean, so a source value of 1 gives true and 0 gives false.
            return new CabinetInfoWithWorkspaceOrganizedAttributeData
            {
                Id = string.IsNullOrEmpty(defaultCabinetId) ? ndCabinetInfo.Id : defaultCabinetId,
                Name = ndCabinetInfo.Name,
                RepositoryId = ndCabinetInfo.RepositoryId,
                RepositoryName = ndCabinetInfo.RepositoryName,
                WorkspaceAttributeId = ndCabinetInfo.WorkspaceAttributeID,
                WorkspaceOrganizedAttributeID = ndCabinetInfo.WorkspaceOrganizedAttributeID,
                WorkspaceAttributePluralName = ndCabinetInfo.WorkspaceAttributePluralName,
                LogoUri = ndCabinetInfo.LogoUri,
                IsCollaborationSpacesEnabled = Convert.ToBoolean(Convert.ToInt16(ndCabinetInfo.IsCollaborationSpacesEnabled)),
                SourcePathAttributeId = ndCabinetInfo.SourcePathAttributeId
            };
        }

        /// <summary>
        /// Repository id and name come from the caller rather than the source object. The admin
        /// flag is derived from the source's admin type, and a missing closed-attribute filing
        /// setting or user group becomes an empty string.
        /// </summary>
        public static CabinetInfo ConvertToCabinetInfo(this CabinetInformation cabinetInfo, string repositoryId, string repositoryName)
        {
            return new CabinetInfo
            {
                Id = cabinetInfo.Guid,
                Name = cabinetInfo.Name,
                RepositoryId = repositoryId,
                RepositoryName = repositoryName,
                WorkspaceAttributeId = cabinetInfo.WorkspaceAttribute,
                WorkspaceAttributePluralName = cabinetInfo.WorkSpacePluralName,
                LogoUri = cabinetInfo.Logo,
                IsCollaborationSpacesEnabled = cabinetInfo.IsCollaborationSpaceEnabled,
                IsUserCabinetAdmin = cabinetInfo.AdminType.IsUserCabinetAdmin(),
                HideFoldersNode = cabinetInfo.HideFoldersNode,
                ClosedAttributeFilingAllowedUserGroup = cabinetInfo.ClosedAttributeFilingSettings?.UserGroupIsAllowed ?? string.Empty
            };
        }
    }
}
