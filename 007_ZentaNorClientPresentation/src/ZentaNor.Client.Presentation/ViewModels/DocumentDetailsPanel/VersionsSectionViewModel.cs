/*
 * Loads and shows the version list of the file selected in a details panel section. A new
 * selection arrives through SetSelectedItems, and loading starts at once when the panel is open,
 * visible and expanded, or later when the section is expanded. LoadVersions runs off the UI
 * thread: it cancels any earlier adapter fetch by its operation id, fetches the versions, builds
 * item view models and rewrites the document model's cached version list.
 * ProcessVersionLoadingResult then applies the outcome, but only if the fetch was not canceled and
 * still belongs to the selected document. A single-permit semaphore guards the shared
 * loadingOperationId between these two steps, and a change confirmed in the version information
 * dialog raises the browser's VersionsChanged command, which clears the cache and refreshes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Extensions;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.DirectoryContent;
using ZentaNor.Client.Presentation.Views;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Models;
using ReactiveUI;
using V1 = ZentaNor.Rest.Contracts.Models.V1;
using V2 = ZentaNor.Rest.Contracts.Models.V2;

namespace ZentaNor.Client.Presentation.ViewModels.DocumentDetailsPanel
{
    public class VersionsSectionViewModel : PanelSectionViewModel
    {
        private readonly IExceptionLogger exceptionLogger;
        private readonly IDialogFactory dialogFactory;
        private readonly ViewModelFactory viewModelFactory;
        private readonly INdFileExplorerAdapter fileExplorerAdapter;
        private MultiCheckedCollectionViewModel versions;
        private readonly IReactiveCommand<object> showVersionInfoCommand;
        private bool isMultiSelectionEnabled;
        /// <summary>
        /// Id of the adapter fetch in progress; set just before each fetch so a later load can
        /// cancel it, and cleared after each result is processed.
        /// </summary>
        private string loadingOperationId;
        /// <summary>
        /// One permit, so cancelling by loadingOperationId in LoadVersions never overlaps with
        /// clearing it in ProcessVersionLoadingResult.
        /// </summary>
        private readonly SemaphoreSlim cancellationSemaphore;
        /// <summary>
        /// StartLoading loads only while this is false; every new selection resets it.
        /// </summary>
        private bool areItemsLoaded;
        /// <summary>
        /// Assigned in InitializeAction; ShowVersionInformationDialog executes it, so
        /// InitializeAction must run before any dialog is confirmed.
        /// </summary>
        private IReactiveCommand<object> versionsChangedCommand;

        public VersionsSectionViewModel(IExceptionLogger exceptionLogger,
                                        ViewModelFactory viewModelFactory,
                                        IDialogFactory dialogFactory,
                                        INdFileExplorerAdapter fileExplorerAdapter)
        {
            this.exceptionLogger = exceptionLogger;
            this.viewModelFactory = viewModelFactory;
            this.dialogFactory = dialogFactory;
            this.fileExplorerAdapter = fileExplorerAdapter;
            // With multi-selection on, checking a version leaves the other versions checked.
            IsMultiSelectionEnabled = true;
            cancellationSemaphore = new SemaphoreSlim(1, 1);
            showVersionInfoCommand = ReactiveCommand.Create();
            
            // Command parameters that are not VersionItemViewModel are dropped, so the dialog only
            // opens for a version item.
            showVersionInfoCommand.Select(param => param as VersionItemViewModel)
                                  .Where(ver => ver != null)
                                  .SubscribeUISafe(ShowVersionInformationDialog,
                                                   exceptionLogger)
                                  .DisposeWith(this);
            
            // Takes the first file among the selected items; it is null when nothing is selected
            // or the selection is not directory content.
            SetSelectedItems.SubscribeSafe(selectedItems =>
                                           {
                                               var fileItems = (selectedItems as IEnumerable<DirectoryContentItemViewModel>)?.OfType<FileItemViewModel>();
                                               var file = fileItems?.FirstOrDefault();
                                               SelectedDocument = file;
                                               areItemsLoaded = false;

                                               // When the section is hidden or collapsed, loading
                                               // waits for the IsExpanded subscription below.
                                               if (IsDetailsPanelOpened && IsDetailsPanelVisible && IsExpanded)
                                               {
                                                   StartLoading();
                                               }
                                           },
                                           this.exceptionLogger)
                                .DisposeWith(this);

            // The section title embeds the document's version count, so it is re-raised whenever
            // the document changes.
            this.ObservableForProperty(i => i.SelectedDocument)
                .SubscribeUISafe(versions => this.RaisePropertyChanged(nameof(SectionName)),
                                 exceptionLogger);
            
            // Every replacement Versions collection gets check handlers on its items.
            this.ObservableForProperty(i => i.Versions).Select(versions => versions?.Value)
                .SubscribeUISafe(versions => RegisterChecking(versions?.Items),
                                 exceptionLogger);

            // Expanding the section also loads, unless the items are flagged as already loaded.
            this.WhenAnyValue(viewModel => viewModel.IsExpanded)
                .Where(isExpanded => isExpanded)
                .SubscribeSafe(_ =>
                               {
                                   StartLoading();
                               },
                               exceptionLogger);
        }

        private void StartLoading()
        {
            if (!areItemsLoaded)
            {
                // Observable.Start runs LoadVersions on a background scheduler, and the result is
                // applied in ProcessVersionLoadingResult; each load's subscription is disposed
                // with this view model.
                Observable.Start(LoadVersions)
                          .SubscribeUISafe(ProcessVersionLoadingResult,
                                           exceptionLogger)
                          .DisposeWith(this);
            }
        }

        private VersionLoadingResult LoadVersions()
        {
            // Cancels a fetch still running for an earlier selection before a new one starts.
            cancellationSemaphore.Wait();
            try
            {
                if (!string.IsNullOrEmpty(loadingOperationId))
                {
                    fileExplorerAdapter.CancelOperation(loadingOperationId);
                }
            }
            finally
            {
                cancellationSemaphore.Release();
            }
            
            IsLoading = true;
            ShowError = false;
            
            var result = new VersionLoadingResult();
            var versionsModels = new List<VersionItemViewModel>();
            
            // With no selected file or model, the empty result reaches ProcessVersionLoadingResult
            // with a null Id; if still nothing is selected, that null matches, so the list is
            // cleared and the error hidden.
            if (SelectedDocument?.Model != null)
            {
                try
                {
                    result.Id = SelectedDocument.Model.Id;
                    result.Versions?.Items.Clear();
                    // A fresh id per fetch, stored before the call so that a concurrent load can
                    // cancel this one.
                    loadingOperationId = Guid.NewGuid().ToString();
                    
                    var versions = fileExplorerAdapter.GetVersionsList(result.Id, loadingOperationId);
                    // A canceled fetch is flagged, so ProcessVersionLoadingResult discards it
                    // without touching the display.
                    if (versions.Status == OperationStatus.Canceled)
                    {
                        result.IsCanceled = true;
                        return result;
                    }
                    
                    if (versions.HasResult)
                    {
                        // Each version becomes a list item, and all the items share the one
                        // showVersionInfoCommand.
                        versionsModels = versions.Result
                                                 .Items.Select(version => new VersionItemViewModel(version, SelectedDocument, SupportedExtensions)
                                                                          {
                                                                              IsSearchMatch = false,
                                                                              ShowVersionInfoCommand = showVersionInfoCommand,
                                                                          })
                                                 .ToList();

                        // Also replaces the document model's cached versions with V2.Version
                        // copies, mapping each field by name (Extension to Ext, IsLocked to Locked
                        // and so on).
                        SelectedDocument.Model.Versions.Versions = versions.Result.Items
                                                                           .Select(version => new V2.Version
                                                                                              {
                                                                                                  Description = version.Description,
                                                                                                  Created = version.Created,
                                                                                                  CreatedBy = version.CreatedBy,
                                                                                                  Ext = version.Extension,
                                                                                                  Locked = version.IsLocked,
                                                                                                  Modified = version.Modified,
                                                                                                  ModifiedBy = version.ModifiedBy,
                                                                                                  Name = version.VersionName,
                                                                                                  Number = version.Number,
                                                                                                  Official = version.IsOfficial,
                                                                                                  DeliveryRevoked = version.IsRevoked,
                                                                                                  MipPolicyName = version.MipPolicyName
                                                                                              })
                                                                           .ToList();
                    }
                    else
                    {
                        // A fetch that is neither canceled nor has a result yields an error with
                        // null Versions, so the existing list is cleared when it is shown.
                        ShowLoadingError(result);
                        return result;
                    }

                    result.Versions = new MultiCheckedCollectionViewModel(versionsModels, true);
                    result.ShowError = false;
                }
                catch (Exception ex)
                {
                    // Any exception while fetching or mapping also becomes an error result and is
                    // logged.
                    ShowLoadingError(result);
                    exceptionLogger.Log(ex, true, false);
                }
            }

            return result;
        }

        private static void ShowLoadingError(VersionLoadingResult result)
        {
            result.ShowError = true;
            // The localized failure message gets the section name filled into its placeholder.
            result.ErrorText = string.Format(Resources.DetailsPanelSectionFailedToLoadMessage, Resources.VersionsSectionName);
        }

        private void ProcessVersionLoadingResult(VersionLoadingResult result)
        {
            cancellationSemaphore.Wait();
            try
            {
                // Drops stale results. For example, if the user selects A and then B, A's result
                // carries Id A, which no longer matches B, so it is ignored and IsLoading stays
                // set until B's result arrives.
                if (!result.IsCanceled && string.Equals(result.Id, SelectedDocument?.Model?.Id))
                {
                    IsLoading = false;

                    if (result.Versions != null)
                    {
                        Versions = result.Versions;
                    }
                    else
                    {
                        // Clears the items in place instead of replacing the collection, so no new
                        // check handlers are registered.
                        Versions?.Items.Clear();
                    }

                    ShowError = result.ShowError;
                    ErrorText = result.ErrorText;
                }

                // Cleared for every processed result, whether it was applied or discarded.
                loadingOperationId = null;
            }
            finally
            {
                cancellationSemaphore.Release();
            }
        }

        /// <summary>
        /// In multi-selection mode, any check change focuses and selects the item. In single mode,
        /// checking an item focuses and selects it and unchecks every other item, while unchecking
        /// clears its focus and selection. Each subscription is disposed with its item.
        /// </summary>
        private void RegisterChecking(IEnumerable<BaseListItemViewModel> items)
        {
            foreach (var item in items)
            {
                item.ObservableForProperty(i => i.IsChecked)
                    .SubscribeUISafe(change =>
                    {
                        if (IsMultiSelectionEnabled)
                        {
                            change.Sender.IsFocused = true;
                            change.Sender.IsSelected = true;
                        }
                        else
                        {
                            if (change.Value)
                            {
                                change.Sender.IsFocused = true;
                                change.Sender.IsSelected = true;

                                // Unchecking the others raises this handler again for each of them
                                // with a false value, which clears their focus and selection.
                                foreach (var version in items.Except(new[] { change.Sender }))
                                {
                                    version.IsChecked = false;
                                }
                            }
                            else
                            {
                                change.Sender.IsFocused = false;
                                change.Sender.IsSelected = false;
                            }
                        }
                    },
                    exceptionLogger)
                    .DisposeWith(item);
            }
        }

        /// <summary>
        /// Opens the information dialog for this version's number. It signals a change only when
        /// the dialog returned a value, loaded without errors, and the label, official flag or
        /// description differs.
        /// </summary>
        private void ShowVersionInformationDialog(VersionItemViewModel versionInfoViewModel)
        {
            var viewModel = viewModelFactory.CreateVersionInformationDialogViewModel(SelectedDocument.Model.Id,
                                                                                      versionInfoViewModel.VersionItem.Number);
            var result = dialogFactory.ShowDialog<VersionInformationDialog>(viewModel, false);
            
            if (result.HasValue && !viewModel.VersionInformationLoadedWithErrors &&
                (viewModel.WasVersionLabelChanged || viewModel.WasOfficialVersionChanged ||
                 versionInfoViewModel.Description != viewModel.VersionInfo.NullCheck(des => des.Description)))
            {
                versionsChangedCommand.Execute(SelectedDocument);
            }
        }

        /// <summary>
        /// Stores VersionsChanged for later use by the dialog, and routes the section's Action to
        /// opening the versions details window for the current document.
        /// </summary>
        public override void InitializeAction(BaseRepositoryBrowserViewModel browserViewModel)
        {
            versionsChangedCommand = browserViewModel.NdItemsListViewModel.VersionsChanged;
            
            Action.SubscribeSafe(_ => browserViewModel.NdItemsListViewModel.OpenVersionsDetailsWindow(SelectedDocument), this.exceptionLogger)
                  .DisposeWith(this);
            
            browserViewModel.NdItemsListViewModel.VersionsChanged.SubscribeSafe(
                _ =>
                {
                    // Drops the cached versions before Refresh so that they are fetched again.
                    if (SelectedDocument?.Model?.Versions != null)
                    {
                        SelectedDocument.Model.Versions.Versions = null;
                    }

                    Refresh.Execute(SelectedDocument);
                },
                this.exceptionLogger);
        }

        #region Properties
        
        /// <summary>
        /// Passed to each VersionItemViewModel that the load creates.
        /// </summary>
        public string SupportedExtensions { get; set; }
        
        public MultiCheckedCollectionViewModel Versions
        {
            get => versions;
            set => this.RaiseAndSetIfChanged(ref versions, value);
        }
        
        public bool IsMultiSelectionEnabled
        {
            get => isMultiSelectionEnabled;
            set => this.RaiseAndSetIfChanged(ref isMultiSelectionEnabled, value);
        }
        
        /// <summary>
        /// Appends the selected document's version count in parentheses, for example " (3)", or "
        /// (0)" when no document is selected.
        /// </summary>
        public override string SectionName => $"{Resources.VersionsSectionName} ({SelectedDocument?.VersionsCount ?? 0})";

        public override string AutomationId => "VersionsSection";
        
        protected override bool DefaultExpandedState => true;
        
        public override bool IsActionVisible => true;

        public override string ActionName => Resources.VersionSectionActionName;

        #endregion
        
        /// <summary>
        /// Carries a background load's outcome to ProcessVersionLoadingResult, which applies it on
        /// the UI side.
        /// </summary>
        private class VersionLoadingResult
        {
            public MultiCheckedCollectionViewModel Versions { get; set; }

            public string ErrorText { get; set; }

            public bool ShowError { get; set; }

            public bool IsCanceled { get; set; }

            public string Id { get; set; }
        }
    }
}
