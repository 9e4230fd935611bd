/*
 * Runs a dialog for editing an item's access list. The left list offers the cabinet's user groups,
 * or one group's members, to pick from, and the right list holds the permission entries being
 * built. Initialize loads cabinet info, settings, user groups and the starting permissions on a
 * background thread, then fills both lists on the UI thread, or sets IsDialogLoadingFailed if the
 * load fails. Subscriptions made in the constructor keep the two selections mutually exclusive,
 * sync the access-level picker with the selected entry, and set AclHasChanges on each edit, which
 * enables AcceptChangesCommand. AcceptChanges may ask about freezing the list before it closes the
 * dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using ZentaNor.Client.Presentation.Properties;
using ReactiveUI;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Presentation.Helpers;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.Views;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models.V2;

namespace ZentaNor.Client.Presentation.ViewModels.ModifyAccess
{
  /// <summary>
  /// Both lists stay empty until Initialize is called, because the constructor only wires commands
  /// and subscriptions.
  /// </summary>
  public class ModifyAccessDialogViewModel : DialogReactiveObject
  {
    private const string HELP_LINK = "https://vault.help-portal.example/neWeb2/helpRedirect.aspx?topic=modify_access_list";
    /// <summary>
    /// Size used when no saved view properties exist for this dialog: 420 high by 680 wide.
    /// </summary>
    private static readonly DialogVisualParameters dialogDefaultVisualParameter = new DialogVisualParameters() { Height = 420, Width = 680 };

    private readonly IEchoingServiceAdapter echoingServiceAdapter;
    private readonly INdFileExplorerAdapter ndFileExplorerAdapter;
    private readonly IExceptionLogger exceptionLogger;
    private readonly IDialogFactory dialogFactory;
    private readonly ViewModelFactory viewModelFactory;
    /// <summary>
    /// Set by Initialize. When true, the freeze option is hidden and GetDefaultPermissions skips
    /// the folder/profile default entries.
    /// </summary>
    private bool isContainerModifyAccess;

    
    private bool isAccessListFocused;
    private bool aclHasChanges;
    private bool isLoading;
    private bool isDialogLoadingFailed;
    private string loadingFailedMessage;
    private bool isGropMembersLoadingFailed;
    /// <summary>
    /// Group whose members currently fill AccessListItems. It is null while the list shows groups,
    /// and that null state is what disables HideGroupMembers.
    /// </summary>
    private GroupAccessListItemViewModel populatedGroup;
    private bool showFreezeAclOption;
    private bool accessListCanBeFrozen;
    private bool isAccessListFrozen;

    private AccessLevel selectedAccessLevel;

    private bool isAccessLevelEnabled;
    private bool showAccessLevelDisabledToolTip;
    private IAccessListItem selectedAccessListItem;
    private PermissionListItemViewModel selectedPermissionListItem;
    /// <summary>
    /// Full set of group rows for the cabinet, rebuilt on each Initialize. AccessListItems only
    /// ever shows a filtered, sorted subset of it or a group's members.
    /// </summary>
    private List<GroupAccessListItemViewModel> cabinetUserGroups;
    private ReactiveList<IAccessListItem> accessListItems;
    private ReactiveList<PermissionListItemViewModel> permissionListItems;
    private string repositoryId;
    private string membersLoadingErrorMessage;

    public ModifyAccessDialogViewModel(IProcessesHelper processHelper,
      IEchoingServiceAdapter echoingServiceAdapter, 
      INdFileExplorerAdapter ndFileExplorerAdapter, 
      IExceptionLogger exceptionLogger,
      IDialogFactory dialogFactory,
      ViewModelFactory viewModelFactory,
      GroupTypesSelectorViewModel groupTypesSelectorViewModel)
    {
      this.echoingServiceAdapter = echoingServiceAdapter;
      this.ndFileExplorerAdapter = ndFileExplorerAdapter;
      this.exceptionLogger = exceptionLogger;
      this.viewModelFactory = viewModelFactory;
      this.dialogFactory = dialogFactory;
      
      this.GroupTypesSelectorViewModel = groupTypesSelectorViewModel;
      permissionListItems = new ReactiveList<PermissionListItemViewModel>{ChangeTrackingEnabled = true};
      accessListItems = new ReactiveList<IAccessListItem> { ChangeTrackingEnabled = true };
      cabinetUserGroups = new List<GroupAccessListItemViewModel>();
      // Level given to a newly added entry unless its group type overrides it; see
      // SelectUserGroupOrUserCommand.
      SelectedAccessLevel = AccessLevel.V;

      OpenHelpLink = ReactiveCommand.Create().
      OnExecuteCompleted(_ => processHelper.StartProcess(HELP_LINK));
      
      var whenListItemSelected = this.WhenAnyValue(vm => vm.SelectedAccessListItem);

      // Choosing a row to add clears the permission selection, so only one of the two lists has a
      // selection at a time. A Custom level copied from a permission entry is reset to V so it
      // isn't carried over to the next added entry.
      whenListItemSelected.Where(value => value != null)
        .SubscribeUISafe(_ =>
        {
          SelectedPermissionListItem = null;
          if (SelectedAccessLevel == AccessLevel.Custom)
            SelectedAccessLevel = AccessLevel.V;
        }, exceptionLogger)
        .DisposeWith(this);

      var whenPermissionItemSelected = this.WhenAnyValue(vm => vm.SelectedPermissionListItem);

      // Selecting an entry mirrors its level into the picker. The picker is locked for persistent
      // entries and for Custom ones, and the tooltip explains only the Custom case.
      whenPermissionItemSelected.Where(value => value != null)
        .SubscribeUISafe(value =>
        {
          SelectedAccessListItem = null;
          SelectedAccessLevel = value.AccessLevel;
          IsAccessLevelEnabled = !value.Persistent && value.AccessLevel != AccessLevel.Custom;
          ShowAccessLevelDisabledToolTip = value.AccessLevel == AccessLevel.Custom;
        }, exceptionLogger)
        .DisposeWith(this);

      // With no entry selected the picker sets the level for additions, so it must be usable
      // again.
      whenPermissionItemSelected.Where(value => value == null)
        .SubscribeUISafe(value =>
        {
          IsAccessLevelEnabled = true;
        }, exceptionLogger)
        .DisposeWith(this);

      // The inequality check stops a write-back when the level was just copied from the entry on
      // selection. Without it, merely selecting an entry would mark the list as changed.
      this.WhenAnyValue(vm => vm.SelectedAccessLevel)
        .Where(value => SelectedPermissionListItem != null && SelectedPermissionListItem.AccessLevel != value)
        .SubscribeUISafe(value =>
        {
          SelectedPermissionListItem.AccessLevel = value;
          AclHasChanges = true;
        }, exceptionLogger)
        .DisposeWith(this);
      
      // AccessListCanBeFrozen is read at the moment of emission, so toggling the freeze flag
      // counts as an edit only while freezing is optional for this cabinet.
      this.WhenAnyValue(vm => vm.IsAccessListFrozen)
        .Where(_ => AccessListCanBeFrozen)
        .SubscribeUISafe(value =>
        {
          AclHasChanges = true;
        }, exceptionLogger)
        .DisposeWith(this);
      
      // Enabled only when the selected row is a group that CanBeExpanded; user rows fail the cast
      // and give false.
      ShowGroupMembers = ReactiveCommand.Create(whenListItemSelected.Select(item => item != null && (((item as GroupAccessListItemViewModel)?.CanBeExpanded ?? false))));
      // A group passed as the command parameter takes priority over the current selection.
      ShowGroupMembers.SubscribeUISafe(group => { LoadGroupMembers((@group ?? SelectedAccessListItem) as GroupAccessListItemViewModel); }, exceptionLogger).DisposeWith(this);
      HideGroupMembers = ReactiveCommand.Create(this.WhenAnyValue(vm => vm.PopulatedGroup).Select(group => group != null));
      HideGroupMembers.SubscribeUISafe(group =>
      {
        // Returns to the group list of the type chosen in the selector, not necessarily the one
        // shown before the members were opened.
        SelectGroupsForShowing(groupTypesSelectorViewModel.SelectedGroupType.UserGroupType);
        // Setting false then true forces a change notification, since RaiseAndSetIfChanged ignores
        // a write of the same value.
        IsAccessListFocused = false;
        IsAccessListFocused = true;
      }, exceptionLogger).DisposeWith(this);

      // Re-evaluated on each selection change and each change in entry count. It stays disabled
      // when any entry's User already equals the selected row's Id, which prevents duplicate
      // entries.
      SelectUserGroupOrUserCommand = ReactiveCommand.Create(whenListItemSelected.Select(_ => Unit.Default)
        .Merge(PermissionListItems.CountChanged.Select(_ => Unit.Default))
        .Select(_ => SelectedAccessListItem != null && PermissionListItems.All(i => i.NdDocumentPermission.User != SelectedAccessListItem.Id)));
      SelectUserGroupOrUserCommand.SubscribeUISafe(group =>
      {
        var accessLevel = SelectedAccessLevel;
        // External groups are forced to VE, and the picker shows it too. CabinetDefault groups get
        // Custom. Other rows take the picker's level; for example, with the picker at V, adding an
        // external group adds an entry at VE.
        if ((SelectedAccessListItem as GroupAccessListItemViewModel)?.UserGroupType is UserGroupType newGroupUserType)
        {
          switch (newGroupUserType)
          {
            case UserGroupType.External:
              {
                SelectedAccessLevel = AccessLevel.VE;
                accessLevel = AccessLevel.VE;
              }
              break;

            case UserGroupType.CabinetDefault:
              accessLevel = AccessLevel.Custom;
              break;
          }
        }

        PermissionListItems.Add(viewModelFactory.CreatePermissionListItemViewModel(SelectedAccessListItem, accessLevel));
        AclHasChanges = true;
      }, exceptionLogger).DisposeWith(this);
      
      // Enabled only for a selected, non-persistent entry while more than one entry exists. With a
      // single entry left it is disabled, so this command can never empty the list.
      DeselectUserGroupOrUserCommand = ReactiveCommand.Create(whenPermissionItemSelected.Select(_ => Unit.Default)
        .Merge(PermissionListItems.CountChanged.Select(_ => Unit.Default))
        .Select(_ => SelectedPermissionListItem != null && !SelectedPermissionListItem.Persistent && PermissionListItems.Count > 1));
      DeselectUserGroupOrUserCommand.SubscribeUISafe(group =>
      {
          PermissionListItems.Remove(SelectedPermissionListItem);
          AclHasChanges = true;
      }, exceptionLogger).DisposeWith(this);
      
      // Changing the group type in the selector replaces the visible rows and closes any open
      // member view.
      groupTypesSelectorViewModel.WhenAnyValue(i => i.SelectedGroupType).SubscribeUISafe(type =>
      {
        SelectGroupsForShowing(type.UserGroupType);
      }, exceptionLogger).DisposeWith(this);

      // Focusing a row makes it the selection; a parameter that isn't an IAccessListItem clears
      // the selection instead.
      AccessListItemGotFocusCommand = ReactiveCommand.Create();
      AccessListItemGotFocusCommand.SubscribeUISafe(item =>
      {
        SelectedAccessListItem = item as IAccessListItem;
      }, exceptionLogger).DisposeWith(this);

      PermissionListSelectFirstItemCommand = ReactiveCommand.Create();
      PermissionListSelectFirstItemCommand.SubscribeUISafe(item =>
      {
        SelectedPermissionListItem = item as PermissionListItemViewModel;
      }, exceptionLogger).DisposeWith(this);
      
      // CanExecute follows AclHasChanges exactly, so Accept is disabled until the first edit.
      AcceptChangesCommand = ReactiveCommand.Create(this.WhenAnyValue(vm => vm.AclHasChanges).Select(value => value));
      AcceptChangesCommand.SubscribeUISafe(item =>
      {
        AcceptChanges();
      }, exceptionLogger).DisposeWith(this);
      
      ViewUnloaded = ReactiveCommand.Create();
      ViewUnloaded.SubscribeSafe(_ =>
      {
        // Saves the current size under the class name, the same key the constructor loads with.
        ndFileExplorerAdapter.SaveDialogViewProperties(GetType().Name, DialogVisualParameters);
      }, exceptionLogger);
      
      // Restores the size saved for this class name, falling back to the shared default instance.
      DialogVisualParameters = ndFileExplorerAdapter.LoadDialogViewProperties(GetType().Name) ?? dialogDefaultVisualParameter;

      IsAccessListFocused = true;
    }

    /// <summary>
    /// Finds the current user's membership entry for the repository whose Guid equals repositoryId
    /// and reports whether its UserType is External. It returns false when the membership, its
    /// repositories or a matching repository is missing. It waits on the membership task via Result
    /// and is called from the background work in LoadGroupMembers.
    /// </summary>
    private bool CheckUserIsExternal(string repositoryId)
    {
      var membership = this.ndFileExplorerAdapter.GetMembership(null).Result;
      var repositories = membership?.Repositories;
      var currentRepo = repositories?.FirstOrDefault(repo=>repo.Guid.Equals(repositoryId));
      if (currentRepo == null)
      {
        return false;
      }

      var userType = currentRepo.UserType;

      return userType.Equals(UserType.External);
    }

    /// <summary>
    /// Resets both lists and the cached groups, then starts the load. An empty or null cabinetId
    /// skips loading and yields a null result, which ends in the failed state.
    /// </summary>
    public void Initialize(string cabinetId, StorageItemInfo initialAccessSource, IEnumerable<NdDocumentPermission> sourceSecurityPermissions, IList<ProfileValue> profileValues, bool isContainerModifyAccess)
    {
      AccessListItems?.Clear();
      PermissionListItems?.Clear();
      cabinetUserGroups.Clear();
      this.isContainerModifyAccess = isContainerModifyAccess;
      
      IsLoading = true;
      
      // Any exception in the loader is logged and turned into a null result, so a missing cabinet
      // and a failed call both reach the same failure branch.
      var whenDataLoaded = string.IsNullOrEmpty(cabinetId) ? Observable.Return((DataLoadingResult) null) :
        Observable.Start(() =>
        {
          var cabinetInfo = echoingServiceAdapter.GetCabinetInfo(cabinetId).ToResultOrException();
          var cabinetSettings = echoingServiceAdapter.GetCabinetSettings(cabinetId).ToResultOrException();
          var cabinetUserGroups = echoingServiceAdapter.GetCabinetUserGroups(cabinetId).ToResultOrException();
          var external = new List<UserGroup>();

          // External groups are only offered when the cabinet has any. If the item lies under a
          // collaborative workspace, only non-hidden external groups holding a permission on that
          // workspace, matched by an ordinal Id comparison, are kept. For example, with external
          // groups A and B and only B on the workspace list, only B is offered. Otherwise every
          // non-hidden external group is kept.
          if (cabinetUserGroups.Any(i => i.External))
          {
            var collabSpaceId = LocationMetadataLoadingHelper.GetParentCollabSpaceId(ndFileExplorerAdapter, initialAccessSource);
            if (!string.IsNullOrWhiteSpace(collabSpaceId))
            {
              var collabSpacePermissions = echoingServiceAdapter.GetItemPermissions(
                                                new StorageItemInfo { Id = collabSpaceId, ItemType = StorageItemType.CollaborativeWorkspace })
                                                .ToResult(null);
              external.AddRange(cabinetUserGroups.Where(i => i.External && !i.Hidden && collabSpacePermissions.Any(j => string.Equals(j.User, i.Id, StringComparison.Ordinal)))); 
            }
            else
            {
              external = cabinetUserGroups.Where(i => i.External && !i.Hidden).ToList();
            }
          }

          // Hidden groups are dropped from both lists. The starting permissions are also computed
          // here, off the UI thread.
          return new DataLoadingResult(cabinetInfo,
                                       cabinetSettings,
                                       cabinetUserGroups.Where(i => !i.External && !i.Hidden).ToList(),
                                       external,
                                       GetDefaultPermissions(initialAccessSource, sourceSecurityPermissions, cabinetInfo, profileValues));
        }).Catch((Exception ex) => { exceptionLogger.Log(ex, true, false); return Observable.Return((DataLoadingResult) null); });
      
      // Observable.Start runs its work once and replays the result, so splitting it into two
      // filtered subscriptions doesn't load the data twice.
      whenDataLoaded.Where(result => result == null).SubscribeUISafe(result =>
      {
        IsDialogLoadingFailed = true;
        IsLoading = false;
      }, exceptionLogger).DisposeWith(this);
      
      whenDataLoaded.Where(result => result != null).SubscribeUISafe(result =>
      {
        // Kept for CheckUserIsExternal when members of an internal-users group are requested
        // later.
        repositoryId = result.CabinetInfo.RepositoryId;
        if (result.ExternalUserGroups.Any())
        {
          // The external tab is revealed only when at least one external group survived the
          // filtering above.
          GroupTypesSelectorViewModel.ShowExternalGroups();
        }
        // The cabinet itself is added as a group row before the internal and external groups.
        cabinetUserGroups.Add(viewModelFactory.CreateGroupAccessListItemViewModel(result.CabinetInfo));
        cabinetUserGroups.AddRange(result.InternalUserGroups.Select(i => viewModelFactory.CreateGroupAccessListItemViewModel(i)));
        cabinetUserGroups.AddRange(result.ExternalUserGroups.Select(i => viewModelFactory.CreateGroupAccessListItemViewModel(i)));
        // The list always opens on internal groups, whatever type the selector held before.
        SelectGroupsForShowing(UserGroupType.Internal);

        // The freeze checkbox appears only if the cabinet allows freezing and the dialog isn't in
        // container mode. With AutoSetACLFreeze the list is shown as frozen and can't be unfrozen,
        // because AccessListCanBeFrozen is false.
        ShowFreezeAclOption = result.CabinetSettings.AclFreezingsAvailable && !isContainerModifyAccess;
        AccessListCanBeFrozen = !result.CabinetSettings.AutoSetACLFreeze;
        IsAccessListFrozen = result.ItemPermissionsInfo.IsFrozen || result.CabinetSettings.AutoSetACLFreeze;
        PermissionListItems.AddRange(result.ItemPermissionsInfo.Permissions.Select(i => viewModelFactory.CreatePermissionListItemViewModel(i)));

        IsDialogLoadingFailed = false;
        IsLoading = false;
      }, exceptionLogger).DisposeWith(this);
    }

    public GroupTypesSelectorViewModel GroupTypesSelectorViewModel { get; private set; }

    public bool IsLoading
    {
      get => isLoading;
      set => this.RaiseAndSetIfChanged(ref isLoading, value);
    }

    public bool IsDialogLoadingFailed
    {
      get => isDialogLoadingFailed;
      set => this.RaiseAndSetIfChanged(ref isDialogLoadingFailed, value);
    }

    public string LoadingFailedMessage
    {
      get => loadingFailedMessage;
      set => this.RaiseAndSetIfChanged(ref loadingFailedMessage, value);
    }

    public AccessLevel SelectedAccessLevel
    {
      get => selectedAccessLevel;
      set => this.RaiseAndSetIfChanged(ref selectedAccessLevel, value);
    }

    public ReactiveList<IAccessListItem> AccessListItems
    {
      get => accessListItems;
      set => this.RaiseAndSetIfChanged(ref accessListItems, value);
    }

    public ReactiveList<PermissionListItemViewModel> PermissionListItems
    {
      get => permissionListItems;
      set => this.RaiseAndSetIfChanged(ref permissionListItems, value);
    }

    public bool AccessListCanBeFrozen
    {
      get => accessListCanBeFrozen;
      set => this.RaiseAndSetIfChanged(ref accessListCanBeFrozen, value);
    }

    public bool ShowFreezeAclOption
    {
      get => showFreezeAclOption;
      set => this.RaiseAndSetIfChanged(ref showFreezeAclOption, value);
    }

    public bool IsAccessListFrozen
    {
      get => isAccessListFrozen;
      set => this.RaiseAndSetIfChanged(ref isAccessListFrozen, value);
    }

    public string MembersLoadingErrorMessage
    {
      get => membersLoadingErrorMessage;
      set => this.RaiseAndSetIfChanged(ref membersLoadingErrorMessage, value);
    }
    
    public bool IsGropMembersLoadingFailed
    {
      get => isGropMembersLoadingFailed;
      set => this.RaiseAndSetIfChanged(ref isGropMembersLoadingFailed, value);
    }

    public GroupAccessListItemViewModel PopulatedGroup
    {
      get => populatedGroup;
      set => this.RaiseAndSetIfChanged(ref populatedGroup, value);
    }

    public IAccessListItem SelectedAccessListItem
    {
      get => selectedAccessListItem;
      set => this.RaiseAndSetIfChanged(ref selectedAccessListItem, value);
    }

    public PermissionListItemViewModel SelectedPermissionListItem
    {
      get => selectedPermissionListItem;
      set => this.RaiseAndSetIfChanged(ref selectedPermissionListItem, value);
    }
    
    public bool IsAccessLevelEnabled
    {
      get => isAccessLevelEnabled;
      set => this.RaiseAndSetIfChanged(ref isAccessLevelEnabled, value);
    }

    public bool ShowAccessLevelDisabledToolTip
    {
      get => showAccessLevelDisabledToolTip;
      set => this.RaiseAndSetIfChanged(ref showAccessLevelDisabledToolTip, value);
    }

    /// <summary>
    /// Only ever set to true in this class, by adding, removing or re-levelling an entry or by
    /// toggling freeze. It gates AcceptChangesCommand.
    /// </summary>
    public bool AclHasChanges
    {
      get => aclHasChanges;
      set => this.RaiseAndSetIfChanged(ref aclHasChanges, value);
    }

    public bool IsAccessListFocused
    {
      get => isAccessListFocused;
      set => this.RaiseAndSetIfChanged(ref isAccessListFocused, value);
    }

    /// <summary>
    /// Plain property with no change notification. It is read in the constructor and written back
    /// when the view unloads.
    /// </summary>
    public DialogVisualParameters DialogVisualParameters { get; set; }

    public IReactiveCommand<object> ViewUnloaded { get;  private set; }
    public IReactiveCommand<object> OpenHelpLink { get; private set; }
    public IReactiveCommand<object> ShowGroupMembers { get; private set; }
    public IReactiveCommand<object> HideGroupMembers { get; private set; }
    public IReactiveCommand<object> SelectUserGroupOrUserCommand { get; private set; }
    public IReactiveCommand<object> DeselectUserGroupOrUserCommand { get; private set; }
    public IReactiveCommand<object> AccessListItemGotFocusCommand { get; private set; }
    public IReactiveCommand<object> PermissionListSelectFirstItemCommand { get; private set; }
    public IReactiveCommand<object> AcceptChangesCommand { get; private set; }


    /// <summary>
    /// Picks the starting entries in order. Explicit source permissions are copied as given.
    /// Otherwise, outside container mode, a Folder or Profile gets two entries: the current user
    /// with all rights and the cabinet marked DefaultPermissions. Everything else asks the service
    /// for the default ACL of the container, cabinet and profile values.
    /// </summary>
    private ItemPermissionsInfo GetDefaultPermissions(StorageItemInfo containerAccessSource, IEnumerable<NdDocumentPermission> sourcePermissions, CabinetInfo cabinetInfo, IList<ProfileValue> profileValues)
    {
      if (sourcePermissions != null)
      {
        return new ItemPermissionsInfo() { Permissions = sourcePermissions.ToList() };
      }
      if (!isContainerModifyAccess)
      {
        if (containerAccessSource.ItemType == StorageItemType.Folder ||
            containerAccessSource.ItemType == StorageItemType.Profile)
        {
          var userInfo = echoingServiceAdapter.GetUserInfoById(echoingServiceAdapter.GetCurrentUserId().ToResultOrException()).ToResultOrException();
          return new ItemPermissionsInfo
          {
            Permissions = new List<NdDocumentPermission>
              {
                new NdDocumentPermission
                {
                  Name = userInfo.DisplayName,
                  User = userInfo.Id,
                  View = true,
                  Edit = true,
                  Share = true,
                  Administer = true
                },
                new NdDocumentPermission
                {
                  Name = cabinetInfo.Name,
                  User = cabinetInfo.Id,
                  DefaultPermissions = true
                }
              }
          };
        }
      }
      return echoingServiceAdapter.GetDefaultACL(containerAccessSource.Id, containerAccessSource.ItemType, cabinetInfo, profileValues).ToResultOrException();
    }


    /// <summary>
    /// Immutable carrier that hands the background load's results to the UI-thread subscriber in
    /// one piece.
    /// </summary>
    private class DataLoadingResult
    {
      public DataLoadingResult(CabinetInfo cabinetInfo, NdCabinetSettings cabinetSettings, IList<UserGroup> internalUserGroups, IList<UserGroup> externalUserGroups, ItemPermissionsInfo itemPermissionsInfo)
      {
        CabinetInfo = cabinetInfo;
        CabinetSettings = cabinetSettings;
        InternalUserGroups = internalUserGroups;
        ExternalUserGroups = externalUserGroups;
        ItemPermissionsInfo = itemPermissionsInfo;
      }
      
      public CabinetInfo CabinetInfo { get; }
      public NdCabinetSettings CabinetSettings { get; }
      public IList<UserGroup> InternalUserGroups { get; }
      public IList<UserGroup> ExternalUserGroups { get; }
      public ItemPermissionsInfo ItemPermissionsInfo { get; }
    }

    /// <summary>
    /// Sets PopulatedGroup first so HideGroupMembers becomes available even if loading fails. The
    /// old rows are cleared and the loading state is shown before the fetch starts.
    /// </summary>
    private void LoadGroupMembers(GroupAccessListItemViewModel group)
    {
      PopulatedGroup = group;
      AccessListItems.Clear();
      IsLoading = true;
      IsGropMembersLoadingFailed = false;
      IsAccessListFocused = true;

      var whenMembersLoaded = Observable.Start(() => {
        // An external user asking for the internal-users group gets a message and no member list,
        // and the service isn't queried. Any other request fetches the members, and an exception
        // becomes the not-completely-loaded message.
        return (group.IsInternalUsersGroup && CheckUserIsExternal(repositoryId)) ? 
          new MembersLoadingResult(Resources.ExternalUserNotPermissionsToSeeGroupMembers, null) :
          new MembersLoadingResult(string.Empty, echoingServiceAdapter.GetUserGroupMembers(group.Id).ToResultOrException());
      }).Catch((Exception ex) =>
      {
        exceptionLogger.Log(ex, true, false);
        return Observable.Return(new MembersLoadingResult(Resources.InformationWasNotLoadedCompletelyCaption, null));
      });
      
      // A null member list, whether refused or failed, shows the error text in place of the rows.
      whenMembersLoaded.Where(result => result?.NdUserInfoes == null).SubscribeUISafe(result =>
      {
        MembersLoadingErrorMessage = result.ErrorMessage;
        IsGropMembersLoadingFailed = true;
        IsLoading = false;
      }, exceptionLogger).DisposeWith(this);
      
      whenMembersLoaded.Where(result => result?.NdUserInfoes != null).SubscribeUISafe(result =>
      {
        // Members are sorted by header ignoring case, so "bob" comes before "Carol".
        AccessListItems.AddRange(result.NdUserInfoes.Select(i => viewModelFactory.CreateUserAccessListItemViewModel(i)).OrderBy(item => item.AccessListItemHeader, StringComparer.OrdinalIgnoreCase));
        IsLoading = false;
      }, exceptionLogger).DisposeWith(this);
    }

    /// <summary>
    /// Leaves any member view, clears the member error flag and shows the cached groups of the
    /// given type, sorted by header ignoring case.
    /// </summary>
    private void SelectGroupsForShowing(UserGroupType groupType)
    {
      IsGropMembersLoadingFailed = false;
      PopulatedGroup = null;
      AccessListItems.Clear();
      AccessListItems.AddRange(cabinetUserGroups.Where(i => i.UserGroupType == groupType).OrderBy(item => item.AccessListItemHeader, StringComparer.OrdinalIgnoreCase));

      // Toggles focus so the view re-focuses even when the flag was already true.
      IsAccessListFocused = false;
      IsAccessListFocused = true;
    }

    private void AcceptChanges()
    {
      // When freezing isn't optional or the option is hidden, there is nothing to confirm, so the
      // dialog closes accepted.
      if (!AccessListCanBeFrozen || !ShowFreezeAclOption)
      {
        CloseDialogCommand.Execute(true);
        return;
      }

      // Only an unfrozen list triggers the confirmation. If it isn't confirmed (res not true), the
      // dialog stays open. On confirmation, the freeze choice made in that dialog is applied
      // before closing.
      if (IsAccessListFrozen == false)
      {
        var viewModel = viewModelFactory.CreateFreezAclConfirmationDialogViewModel();
        var res = dialogFactory.ShowDialog<FreezAclConfirmation>(viewModel);

        if (res == true)
        {
          IsAccessListFrozen = viewModel.FreezeAccessList;
          CloseDialogCommand.Execute(true);
            return;
        }
      }
      else
      {
        // An already frozen list closes without asking.
        CloseDialogCommand.Execute(true);
      }
    }
  }
}
