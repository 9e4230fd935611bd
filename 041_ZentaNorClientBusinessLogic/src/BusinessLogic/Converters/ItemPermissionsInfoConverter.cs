/*
 * Builds the permission view of a document model: whether its permission status is frozen, plus
 * the ACL entries, each passed through the injected permission converter with the caller's
 * parameters.
 */
using System;
using System.Linq;
using ZentaNor.Client.Common.Contracts.Interfaces.Converters;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using V2 = ZentaNor.Rest.Contracts.Models.V2;

namespace ZentaNor.Client.BusinessLogic.Converters
{
    public class ItemPermissionsInfoConverter : IResponseConverter<ItemPermissionsInfo, V2.DocumentModel>
    {
        private readonly IResponseConverter<NdDocumentPermission, V2.Permission> permissionConverter;

        public ItemPermissionsInfoConverter(
            IResponseConverter<NdDocumentPermission, V2.Permission> permissionConverter)
        {
            this.permissionConverter = permissionConverter;
        }

        public ItemPermissionsInfo Convert(V2.DocumentModel response, params object[] convertParams)
        {
            // IsFrozen is true only for a status equal to frozen ignoring case, and false when the
            // status is null; Permissions stays null when the model has no permissions.
            var itemInfo = new ItemPermissionsInfo
            {
                IsFrozen = string.Equals(response.Permissions?.Status, "frozen", StringComparison.OrdinalIgnoreCase),

                Permissions = response.Permissions?.Acl
                                      .Select(response1 => permissionConverter.Convert(response1, convertParams))
                                      .ToList()
            };

            return itemInfo;
        }
    }
}
