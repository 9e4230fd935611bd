/*
 * Maps document permissions and cabinet default groups to access levels and to the captions shown
 * for them. GetCabinetDefaultAccessInfo fetches the cabinet's default groups and turns each
 * group's rights into a permission, then into a level and a caption. It then formats one line per
 * group.
 */
using System.Linq;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Contracts.Models.V2;

namespace ZentaNor.Client.Presentation.Tools
{
    /// <summary>
    /// The access levels of the modify-access dialog's permission list (V = view, E = edit, S = share, A = administer):
    /// the level a document permission gives, its caption, and the tool tips of group and cabinet-default entries.
    /// </summary>
    public static class DocumentPermissionsHelper
    {
        /// <summary>
        /// Checks run in order: the default flags come first and give Custom, then None, then
        /// Administer, which takes precedence over the other flags. View is not read, so anything
        /// reaching the last line is at least V; Edit with Share gives VES, and Share alone gives
        /// VS.
        /// </summary>
        public static AccessLevel GetAccessLevelFromPermition(NdDocumentPermission permission)
        {
            if (permission.CabinetDefault || permission.DefaultPermissions)
            {
                return AccessLevel.Custom;
            }

            if (permission.None)
            {
                return AccessLevel.NoAccess;
            }

            if (permission.Administer)
            {
                return AccessLevel.VESA;
            }

            if (permission.Edit)
            {
                return permission.Share ? AccessLevel.VES : AccessLevel.VE;
            }

            return permission.Share ? AccessLevel.VS : AccessLevel.V;
        }

        public static string GetAccessLevelCaption(AccessLevel accessLevel)
        {
            switch (accessLevel)
            {
                case AccessLevel.VESA:
                    return Resources.AccessLevelVESA;
                case AccessLevel.VES:
                    return Resources.AccessLevelVES;
                case AccessLevel.VE:
                    return Resources.AccessLevelVE;
                case AccessLevel.VS:
                    return Resources.AccessLevelVS;
                case AccessLevel.V:
                    return Resources.AccessLevelV;
                case AccessLevel.NoAccess:
                    return Resources.AccessLevelNoAccess;
                // Custom and any other level get the cabinet-default caption.
                default:
                    return Resources.AccessLevelCabinetDefault;
            }
        }

        public static string GetPermissionRightsString(string name, string accessLevelCaption)
        {
            return string.Format(Resources.PermissionRightsFormat, name, accessLevelCaption);
        }

        /// <summary>Lists the cabinet's default groups with the rights each one has.</summary>
        public static string GetCabinetDefaultAccessInfo(IEchoingServiceAdapter echoingServiceAdapter, string cabinetId)
        {
            var groups = echoingServiceAdapter.GetCabinetDefaultUserGroups(cabinetId);
            // A call without a result, or with a null result, gives an empty string.
            if (!groups.HasResult || groups.Result == null)
            {
                return string.Empty;
            }

            // Produces one line per group, joined with the platform's line break; no groups gives
            // an empty string.
            return string.Join(System.Environment.NewLine, groups.Result.Select(group =>
                GetPermissionRightsString(group.Name, GetAccessLevelCaption(GetAccessLevel(group.Rights)))));
        }

        private static AccessLevel GetAccessLevel(Permission rights)
        {
            // Missing rights mean no access; otherwise only the five right flags are copied over,
            // and the level comes from GetAccessLevelFromPermition's checks.
            return rights == null
                ? AccessLevel.NoAccess
                : GetAccessLevelFromPermition(new NdDocumentPermission
                {
                    View = rights.View, Edit = rights.Edit, Share = rights.Share, Administer = rights.Administer, None = rights.None
                });
        }
    }
}
