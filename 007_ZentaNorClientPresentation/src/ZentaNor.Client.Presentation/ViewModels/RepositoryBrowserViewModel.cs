using System;
using System.Reactive.Linq;
using System.Windows;
using ReactiveUI;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Presentation.Helpers;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.ViewModels.DocumentDetailsPanel;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation;

namespace ZentaNor.Client.Presentation.ViewModels
{
    /// <summary>
    /// Repository browser view model
    /// </summary>
    public class RepositoryBrowserViewModel : BaseRepositoryBrowserViewModel
    {
        private readonly INdFileExplorerAdapter ndFileExplorerAdapter;
        private readonly IEchoingServiceAdapter echoingServiceAdapter;
        private readonly ViewStyleSelectorViewModel viewStyleSelectorViewModel;

        private GridLength splitterPosition;

        /// <summary>
        /// Gets or sets the position of the splitter.
        /// </summary>
        /// <value>
        /// The position of the splitter.
        /// </value>
        public GridLength SplitterPosition
        {
            get
            {
                return splitterPosition;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref splitterPosition, value);
            }
        }
        private GridLength addressBarSearchSplitterPosition;
        /// <summary>
        /// Gets or sets the position of the address bar search splitter.
        /// </summary>
        public GridLength AddressBarSearchSplitterPosition
        {
            get { return addressBarSearchSplitterPosition; }
            set { this.RaiseAndSetIfChanged(ref addressBarSearchSplitterPosition, value); }
        }

        private bool isSelectionMode = false;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is in selection mode.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is in selection mode; otherwise, <c>false</c>.
        /// </value>
        public bool IsSelectionMode
        {
            get { return isSelectionMode; }
            set { this.RaiseAndSetIfChanged(ref isSelectionMode, value); }
        }

        /// <summary>
        /// Gets the view style selector view model.
        /// </summary>
        public ViewStyleSelectorViewModel ViewStyleSelectorViewModel => viewStyleSelectorViewModel;


        /// <summary>
        /// Saves the dialog visual parameters.
        /// </summary>
        /// <param name="visualParameters">The visual parameters.</param>
        public void SaveDialogVisualParameters(DialogVisualParameters visualParameters, Type dialogType)
        {
            // Order matters: the UI state is first copied into the passed object, which for the
            // open dialog is the shared static instance, and then that object is persisted under
            // the type name. The workspaces view type is stored separately through the echoing
            // service.
            CopyUiStateToDialogVisualParameters(visualParameters);
            ndFileExplorerAdapter.SaveDialogViewProperties(dialogType.Name, visualParameters);
            echoingServiceAdapter.UpdateWorkspacesDefaultView(NdItemsListViewModel.WorkspacesViewType);
        }

        /// <summary>
        /// Saves dialog visual parameters from open dialog shown control state.
        /// </summary>
        /// <param name="visualParameters">The visual parameters.</param>
        public void CopyUiStateToDialogVisualParameters(DialogVisualParameters visualParameters)
        {
            // Only the numeric Value is kept, so the GridLength unit is dropped.
            // SetDialogVisualParameters restores it with new GridLength(double), which is always a
            // pixel length.
            visualParameters.SplitterPosition = SplitterPosition.Value;
            visualParameters.AddressBarSearchSplitterPosition = AddressBarSearchSplitterPosition.Value;
            // The enum is stored as an int and cast back in SetDialogVisualParameters. Renumbering
            // SearchCriteria would change what saved values mean.
            visualParameters.SearchCriteria = (int)SearchViewModel.SelectedSearchCriteria;
            visualParameters.FolderContentViewStyle = ViewStyleSelectorViewModel.SelectedViewStyle.ViewStyle;
            visualParameters.AttributesColumnSizes = NdItemsListViewModel.GetActualColumnsSize();

            // Without a details panel, the previous VersionsPaneVisualParameters are left
            // untouched.
            if (DetailsPanelViewModel != null)
            {
                visualParameters.VersionsPaneVisualParameters = new VersionsPaneVisualParameters
                {
                    SplitterPosition = DetailsPanelViewModel.SplitterPosition.Value,
                    IsOpened = DetailsPanelViewModel.IsDetailsPanelOpened
                };
            }
        }

        /// <summary>
        /// Sets the dialog visual parameters to open dialog shown ui controls state.
        /// </summary>
        /// <param name="visualParameters">The visual parameters.</param>
        public void SetDialogVisualParameters(DialogVisualParameters visualParameters)
        {
            // Restored as pixel lengths, matching the plain Value saved in
            // CopyUiStateToDialogVisualParameters.
            SplitterPosition = new GridLength(visualParameters.SplitterPosition);
            AddressBarSearchSplitterPosition = new GridLength(visualParameters.AddressBarSearchSplitterPosition);
            NdItemsListViewModel.AttributesColumnSizes = visualParameters.AttributesColumnSizes;
            SearchViewModel.SelectedSearchCriteria = (Presentation.Controls.SearchCriteria)visualParameters.SearchCriteria;
            ViewStyleSelectorViewModel.SetSelectedViewStyle(visualParameters.FolderContentViewStyle);

            if (DetailsPanelViewModel != null)
            {
                // Parameters saved without a versions pane section get VersionPaneDefault.
                var parameters = visualParameters.VersionsPaneVisualParameters ?? DialogVisualParameters.VersionPaneDefault;
                DetailsPanelViewModel.IsDetailsPanelOpened = parameters.IsOpened;
                DetailsPanelViewModel.SplitterPosition = new GridLength(parameters.SplitterPosition);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RepositoryBrowserViewModel" /> class.
        /// </summary>
        /// <param name="exceptionLogger">The exception logger.</param>
        /// <param name="navigationTreeViewModel">The navigation tree view model.</param>
        /// <param name="ndFileExplorerAdapter">The nd file explorer adapter.</param>
        /// <param name="messageProvider">The message provider.</param>
        /// <param name="viewModelFactory">The view model factory.</param>
        /// <param name="searchViewModel">The search view model.</param>
        public RepositoryBrowserViewModel(IExceptionLogger exceptionLogger,
            NavigationTreeViewModel navigationTreeViewModel,
            INdFileExplorerAdapter ndFileExplorerAdapter,
            IMessageProvider messageProvider,
            ViewModelFactory viewModelFactory,
            SearchViewModel searchViewModel,
            IEventStream eventStream,
            IEchoingServiceAdapter echoingServiceAdapter,
            NdItemsListViewModel ndItemsListViewModel,
            ViewStyleSelectorViewModel viewStyleSelectorViewModel,
            ISearchNodeHelper searchNodeHelper, DetailsPanelViewModel detailsPanelViewModel)
            : base(exceptionLogger, ndFileExplorerAdapter, messageProvider, viewModelFactory, eventStream, searchNodeHelper)
        {
            this.ndFileExplorerAdapter = ndFileExplorerAdapter;
            this.echoingServiceAdapter = echoingServiceAdapter;
            this.viewStyleSelectorViewModel = viewStyleSelectorViewModel;

            // The child view models must be in place before the lines below use
            // NdItemsListViewModel and ViewStyleSelectorViewModel.
            InitializeComponents(navigationTreeViewModel, ndItemsListViewModel, searchViewModel, detailsPanelViewModel);

            // In the Dialog we always want to see the version details in a column
            ndItemsListViewModel.CustomColumnsViewType = CustomColumnsViewType.Version;
            // A null view style is skipped, so the list keeps its current style. The subscription
            // is disposed together with this view model.
            ViewStyleSelectorViewModel.WhenAnyValue(vm => vm.SelectedViewStyle)
                .Where(value => value != null)
                .SubscribeUISafe(value =>
                {
                    NdItemsListViewModel.FolderContentViewStyle = value.ViewStyle;
                }, exceptionLogger)
            .DisposeWith(this);
        }
    }
}
