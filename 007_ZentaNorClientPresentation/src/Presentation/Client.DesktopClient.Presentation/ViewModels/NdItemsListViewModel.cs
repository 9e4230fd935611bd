/*
 * Declares the constants and private state of a partial view model class, shared by every part of
 * that class. The readonly fields hold collaborators, which C# lets only a constructor or
 * initializer assign. The mutable fields track sorting, selection, loaded content, name editors,
 * view options and a semaphore. A final group of booleans mirrors context menu availability for
 * the current selection, as their own comment explains.
 */
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.Presentation.Helpers;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.ViewModels.ItemContent;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.DirectoryContent;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation;
using ZentaNor.Client.Presentation.ViewModels.Renaming;
using ZentaNor.Decorators;
using ZentaNor.IoC.Interfaces;
using ZentaNor.Rest.Contracts;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ReactiveUI;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Web;
using System.Windows.Controls;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public partial class NdItemsListViewModel : ViewModelReactiveObject
    {
        #region Constants

        /// <summary>
        /// A private const is fixed at compile time and visible only inside this class, across all
        /// of its partial parts.
        /// </summary>
        private const int MAX_VERSION_ITEMS_COUNT = 19;
        /// <summary>
        /// Any code that uses this string matches it by exact text, so editing the text changes
        /// what it matches.
        /// </summary>
        private const string WARN_IF_NOT_OFFICIAL_VERSION = "WarnIfNotOfficialVersion";

        #endregion
        #region Private fields

        /// <summary>
        /// From here the dependencies are readonly, so each keeps the same instance for the view
        /// model's whole lifetime once the constructor has run.
        /// </summary>
        private readonly IExceptionLogger exceptionLogger;
        private readonly IInjectionContainer injectionContainer;
        private readonly IDialogFactory dialogFactory;
        private readonly ViewModelFactory viewModelFactory;
        private readonly INdFileExplorerAdapter ndFileExplorerAdapter;
        private readonly IEchoingServiceAdapter echoingServiceAdapter;
        private readonly IMessageProvider messageProvider;
        private readonly IItemContentProvider<DirectoryContentItemViewModel> itemContentProvider;
        private readonly LockDocumentDialogViewModel lockDocumentDialogViewModel;
        private readonly IEnvironmentHelper environmentHelper;
        private readonly IDlpRuleChecker dlpRuleChecker;
        private readonly ISplunkEventsPublisher splunkEventsPublisher;
        private readonly IModifyAccessHelper modifyAccessHelper;
        private readonly IDocumentActualityOfContentConfirmationHelper documentActualityOfContentConfirmationHelper;
        private readonly IRegistrySettingsReader registrySettingsReader;
        // Separate ViewModel for overlay instead of setting `IsEnabled = false` for directory content
        // is used in order to avoid issue with loading in case if not all processes are finished (open docs took 30+ sec)
        private readonly DirectoryContentIsNotAvailableOverlayPanelViewModel directoryContentIsNotAvailableOverlayPanelViewModel;
        /// <summary>
        /// Previous and current sort descriptors are two separate fields, so the earlier sort state
        /// stays available after a new one is stored.
        /// </summary>
        private GridViewSortСolumnInfo prevSortСolumnInfo;
        private GridViewSortСolumnInfo currentSortСolumnInfo;
        private List<RepositoryBrowserDetailColumnViewModel> columnsToShow;
        private bool isLoadingDirectoryContent;
        private string documentTypeFilter;
        private bool showDirectoryContentIsNotAvailableOverlayPanel;
        private DirectoryContentItemViewModel selectedItem;
        /// <summary>
        /// The single selected item and the selected collection are separate fields, so these
        /// declarations alone do not keep them consistent.
        /// </summary>
        private MtObservableCollection<DirectoryContentItemViewModel> selectedItems;
        /// <summary>
        /// Typed as an interface, so any implementation of IReactiveList can be assigned here.
        /// </summary>
        private IReactiveList<DirectoryContentItemViewModel> directoryContent;
        /// <summary>
        /// ObservableCollection raises change notifications on add, remove and replace, so bound
        /// views see edits to the collection without the field being reassigned.
        /// </summary>
        private ObservableCollection<NdVersion> currentDocumentExistingVersions;
        private bool canShowContextSubMenu;
        private bool isContextMenuLoading;
        private EnvelopeVersionsAndAttachments checkedVersionsAndAttachmentsForSelectedItem;
        private EntryNameViewModel selectedItemNameEditorViewModel;
        private EntryNameViewModel activeNameEditorViewModel;
        private ReactiveList<EntryNameViewModel> selectedFileNameEditors;
        private bool enableMultiSelect;
        private WorkspacesViewTypes workspacesViewType;
        private bool includeAttachments;
        private ItemViewModel populatedDirectory;
        /// <summary>
        /// Pairs with the open-dialog multi-document flag below, which gives the multi-document
        /// menu items a separate setting for that case.
        /// </summary>
        private bool isShownOnOpenDialog;
        private bool shownEmailOperationMenuItems;
        private bool isDeliverSecuredLinkEnabled;
        private FolderContentViewStyle folderContentViewStyle;
        /// <summary>
        /// No initializer, so it holds null until some member of this class assigns it.
        /// </summary>
        private SemaphoreSlim lockSemaphore;
        /// <summary>
        /// Holds a subscription handle; disposing it ends that subscription, and the field is not
        /// readonly, so it can be replaced with a new handle.
        /// </summary>
        private IDisposable selectedContainerRenamingFinishedSubscriptionDisposable;
        // representatives of ViewModels of selected item
        // used in binding context menu items (IConverter avoids elements visibility setting immediate after selection)
        private bool isSingleDocumentContextMenuAvailable;
        private bool isSingleContainerContextMenuAvailable;
        private bool isSingleEmailContextMenuAvailable;
        /// <summary>
        /// Kept apart from the open-dialog variant on the next line, so each context can show or
        /// hide multi-document items independently.
        /// </summary>
        private bool showMultipleDocumentsContextMenuItems;
        private bool showOpenDialogMultipleDocumentsContextMenuItems;
        private bool isVersionsAndAttachmentsEnabled;
        private bool hasSelectedItemWithActiveRenamingProcess;
        private bool isOpenVersionMenuItemEnabled;
        private bool isNavigationEnabled;
        private bool isPrintContextMenuAvailable;
        /// <summary>
        /// Lock and unlock visibility are two flags rather than one negated value, so both can be
        /// true or both false at once.
        /// </summary>
        private bool isLockMenuItemVisible;
        private bool isUnlockMenuItemVisible;
        #endregion
    }
}
