/*
 * Drives the insert-attachment dialog by configuring a shared repository browser, turning the
 * user's document, version and attachment selection into an insert result, and persisting the
 * dialog's layout and navigation state. The constructor sets the browser's flags and captions,
 * wires the commands, and then restores saved visual parameters, which can replace the default
 * insert type. Opening a selection through the browser list raises its ProcessDocuments command,
 * which calls OnInsert. OnInsert runs the DLP check, records recent locations, fills Model with
 * the items that passed, and closes the dialog with a result mapped from InsertAttachmentType. On
 * unload, the insert type and browser UI state go into the static DialogVisualParameters and are
 * saved under this type's name, the same key used to load them.
 */
namespace ZentaNor.Client.Presentation.ViewModels
{
  using ZentaNor.Client.Common.Contracts.Interfaces;
  using ZentaNor.Client.Common.Contracts.Models;
  using ZentaNor.Client.Common.Infrastructure;
  using ZentaNor.Client.Presentation.Helpers;
  using ZentaNor.Client.Presentation.Properties;
  using ZentaNor.Client.Presentation.Tools;
  using ZentaNor.Client.Presentation.ViewModels.DocumentDetailsPanel;
  using ZentaNor.Client.Presentation.ViewModels.ItemContent.DirectoryContent;
  using ZentaNor.Client.Presentation.Views;
  using ZentaNor.Rest.Contracts.Enums.V2;
  using ZentaNor.Rest.Contracts.Models;
  using ReactiveUI;
  using System;
  using System.Collections.Generic;
  using System.Collections.Specialized;
  using System.Linq;
  using System.Reactive.Linq;

  /// <summary>
  /// View model for <see cref="InsertAttachmentDialog"/>.
  /// </summary>
  public class InsertAttachmentViewModel : DialogReactiveObject
  {
    private readonly RepositoryBrowserViewModel browserViewModel;
    private readonly IEchoingServiceAdapter adapter;
    private readonly IExceptionLogger exceptionLogger;
    private readonly INdFileExplorerAdapter ndFileExplorerAdapter;
    private readonly IMessageProvider messageProvider;
    private readonly ICabinetManagementAdapter cabinetManagementAdapter;
    private readonly ITaskFactoryHelper taskFactoryHelper;
    private readonly IDlpRuleChecker dlpRuleChecker;
    private readonly IDialogFactory dialogFactory;
    /// <summary>
    /// Backing field for InsertAttachmentType; CheckDlpAttachRule reads both the property and this
    /// field, and both hold the same value.
    /// </summary>
    private InsertAttachmentType insertAttachmentType;
    private MtObservableCollection<DirectoryContentItemViewModel> selectedItems;

    /// <inheritdoc/>
    public InsertAttachmentViewModel(
      IExceptionLogger exceptionLogger,
      IEchoingServiceAdapter adapter,
      RepositoryBrowserViewModel browserViewModel,
      INdFileExplorerAdapter ndFileExplorerAdapter,
      IMessageProvider messageProvider,
      ICabinetManagementAdapter cabinetManagementAdapter,
      ITaskFactoryHelper taskFactoryHelper,
      IDlpRuleChecker dlpRuleChecker,
      IDialogFactory dialogFactory)
    {
      this.browserViewModel = browserViewModel;
      this.adapter = adapter;
      this.exceptionLogger = exceptionLogger;
      this.ndFileExplorerAdapter = ndFileExplorerAdapter;
      this.messageProvider = messageProvider;
      this.cabinetManagementAdapter = cabinetManagementAdapter;
      this.taskFactoryHelper = taskFactoryHelper;
      this.dlpRuleChecker = dlpRuleChecker;
      this.dialogFactory = dialogFactory;
      // Only a starting value: InitializeVisualParameters, called at the end of the constructor,
      // replaces it with the saved or default type.
      this.InsertAttachmentType = InsertAttachmentType.InsertAttachmentOnly;
      this.IsDeliverSecuredLinkEnabled = adapter.GetDeliverSecuredLinkEnabled();

      this.browserViewModel.NavigationTreeViewModel.ShowEmailProducingMenuItems = false;
      this.browserViewModel.NdItemsListViewModel.ShouldConfirmCheckedOutDocuments = true;
      this.browserViewModel.NdItemsListViewModel.ShouldConfirmDocumentContentActuality = true;
      this.browserViewModel.NdItemsListViewModel.CheckedOutDocumentsConfirmationMessage = Resources.DocumentCheckedOutConfirmation;
      this.browserViewModel.NdItemsListViewModel.CustomColumnsViewType = CustomColumnsViewType.Emailing;
      this.browserViewModel.NdItemsListViewModel.ShowEmailProducingMenuItems = false;
      this.browserViewModel.SearchViewModel.ShowExtendedDocumentTypesFiltersOnAdvancedSearch = true;

      this.ViewLoaded = ReactiveCommand.Create();
      this.ViewLoaded.SubscribeSafe(_ => this.OnViewLoaded(), exceptionLogger);

      this.ViewUnloaded = ReactiveCommand.Create();
      this.ViewUnloaded.SubscribeSafe(
        _ =>
        {
          // Copies the current type and browser layout into the static parameters before saving,
          // so the next dialog reopens with the same choice.
          InsertAttachmentViewModel.DialogVisualParameters.InsertAttachmentType = this.InsertAttachmentType;
          this.BrowserViewModel.CopyUiStateToDialogVisualParameters(InsertAttachmentViewModel.DialogVisualParameters);
          ndFileExplorerAdapter.SaveDialogViewProperties(this.GetType().Name, InsertAttachmentViewModel.DialogVisualParameters);

          // Save navigation settings
          adapter.UpdateWorkspacesDefaultView(this.BrowserViewModel.NdItemsListViewModel.WorkspacesViewType);
        },
        exceptionLogger);

      // Enabled only while no directory is loading, an item is selected, and no selected item is
      // being renamed.
      this.InsertAttachmentCommand = this.WhenAnyValue(
          x => x.BrowserViewModel.NdItemsListViewModel.IsLoadingDirectoryContent,
          x => x.BrowserViewModel.NdItemsListViewModel.SelectedItem,
          x => x.BrowserViewModel.NdItemsListViewModel.HasSelectedItemWithActiveRenamingProcess,
          (isLoading, item, hasSelectedItemWithActiveRenamingProcess) =>
              !isLoading && item != null && !hasSelectedItemWithActiveRenamingProcess)
          .DistinctUntilChanged()
          .ToCommand()
          .OnExecuteCompleted(_ =>
          {
            // If the details panel shows a versions section while visible and opened, only the
            // checked versions are opened; otherwise the list's plain Open runs on the current
            // selection.
            var documentItem = this.browserViewModel.DetailsPanelViewModel.Sections.OfType<VersionsSectionViewModel>().FirstOrDefault();
            if (documentItem?.Versions != null &&
                this.browserViewModel.DetailsPanelViewModel.IsDetailsPanelVisible &&
                this.browserViewModel.DetailsPanelViewModel.IsDetailsPanelOpened)
            {
              this.browserViewModel.NdItemsListViewModel.OpenVersions.Execute(
                  documentItem.Versions.Items.OfType<VersionItemViewModel>()
                      .Where(item => item.IsChecked)
                      .ToList());
            }
            else
            {
              this.browserViewModel.NdItemsListViewModel.Open.Execute(null);
            }
          });

      // skipInitial is true, so this fires only on later replacements of the SelectedItems
      // collection. The handler's target is the collection that ActiveRepositoryBrowserItems
      // returns when the constructor runs.
      this.browserViewModel.ObservableForProperty(x => x.NdItemsListViewModel.SelectedItems, false, true)
        .SubscribeUISafe(this.ActiveRepositoryBrowserItems.SelectedItemsChanged, exceptionLogger);

      // WhenAnyValue emits the current value on subscribe, so from then on this replaces the
      // earlier true setting. Checked-out confirmation stays on only for InsertAttachmentOnly and
      // InsertWhicheverAllowed.
      this.WhenAnyValue(
          x => x.InsertAttachmentType,
          attachmentType => attachmentType == InsertAttachmentType.InsertAttachmentOnly
              || attachmentType == InsertAttachmentType.InsertWhicheverAllowed)
        .SubscribeUISafe(
          result => this.browserViewModel.NdItemsListViewModel.ShouldConfirmCheckedOutDocuments = result,
          exceptionLogger);

      // Folders can be selected only when the type is InsertWhicheverAllowed or DocumentInfoOnly.
      this.WhenAnyValue(
          x => x.InsertAttachmentType,
          attachmentType => attachmentType == InsertAttachmentType.InsertWhicheverAllowed
              || attachmentType == InsertAttachmentType.DocumentInfoOnly)
        .SubscribeUISafe(
          result => this.browserViewModel.NdItemsListViewModel.AllowContainerSelection = result,
          exceptionLogger);

      this.OpenWebApp = ReactiveCommand.Create().OnExecuteCompleted(_
        => this.CloseDialog(InsertAttachmentDialogResult.OpenWebApp));

      this.browserViewModel.NdItemsListViewModel.VersionDetailDialogApplyButtonCaption = Resources.InsertAttachmentButtonCaption;
      this.browserViewModel.NdItemsListViewModel.OpenButtonCaption = Resources.InsertButtonCaption;
      this.browserViewModel.NavigationTreeViewModel.ShowBrowseLocal = false;
      this.browserViewModel.NdItemsListViewModel.EnableMultiSelect = true;
      this.browserViewModel.NdItemsListViewModel.IncludeAttachments = true;
      this.browserViewModel.NdItemsListViewModel.EnableMultiSelectedContextMenu = true;
      this.browserViewModel.NdItemsListViewModel.ShowOpenContextMenuItem = false;
      this.browserViewModel.NdItemsListViewModel.VersionMenuItemCaption = Resources.VersionsAndAttachmentsContextMenuItem;
      this.browserViewModel.NdItemsListViewModel.VersionDetailsDialogTitle = Resources.VersionsAndAttachmentsCaption;
      // Opening a folder from the list moves the navigation tree to that child folder instead of
      // inserting it. Non-DirectoryContentItemViewModel arguments are ignored.
      this.browserViewModel.NdItemsListViewModel.OnDirectorySelected = ReactiveCommandHelper.CreateSyncCommand(item =>
      {
        if (item is DirectoryContentItemViewModel itemViewModel)
        {
          this.browserViewModel.NavigationTreeViewModel.SelectPopulatedDirectoryChildItem(itemViewModel.Model.Id);
        }
      });
      // The list calls this with its selection; anything other than SelectedDocumentsDataModel
      // arrives as null and OnInsert does nothing.
      this.browserViewModel.NdItemsListViewModel.ProcessDocuments = ReactiveCommand.Create()
        .OnExecuteCompleted(selectionData => this.OnInsert(selectionData as SelectedDocumentsDataModel));

      // Runs after the InsertAttachmentType subscriptions exist, so the restored type also updates
      // the confirmation and container-selection flags.
      this.InitializeVisualParameters();
    }

    /// <summary>
    /// Raises a change notification for ActiveRepositoryBrowserItems, so bindings read the
    /// selection again.
    /// </summary>
    private void SelectedItems_OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      this.RaisePropertyChanged(x => x.ActiveRepositoryBrowserItems);
    }

    /// <summary>
    /// Clears any earlier search, then applies the saved workspaces view and navigation location to
    /// the browser.
    /// </summary>
    private void OnViewLoaded()
    {
      this.BrowserViewModel.SearchViewModel.SearchText = string.Empty;
      var navigationSettings = NavigationSettingsHelper.GetNavigationSettings(this.adapter, this.exceptionLogger);
      this.BrowserViewModel.NdItemsListViewModel.WorkspacesViewType = navigationSettings.WorkspacesDefaultView;

      this.BrowserViewModel.NavigationTreeViewModel.LoadNavigationItems(
          navigationSettings.OutlookAttachNavigation,
          navigationSettings.WorkspacesNavigationCabinet);
    }

    /// <summary>
    /// Model is not assigned in this class, so it must be set before an insert runs, because this
    /// method writes the selected items to it.
    /// </summary>
    private void OnInsert(SelectedDocumentsDataModel selectionData)
    {
      if (selectionData == null)
      {
        return;
      }

      this.exceptionLogger.Process(() =>
      {
        // A null SelectedItems becomes an empty list. Versions keep their version number, and
        // attachments added below carry only their id.
        var selectedDocuments =
                selectionData.SelectedItems?.Select(item => new EnvelopeIdDescription
                {
                  StringRepresentation = item.StorageItem.Id,
                  VersionNumber = item.VersionNumber
                }).ToList()
                ?? new List<EnvelopeIdDescription>();
        if (selectionData.SelectedAttachmentItems != null)
        {
          selectedDocuments.AddRange(selectionData.SelectedAttachmentItems.Select(attachment =>
                        new EnvelopeIdDescription
                        {
                          StringRepresentation = attachment.StorageItem.Id
                        }));
        }

        // Stops before any recent-location update or dialog close when every item is blocked or
        // the user declines the partial-insert confirmation.
        if (!CheckDlpAttachRule(selectedDocuments, out var dlpResult))
        {
          return;
        }

        // Runs in the background with its own catch, so failing to record the recent workspace is
        // only logged and does not stop the insert.
        this.taskFactoryHelper.StartNew(() =>
        {
          try
          {
            var workspace = this.BrowserViewModel.NavigationTreeViewModel.PopulatedDirectory.GetParentWorkspace();
            var cabinet = this.BrowserViewModel.NavigationTreeViewModel.PopulatedDirectory.GetParentCabinet();

            if (workspace != null && cabinet != null)
            {
              this.cabinetManagementAdapter.AddWorkspaceToRecent(cabinet.Id, workspace.Id);
            }
          }
          catch (Exception exception)
          {
            this.exceptionLogger.Log(exception);
          }
        });

        // Reads PopulatedDirectory directly, so a populated directory is expected whenever an
        // insert happens.
        var locationInfo = new RecentLocationStorageInfo(this.BrowserViewModel.NavigationTreeViewModel.PopulatedDirectory.Model)
        {
          Path = PathGeneratorHelper.ConvertPathItemsToSolidPath(this.browserViewModel.AddressBarItems)
        };

        this.ndFileExplorerAdapter.UpdateRecentLocation(locationInfo);
        NavigationSettingsHelper.SaveNavigationLocation(
            this.BrowserViewModel.NavigationTreeViewModel.PopulatedDirectory,
            this.ndFileExplorerAdapter,
            this.exceptionLogger);

        // Keeps only the items that passed. Attachments match on id alone, while versions must
        // match both id and version number. For example, if 3 versions are selected and 1 fails, 2
        // are kept.
        Model.SelectedAttachments = selectionData.SelectedAttachmentItems?
            .Where(attachment => dlpResult.PassedDocuments.Any(checkResult => attachment.StorageItem.Id.Equals(checkResult.DocumentId))).ToList();
        Model.SelectedVersions = selectionData.SelectedItems?
            .Where(item => dlpResult.PassedDocuments.Any(checkResult => item.StorageItem.Id.Equals(checkResult.DocumentId) && item.VersionNumber == checkResult.VersionNumber)).ToList();
        Model.SelectedContainers = selectionData.SelectedContainers;
        Model.AreSpecificVersionSelected = selectionData.AreSpecificVersionSelected;
        Model.DocumentsLocation = BrowserViewModel?.NavigationTreeViewModel?.PopulatedDirectory?.Model;
        CloseDialog(InsertAttachmentTypeToDoalogResult(InsertAttachmentType));
      });
    }

    /// <summary>
    /// Returns false when the insert must stop. dlpResult holds the passed and failed documents
    /// that OnInsert uses to filter the selection.
    /// </summary>
    private bool CheckDlpAttachRule(List<EnvelopeIdDescription> selectedDocuments, out BulkDlpRuleCheckResult dlpResult)
    {
      // Null when the populated directory has no parent repository; the null is still passed to
      // the checker.
      string repositoryId = BrowserViewModel.NdItemsListViewModel.PopulatedDirectory.GetParentRepository()?.Id;

      // The DLP rule is checked only for InsertAttachmentOnly and InsertWhicheverAllowed. Every
      // other type inserts no file content, so each selected item is marked as passed with its own
      // id and version.
      dlpResult = InsertAttachmentType != InsertAttachmentType.InsertAttachmentOnly
          && insertAttachmentType != InsertAttachmentType.InsertWhicheverAllowed
          ? new BulkDlpRuleCheckResult { PassedDocuments = selectedDocuments.Select(documentId =>
            new DlpRuleCheckResult
            {
              DocumentId = documentId.StringRepresentation,
              PassedDlpRuleCheck = true,
              PassedMipCheck = true,
              VersionNumber = documentId.VersionNumber,
            }).ToList() }
          : dlpRuleChecker.CheckRule(
              selectedDocuments,
              DlpRules.AttachDocument,
              repositoryId).ToResult();

      // An empty selection skips this branch. A non-empty selection with nothing passed shows the
      // first failed document's violation and cancels.
      if (selectedDocuments.Any() && !dlpResult.PassedDocuments.Any())
      {
        DlpHelper.ShowViolationMessage(dlpResult.FailedDocuments.FirstOrDefault(), this.dialogFactory);
        return false;
      }

      // A mixed result asks the user whether to go on with only the allowed items.
      // InsertDocumentInfo skips the question and goes on.
      if (dlpResult.FailedDocuments.Any() && this.InsertAttachmentType != InsertAttachmentType.InsertDocumentInfo)
      {
        // show confirmation
        using var confirmationModal = new ConfirmationWindowViewModel
        {
          AutomationIdBasePart = "AttachOnlyAllowedDocumentsConfirmation",
          Text = Resources.AttachOnlyAllowedDocumentsConfirmation,
        };
        if (this.dialogFactory.ShowDialog<ConfirmationWindow>(confirmationModal) != true)
        {
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Maps the insert type to the dialog result; InsertWhicheverAllowed and any unlisted type fall
    /// to InsertAttachment.
    /// </summary>
    private InsertAttachmentDialogResult InsertAttachmentTypeToDoalogResult(InsertAttachmentType insertAttachmentType)
    {
      switch (insertAttachmentType)
      {
        case InsertAttachmentType.InsertDocumentInfo:
          return InsertAttachmentDialogResult.InsertDocumentInfo;
        case InsertAttachmentType.DocumentInfoOnly:
          return InsertAttachmentDialogResult.AppendDocumentInfo;
        case InsertAttachmentType.InsertAttachmentOnly:
          return InsertAttachmentDialogResult.AppendAttachment;
        case InsertAttachmentType.InsertAsSecuredLink:
          return InsertAttachmentDialogResult.InsertAsSecuredLink;
        default:
          return InsertAttachmentDialogResult.InsertAttachment;
      }
    }

    /// <summary>
    /// If setting the result or closing with true throws, the error goes to the logger and the
    /// fallback closes the dialog with false.
    /// </summary>
    private void CloseDialog(InsertAttachmentDialogResult result)
    {
      this.exceptionLogger.Process(
          () =>
          {
            this.Model.Result = result;
            this.CloseDialogCommand.Execute(true);
          },
          () => this.CloseDialogCommand.Execute(false));
    }

    private void InitializeVisualParameters()
    {
      // The static parameters are shared by every instance. A layout saved under this type's name
      // wins; otherwise the insert-attachment default is used.
      DialogVisualParameters =
          this.ndFileExplorerAdapter.LoadDialogViewProperties(this.GetType().Name)
          ?? DialogVisualParameters.InsertAttachmentDialogDefault;

      this.InsertAttachmentType = DialogVisualParameters.InsertAttachmentType;
      this.BrowserViewModel.SetDialogVisualParameters(DialogVisualParameters);
    }

    /// <summary>
    /// Gets or sets the result is an attachment should be inserted.
    /// </summary>
    public InsertAttachmentType InsertAttachmentType
    {
      get => this.insertAttachmentType;
      // Raises a change only when the value differs, which drives the two flag subscriptions in
      // the constructor.
      set => this.RaiseAndSetIfChanged(ref this.insertAttachmentType, value);
    }

    /// <summary>
    /// Gets or sets the model.
    /// </summary>
    public InsertAttachmentModel Model { get; set; }

    /// <summary>
    /// Gets the insert command.
    /// </summary>
    public IReactiveCommand<object> InsertAttachmentCommand { get; private set; }

    /// <summary>
    /// Gets the command to open the web app.
    /// </summary>
    public IReactiveCommand<object> OpenWebApp { get; private set; }

    /// <summary>
    /// Gets the repository browser view model.
    /// </summary>
    public RepositoryBrowserViewModel BrowserViewModel => this.browserViewModel;

    /// <summary>
    /// Gets the active Repository Browser Items selected in the view.
    /// </summary>
    public MtObservableCollection<DirectoryContentItemViewModel> ActiveRepositoryBrowserItems => this.BrowserViewModel.NdItemsListViewModel.SelectedItems;

    /// <summary>
    /// Gets or sets the UI view component visual parameters (size, position, splitter positions, etc.).
    /// </summary>
    public static DialogVisualParameters DialogVisualParameters { get; set; }

    /// <summary>
    /// Gets the view loaded command.
    /// </summary>
    public IReactiveCommand<object> ViewLoaded { get; private set; }

    /// <summary>
    /// Gets the view unloaded command.
    /// </summary>
    public IReactiveCommand<object> ViewUnloaded { get; private set; }

    /// <summary>
    /// Gets a value indicating whether deliver secured link available.
    /// </summary>
    public bool IsDeliverSecuredLinkEnabled { get; private set; }
  }
}
