using System.Collections.ObjectModel;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels.ModifyAccess
{
    /// <summary>
    /// The choice between the internal and the external user groups of the modify access dialog; the external ones are
    /// offered only when the cabinet has some.
    /// </summary>
    public class GroupTypesSelectorViewModel : ReactiveObject
    {
        private GroupTypeViewModel selectedGroupType;

        public GroupTypesSelectorViewModel()
        {
            GroupTypes = new ObservableCollection<GroupTypeViewModel> { new GroupTypeViewModel(UserGroupType.Internal) };
            selectedGroupType = GroupTypes[0];
        }

        public ObservableCollection<GroupTypeViewModel> GroupTypes { get; }

        public GroupTypeViewModel SelectedGroupType
        {
            get => selectedGroupType;
            set => this.RaiseAndSetIfChanged(ref selectedGroupType, value);
        }

        public bool AreExternalGroupsShown => GroupTypes.Count > 1;

        public void ShowExternalGroups()
        {
            if (!AreExternalGroupsShown)
            {
                GroupTypes.Add(new GroupTypeViewModel(UserGroupType.External));
                this.RaisePropertyChanged(nameof(AreExternalGroupsShown));
            }
        }
    }

    /// <summary>
    /// One kind of user groups offered by <see cref="GroupTypesSelectorViewModel"/>.
    /// </summary>
    public class GroupTypeViewModel
    {
        public GroupTypeViewModel(UserGroupType userGroupType)
        {
            UserGroupType = userGroupType;
        }

        public UserGroupType UserGroupType { get; }

        public string Title => UserGroupType.ToString();
    }
}
