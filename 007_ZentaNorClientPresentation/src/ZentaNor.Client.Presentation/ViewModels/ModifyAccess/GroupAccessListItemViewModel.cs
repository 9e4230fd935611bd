using System;
using System.Linq;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Rest.Contracts.Models.V2;

namespace ZentaNor.Client.Presentation.ViewModels.ModifyAccess
{
    /// <summary>
    /// A user group in the access list of the modify access dialog: an internal or external group, or the members of a
    /// cabinet (the cabinet's default access).
    /// </summary>
    public class GroupAccessListItemViewModel : ViewModelReactiveObject, IAccessListItem
    {
        private static readonly string[] internalUserGroupNames = { "Everyone", "Internal Users" };

        public void Initialize(UserGroup userGroup)
        {
            Id = userGroup.Id;
            InternalName = userGroup.Name;
            UserGroupType = userGroup.External ? UserGroupType.External : UserGroupType.Internal;
            IsInternalUsersGroup = internalUserGroupNames.Any(name => string.Equals(name, userGroup.Name, StringComparison.OrdinalIgnoreCase));
            AccessListItemHeader = IsInternalUsersGroup ? Resources.InternalUsersGroupName : string.Format(Resources.GroupNameFormat, userGroup.Name);
        }

        public void Initialize(CabinetInfo cabinetInfo)
        {
            Id = cabinetInfo.Id;
            InternalName = cabinetInfo.Name;
            UserGroupType = UserGroupType.CabinetDefault;
            AccessListItemHeader = cabinetInfo.Name + " " + Resources.CabinetMembersGroupName;
        }

        public string Id { get; private set; }

        public string InternalName { get; private set; }

        public string AccessListItemHeader { get; private set; }

        public AccessListItemType AccessListItemType => AccessListItemType.Group;

        /// <summary>Gets whether the group's members can be listed (the cabinet's members cannot).</summary>
        public bool CanBeExpanded => UserGroupType != UserGroupType.CabinetDefault;

        public UserGroupType UserGroupType { get; private set; }

        /// <summary>Gets whether this is the group of every internal user.</summary>
        public bool IsInternalUsersGroup { get; private set; }
    }
}
