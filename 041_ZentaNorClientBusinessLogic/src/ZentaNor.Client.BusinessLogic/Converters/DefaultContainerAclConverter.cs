/*
 * Turns an ACL inheritance response into an ItemPermissionsInfo. Each access-list item becomes one
 * permission with its flags copied one to one. When the response carries default cabinet access,
 * one more default entry for the cabinet is added.
 */
using System.Linq;
using ZentaNor.Client.Common.Contracts.Interfaces.Converters;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Contracts.Models.V2;

namespace ZentaNor.Client.BusinessLogic.Converters
{
  public class DefaultContainerAclConverter : IResponseConverter<ItemPermissionsInfo, AclInheritanceResponse>
  {
    public ItemPermissionsInfo Convert(AclInheritanceResponse response, params object[] convertParams)
    {
      // Takes the first CabinetInfo among the extra arguments. It is null when none is passed or
      // when the array itself is null.
      var cabinetInfo = convertParams?.OfType<CabinetInfo>().FirstOrDefault();
      var container = new ItemPermissionsInfo
      {
        Permissions = []
      };

      if(response.AccessList != null)
      {
        container.Permissions.AddRange(
          response.AccessList.Select(
            permission =>
              new NdDocumentPermission
              {
                User = permission.Principal,
                Name = permission.Name,
                Edit = permission.Edit,
                View = permission.View,
                Share = permission.Share,
                Administer = permission.Administer,
                DefaultPermissions = permission.Default,
                None = permission.None,
                Persistent = permission.Persistent
              }));
      }

      // Only the presence of DefaultCabinetAccess matters, since none of its contents are copied.
      // Name and id come from the cabinet info, so both stay null when no cabinet info is passed.
      if(response.DefaultCabinetAccess != null)
      {
        container.Permissions.Add(
          new NdDocumentPermission
          {
            Name = cabinetInfo?.Name,
            User = cabinetInfo?.Id,
            DefaultPermissions = true
          });
      }

      return container;
    }
  }
}
