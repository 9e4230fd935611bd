/*
 * Drives a dialog that saves a copy of an existing document into a container the user picks.
 * Initialize stores the source document id, version, name and an optional start path.
 * LoadDialogContent then fetches the document's info off the calling thread, blanks attributes
 * that must not be copied, passes the rest to the base class's metadata setup and loads the
 * navigation tree. On accept, the input is validated and a copy request is built from the fetched
 * info, the chosen directory and the edited attributes. On success the new item is kept in
 * CreatedDocument, the location is recorded as recent and the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation.Helpers;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.IoC.Interfaces;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Models;
using ReactiveUI;
using LocationNavigationSettings = ZentaNor.Client.Common.Contracts.Enums.LocationNavigationSettings;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public class SaveContainerSelectionDialogViewModel : BaseContainerSelectionDialogViewModel
    {
        #region Fields
        /// <summary>
        /// Set only when the fetch in LoadDialogContent returns a result; its Id and Version
        /// identify the source in the copy request, and its Name and Extension fill the generic
        /// failure message.
        /// </summary>
        private DocumentInfo _documentInfo;
        /// <summary>
        /// Result of a successful copy, exposed through CreatedDocument; it stays null until the
        /// accept path succeeds.
        /// </summary>
        private StorageItemInfo _createdDocument;
        private string _documentId;
        private int? _documentVersion;
        /// <summary>
        /// Slash-separated path to open the tree at; when it is blank, the tree opens at the source
        /// document's cabinet instead.
        /// </summary>
        private string _initialNavigationPath;

        #endregion

        #region Constructor
        public SaveContainerSelectionDialogViewModel(IEchoingServiceAdapter adapter,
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
            IsNewDocument = true;
        }
        #endregion

        #region Public Members
        public StorageItemInfo CreatedDocument => _createdDocument;

        /// <summary>
        /// Must run before the dialog loads its content, because LoadDialogContent reads the id,
        /// version and path stored here. The name pre-fills FileName, which is later trimmed to
        /// become the copy's name.
        /// </summary>
        public void Initialize(string dialogTitle, string selectButtonCaption, string documentId, string documentName, int? documentVersion = null, string initialNavigationPath = null)
        {
            FileName = documentName;
            _documentId = documentId;
            _documentVersion = documentVersion;
            _initialNavigationPath = initialNavigationPath;
            InitializeVisualParameters(dialogTitle, selectButtonCaption, true, true);
        }
        #endregion

        #region Private Methods
        protected override void LoadDialogContent()
        {
            // Observable.Start runs the fetch off the calling thread, and IsLoading is raised
            // inside that work before the request is sent.
            Observable.Start(() =>
                       {
                           IsLoading = true;
                           return NdFileExplorerAdapter.GetDocumentInfo(_documentId, _documentVersion, OptionalAttributesHolder.ContainerSelection, true, false);
                       })
                      .Catch<OperationResult<DocumentInfo>, Exception>(ex =>
                       {
                           Logger.Handle(ex);
                           // A failed fetch is logged and replaced by a default-constructed
                           // result, so the stream reaches the subscriber instead of ending in an
                           // error; the HasResult check there decides whether any metadata is
                           // applied.
                           return Observable.Return<OperationResult<DocumentInfo>>(new OperationResult<DocumentInfo>());
                       })
                      .SubscribeUISafe(i =>
                       {
                           try
                           {
                               NdDirectoryMetadata metaData = null;

                               if (i.HasResult)
                               {
                                   _documentInfo = i.Result;
                                   // Attributes whose definition is flagged DoNotCopyContent are
                                   // blanked, so the copy starts with empty values for them. This
                                   // changes the fetched info in place before it is handed to the
                                   // metadata setup.
                                   foreach (var attribute in _documentInfo.ProfileAttributes.Where(attr => attr.Definition.DoNotCopyContent))
                                   {
                                       attribute.Value = string.Empty;
                                   }

                                   // Only the source's cabinet id and its already blanked
                                   // attributes are passed on, so the dialog's attribute fields
                                   // start from the source's remaining values.
                                   metaData = new NdDirectoryMetadata
                                   {
                                       CabinetId = i.Result.CabinetId,
                                       ProfileAttributes = i.Result.ProfileAttributes
                                   };
                                   InitializeMetaDataParameters(metaData, true);
                               }

                               // Runs whether or not the fetch succeeded. When it failed,
                               // _documentInfo is null, so with no start path the tree falls back
                               // to cabinet-root navigation.
                               this.InitializeProfileSubscriptions();
                               LoadTreeView(_initialNavigationPath, _documentInfo?.CabinetId);                               
                           }
                           finally
                           {
                               // Cleared in finally so that an exception from the subscriptions or
                               // the tree load cannot leave the dialog stuck loading; focus then
                               // goes to the file name box.
                               IsLoading = false;
                               IsFileNameFocused = true;
                           }
                       }, Logger)
                      .DisposeWith(this);
        }

        /// <summary>
        /// Validation runs off the UI thread. Focus moves to the first invalid field on every
        /// attempt, even a valid one, and only a valid result goes on. Switch subscribes to the
        /// observable from DoCreateCopy, so the request is built and sent only after validation
        /// passes.
        /// </summary>
        protected override void OnAcceptCommand()
        {
            Observable.Start(() => Validate())
                      .Do(_ => SetFocusToFirstInvalidFiled())
                      .Where(isValid => isValid)
                      .Do(_ => IsLoading = true)
                      .Select(_ => DoCreateCopy())
                      .Switch()
                      .SubscribeUISafe(i =>
                       {
                           string errorMessage = null;
                           if (i.HasResult)
                           {
                               _createdDocument = i.Result;
                               SaveRecentLocation();
                               UpdateRecentProfileTemplate();
                               CloseDialogSafe(true);
                           }
                           else
                           {
                               // A checked-out or locked source shows the status message returned
                               // by the adapter. Any other failure shows a generic message
                               // formatted from the source's name and extension.
                               if (!i.NullCheck(j => j.Status == OperationStatus.CheckedOut || j.Status == OperationStatus.Locked, false))
                               {
                                   errorMessage = string.Format(Resources.FailedCopyCreationMessageFormat, _documentInfo?.Name,
                                                                _documentInfo?.Extension);
                               }
                               else
                               {
                                   errorMessage = i.StatusMessage;
                               }

                               ShowErrorMessage(errorMessage);
                           }
                           // Reset on both branches; on success the dialog has already been asked
                           // to close.
                           IsLoading = false;
                       }, Logger)
                      .DisposeWith(this);
        }

        /// <summary>
        /// Picks how the tree opens. With a start path, the path is split on '/' into segments, so
        /// "A/B/C" becomes the list A, B, C, and the mode stays NavigateToCabinetRoot. With no path
        /// but a cabinet id, the mode switches to NavigateToCabinetOrSearch with that cabinet. With
        /// neither, the tree opens at the cabinet root with no target.
        /// </summary>
        private void LoadTreeView(string initialNavigationPath, string navigationCabinet)
        {
            var navigationSettings = LocationNavigationSettings.NavigateToCabinetRoot;
            List<string> initialNavigationPaths = null;
            string initialCabinetPath = null;
            
            // A path made only of whitespace counts as absent.
            if (string.IsNullOrWhiteSpace(initialNavigationPath))
            {
                if (string.IsNullOrWhiteSpace(navigationCabinet) == false)
                {
                    initialCabinetPath = navigationCabinet;
                    navigationSettings = LocationNavigationSettings.NavigateToCabinetOrSearch;
                }
            }
            else
            {
                initialNavigationPaths = initialNavigationPath.NullCheck(static i => new List<string>(i.Split(Path.AltDirectorySeparatorChar)), null);
            }

            NavigationTreeViewModel.LoadNavigationItems(navigationSettings, initialCabinetPath, initialNavigationPaths, true);
            NavigationTreeViewModel.SetFocusOnTree();
        }

        private void ShowErrorMessage(string message)
        {
            MessageProvider.ShowError(message, false);
        }

        /// <summary>
        /// The request is built inside Observable.Start, so the dialog's fields are read only when
        /// the copy actually runs, after validation. Exceptions are logged and turned into a
        /// default result, so the accept handler receives a value and still resets IsLoading.
        /// </summary>
        private IObservable<OperationResult<StorageItemInfo>> DoCreateCopy()
        {
            return Observable.Start(() => NdFileExplorerAdapter.CreateDocumentCopy(this.CreateCopyDocumentRequestData()))
                             .Catch<OperationResult<StorageItemInfo>, Exception>(ex =>
                              {
                                  Logger.Handle(ex);
                                  return Observable.Return<OperationResult<StorageItemInfo>>(new OperationResult<StorageItemInfo>());
                              });
        }

        /// <summary>
        /// Source id and version come from the fetched info and the name is FileName trimmed of
        /// surrounding whitespace. The cabinet comes from CabinetInfo and the environment from the
        /// tree's populated directory. Attributes are the dialog's current AttributesData, so the
        /// user's edits replace the source's values.
        /// </summary>
        private CopyDocumentRequestData CreateCopyDocumentRequestData()
        {
            StorageItemInfo populatedDirectory = this.NavigationTreeViewModel.PopulatedDirectory.NullCheck(static i => i.Model, (StorageItemInfo) null);

            return new CopyDocumentRequestData
                   {
                       DocumentId = _documentInfo.Id,
                       DocumentVersion = _documentInfo.Version,
                       NewDocumentName = FileName.Trim(),
                       DestinationCabId = CabinetInfo.Id,
                       DestinationEnvId = populatedDirectory.Id,
                       ProfileAttributes = this.AttributesData
                   };
        }

        /// <summary>
        /// Called only after a successful copy. Records the destination as a recent location from
        /// the populated directory, cabinet, attributes and the address bar joined into one path.
        /// The two callbacks let the helper add a workspace to recent by profile and update the
        /// recent location through the adapters. The populated directory is then saved as the
        /// navigation location.
        /// </summary>
        private void SaveRecentLocation()
        {
            RecentLocationsHelper.SaveRecentLocation(Logger,
                                                     this.NavigationTreeViewModel.PopulatedDirectory.Model,
                                                     CabinetInfo,
                                                     AttributesData,
                                                     PathGeneratorHelper.ConvertPathItemsToSolidPath(AddressBarItems),
                                                     (cabinetId, parentAttributeValue, childAttributeValue) => CabinetManagementAdapter.AddWorkspaceToRecentByProfile(cabinetId, parentAttributeValue, childAttributeValue),
                                                     location =>
                                                     {
                                                         NdFileExplorerAdapter.UpdateRecentLocation(location);
                                                     });
            NavigationSettingsHelper.SaveNavigationLocation(this.NavigationTreeViewModel.PopulatedDirectory, NdFileExplorerAdapter, Logger);
        }
        #endregion
    }
}
