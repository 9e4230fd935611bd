/*
 * Configures the shared add-workspace dialog for adding a workspace to favorites. The constructor
 * sets the title and subtitle from resources, and InitializeViewModel supplies the cabinet and
 * lookup options. The base class's CreateWorkspace hook is answered by a call to the cabinet
 * management adapter's favorites method.
 */
using System.Linq.Expressions;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.IoC.Interfaces;
using ZentaNor.Rest.Contracts.Models;
using ReactiveUI;
using ResourcesHelper = ZentaNor.Client.Presentation.Properties.Resources;

namespace ZentaNor.Client.Presentation.ViewModels
{
  public class AddWorkspaceViewModel : BaseAddWorkspaceDialogViewModel
  {
    public AddWorkspaceViewModel(IMessageProvider messageProvider, ViewModelFactory viewModelFactory,
                                 ICabinetManagementAdapter cabinetManagementAdapter, IExceptionLogger exceptionLogger,
                                 IEchoingServiceAdapter echoingServiceAdapter, IDialogFactory dialogFactory,
                                 IInjectionContainer container, IInternetConnectionAdapter internetConnectionAdapter,
                                 IScheduler asyncScheduler)
      : base(messageProvider, viewModelFactory, cabinetManagementAdapter, exceptionLogger, echoingServiceAdapter, dialogFactory, container, internetConnectionAdapter, asyncScheduler)
    {
      DialogTitle    = ResourcesHelper.AddWorkspaceWindowTitle;
      DialogSubTitle = ResourcesHelper.AddWorkspaceToFavoriteWorkspaces;
    }

    /// <summary>
    /// Call this before the dialog is shown. It only stores the cabinet and the two lookup flags in
    /// base-class state, and both flags default to true when omitted.
    /// </summary>
    public void InitializeViewModel(StorageItemInfo cabinet, bool useBeginWithSearch = true, bool includeClosedItems = true)
    {
      SelectedCabinet = cabinet;
      enableLookup = useBeginWithSearch;
      allowClosedLookupValues = includeClosedItems;
    }

    /// <summary>
    /// Returns the adapter's OperationResult unchanged, so the base class handles success or
    /// failure.
    /// </summary>
    protected override OperationResult<StorageItemInfo> CreateWorkspace(string cabinetId, string parentAttributeValue, string childAttributeValue)
    {
      return CabinetManagementAdapter.AddWorkspaceToFavorites(cabinetId, parentAttributeValue, childAttributeValue);
    }
  }
}
