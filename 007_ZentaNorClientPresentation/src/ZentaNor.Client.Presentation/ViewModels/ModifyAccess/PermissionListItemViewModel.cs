/*
 * Backs one row of a document's access list: it holds an NdDocumentPermission, keeps its flags in
 * line with the chosen AccessLevel and builds the row's header text and tooltip. Either Initialize
 * overload sets the access level and display name, builds the permission object from them and then
 * computes the header. After that, every change to AccessLevel goes through the subscription made
 * in the constructor, which rewrites the permission flags and the header. The principal id's
 * prefix decides whether the row is shown as a user group, a cabinet or a single user.
 */
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ReactiveUI;
using System.Linq;
using System.Text.RegularExpressions;

namespace ZentaNor.Client.Presentation.ViewModels.ModifyAccess
{
	public class PermissionListItemViewModel : ViewModelReactiveObject
	{
		private readonly IExceptionLogger exceptionLogger;
		private readonly IEchoingServiceAdapter echoingServiceAdapter;
		/// <summary>
		/// Matched case-insensitively against the name; a group with one of these names gets the
		/// shared internal-users caption instead of the formatted group name.
		/// </summary>
		private readonly string[] internalUserGroupNames = {"Everyone", "Internal Users"};

		private AccessLevel accessLevel;
		private string permissionListItemHeader;
		/// <summary>
		/// Anchored pattern: "UG-" and then one or more word characters, such as "UG-abc".
		/// </summary>
		private static readonly Regex userGroupIdRegex = new Regex(@"^UG-\w+$", RegexOptions.Compiled);
		/// <summary>
		/// Same shape as the group pattern, but with an "NG-" prefix; these ids are shown as
		/// cabinet members.
		/// </summary>
		private static readonly Regex cabinetIdRegex = new Regex(@"^NG-\w+$", RegexOptions.Compiled);

		public PermissionListItemViewModel(IEchoingServiceAdapter echoingServiceAdapter, IExceptionLogger exceptionLogger, LazyToolTipViewModel lazyToolTipViewModel)
		{
			this.exceptionLogger = exceptionLogger;
			this.echoingServiceAdapter = echoingServiceAdapter;
			LazyToolTipViewModel = lazyToolTipViewModel;
			SubscribeAccessLevelChanging();
		}

		public void Initialize(NdDocumentPermission permission)
		{
			Persistent = permission.Persistent;
			// AccessLevel has to be set before BuildNdDocumentPermission, because
			// UpdatePermissions reads it to set the flags.
			AccessLevel = DocumentPermissionsHelper.GetAccessLevelFromPermition(permission);
			// Falls back to the raw principal id when the permission has a null, empty or blank
			// name.
			internalName = !string.IsNullOrWhiteSpace(permission.Name) ? permission.Name : permission.User;
			NdDocumentPermission = BuildNdDocumentPermission(permission.User, permission.Persistent, internalName);
			PermissionListItemHeader = GetItemHeader();
		}

		public void Initialize(IAccessListItem accessListItem, AccessLevel accessLevel)
		{
			AccessLevel = accessLevel;

			internalName = accessListItem.InternalName;
			// Items from the access list always start as non-persistent.
			NdDocumentPermission = BuildNdDocumentPermission(accessListItem.Id, false, internalName);
			PermissionListItemHeader = GetItemHeader();
		}

		private void SubscribeAccessLevelChanging()
		{
			// Runs again on each AccessLevel change, so the flags and header follow what the user
			// picks.
			this.WhenAnyValue(vm => vm.AccessLevel)
				.SubscribeUISafe(_ =>
				{
					UpdatePermissions(NdDocumentPermission);
					PermissionListItemHeader = GetItemHeader();
				}, exceptionLogger)
				.DisposeWith(this);
		}

		/// <summary>
		/// Also re-points the lazy tooltip for the row's kind. For example, "UG-x" named "everyone"
		/// gives InternalUsersGroupName + " (caption)", "NG-7" gives name + " " +
		/// CabinetMembersGroupName + " (caption)", and any other id gives name + " (caption)".
		/// </summary>
		private string GetItemHeader()
		{
			if (userGroupIdRegex.IsMatch(NdDocumentPermission.User))
			{
				var userGroupNameToUse = internalUserGroupNames.All(i => !string.Equals(internalName, i, System.StringComparison.OrdinalIgnoreCase))
					? string.Format(Resources.GroupNameFormat, internalName)
					: Resources.InternalUsersGroupName;

				LazyToolTipViewModel.Initialize(() => DocumentPermissionsHelper.GetPermissionRightsString(userGroupNameToUse, DocumentPermissionsHelper.GetAccessLevelCaption(AccessLevel)));
				return userGroupNameToUse + " (" + DocumentPermissionsHelper.GetAccessLevelCaption(AccessLevel) + ")";
			}

			if (cabinetIdRegex.IsMatch(NdDocumentPermission.User))
			{
				LazyToolTipViewModel.Initialize(() => DocumentPermissionsHelper.GetCabinetDefaultAccessInfo(echoingServiceAdapter, NdDocumentPermission.User));
				return internalName + " " + Resources.CabinetMembersGroupName + " (" + DocumentPermissionsHelper.GetAccessLevelCaption(AccessLevel) + ")";
			}

			LazyToolTipViewModel.Initialize(GetUserToolTip);
			return internalName + " (" + DocumentPermissionsHelper.GetAccessLevelCaption(AccessLevel) + ")";
		}

		private string GetUserToolTip() => echoingServiceAdapter.GetUserInfoById(NdDocumentPermission.User).ToResultOrException().Email;

		private NdDocumentPermission BuildNdDocumentPermission(string id, bool persistent, string name)
		{
			var permission = new NdDocumentPermission
				{User = id, Persistent = persistent, Name = name};
			UpdatePermissions(permission);
			return permission;
		}

		/// <summary>
		/// Example: VES sets Edit, Share and View and clears Administer and None. Custom clears
		/// View and None and sets CabinetDefault and DefaultPermissions. NoAccess sets only None.
		/// </summary>
		private void UpdatePermissions(NdDocumentPermission permission)
		{
			permission.None = AccessLevel == AccessLevel.NoAccess;
			permission.Administer = AccessLevel == AccessLevel.VESA;
			permission.Edit = AccessLevel == AccessLevel.VE || AccessLevel == AccessLevel.VES || AccessLevel == AccessLevel.VESA;
			permission.Share = AccessLevel == AccessLevel.VS || AccessLevel == AccessLevel.VES || AccessLevel == AccessLevel.VESA;
			permission.View = AccessLevel != AccessLevel.NoAccess && AccessLevel != AccessLevel.Custom;
			permission.CabinetDefault = permission.DefaultPermissions = AccessLevel == AccessLevel.Custom;
		}

		public LazyToolTipViewModel LazyToolTipViewModel { get; private set; }

		public NdDocumentPermission NdDocumentPermission { get; private set; }

		public string PermissionListItemHeader
		{
			get => permissionListItemHeader;
			set => this.RaiseAndSetIfChanged(ref permissionListItemHeader, value);
		}
		public AccessLevel AccessLevel
		{
			get => accessLevel;
			set => this.RaiseAndSetIfChanged(ref accessLevel, value);
		}
		public bool Persistent
		{
			get => persistent;
			set => this.RaiseAndSetIfChanged(ref persistent, value);
		}

		private string internalName;
		private bool persistent;
	}
}
