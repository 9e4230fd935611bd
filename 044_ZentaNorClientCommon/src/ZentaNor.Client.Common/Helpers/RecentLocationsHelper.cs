/*
 * Builds the record for a recently used storage location. When that location is a cabinet with a
 * workspace attribute, it tries to replace the record with one for a workspace created from the
 * profile attribute values. GetWorkspaceAttributes supplies the ordered attribute chain whose
 * first two values SaveRecentLocation passes on. Workspace creation and persisting are supplied as
 * delegates, and an exception during creation is logged while the original location record is
 * kept.
 */
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using static ZentaNor.Client.Common.Contracts.IfNotNullExtension;
using static ZentaNor.Rest.Contracts.Models.OperationResultExtensions;

namespace ZentaNor.Client.Common.Helpers
{
    public static class RecentLocationsHelper
    {
        private const string PathSeparator = @"\";

        public static RecentLocationStorageInfo SaveRecentLocation(IExceptionLogger exceptionLogger, StorageItemInfo sourceLocation, CabinetInfo cabinetInfo, List<ProfileAttribute> profileAttributes, string locationPath, Func<string, string, string, Rest.Contracts.Models.OperationResult<StorageItemInfo>> createWorkspaceAction, Action<RecentLocationStorageInfo> saveRecentLocationDataAction, string currentCabinetId = null)
        {
            var recentLocationStorageInfo = new RecentLocationStorageInfo(sourceLocation) { Path = locationPath };
            if (sourceLocation.NullCheck(i => i.ItemType.IsCabinet()))
            {
                if (cabinetInfo.NullCheck(i => i.WorkspaceAttributeId != 0))
                {
                    try
                    {
                        var workspaceAttributes = GetWorkspaceAttributes(cabinetInfo, profileAttributes);
                        // A workspace is created only when every attribute in the chain has a
                        // non-blank value. The first two values go to createWorkspaceAction, and
                        // the second is null when the chain holds a single entry.
                        if (workspaceAttributes.All(i => !string.IsNullOrWhiteSpace(i.Value)))
                        {
                            var values = workspaceAttributes.Select(vm => vm.Value).ToList();
                            var attr1Value = values.FirstOrDefault();
                            var attr2Value = values.Skip(1).FirstOrDefault();
                            var workspaceInfo = createWorkspaceAction(cabinetInfo.Id, attr1Value, attr2Value).ToResult();
                            if (workspaceInfo != null)
                            {
                                // For locationPath "Cab" and workspace name "WS1", the stored path
                                // becomes Cab\WS1.
                                var path = locationPath + PathSeparator + workspaceInfo.Name;
                                recentLocationStorageInfo = new RecentLocationStorageInfo(workspaceInfo) { Path = path };
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        exceptionLogger.Log(ex, true);
                    }
                }
            }
            // The save callback runs before CabinetId and ProfileAttributeValues are assigned
            // below, so those two are not yet filled from this call's arguments when it is
            // invoked.
            saveRecentLocationDataAction(recentLocationStorageInfo);
            // Falls back to currentCabinetId when cabinetInfo or its Id is null.
            recentLocationStorageInfo.CabinetId = cabinetInfo?.Id ?? currentCabinetId;
            recentLocationStorageInfo.ProfileAttributeValues = profileAttributes
                .Where(a => a.IsActive && a.Value != null)
                .Select(attribute => new ProfileAttributeValue(attribute.Id, attribute.Value, attribute.DateTimeTicks, attribute.Definition.Name, attribute.GetDescription())).ToList();

            return recentLocationStorageInfo;
        }

        /// <summary>
        /// Follows Definition.LinkedId starting from the cabinet's WorkspaceAttributeId. The walk
        /// stops when LinkedId is zero or negative, or when no attribute has that id, and the
        /// collected list is then reversed. Example: start 5, attribute 5 links to 3, attribute 3
        /// links to 0 gives [5, 3], returned as [3, 5]. If no attribute matches the starting id,
        /// the list is empty.
        /// </summary>
        public static List<ProfileAttribute> GetWorkspaceAttributes(CabinetInfo cabinetInfo, List<ProfileAttribute> profileAttributes)
        {
            var workspaceAttributes = new List<ProfileAttribute>();
            var attributeId = cabinetInfo.WorkspaceAttributeId;
            var currentAttribute = profileAttributes.FirstOrDefault(a => a.Id == attributeId);
            while (currentAttribute != null)
            {
                workspaceAttributes.Add(currentAttribute);
                if (currentAttribute.Definition.LinkedId <= 0)
                {
                    break;
                }

                attributeId = currentAttribute.Definition.LinkedId;
                currentAttribute = profileAttributes.FirstOrDefault(a => a.Id == attributeId);
            }
            workspaceAttributes.Reverse();
            return workspaceAttributes;
        }

    }
}
