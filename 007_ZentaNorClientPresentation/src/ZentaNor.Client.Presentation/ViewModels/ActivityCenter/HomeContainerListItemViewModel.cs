/*
 * Represents one container (envelope) in a Home list and opens the open-document dialog for it
 * when clicked. Initialize must run first, because it stores the StorageItemInfo that the
 * navigation lookup later reads without a null check. A click asks the adapter for the item's path
 * and checks whether the path is usable. The dialog then starts at that path, or at a two-step
 * Home path if the check fails. The dialog's result is turned into web navigation, document open
 * requests or attachment open requests sent through the echoing service adapter. A change to
 * IsFavorite adds or removes the envelope from favorites on a background task.
 */
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Infrastructure.ObtainDocument;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.ObtainDocument;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Common.Properties;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.ViewModels.Renaming;
using ZentaNor.Client.Presentation.Views;
using ZentaNor.IoC.Interfaces;
using ZentaNor.Rest.Contracts.Models;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using ObtainDocumentWorkerRequest = ZentaNor.Client.Common.Contracts.Infrastructure.ObtainDocument.ObtainDocumentWorkerRequest;


namespace ZentaNor.Client.Presentation.ViewModels.ActivityCenter;


public class HomeContainerListItemViewModel : EnvelopeListItemViewModel
{
    #region Fields

    private readonly IDialogFactory dialogFactory;
    private readonly IProcessesHelper processesHelper;
    private readonly IInjectionContainer container;
    private readonly IEchoingServiceAdapter echoingServiceAdapter;
    private readonly IExceptionLogger exceptionLogger;
    private readonly IZentaNorAdapter zentaNorAdapter;

    private bool isFavorite;
    private string extension;
    /// <summary>
    /// Assigned only in Initialize; GetItemPathForNavigation and BuilNavigationPathToItemInHome
    /// dereference it with "!", so a click before Initialize fails there.
    /// </summary>
    private StorageItemInfo? storageItemInfo;
    private bool isEnabled;

    #endregion Fields

    public HomeContainerListItemViewModel(
        IExceptionLogger exceptionLogger,
        IZentaNorAdapter zentaNorAdapter,
        IDialogFactory dialogFactory,
        IProcessesHelper processesHelper,
        IInjectionContainer container,
        IEchoingServiceAdapter echoingServiceAdapter)
    {
        this.dialogFactory = dialogFactory;
        this.processesHelper = processesHelper;
        this.container = container;
        this.echoingServiceAdapter = echoingServiceAdapter;
        this.exceptionLogger = exceptionLogger;
        this.zentaNorAdapter = zentaNorAdapter;

        // Both are set before the subscription below exists, so these starting values do not send
        // an AddFavorites call.
        IsFavorite = true;
        IsEnabled = true;

        // After construction, every change of IsFavorite, for example from a star toggle in the
        // view, is pushed to the server by OnIsFavoriteChanged.
        this.ObservableForProperty(x => x.IsFavorite).SubscribeSafe(_ => OnIsFavoriteChanged(), exceptionLogger);

        // The command is disposed together with this view model; every execution opens a fresh
        // dialog through ShowOpenDialog.
        Click = ReactiveCommand.Create().DisposeWith(this);
        Click.SubscribeSafe(_ => ShowOpenDialog(), exceptionLogger);
    }
    public void Initialize(
        StorageItemInfo itemInfo)
    {
        Extension = itemInfo.Extension;
        EnvelopeId = itemInfo.Id;
        DocumentId = itemInfo.Identifier;
        storageItemInfo = itemInfo;
        // Joins identifier and extension with an underscore, so identifier "D1" with extension
        // "docx" gives "D1_docx".
        AutomationId = DocumentId + "_" + Extension;
    }
    public void InitializeDependencies(
        ContainerContextMenuViewModel containerContextMenuViewModel,
        ContainerNameViewModel containerNameViewModel)
    {
        ContainerContextMenuViewModel = containerContextMenuViewModel;
        ContainerNameViewModel = containerNameViewModel;
    }

    private void ShowOpenDialog()
    {
        // A new dialog view model is resolved from the container on each click, so no state
        // carries over from an earlier dialog.
        var openDialogViewModel = container.Resolve<OpenDialogViewModel>();
        var itemPath = GetItemPathForNavigation();
        if (itemPath != null)
        {
            // Each path step becomes its Id, or its Name with whitespace removed when Id is null;
            // for example a step with no Id and the name "My Files" gives "MyFiles".
            openDialogViewModel.CustomNavigationPath = itemPath
                .Select((pathItem) => pathItem.Id ?? NameToNavigationPathId(pathItem.Name))
                .ToList();
            // Tells the dialog to prefer this custom path over any stored location; when the
            // lookup failed and itemPath is null, neither value is set and the dialog uses its own
            // starting point.
            openDialogViewModel.IgnoreLocationIfPathPresents = true;
        }

        openDialogViewModel.Initialize(null);
        // ShowDialog returns a nullable bool, so only an explicit true is acted on; false or null
        // closes the dialog with no further work.
        if (dialogFactory.ShowDialog<OpenDialogWindow>(openDialogViewModel) == true)
        {
            HandleOpenDialogResult(openDialogViewModel);
        }
    }
    private List<NdPathItem>? GetItemPathForNavigation()
    {
        // The adapter call returns a result wrapper; when IsSuccessful is false, the method
        // returns null instead of a path.
        var getItemPathResult = zentaNorAdapter.GetItemPath(storageItemInfo!);
        if (getItemPathResult.IsSuccessful)
        {
            if (CheckNavigationPathIsValid(getItemPathResult.Result!))
            {
                // List.Reverse works in place, so the adapter's result list is itself flipped, and
                // the dialog receives it in the opposite order from the one the adapter returned.
                getItemPathResult.Result!.Reverse();
                return getItemPathResult.Result;
            }
            else
            {
                // Paths rejected by the check are not used; the dialog gets the fixed fallback of
                // Home followed by the item itself.
                return BuilNavigationPathToItemInHome();
            }

        }
        return null;
    }
    private bool CheckNavigationPathIsValid(List<NdPathItem> pathItem)
    {
        // An empty path gives null here, passes all three checks and counts as valid, so the
        // dialog gets an empty custom path.
        var firstInList = pathItem.FirstOrDefault();
        if (firstInList?.Type == StorageItemType.CabinetPersonal)
        {
            // A path that starts at a personal cabinet is valid only if at least one step is
            // something other than the personal cabinet, the bin or either workspace type.
            return pathItem.Any(i => i.Type != StorageItemType.CabinetPersonal &&
            i.Type != StorageItemType.Bin && i.Type != StorageItemType.WorkspaceAll &&
            i.Type != StorageItemType.WorkspaceMy);
        }
        if (pathItem.Any(i => i.Type == StorageItemType.Favorites))
        {
            // A favorites path counts only when it also contains the WorkspaceMy step.
            return pathItem.Any(i => i.Type == StorageItemType.WorkspaceMy);
        }
        // Any other path is valid as long as no step has type Unknown.
        return !pathItem.Any(i => i.Type == StorageItemType.Unknown);
    }
    private List<NdPathItem> BuilNavigationPathToItemInHome()
    {
        // The Home step has only an Id, while the item step carries the item's Id, Name and type
        // from storageItemInfo.
        return new List<NdPathItem>
        {
            new NdPathItem { Id = "Home" },
            new NdPathItem { Id = storageItemInfo!.Id, Name = storageItemInfo.Name, Type = storageItemInfo.ItemType }
        };
    }
    private string NameToNavigationPathId(string name)
    {
        // The pattern matches every single whitespace character, so "Shared Docs 2024" becomes
        // "SharedDocs2024".
        return Regex.Replace(name, @"[\s]", string.Empty);
    }
    private void HandleOpenDialogResult(OpenDialogViewModel dialogViewModel)
    {
        var model = dialogViewModel.Model;

        switch (model.Result)
        {
            // Both results open the Home web page; AdvancedSearch below uses the same helper with
            // a different resource.
            case DialogResult.GotoWebApplication:
            case DialogResult.CloseAndGoTo:
                WebNavigationHelper.GotoNdLocation(echoingServiceAdapter, processesHelper, exceptionLogger,
                    Resources.HomeUrl);
                break;
            case DialogResult.Ok:
                // Ok opens in checkout mode, and each online or print result picks its own
                // ObtainDocumentMode; only PrintThroughOnlineWithLockMode sets isPrintRequest.
                OpenDocument(model, ObtainDocumentMode.Checkout);
                break;
            case DialogResult.OpenThroughOnlineMode:
                OpenDocument(model, ObtainDocumentMode.Online);
                break;
            case DialogResult.OpenThroughOnlineWithLockMode:
                OpenDocument(model, ObtainDocumentMode.OnlineWithLock);
                break;
            case DialogResult.Cancel:
                break;
            case DialogResult.AdvancedSearch:
                WebNavigationHelper.GotoNdLocation(echoingServiceAdapter, processesHelper, exceptionLogger,
                    Presentation.Properties.Resources.AdvancedSearch);
                break;
            case DialogResult.PrintThroughOnlineWithLockMode:
                OpenDocument(model, ObtainDocumentMode.OnlineWithLock, isPrintRequest: true);
                break;
            case DialogResult.PrintOfficial:
                OpenDocument(model, ObtainDocumentMode.PrintCached);
                break;
            default:
                // Any DialogResult not listed here throws; a new value added to the enum must get
                // its own case.
                throw new NotSupportedException();
        }
    }
    private void OpenDocument(
        SelectedDocumentsDataModel model,
        ObtainDocumentMode mode,
        bool isPrintRequest = false)
    {
        // Documents and attachments are handled separately, and both branches run when the model
        // holds both kinds of selection.
        if (model.SelectedItems != null)
        {
            // One request is built per selected document, using its storage Id, version and
            // extension together with the mode chosen by the dialog result.
            var workerRequests = model.SelectedItems.Select(
                info =>
                    new ObtainDocumentWorkerRequest
                    {
                        Id = info.StorageItem!.Id,
                        Version = info.VersionNumber,
                        Extension = info.Extension,
                        Mode = mode,
                        ObtainProcessInitializedPlace =
                            Common.Contracts.Models.Splunk.ObtainProcessInitializedPlace.OpenDialog,
                        IsPrintRequest = isPrintRequest
                    })
                .ToList();
            echoingServiceAdapter.OpenDocuments(workerRequests);
        }
        if (model.SelectedAttachmentItems != null)
        {
            // Attachments always use ReadOnlyEmailAttachment mode, whatever mode was passed in,
            // and they never carry the print flag.
            var workerRequests =
                model.SelectedAttachmentItems
                    .Select(
                        attachmentInfo => new ObtainDocumentWorkerRequest()
                        {
                            AttachmentInfo = attachmentInfo,
                            Extension = attachmentInfo?.Extension,
                            Mode = ObtainDocumentMode.ReadOnlyEmailAttachment,
                            ObtainProcessInitializedPlace =
                                Common.Contracts.Models.Splunk.ObtainProcessInitializedPlace.OpenDialog
                        })
                    .ToList();
            echoingServiceAdapter.OpenReadOnlyAttachments(workerRequests);
        }
    }

    private void OnIsFavoriteChanged()
    {
        // IsFavorite is read when the task runs, not when it changed, so quick toggles may send
        // calls that all see the latest value.
        Task.Run(() =>
        {
            if (IsFavorite)
            {
                // Passes the parent section's header and this item's position in the parent's
                // Items; with no Parent both are null, and an item missing from Items gives -1.
                zentaNorAdapter.AddFavorites(EnvelopeId, null, Parent?.Header, null, Parent?.Items.IndexOf(this));
            }
            else
            {
                zentaNorAdapter.RemoveFavorites(EnvelopeId, null, null);
            }
        });
    }

    #region Public properties

    public string Extension
    {
        get => extension;
        set => this.RaiseAndSetIfChanged(ref extension, value);
    }

    public bool IsFavorite
    {
        get => isFavorite;
        set => this.RaiseAndSetIfChanged(ref isFavorite, value);
    }

    public bool IsEnabled
    {
        get => isEnabled;
        set => this.RaiseAndSetIfChanged(ref isEnabled, value);
    }

    public string DocumentId { get; set; }

    public HomeSectionItemViewModel Parent { get; set; }

    /// <summary>
    /// The icon depends only on the extension, which is first mapped to an item type.
    /// </summary>
    public BitmapSource Image => NdImageProvider.GetImage(StorageItemInfo.TranslateItemTypeFromExtension(Extension));

    public ContainerContextMenuViewModel ContainerContextMenuViewModel { get; private set; }

    public ContainerNameViewModel ContainerNameViewModel { get; private set; }

    /// <summary>
    /// Its public setter allows the command created in the constructor to be replaced.
    /// </summary>
    public IReactiveCommand<object> Click { get; set; }

    #endregion Public properties
}
