/*
 * Drives a details-panel section that shows where the selected document is stored. It does this by
 * starting two child loads together, one for the location tree and one for the store location. A
 * selection change loads at once only if the panel is open and visible and the section is
 * expanded; otherwise the IsExpanded subscription loads when the user expands the section. Each
 * load returns a boolean, and WaitLoadingTasks turns those results and any fault into IsLoading,
 * ShowError and ErrorText. InitializeAction must run to hand the location-selected command to the
 * tree and to reload the store location when versions change.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.ViewModels.DocumentLocation;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.DirectoryContent;
using ReactiveUI;
using Resources = ZentaNor.Client.Presentation.Properties.Resources;

namespace ZentaNor.Client.Presentation.ViewModels.DocumentDetailsPanel
{
    public class DocumentLocationsSectionViewModel : PanelSectionViewModel
    {
        private readonly DocumentLocationsViewModel documentLocationsViewModel;
        private readonly DocumentFlexStoreLocationsViewModel documentFlexStoreLocationsViewModel;
        private readonly IExceptionLogger exceptionLogger;
        private bool areItemsLoaded;
        private bool isDocumentSelected;

        public DocumentLocationsSectionViewModel(DocumentLocationsViewModel documentLocationsViewModel,
            DocumentFlexStoreLocationsViewModel documentFlexStoreLocationsViewModel,
            IExceptionLogger exceptionLogger)
        {
            this.documentLocationsViewModel = documentLocationsViewModel;
            this.documentFlexStoreLocationsViewModel = documentFlexStoreLocationsViewModel;
            this.exceptionLogger = exceptionLogger;

            SetSelectedItems.SubscribeSafe(selectedItems =>
            {
                // Only the first file item among the selected items is used. A null selection, or
                // one holding no file items, gives null and IsDocumentSelected becomes false.
                var selectedItem = (selectedItems as System.Collections.Generic.IEnumerable<DirectoryContentItemViewModel>)?
                                   .OfType<FileItemViewModel>()
                                   .FirstOrDefault();
                SelectedDocument = selectedItem;

                areItemsLoaded = false;
                IsDocumentSelected = selectedItem != null;
                // Loading is skipped while the panel is hidden or the section is collapsed; the
                // IsExpanded subscription below loads once the section is expanded.
                if (IsDetailsPanelOpened && IsDetailsPanelVisible && IsExpanded)
                {
                    LoadLocations();
                }
            }, exceptionLogger).DisposeWith(this);

            // WhenAnyValue also emits the current value on subscribe, so a section that starts
            // expanded loads straight away.
            this.WhenAnyValue(viewModel => viewModel.IsExpanded)
                .Where(isExpanded => isExpanded)
                .SubscribeSafe(_ =>
                {
                    LoadLocations();
                }, exceptionLogger);
        }

        private void LoadLocations()
        {
            if (!areItemsLoaded)
            {
                IsLoading = true;
                // Both loads are started before waiting, so they run concurrently, and each
                // cancels its own previous pending load.
                var loadFlexStoreLocationTask = documentFlexStoreLocationsViewModel.LoadFlexStoreLocation(SelectedDocument?.Model.Id);
                var loadLocationTask = documentLocationsViewModel.LoadLocation(SelectedDocument?.Identifier);
                WaitLoadingTasks(loadFlexStoreLocationTask, loadLocationTask);
            }
        }

        private void WaitLoadingTasks(params Task<bool>[] loadingTasks)
        {
            Task.WhenAll(loadingTasks).ContinueWith(task =>
            {
                if (task.Status == TaskStatus.RanToCompletion)
                {
                    // A load returns true only when it finished for a non-empty id without being
                    // cancelled. For example, results [true, false] leave IsLoading true, and with
                    // no file selected both return false, so IsLoading also stays true.
                    IsLoading = task.Result.Any(i => !i);
                    ShowError = false;
                }
                else if (task.IsFaulted)
                {
                    // An exception thrown inside either load faults the combined task, which stops
                    // the spinner and shows the section's error message.
                    IsLoading = false;
                    ShowError = true;
                    ErrorText = string.Format(Properties.Resources.DetailsPanelSectionFailedToLoadMessage, SectionName);
                }
            });
        }

        /// <summary>
        /// Gives the location tree the browser's selection command. While the section is expanded,
        /// each change in the versions list reloads only the store location, not the tree.
        /// </summary>
        public override void InitializeAction(BaseRepositoryBrowserViewModel browserViewModel)
        {
            documentLocationsViewModel.Initialize(browserViewModel.OnDocumentLocationSelected);
            browserViewModel.NdItemsListViewModel.VersionsChanged
                .Where(_ => IsExpanded)
                .SubscribeSafe(_ =>
                {
                    IsLoading = true;
                    WaitLoadingTasks(documentFlexStoreLocationsViewModel.LoadFlexStoreLocation(SelectedDocument?.Model.Id));
                }, exceptionLogger);
        }

        public DocumentLocationsViewModel DocumentLocationsViewModel => documentLocationsViewModel;
        public DocumentFlexStoreLocationsViewModel DocumentFlexStoreLocationsViewModel => documentFlexStoreLocationsViewModel;

        public override bool IsActionVisible => false;
        public override string SectionName => Resources.LocationsCaption.ToUpper();
        public bool IsDocumentSelected { get => isDocumentSelected; set => this.RaiseAndSetIfChanged(ref isDocumentSelected, value); }

        public override string AutomationId => "DocumentLocationsSection";
    }
}
