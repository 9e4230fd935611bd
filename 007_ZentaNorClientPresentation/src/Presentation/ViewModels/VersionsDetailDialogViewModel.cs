/*
 * Runs a dialog that lists a document's versions and, when IncludeAttachments is set, its
 * attachments, and lets the user check items and close with an Ok result. Initialize stores the
 * document parameters and calls SetItem. SetItem fetches document info on a worker task and then
 * starts the version and attachment loads, which replace ExistingVersions and ExistingAttachments
 * and set IsVersionsLoaded and IsAttachmentsLoaded. Those flags gate opening and double clicks.
 * Selecting a version fetches its details, and a request counter drops stale replies. Shift-clicks
 * on version check boxes check or uncheck whole ranges using shared index fields, while
 * promote/demote and make-official call the adapter off the UI thread and then reload the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Common.Properties;
using ZentaNor.Client.Presentation.Controls;
using ZentaNor.Client.Presentation.Helpers;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Exceptions;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Contracts.Models.V2;
using ReactiveUI;
using ObservableExtensions = ZentaNor.Client.Presentation.Tools.ObservableExtensions;


namespace ZentaNor.Client.Presentation.ViewModels
{
    public class VersionsDetailDialogViewModel : DialogReactiveObject
    {
        /// <summary>
        /// Sentinel meaning "no index". IndexOfVersion returns it when no row has the number,
        /// CheckRangeStartIndex holds it when no shift range is anchored, and CheckOrUncheckRange
        /// does nothing if either end equals it.
        /// </summary>
        private const int END_POS = -1;
        private const string HELP_LINK = "https://vault.example/helpRedirect.aspx?topic=versions_managing";

        /// <summary>
        /// Fallback size of 900 by 485, used when the adapter returns no saved parameters for this
        /// dialog's type name.
        /// </summary>
        private static readonly DialogVisualParameters dialogDefaultVisualParameter = new DialogVisualParameters { Height = 485d, Width = 900d };

        private readonly IExceptionLogger exceptionLogger;
        private readonly VersionDetailsInfoViewModel versionDetailsViewModel;
        private readonly IMessageProvider messageProvider;
        private readonly IProcessesHelper processesHelper;
        private INdFileExplorerAdapter ndFileExplorerAdapter;
        private readonly ViewModelFactory viewModelFactory;
        private readonly IDlpRuleChecker dlpRuleChecker;
        private readonly IInternetConnectionAdapter internetConnectionAdapter;

        private VersionItemViewModel selectedItem;
        private AttachmentItemViewModel selectedAttachment;
        /// <summary>
        /// Last non-null selection. A null SelectedItem is reverted to it, and re-selecting it does
        /// not reload version details.
        /// </summary>
        private VersionItemViewModel previousSelectedItem;
        private MultiCheckedCollectionViewModel currentDocumentExistingVersions;
        private MultiCheckedCollectionViewModel currentDocumentExistingAttachments;
        private bool versionsLoaded;
        private bool attachmentsLoaded;
        private string documentTypeFilter;
        private string applyButtonCaption;
        /// <summary>
        /// Indexes whose check state a range operation actually changed. SelectOrDeselectRange
        /// consumes a matching index once and returns, so a check change on such a row does not
        /// start or extend a range.
        /// </summary>
        private readonly IList<int> checkedOrUncheckedInRange;
        private DocumentInfo documentInfo;
        private bool enableMultiSelect;
        private bool attachmentsNoneState;
        private bool includeAttachments;
        private bool versionDetailsLoadedWithError;
        /// <summary>
        /// Incremented by every LoadVersionDetailInfo call; a reply whose captured id no longer
        /// equals this value is discarded.
        /// </summary>
        private int versionDetailRequestId;
      

        public VersionsDetailDialogViewModel(
            IExceptionLogger exceptionLogger,
            IMessageProvider messageProvider,
            VersionDetailsInfoViewModel versionDetailsViewModel,
            IProcessesHelper processesHelper,
            INdFileExplorerAdapter ndFileExplorerAdapter,
            IInternetConnectionAdapter internetConnectionAdapter,
            ViewModelFactory viewModelFactory,
            IDlpRuleChecker dlpRuleChecker)
        {
            this.exceptionLogger = exceptionLogger;
            this.messageProvider = messageProvider;
            this.versionDetailsViewModel = versionDetailsViewModel;
            this.processesHelper = processesHelper;
            this.ndFileExplorerAdapter = ndFileExplorerAdapter;
            this.viewModelFactory = viewModelFactory;
            this.dlpRuleChecker = dlpRuleChecker;
            this.internetConnectionAdapter = internetConnectionAdapter;

            // Tracks IsVersionsLoaded on the UI scheduler and starts with false, so
            // OpenVersionCommand stays disabled until the first version load finishes.
            var canOpenVersions =
                this.ObservableForProperty(x => x.IsVersionsLoaded)
                    .Select((change) => change.Value)
                    .ObserveOn(RxApp.MainThreadScheduler)
                    .StartWith(new[] { false });

            // Starts in the loaded state; LoadVersionDetailInfo clears it for each fetch and
            // restores it only for the newest request.
            VersionDetailsViewModel.IsVersionDetailInfoLoaded = true;
            // Empty collection so attachment bindings and CheckedAttachments have a list even when
            // attachments are never loaded.
            currentDocumentExistingAttachments = new MultiCheckedCollectionViewModel(new List<BaseListItemViewModel>());

            versionDetailsViewModel.MakeVersionOfficial = ReactiveCommand.Create();
            // The official-version change runs only if CanSetOfficialVersion is true at the moment
            // the command executes; other executions are dropped.
            versionDetailsViewModel.MakeVersionOfficial.Select(_ => versionDetailsViewModel.CanSetOfficialVersion())
                                   .Where(canSetOfficialVersion => canSetOfficialVersion)
                                   .SubscribeSafe(_ => OnMakeVersionOfficial(), exceptionLogger);

            versionDetailsViewModel.PromoteDemoteCommand = ReactiveCommand.Create();
            versionDetailsViewModel.PromoteDemoteCommand.SubscribeSafe(_ => ChangeVersionLabel(), exceptionLogger);

            // Copies the edited description back to the selected list row, so the list shows what
            // the details panel saved.
            versionDetailsViewModel.UpdateVersionDescription = ReactiveCommand.Create().OnExecuteCompleted(_ => { selectedItem.Description = versionDetailsViewModel.Description; });

            SelectedItemChange = ReactiveCommand.Create();
            SelectedItemChange.SubscribeSafe(SelectionChange, exceptionLogger);

            CheckedChange = ReactiveCommand.Create();
            CheckedChange.SubscribeSafe(OnCheckedItemsChange, exceptionLogger);

            ClearSelectionCommand = ReactiveCommand.Create();
            ClearSelectionCommand.SubscribeSafe(_ => ClearSelection(), exceptionLogger);

            // The command can execute only while IsVersionsLoaded is true, so the dialog cannot be
            // confirmed during a load or reload.
            OpenVersionCommand = ReactiveCommand.Create(canOpenVersions);
            OpenVersionCommand.SubscribeSafe(_ => OpenVersion(), exceptionLogger);

            SpaceClickCommand = ReactiveCommand.Create();
            SpaceClickCommand.SubscribeSafe(ChangeCheckedStatusInFocusedItem, exceptionLogger);

            VersionMouseDoubleClick = ReactiveCommand.Create();
            VersionMouseDoubleClick.SubscribeSafe(_ => VersionDoubleClick(), exceptionLogger);

            AttachmentMouseDoubleClick = ReactiveCommand.Create();
            // Attachment double clicks are ignored while versions are loading or reloading.
            AttachmentMouseDoubleClick.Where(_ => IsVersionsLoaded)
                                      .SubscribeSafe(_ => AttachmentDoubleClick(), exceptionLogger);

            HelpClick = ReactiveCommand.Create();
            HelpClick.SubscribeSafe(_ => OnHelpClick(), exceptionLogger);

            ViewUnloaded = ReactiveCommand.Create();
            ViewUnloaded.SubscribeSafe(_ => OnViewUnloaded(), exceptionLogger);

            // A null selection is replaced by the previous one, so the list keeps a selected row
            // and the details panel keeps its content.
            this.ObservableForProperty(i => i.SelectedItem).Where((version) => version.Value == null)
                                                  .SubscribeUISafe((_) => SelectedItem = previousSelectedItem, exceptionLogger);

            // Only a new non-null selection that differs from the remembered one loads details.
            // The restore done by the previous subscription is filtered out here and does not
            // trigger a second fetch.
            this.ObservableForProperty(i => i.SelectedItem).Where((varsion) => varsion.Value != null && varsion.Value != previousSelectedItem)
                                                  .SubscribeUISafe(_ =>
                                                  {
                                                      previousSelectedItem = SelectedItem;
                                                      LoadVersionDetailInfo();
                                                  }, exceptionLogger);
            // AttachmentsNoneState is true only when the attachment collection exists, loading has
            // finished and it has zero items. For example, a finished load with 0 attachments
            // gives true, while a load still running gives false.
            this.WhenAny(v => v.ExistingAttachments, v => v.IsAttachmentsLoaded,
                        (existingAttachments, isAttachmentsLoaded) => existingAttachments == null || !IsAttachmentsLoaded || existingAttachments.Value.Items.Count > 0)
                .SubscribeUISafe(value => { AttachmentsNoneState = !value; }, exceptionLogger);

            // Each replacement of ExistingVersions hooks the IsChecked changes of its rows, so
            // CheckedVersions and CanClearSelection are re-raised on every check toggle.
            this.ObservableForProperty(i => i.ExistingVersions)
                .Select(versions => versions.Value)
                .SubscribeUISafe((versions) => { this.RegisterCheckingObserver(versions.Items, i => i.CheckedVersions); }, exceptionLogger);

            // selectedItem is still null here, so this call returns at once without a fetch.
            LoadVersionDetailInfo();

            this.ObservableForProperty(i => i.ExistingAttachments)
                .Select(attachments => attachments.Value)
                .SubscribeUISafe((attachments) => { this.RegisterCheckingObserver(attachments.Items, i => i.CheckedAttachments); }, exceptionLogger);

            checkedOrUncheckedInRange = new List<int>();
            CheckRangeStartIndex = END_POS;
            // DialogVisualParameters is static, so the size loaded here is shared by every
            // instance, and OnViewUnloaded saves it under the same type-name key.
            DialogVisualParameters = ndFileExplorerAdapter.LoadDialogViewProperties(this.GetType().Name) ?? dialogDefaultVisualParameter;
        }

        /// <summary>
        /// Must run after construction; nothing is loaded until SetItem is called. All fields are
        /// assigned before SetItem because the load methods read DocumentId, IncludeAttachments and
        /// DocumentTypeFilter.
        /// </summary>
        public virtual void Initialize(string documentId,
            string identifier,
            string documentName,
            bool includeAttachments,
            bool enableMultiSelect,
            string okButtinCaption,
            string documentTypeFilter,
            DecoratorArea? decoratorArea = null)
        {
            DocumentId = documentId;
            Identifier = identifier;
            DocumentName = documentName;
            IncludeAttachments = includeAttachments;
            EnableMultiSelect = enableMultiSelect;
            ApplyButtonCaption = okButtinCaption;
            DocumentTypeFilter = documentTypeFilter;
            // The adapter's DecoratorArea is changed only when a value is passed; otherwise it
            // keeps whatever it already held.
            if (decoratorArea != null)
                ndFileExplorerAdapter.DecoratorArea = (DecoratorArea)decoratorArea;
            SetItem();
        }

        /// <summary>
        /// Index of the last check box clicked without Shift, or the far end of the last shift
        /// range. It is the other end for the next shift-click and starts at 0.
        /// </summary>
        private int LastCheckBoxClickedIndex { get; set; }

        /// <summary>
        /// Anchor of the current run of shift-clicks, or END_POS when no range is anchored. It is
        /// reset by a plain click and when no version is left checked.
        /// </summary>
        private int CheckRangeStartIndex { get; set; }

        public IReactiveCommand<object> SpaceClickCommand { get; private set; }

        public IReactiveCommand<object> OpenVersionCommand { get; private set; }

        public IReactiveCommand<object> VersionMouseDoubleClick { get; private set; }

        public IReactiveCommand<object> AttachmentMouseDoubleClick  { get; private set; }

        public IReactiveCommand<object> SelectedItemChange { get; private set; }

        public IReactiveCommand<object> ClearSelectionCommand  { get; private set; }

        /// <summary>
        /// Set to Ok only by CloseDialog, just before the dialog closes.
        /// </summary>
        public DialogResult Result { get; set; }

        public IReactiveCommand<object> CheckedChange  { get; private set; }

        public IReactiveCommand<object> HelpClick  { get; private set; }

        public IReactiveCommand<object> ViewUnloaded  { get; private set; }

        public VersionDetailsInfoViewModel VersionDetailsViewModel => versionDetailsViewModel;

        public string DocumentTypeFilter
        {
            get { return documentTypeFilter; }
            set { this.RaiseAndSetIfChanged(ref documentTypeFilter, value); }
        }

        public MultiCheckedCollectionViewModel ExistingVersions
        {
            get => currentDocumentExistingVersions;
            set { this.RaiseAndSetIfChanged(ref currentDocumentExistingVersions, value); }
        }

        public MultiCheckedCollectionViewModel ExistingAttachments
        {
            get { return currentDocumentExistingAttachments; }
            set { this.RaiseAndSetIfChanged(ref currentDocumentExistingAttachments, value); }
        }

        public string DocumentId { get; private set; }
        public string Identifier { get; private set; }
        public string DocumentName { get; private set; }

        public bool IsVersionsLoaded
        {
            get { return versionsLoaded; }
            set { this.RaiseAndSetIfChanged(ref versionsLoaded, value); }
        }

        public bool IsAttachmentsLoaded
        {
            get { return attachmentsLoaded; }
            set { this.RaiseAndSetIfChanged(ref attachmentsLoaded, value); }
        }

        public VersionItemViewModel SelectedItem
        {
            get
            {
                return selectedItem;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref selectedItem, value);
            }
        }

        public AttachmentItemViewModel SelectedAttachment
        {
            get { return selectedAttachment; }
            set { this.RaiseAndSetIfChanged(ref selectedAttachment, value); }
        }

        /// <summary>
        /// True when at least one version or attachment row is checked; the clear-selection control
        /// can bind to it.
        /// </summary>
        public bool CanClearSelection => CheckedVersions.NullCheck((versions) => versions.Any()) || CheckedAttachments.NullCheck((attachments) => attachments.Any());

        /// <summary>
        /// Builds a new list on each read by filtering the current rows by IsChecked. Callers that
        /// use it twice see two separate lists.
        /// </summary>
        public List<VersionItemViewModel> CheckedVersions
            => ExistingVersions.NullCheck((v) => v.Items
                                               .OfType<VersionItemViewModel>()
                                                       .Where(i => i.IsChecked)
                                                       .ToList(), null);

        public List<AttachmentItemViewModel> CheckedAttachments
           => ExistingAttachments.NullCheck((v) => v.Items
                                                   .OfType<AttachmentItemViewModel>()
                                                            .Where(i => i.IsChecked)
                                                            .ToList(), null);

        public string ApplyButtonCaption
        {
            get => applyButtonCaption;
            set
            {
                this.RaiseAndSetIfChanged(ref applyButtonCaption, value);
            }
        }

        /// <summary>
        /// Row built from the single official item by the last version load; it is always inserted
        /// at index 0 of ExistingVersions.
        /// </summary>
        public VersionItemViewModel OfficialVersion { get; private set; }

        /// <summary>
        /// Set after a promote or demote reload has rewritten documentInfo.LatestVersionLabel.
        /// </summary>
        public bool LatestVersionLabelChanged { get; private set; }

        public bool EnableMultiSelect
        {
            get => enableMultiSelect;
            set => this.RaiseAndSetIfChanged(ref enableMultiSelect, value);
        }

        public bool AttachmentsNoneState
        {
            get => attachmentsNoneState;
            set => this.RaiseAndSetIfChanged(ref attachmentsNoneState, value);
        }

        public static DialogVisualParameters DialogVisualParameters { get; set; }

        public bool IncludeAttachments
        {
            get => includeAttachments;
            set => this.RaiseAndSetIfChanged(ref includeAttachments, value);
        }

        public bool VersionDetailsLoadedWithError
        {
            get { return versionDetailsLoadedWithError; }
            set { this.RaiseAndSetIfChanged(ref versionDetailsLoadedWithError, value); }
        }

        /// <summary>
        /// Read by CloseDialog: when true, the user must accept
        /// CheckedOutDocumentsConfirmationMessage before the dialog can close.
        /// </summary>
        public bool ShouldShowCheckoutConfirmation { get; set; }
        public string CheckedOutDocumentsConfirmationMessage { get; set; }
        /// <summary>
        /// When true, CloseDialog refuses to close while a checked version has an extension that
        /// PdfConversionHelper does not support.
        /// </summary>
        public bool ShowWarningForDocumentsWhichCanNotBeConvertedToPdf { get; set; }

        public string VersionDetailsDialogTitle { get; set; }

        public string AutomationIdPrefix { get; set; }
        /// <summary>
        /// A null prefix counts as empty, so the id is then just the fixed suffix.
        /// </summary>
        public string AutomationId => (AutomationIdPrefix ?? string.Empty) + "VersionsAndAttachmentsDialogId";

        /// <summary>
        /// The expression names the property to re-raise, CheckedVersions or CheckedAttachments.
        /// Only the rows present now are observed, and the final raise refreshes bindings for the
        /// new collection even if no row ever toggles.
        /// </summary>
        private void RegisterCheckingObserver<T, TY>(ReactiveList<T> items, System.Linq.Expressions.Expression<Func<VersionsDetailDialogViewModel, TY>> property) where T : BaseListItemViewModel
        {
            foreach (var j in items)
            {
                j.WhenAnyValue(i => i.IsChecked)
                .SubscribeUISafe((_) =>
                {
                    this.RaisePropertyChanged(property);
                    this.RaisePropertyChanged(i => i.CanClearSelection);
                }, exceptionLogger);
            }

            this.RaisePropertyChanged(property);
            this.RaisePropertyChanged(i => i.CanClearSelection);
        }

        /// <summary>
        /// The generic error is shown only while the connection adapter reports internet access;
        /// otherwise nothing is shown here.
        /// </summary>
        private void ShowException()
        {
           if(internetConnectionAdapter.IsInternetConnected())
                messageProvider.ShowError(Resources.ErrorMessageFor302And500HttpStatuses);
        }

        /// <summary>
        /// Promotes the selected version when the latest version is a subversion and demotes it
        /// otherwise. Both busy flags are cleared first. On failure they are restored and the list
        /// is not reloaded. On success the reload with updateLatestVersionLabel set rewrites the
        /// label and sets IsVersionsLoaded again.
        /// </summary>
        private async void ChangeVersionLabel()
        {
            IsVersionsLoaded = false;
            VersionDetailsViewModel.IsVersionDetailInfoLoaded = false;

            try
            {
                // While this scope is open, any ReactiveUI UserError resolves to CancelOperation
                // instead of waiting for a recovery choice. The registration stays alive across
                // the await.
                using (UserError.RegisterHandler(_ => Observable.Return(RecoveryOptionResult.CancelOperation)))
                {
                    await Task.Factory.StartNew(() =>
                    {
                        if (versionDetailsViewModel.LatestVersionIsSubversion)
                        {
                            ndFileExplorerAdapter.Promote(DocumentId, selectedItem.VersionItem.Number).ThrowException();
                        }
                        else
                        {
                            ndFileExplorerAdapter.Demote(DocumentId, selectedItem.VersionItem.Number).ThrowException();
                        }
                    });
                }
            }
            catch (NdException e)
            {
                IsVersionsLoaded = true;
                VersionDetailsViewModel.IsVersionDetailInfoLoaded = true;

                exceptionLogger.Log(e);
                if (e.StatusCode == HttpStatusCode.Conflict)
                    messageProvider.ShowError(e.Message, false);

                return;
            }
            catch (Exception e)
            {
                IsVersionsLoaded = true;
                VersionDetailsViewModel.IsVersionDetailInfoLoaded = true;

                exceptionLogger.Log(e);
                ShowException();

                return;
            }
            LoadVersionsForDocument(DocumentId, true);
        }

        /// <summary>
        /// Same pattern as ChangeVersionLabel, but it marks the selected version official and then
        /// reloads without touching the latest-version label.
        /// </summary>
        private async void OnMakeVersionOfficial()
        {
            IsVersionsLoaded = false;
            VersionDetailsViewModel.IsVersionDetailInfoLoaded = false;
            try
            {
                using (UserError.RegisterHandler(_ => Observable.Return(RecoveryOptionResult.CancelOperation)))
                {
                    await Task.Factory.StartNew(() =>
                    {
                        ndFileExplorerAdapter.SetOfficialVersion(DocumentId, selectedItem.VersionItem.Number).ThrowException();
                    });
                }
            }
            catch (Exception e)
            {
                IsVersionsLoaded = true;
                VersionDetailsViewModel.IsVersionDetailInfoLoaded = true;

                exceptionLogger.Log(e);
                ShowException();

                return;
            }
            LoadVersionsForDocument(DocumentId);
        }

        /// <summary>
        /// obj is the ListView that received the space key. After the focused row is toggled, focus
        /// moves to the official row if no row is checked, or to the one checked row if exactly one
        /// is. With two or more checked rows, or when no official row exists, focus is unchanged.
        /// </summary>
        private void ChangeCheckedStatusInFocusedItem(Object obj)
        {
            if (TryCheckFocusedElement((ListView)obj))
            {
                VersionItemViewModel itemToFocus = null;

                var quantityOfCheckedItems = ExistingVersions.Items.Count(item => item.IsChecked);
                if (quantityOfCheckedItems == 0)
                {
                    itemToFocus = ExistingVersions.Items.OfType<VersionItemViewModel>().FirstOrDefault(i => i.VersionItem.IsOfficial);
                }
                else if (quantityOfCheckedItems == 1)
                {
                    itemToFocus = ExistingVersions.Items.OfType<VersionItemViewModel>().FirstOrDefault(i => i.IsChecked);
                }

                itemToFocus.NullCheck(sf => sf.IsFocused = true);
            }
        }

        /// <summary>
        /// Finds the row whose generated container has keyboard focus and toggles its check. It
        /// returns false when no container is focused or the focused version is not supported by
        /// the current app, and in that case nothing is toggled. Rows without a generated container
        /// never match.
        /// </summary>
        private static bool TryCheckFocusedElement(ListView listView)
        {
            var result = false;

            foreach (var item in listView.Items)
            {
                if ((listView.ItemContainerGenerator.ContainerFromItem(item) as ListViewItem)?.IsFocused == true)
                {
                    var version = (VersionItemViewModel)item;

                    if (version.IsCurrentAppSupported == false)
                        break;

                    result = true;

                    version.IsChecked = !version.IsChecked;
                    version.IsSelected = true;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// The list is scrolled to the selected row only while at most one version is checked.
        /// </summary>
        private void SelectionChange(Object o)
        {
            if (ExistingVersions.Items.Count(i => i.IsChecked) <= 1)
                ((ListView)o).ScrollIntoView(selectedItem);
        }

        /// <summary>
        /// o is the VersionCheckBox that changed. A null IsChecked is treated as unchecked for
        /// range handling but does not trigger CheckSelectedItem.
        /// </summary>
        private void OnCheckedItemsChange(Object o)
        {
            var checkbox = (VersionCheckBox)o;
            SelectOrDeselectRange(checkbox, checkbox.IsChecked.HasValue && checkbox.IsChecked.Value);
            if (checkbox.IsChecked.HasValue)
            {
                if (checkbox.IsChecked.Value == false)
                    CheckSelectedItem();
            }
        }

        /// <summary>
        /// Example: a plain click on index 2 clears the anchor and sets the last index to 2. A
        /// shift-click on index 5 then checks 2..5, anchors at 2 and sets the last index to 5.
        /// Indexes refer to ExistingVersions.Items in order.
        /// </summary>
        private void SelectOrDeselectRange(VersionCheckBox checkbox, bool check = true)
        {
            var positionIndex = IndexOfVersion(ExistingVersions.Items.OfType<VersionItemViewModel>().ToArray(), checkbox.VersionNumber);

            // This row's change came from a range operation, so it is consumed once and ignored.
            if (checkedOrUncheckedInRange.Contains(positionIndex))
            {
                checkedOrUncheckedInRange.Remove(positionIndex);
                return;
            }

            if (IsShiftPressed())
            {
                // A shift-click while no version is checked changes neither range index.
                if (CheckedVersions.Any(i => i.IsChecked))
                {
                    if (CheckRangeStartIndex != END_POS)
                    {
                        // The anchor lies strictly between the last index and the new click, so
                        // the click crossed to the other side of the anchor. The old span is set
                        // to the opposite state and the range restarts from the anchor.
                        var isIndexBeetweenChecks = CheckRangeStartIndex > Math.Min(positionIndex, LastCheckBoxClickedIndex) &&
                                                    CheckRangeStartIndex < Math.Max(positionIndex, LastCheckBoxClickedIndex);

                        if (isIndexBeetweenChecks)
                        {
                            CheckOrUncheckRange(LastCheckBoxClickedIndex, positionIndex, !check);
                            LastCheckBoxClickedIndex = CheckRangeStartIndex;
                        }
                    }

                    CheckOrUncheckRange(LastCheckBoxClickedIndex, positionIndex, check);

                    // The first shift-click of a run fixes the anchor at the previous plain-click
                    // index; later shift-clicks keep it.
                    if (CheckRangeStartIndex == END_POS)
                        CheckRangeStartIndex = LastCheckBoxClickedIndex;

                    LastCheckBoxClickedIndex = positionIndex;
                }
            }
            else
            {
                CheckRangeStartIndex = END_POS;
                LastCheckBoxClickedIndex = IndexOfVersion(ExistingVersions.Items.OfType<VersionItemViewModel>().ToArray(), checkbox.VersionNumber);
            }
        }

        /// <summary>
        /// Runs after an uncheck. If one row is still checked, it becomes the selection. If none is
        /// checked, the range anchor is cleared and the official row is selected. With two or more
        /// checked rows, the selection is left alone.
        /// </summary>
        private void CheckSelectedItem()
        {
            var checkedItems = ExistingVersions.Items.Where(i => i.IsChecked).ToList();

            if (checkedItems.Count() == 1)
            {
                SelectedItem = checkedItems.OfType<VersionItemViewModel>().FirstOrDefault();
                return;
            }

            if (!checkedItems.Any())
            {
                CheckRangeStartIndex = END_POS;
                SelectedItem = ExistingVersions.Items.OfType<VersionItemViewModel>().FirstOrDefault(i => i.VersionItem.IsOfficial);
            }
        }

        private bool IsShiftPressed()
        {
            return Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
        }

        /// <summary>
        /// Linear search for the first row with the given version number. For numbers [7, 5, 3],
        /// version 3 gives 2 and version 9 gives END_POS.
        /// </summary>
        private int IndexOfVersion(IList<VersionItemViewModel> list, int version)
        {
            var index = END_POS;
            for (var i = 0; i < list.Count; i++)
            {
                if (list[i].VersionItem.Number == version)
                {
                    index = i;
                    break;
                }
            }

            return index;
        }

        /// <summary>
        /// Inclusive over both ends in either order, so (5, 2) covers 2..5. Rows not supported by
        /// the current app are skipped, and only rows whose state actually flips are recorded in
        /// checkedOrUncheckedInRange.
        /// </summary>
        private void CheckOrUncheckRange(int startPos, int endPos, bool check = true)
        {
            if ((startPos != END_POS) && (endPos != END_POS))
            {
                for (var i = Math.Min(startPos, endPos); i <= Math.Max(startPos, endPos); i++)
                {
                    var version = (VersionItemViewModel)ExistingVersions.Items[i];
                    if (version.IsCurrentAppSupported)
                    {
                        if (version.IsChecked != check)
                        {
                            checkedOrUncheckedInRange.Add(i);
                        }
                        version.IsChecked = check;
                    }
                }
            }
        }

        /// <summary>
        /// Example: selecting v3 takes id 1, then selecting v2 before the reply takes id 2. The v3
        /// reply sees 1 != 2 and returns, and its finally also skips the flag, so the panel stays
        /// busy until the v2 reply arrives.
        /// </summary>
        private async void LoadVersionDetailInfo()
        {
            if(selectedItem == null)
                return;

            var requestId = ++versionDetailRequestId;

            using (UserError.RegisterHandler(_ => Observable.Return(RecoveryOptionResult.CancelOperation)))
            {
                try
                {
                    VersionDetailsLoadedWithError = false;

                    VersionDetailsViewModel.IsVersionDetailInfoLoaded = false;

                    // The number is captured on the UI thread, so the worker fetches that version
                    // even if the selection changes while it runs.
                    var selectedNumber = selectedItem.VersionItem.Number;

                    var versionInfoResult = await Task.Factory.StartNew(() => GetVersionInfo(DocumentId, selectedNumber));

                    if (requestId != versionDetailRequestId)
                        return;

                    // The result is applied only if it succeeded and the selected row still has
                    // the fetched number; otherwise the panel is flagged as failed.
                    if (versionInfoResult != null && versionInfoResult.IsSuccessful && selectedItem.NullCheck(i => i.VersionItem.Number == selectedNumber))
                    {
                        VersionDetailsViewModel.DocumentInfo = documentInfo;
                        VersionDetailsViewModel.VersionInfo = versionInfoResult.Result;
                    }
                    else
                    {
                        VersionDetailsLoadedWithError = true;
                    }
                }
                catch (Exception ex)
                {
                    exceptionLogger.Log(ex);
                    if (requestId == versionDetailRequestId)
                        VersionDetailsLoadedWithError = true;
                }
                finally
                {
                    if (requestId == versionDetailRequestId)
                        VersionDetailsViewModel.IsVersionDetailInfoLoaded = true;
                }
            }
        }

        private void ClearSelection()
        {
            ExistingVersions.NullCheck((versions) => versions.ClearCheckedElemets());
            ExistingAttachments.NullCheck((attachments) => attachments.ClearCheckedElemets());
        }

        /// <summary>
        /// Double clicks on a missing row, or on one the current app does not support, do nothing.
        /// </summary>
        private void VersionDoubleClick()
        {
            if (selectedItem.NullCheck((i) => i.IsCurrentAppSupported))
                OpenSingleItem(selectedItem);
        }

        private void AttachmentDoubleClick()
        {
            if (selectedAttachment != null && selectedAttachment.IsCurrentAppSupported)
                OpenSingleItem(selectedAttachment);
        }

        /// <summary>
        /// Clears all version and attachment checks first, so the dialog returns only the
        /// double-clicked item.
        /// </summary>
        private void OpenSingleItem(BaseListItemViewModel item)
        {
            ClearSelection();
            item.IsChecked = true;
            OpenVersion();
        }

        /// <summary>
        /// The dialog closes only when at least one version or attachment is checked; otherwise
        /// this does nothing.
        /// </summary>
        private void OpenVersion()
        {
            if (CheckedVersions.NullCheck((versions) => versions.Any()) ||
                 CheckedAttachments.NullCheck((attachments) => attachments.Any()))
                CloseDialog();
        }

        /// <summary>
        /// Declining the checkout confirmation, or hitting the PDF warning, returns without setting
        /// Result, so the dialog stays open. The PDF check looks only at checked versions, not
        /// attachments.
        /// </summary>
        private void CloseDialog()
        {
            if (ShouldShowCheckoutConfirmation)
            {
                if (!DocumentCheckedOutConfirmationHelper.ShowDocumentCheckedOutConfirmationMessage(messageProvider, CheckedOutDocumentsConfirmationMessage))
                {
                    return;
                }
            }

            if (ShowWarningForDocumentsWhichCanNotBeConvertedToPdf)
            {
                if (CheckedVersions.Where(i => !PdfConversionHelper.IsSupportedExtension(i.Extension)).ToList().Any())
                {
                    DocumentToPdfConversionWarningHelper.ShowDocumentsToPdfConversionWarning(messageProvider);
                    return;
                }
            }

            Result = DialogResult.Ok;
            CloseDialogCommand.Execute(true);
        }

        /// <summary>
        /// Runs on a worker task. The adapter call is wrapped by exceptionLogger.Process and its
        /// result is mapped to a VersionInformationModel. The Dlp and Mip fields come from
        /// versionDetailsViewModel.DocumentInfo, not from the version itself. An empty or null
        /// MipPolicyName becomes the NoneText resource.
        /// </summary>
        private OperationResult<VersionInformationModel> GetVersionInfo(string fileId, int selectedNumber)
        {
            return exceptionLogger.Process(() =>
                                                     ndFileExplorerAdapter.GetVersionInfo(fileId, selectedNumber))
                                        .ContinueWith((versionInfo) => new VersionInformationModel
                                        {
                                            Created = versionInfo.Created,
                                            CreatedBy = versionInfo.CreatedBy,
                                            Description = versionInfo.Description,
                                            Extension = versionInfo.Extension,
                                            IsLocked = versionInfo.IsLocked,
                                            IsOfficial = versionInfo.IsOfficial,
                                            IsRevoked = versionInfo.IsRevoked,
                                            Modified = versionInfo.Modified,
                                            ModifiedBy = versionInfo.ModifiedBy,
                                            Number = versionInfo.Number,
                                            VersionName = versionInfo.VersionName,
                                            VersionLabel = versionInfo.VersionLabel,
                                            FlexStoreId = versionInfo.FlexStoreId,
                                            WopiSrc = versionInfo.WopiSrc,
                                            CreatedFrom = versionInfo.CreatedFrom,
                                            CreatedFromName = versionInfo.CreatedFromName,
                                            CreatedFromLabel = versionInfo.CreatedFromLabel,
                                            IsLatest = versionInfo.IsLatest,
                                            IsMipEnabled = dlpRuleChecker.IsMipEnabled(versionDetailsViewModel.DocumentInfo.RepositoryId),
                                            DlpClassification = DlpHelper.GetDlpEntryDisplayString(versionDetailsViewModel.DocumentInfo.DlpClassificationInfoes),
                                            DlpPolicies = DlpHelper.GetDlpEntriesDisplayStrings(versionDetailsViewModel.DocumentInfo.DlpPolicyInfoes),
                                            MipPolicyName = string.IsNullOrEmpty(versionInfo.MipPolicyName) ? Properties.Resources.NoneText : versionInfo.MipPolicyName

                                        });
        }

        private OperationResult<NdVersionList> GetVersionsList(string fileId)
        {
            return exceptionLogger.Process(() => ndFileExplorerAdapter.GetVersionsList(fileId));
        }

        private OperationResult<List<DocumentAttachment>> GetAttachmentsList(string fileId)
        {
            return exceptionLogger.Process(() => ndFileExplorerAdapter.GetAttachments(fileId));
        }

        private OperationResult<DocumentInfo> GetDocumentInfo(string fileId)
        {
           // Requests the optional attribute set defined for this dialog.
           return exceptionLogger.Process(() => ndFileExplorerAdapter.GetDocumentInfo(fileId, optionalAttributes: OptionalAttributesHolder.VersionsDetailDialogViewModelGetDocumentInfo));
        }

        /// <summary>
        /// Fetches the list off the UI thread and drops the result if it failed or DocumentId
        /// changed meanwhile. The finally sets IsVersionsLoaded on every exit, including early
        /// returns and exceptions.
        /// </summary>
        private async void LoadVersionsForDocument(string fileId, bool updateLatestVersionLabel = false)
        {
            try
            {
                var result = await Task.Factory.StartNew(() => GetVersionsList(fileId));

                if (result == null || !result.IsSuccessful || fileId != DocumentId)
                    return;

                if (updateLatestVersionLabel)
                {
                    // Splits the label of the highest-numbered version on dots, and parts that do
                    // not parse become 0. For example, "2.10" gives [2, 10]. First throws if the
                    // list has no items.
                    var label = result.Result.Items.OrderByDescending(versionItem => versionItem.Number).First().VersionLabel.Split(new[] { '.' })
                                                               .Select(labelPart =>
                                                               {
                                                                   var resultNumber = 0;

                                                                   int.TryParse(labelPart, out resultNumber);
                                                                   return resultNumber;
                                                               });

                    // Overwrites the existing array in place up to its current length, and missing
                    // parts become 0. A length-3 array with "2.10" becomes [2, 10, 0].
                    for (int i = 0; i < documentInfo.LatestVersionLabel.Length; i++)
                    {
                        documentInfo.LatestVersionLabel[i] = label.ElementAtOrDefault(i);
                    }

                    LatestVersionLabelChanged = true;
                }

                // Non-official rows keep server order, and the official row is inserted at index
                // 0. Single requires exactly one official item and throws otherwise.
                var versions = result.Result.Items
                                             .Where(x => !x.IsOfficial)
                                             .Select((i) => new VersionItemViewModel(i,
                                                                                     viewModelFactory.CreateFileItemViewModel(documentInfo),
                                                                                     documentTypeFilter))
                                             .ToList();
                OfficialVersion = new VersionItemViewModel(result.Result.Items.Single(x => x.IsOfficial), viewModelFactory.CreateFileItemViewModel(documentInfo), documentTypeFilter);

                versions.Insert(0, OfficialVersion);

                // CheckedVersions still reads the old collection here, so check marks carry over
                // the reload by version number. Carried rows are checked but not selected.
                if (CheckedVersions != null)
                {
                    var versionsForChecking = CheckedVersions.Select(j => j.VersionItem.Number).ToList();
                    versions.Where(i => versionsForChecking.Contains(i.VersionItem.Number))
                            .ToList()
                            .ForEach(i =>
                            {
                                i.IsChecked = true;
                                i.IsSelected = false;
                            });
                }

                // The official row is always checked and focused after a load, in addition to any
                // carried-over checks.
                OfficialVersion.IsFocused = true;
                OfficialVersion.IsChecked = true;

                ExistingVersions = new MultiCheckedCollectionViewModel(versions, false);
            }
            finally
            {
                IsVersionsLoaded = true;
            }
        }

        /// <summary>
        /// When IncludeAttachments is false, no request is made and the empty collection from the
        /// constructor stays. The finally marks the load finished in every case.
        /// </summary>
        private async void LoadAttachmentsForDocument(string fileId)
        {
            try
            {

                if (IncludeAttachments)
                {
                    var result =
                        await Task.Factory.StartNew(() => GetAttachmentsList(fileId));

                    if (result == null || !result.HasResult || fileId != DocumentId)
                    {
                        IsAttachmentsLoaded = true;
                        return;
                    }

                    var items = result
                        .Result
                         .Select(a => new AttachmentItemViewModel(a, exceptionLogger, documentTypeFilter));

                    // The cast to IEnumerable<BaseListItemViewModel> is valid through interface
                    // covariance, since each element is an AttachmentItemViewModel.
                    ExistingAttachments =
                        new MultiCheckedCollectionViewModel((IEnumerable<BaseListItemViewModel>)items);
                }
            }
            finally
            {
                IsAttachmentsLoaded = true;
            }
        }

        private void OnHelpClick()
        {
            // Starts the help topic link through processesHelper.
            processesHelper.StartProcess(HELP_LINK);
        }
        private void OnViewUnloaded()
        {
            // Saves the shared static parameters under the same type-name key the constructor
            // loads from.
            ndFileExplorerAdapter.SaveDialogViewProperties(GetType().Name, DialogVisualParameters);
        }
        /// <summary>
        /// Called by Initialize. If document info is missing or unsuccessful, both loaded flags are
        /// set so the dialog leaves its busy state with no lists. An exception is logged, the flags
        /// are set and the exception is rethrown. On success the info goes to both the details view
        /// model and the field used by rows and label updates. Both loads then start without
        /// awaiting, so they run concurrently.
        /// </summary>
        public async void SetItem()
        {
            OperationResult<DocumentInfo> documentInfoResult = null;

            try
            {
                documentInfoResult = await Task.Factory.StartNew(() => GetDocumentInfo(DocumentId));

                if (!documentInfoResult.NullCheck((di) => di.IsSuccessful))
                {
                    IsVersionsLoaded = true;
                    IsAttachmentsLoaded = true;
                    return;
                }
            }
            catch (Exception ex)
            {
                exceptionLogger.Log(ex);

                IsVersionsLoaded = true;
                IsAttachmentsLoaded = true;

                throw;
            }

            versionDetailsViewModel.DocumentInfo = documentInfoResult.Result;
            documentInfo = documentInfoResult.Result;

            LoadVersionsForDocument(DocumentId);
            LoadAttachmentsForDocument(DocumentId);
        }
    }
}
