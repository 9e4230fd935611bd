using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation.Helpers;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.IoC.Interfaces;
using ReactiveUI;
using LocationNavigationSettings = ZentaNor.Client.Common.Contracts.Enums.LocationNavigationSettings;

namespace ZentaNor.Client.Presentation.ViewModels
{
    /// <summary>
    /// The location picker: the user chooses a location in the navigation tree (and, when asked for, a file name and the
    /// profile to file with); accepting checks what was filled, remembers the location as a recent one and closes.
    /// </summary>
    public class ContainerSelectionDialogViewModel : BaseContainerSelectionDialogViewModel
    {
        private NdDirectoryMetadata initialMetaData;
        private string initialNavigationPath;
        private bool navigateToInitialPath;
        private bool useDefaultEmailProfile;

        public ContainerSelectionDialogViewModel(IEchoingServiceAdapter adapter,
                                                 ICabinetManagementAdapter cabinetManagementAdapter,
                                                 IExceptionLogger exceptionLogger,
                                                 ViewModelFactory viewModelFactory,
                                                 NavigationTreeViewModel navigationTreeViewModel,
                                                 IMessageProvider messageProvider,
                                                 INdFileExplorerAdapter ndFileExplorerAdapter,
                                                 SearchViewModel searchViewModel,
                                                 IDialogFactory dialogFactory,
                                                 IInjectionContainer container,
                                                 ISearchNodeHelper searchNodeHelper,
                                                 INdProfileAttributesGroupAdapter ndProfileAttributesGroupAdapter,
                                                 IPromptIfEmptyHelper promptIfEmptyHelper,
                                                 IFileNameValidator fileNameValidator,
                                                 IRepositoryOptionsHelper repositoryOptionsHelper)
            : base(adapter,
                   cabinetManagementAdapter,
                   exceptionLogger,
                   viewModelFactory,
                   navigationTreeViewModel,
                   messageProvider,
                   ndFileExplorerAdapter,
                   searchViewModel,
                   dialogFactory,
                   container,
                   searchNodeHelper,
                   ndProfileAttributesGroupAdapter,
                   promptIfEmptyHelper,
                   fileNameValidator,
                   repositoryOptionsHelper)
        {
        }

        /// <param name="initialMetaData">The cabinet and profile values the profile starts from (null: the chosen location's).</param>
        /// <param name="initialNavigationPath">The ids of the location to open at, separated by '/'.</param>
        /// <param name="navigateToInitialPath">Whether the tree opens at <paramref name="initialNavigationPath" /> rather than where the settings say.</param>
        /// <param name="forbiddenContainerTypes">The kinds of location that cannot be chosen.</param>
        /// <param name="isSaveMode">Whether the location is chosen to save something there (else to import or pick it).</param>
        public void Initialize(string dialogTitle,
                               string selectButtonCaption,
                               NdDirectoryMetadata initialMetaData,
                               string initialNavigationPath,
                               bool showProfileAttributes,
                               bool navigateToInitialPath,
                               IList<StorageItemType> forbiddenContainerTypes = null,
                               bool showFileNameEditor = false,
                               string initialFileName = null,
                               bool useDefaultEmailProfile = false,
                               bool isSaveMode = false,
                               bool allowClosedAttributesSelection = false)
        {
            this.initialMetaData = initialMetaData;
            this.initialNavigationPath = initialNavigationPath;
            this.navigateToInitialPath = navigateToInitialPath;
            this.useDefaultEmailProfile = useDefaultEmailProfile;
            ShowProfileAttributes = showProfileAttributes;
            ForbiddenContainerTypes = forbiddenContainerTypes;
            FileName = initialFileName;
            AllowClosedAttributesSelection = allowClosedAttributesSelection;
            InitializeVisualParameters(dialogTitle, selectButtonCaption, isSaveMode, showFileNameEditor);
        }

        /// <summary>Gets the ids of the chosen location's path, from its repository down, separated by '/'.</summary>
        public string GetContainerFullPath()
        {
            var path = NavigationTreeViewModel.PopulatedDirectory?.GetTreeNavigationPath();
            return path == null ? null : string.Join(Path.AltDirectorySeparatorChar.ToString(), path);
        }

        /// <summary>Gets the id of the cabinet the chosen location belongs to.</summary>
        public string GetSelectedCabinetId()
        {
            return GetSelectedCabinetId(NavigationTreeViewModel.PopulatedDirectory);
        }

        protected override void LoadDialogContent()
        {
            if (initialMetaData != null)
            {
                InitializeMetaDataParameters(initialMetaData, true, useDefaultEmailProfile);
            }

            InitializeProfileSubscriptions();

            var navigationPath = navigateToInitialPath && !string.IsNullOrWhiteSpace(initialNavigationPath)
                ? new List<string>(initialNavigationPath.Split(Path.AltDirectorySeparatorChar))
                : null;
            NavigationTreeViewModel.LoadNavigationItems(
                navigationPath != null ? LocationNavigationSettings.ContainerId : LocationNavigationSettings.Default,
                initialMetaData?.CabinetId,
                navigationPath,
                true);
            NavigationTreeViewModel.SetFocusOnTree();
            IsFileNameFocused = ShowDocumentNameEditor;
        }

        protected override void OnAcceptCommand()
        {
            Observable.Start(Validate)
                .ObserveOnUI()
                .Do(_ => SetFocusToFirstInvalidFiled())
                .Where(isValid => isValid && NavigationTreeViewModel.PopulatedDirectory != null)
                .SubscribeSafe(_ =>
                {
                    NavigationSettingsHelper.SaveNavigationLocation(NavigationTreeViewModel.PopulatedDirectory, NdFileExplorerAdapter, Logger);
                    CloseDialogSafe(true);
                }, Logger)
                .DisposeWith(this);
        }
    }
}
