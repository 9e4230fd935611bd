/*
 * Presents one user from a directory lookup as an access list item of the User kind that cannot be
 * expanded, and fetches its tooltip, the user's email, only on demand.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using NdUserInfo = ZentaNor.Rest.Client.DTO.NdUserInfo;

namespace ZentaNor.Client.Presentation.ViewModels.ModifyAccess
{
	public class UserAccessListItemViewModel : ViewModelReactiveObject, IAccessListItem
	{
		private readonly IEchoingServiceAdapter echoingServiceAdapter;

		public UserAccessListItemViewModel(IEchoingServiceAdapter echoingServiceAdapter, LazyToolTipViewModel lazyToolTipViewModel)
		{
			this.echoingServiceAdapter = echoingServiceAdapter;
			LazyToolTipViewModel = lazyToolTipViewModel;
			// The tooltip is wired before Initialize runs; it still works because GetUserToolTip
			// reads Id only when the tooltip is asked for.
			LazyToolTipViewModel.Initialize(GetUserToolTip);
		}

		public void Initialize(NdUserInfo userInfo)
		{
			Id = userInfo.Id;
			// The display name serves both as the internal name, which a permission row later uses
			// for its own header, and as this item's header.
			InternalName = userInfo.DisplayName;
			AccessListItemHeader = userInfo.DisplayName;
		}

		private string GetUserToolTip() => echoingServiceAdapter.GetUserInfoById(Id).ToResultOrException().Email;

		public string Id { get; private set; }
		public string InternalName { get; private set; }
		public string AccessListItemHeader { get; private set; }
		public AccessListItemType AccessListItemType => AccessListItemType.User;
		public bool CanBeExpanded => false;
		public LazyToolTipViewModel LazyToolTipViewModel { get; private set; }
	}
}
