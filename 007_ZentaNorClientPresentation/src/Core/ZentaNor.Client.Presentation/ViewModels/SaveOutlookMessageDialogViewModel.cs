/*
 * Save dialog for Outlook messages whose save command is enabled only when attribute loading has
 * finished, a filing container is set and the chosen directory is not the recycling bin, with each
 * execution routed to OnSave. Loading the view fills the navigation tree from the adapter's
 * navigation settings, and unloading stores the shared visual parameters. Profile metadata for a
 * directory is fetched on a background task, then applied through SetMetadata. Before saving, a
 * selected-directory validation error is shown in a message box.
 */
using GalaSoft.MvvmLight.Command;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using ZentaNor.Client.Common;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Common.Interfaces;
using ZentaNor.Client.Common.Models;
using ZentaNor.Client.Presentation.Controls;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Rest.Client;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public class SaveOutlookMessageDialogViewModel : SaveDialogViewModelBase<SaveOutlookModelObserver, SaveOutlookMessageModel>
    {
        private static readonly DialogVisualParameters dialogDefaultVisualParameter = new DialogVisualParameters { Height = 600, Width = 500 };

        private readonly ICabinetManagementAdapter cabinetManagementAdapter;
        private readonly IDialogFactory dialogFactory;
        private readonly NavigationTreeViewModel navigationTreeViewModel;
        private readonly IExceptionLogger exceptionLogger;
        private readonly INdFileExplorerAdapter ndFileExplorerAdapter;
        private readonly IEchoingServiceAdapter adapter;
        private List<AddressBarItemViewModel> addressBaritems;
        private AddressBarItemViewModel selectedAddressBarItem;
        private AddressBarStates addressBarState;
        private bool isSaveOutlookMsgFile;

        protected override void Initialize()
        {
            base.Initialize();

            // Disposes any save command left from earlier setup before a new one is assigned over
            // it.
            SaveCommand.NullCheck(command => command.Dispose());

            // Recomputes whenever the loading flag, filing container id or selected directory
            // changes; for example, a selected recycling bin keeps saving disabled even when a
            // container id is set.
            var canSave = this.WhenAny(
                    x => x.AreProfileAttributesLoading,
                    x => x.Model.FilingContainerId,
                    x => x.Model.SelectedDirectoryModel,
                    (isloading, fillingContainerId, selectedDirectoryModel) =>
                        !isloading.Value && fillingContainerId.Value != null &&
                        selectedDirectoryModel.Value.NullCheck(i => i.ItemType != StorageItemType.RecyclingBin, false));

            // StartWith(false) makes the command start disabled before the combined condition
            // yields its first value.
            SaveCommand = ReactiveCommand.Create(canSave.StartWith(false));

            // The exception logger is handed to SubscribeSafe together with the OnSave handler.
            SaveCommand.SubscribeSafe(_ => OnSave(), exceptionLogger);
            NavigationTreeViewModel.SetFocusOnTree();
        }

        public NavigationTreeViewModel NavigationTreeViewModel
        {
            get { return navigationTreeViewModel; }
        }

        public ICommand ViewClosingCommand { get; set; }

        public bool IsSaveOutlookMsgFile
        {
            get { return isSaveOutlookMsgFile; }
            set { Set(() => IsSaveOutlookMsgFile, ref isSaveOutlookMsgFile, value); }
        }

        public List<AddressBarItemViewModel> AddressBarItems
        {
            get { return addressBaritems; }
            set
            {
                Set(() => AddressBarItems, ref addressBaritems, value);
            }
        }

        public AddressBarItemViewModel SelectedBarItem
        {
            get { return selectedAddressBarItem; }
            set
            {
                Set(() => SelectedBarItem, ref selectedAddressBarItem, value);
            }
        }

        public AddressBarStates AddressBarState
        {
            get { return addressBarState; }
            set { Set(() => AddressBarState, ref addressBarState, value); }
        }

        /// <summary>
        /// Static, so every instance of this dialog shares one set of visual parameters, and it is
        /// what OnViewUnloaded persists.
        /// </summary>
        public static DialogVisualParameters DialogVisualParameters { get; set; }

        /// <summary>
        /// Casts its object argument to ItemViewModel inside the task, so any other type faults the
        /// returned task, and runs the synchronous lookup on a thread-pool thread.
        /// </summary>
        private Task<Tuple<CabinetInfo, CabinetMetadata, List<ProfileAttribute>>> LoadingMetadata(object itemViewModel)
        {
            return Task.Run(() => LoadingMetadata((ItemViewModel)itemViewModel));
        }

        private Tuple<CabinetInfo, CabinetMetadata, List<ProfileAttribute>> LoadingMetadata(ItemViewModel selectedDirectory)
        {
            // The profile attributes, then the cabinet id, are each taken through NullCheck from
            // the result of GetProfileAttributes for the directory's model.
            var directoryMetadata = selectedDirectory.NullCheck(viewModel => cabinetManagementAdapter.GetProfileAttributes(viewModel.Model).ToResult());

            var profileAttributes = directoryMetadata.NullCheck(metadata => metadata.ProfileAttributes);

            var cabinetId = directoryMetadata.NullCheck(metadata => metadata.CabinetId);

            var cabinetMetadata = GetCabinetMetadata(cabinetId);

            // Keeps the order that ProcessMetadata unpacks: cabinet info, cabinet metadata, then
            // attributes.
            return Tuple.Create(cabinetMetadata.Item1, cabinetMetadata.Item2, profileAttributes);
        }

        private void ProcessMetadata(Tuple<CabinetInfo, CabinetMetadata, List<ProfileAttribute>> tuple)
        {
            var workspaceInfo = tuple.Item1;
            var cabinetMetadata = tuple.Item2;
            var profileAttributes = tuple.Item3;

            SetMetadata(workspaceInfo, cabinetMetadata, profileAttributes);

            // True only when cabinet info exists and at least one attribute is present; an empty
            // list hides them just like a null one.
            ShowProfileAttributes = workspaceInfo != null && profileAttributes != null && profileAttributes.Any();
        }

        protected override void OnViewLoaded()
        {
            var navigationSettings = adapter.GetNavigationSettings();
            NavigationTreeViewModel.LoadNavigationItems(navigationSettings.OutlookSaveNavigation, navigationSettings.WorkspacesNavigationCabinet);
        }

        protected override void OnViewUnloaded()
        {
            // Keyed by the runtime type name.
            ndFileExplorerAdapter.SaveDialogViewProperties(GetType().Name, DialogVisualParameters);
        }

        protected override bool ValidateBeforeSave()
        {
            var validationResults = Validate();

            if (!validationResults.IsValid)
            {
                // Only a selected-directory error opens a message box with its text from the
                // indexer; other errors still return false without one.
                if (validationResults.Any(vr => vr.Key == SaveOutlookModelObserver.SELECTED_DIRECTORY_PROPERTY_NAME))
                {
                    dialogFactory.ShowMessageBox(this[SaveOutlookModelObserver.SELECTED_DIRECTORY_PROPERTY_NAME],
                        Resources.ZentaNorMessageBoxCaption, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }

            return validationResults.IsValid;
        }
    }
}
