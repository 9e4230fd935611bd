/*
 * Backs a dialog that creates a folder under the directory currently navigated in a navigation
 * tree and then shows the new folder in that tree. Typing a name re-runs ValidateFolderName, which
 * drives IsDialogValid and through it whether CreateFolderCommand can run. Initialize must be
 * called once with the tree; it wires the command to CreateFolder, which calls the adapter off the
 * UI thread, and handles the result on the UI thread. IsDialogBusy and wasCloseInitiated are
 * shared between that pipeline and OnViewClosing, so a close requested mid-request is deferred
 * until the request finishes.
 */
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Models;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public class AddFolderDialogViewModel : ValidatedDialogReactiveObject
    {
        #region constants

        private const int MAX_FOLDER_LENGTH = 1000;
        #endregion

        #region fields
        private bool isDialogBusy;
        private string folderName;
        private IDisposable disposableObserver;
        private bool wasCloseInitiated;

        /// <summary>
        /// Any of these characters in the name adds the invalid-characters error, e.g. "a:b" fails
        /// on ':'.
        /// </summary>
        private readonly List<char> NOT_ALLOWED_CHARACTERS = new List<char>
        {
            '\\',
            '/',
            ':',
            '*',
            '?',
            '"',
            '<',
            '>',
            '|'
        };

        private readonly INdFileExplorerAdapter ndFileExplorerAdapter;
        private readonly IExceptionLogger exceptionLogger;
        private readonly IMessageProvider messageProvider;
        private readonly ViewModelFactory viewModelFactory;
        private readonly ObservableAsPropertyHelper<bool> isDialogValid;
        #endregion

        #region constructors

        public AddFolderDialogViewModel(IExceptionLogger exceptionLogger
            , INdFileExplorerAdapter ndFileExplorerAdapter
            , IMessageProvider messageProvider
            , ViewModelFactory viewModelFactory
            , ResizableDialogViewModel resizableDialogViewModel) : base(nameof(FolderName))
        {
            this.messageProvider = messageProvider;
            this.viewModelFactory = viewModelFactory;
            this.ndFileExplorerAdapter = ndFileExplorerAdapter;
            this.exceptionLogger = exceptionLogger;
            this.ResizableDialogViewModel = resizableDialogViewModel;

            ResizableDialogViewModel.Initialize(GetType());

            // The command parameter is the window's CancelEventArgs; the immediate scheduler runs
            // the handler synchronously, so args.Cancel is set before the closing event returns.
            IsWindowClosing = ReactiveCommand.Create(null, Scheduler.Immediate)
                .OnExecuteCompleted(cancelEventArgs =>
                {
                    if (cancelEventArgs is CancelEventArgs args)
                    {
                        OnViewClosing(args);
                    }
                });
            // Can execute only while IsDialogValid is true.
            CreateFolderCommand = ReactiveCommand.Create(this.ObservableForProperty(vm => vm.IsDialogValid).Select(change => change.Value));

            // IsDialogValid starts false and is recomputed each time FolderName changes.
            isDialogValid = this.WhenAnyValue(vm => vm.FolderName).Where(foldername => folderName != null).Select(folderName => ValidateFolderName(folderName))
                .ToProperty(this, vm => vm.IsDialogValid, false, RxApp.MainThreadScheduler);
        }
        #endregion

        #region properties
        public bool IsDialogBusy
        {
            get { return isDialogBusy; }
            private set { this.RaiseAndSetIfChanged(ref isDialogBusy, value); }
        }

        public string FolderName
        {
            get
            {
                return folderName;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref folderName, value);
            }
        }

        public bool IsDialogValid
        {
            get { return isDialogValid.Value; }
        }

        public ResizableDialogViewModel ResizableDialogViewModel { get; private set; }

        public IReactiveCommand<object> CreateFolderCommand { get; private set; }
        public IReactiveCommand<object> IsWindowClosing { get; private set; }
        #endregion

        #region public methods
        public void Initialize(BaseNavigationTreeViewModel navigationTree)
        {
            // The target is captured once here, so later navigation does not change where the
            // folder is created.
            var selectedLocation = navigationTree.GetCurrentNavigatedDirectory();
            // Busy is set before the request starts; Switch keeps only the result of the latest
            // execution.
            CreateFolderCommand.Do(_ => IsDialogBusy = true)
                .Select(_ => CreateFolder(selectedLocation))
                .Switch()
                .SubscribeUISafe(result =>
                {
                    try
                    {
                        IsDialogBusy = false;

                        // CreateFolder turns a thrown exception into a tuple whose second item is
                        // the exception, so failures arrive here instead of ending the
                        // subscription.
                        if (result.Item2 != null) // exception
                        {
                            exceptionLogger.Log(result.Item2);
                        }
                        else if (result.Item1.HasResult) // folder created
                        {
                            InsertAndPopulateFolder(navigationTree, viewModelFactory, selectedLocation, result.Item1.Result);
                            CloseDialogCommand.Execute(true);
                        }
                        else // folder wasn't created
                        {
                            // The error message is skipped when the user already asked to close or
                            // the operation was cancelled.
                            if (!wasCloseInitiated && result.Item1.Status != OperationStatus.Cancelled)
                                messageProvider.ShowError(result.Item1.StatusMessage);
                        }
                    }
                    catch (Exception exception)
                    {
                        IsDialogBusy = false;
                        exceptionLogger.Log(exception);
                    }
                    finally
                    {
                        // Completes a close that OnViewClosing cancelled while the request was
                        // running.
                        if (wasCloseInitiated)
                            CloseDialogCommand.Execute(true);
                    }
                }, exceptionLogger)
                .DisposeWith(this);
        }

        private void InsertAndPopulateFolder(BaseNavigationTreeViewModel navigationTree, ViewModelFactory viewModelFactory, ItemViewModel selectedLocation, StorageItemInfo folderInfo)
        {
            var locationToAddFolder = selectedLocation;
            // A folder created in a cabinet is shown under the cabinet's FoldersItemViewModel
            // child, which is made visible; without such a child it goes under the cabinet itself.
            if (selectedLocation.Model.ItemType.IsCabinet())
            {
                selectedLocation.Children.FirstOrDefault(children => children is FoldersItemViewModel).NullCheck(folders =>
                {
                    locationToAddFolder = folders;
                    locationToAddFolder.IsVisible = true;
                });
            }

            var addedFolderViewModel = viewModelFactory.CreateNavigationItem(folderInfo, locationToAddFolder);
            addedFolderViewModel.Parent = locationToAddFolder;

            // When the target's children were never expanded, insertion waits for the next
            // WasChildrenListExpanded change; the subscription is made before IsExpanded is set
            // below.
            if (!locationToAddFolder.WasChildrenListExpanded)
            {
                disposableObserver = locationToAddFolder
                    .ObservableForProperty(locationViewModel => locationViewModel.WasChildrenListExpanded)
                    .SubscribeUISafe(_ =>
                    {
                        InsertFolder(navigationTree, locationToAddFolder, addedFolderViewModel);
                    }, exceptionLogger);
            }
            else
            {
                InsertFolder(navigationTree, locationToAddFolder, addedFolderViewModel);
            }

            locationToAddFolder.IsExpanded = true;
        }

        private void InsertFolder(BaseNavigationTreeViewModel navigationTree, ItemViewModel selectedLocation, ItemViewModel addedFolderViewModel)
        {
            // Disposing the stored subscription makes the deferred insertion run at most once.
            disposableObserver.NullCheck(disposable =>
            {
                disposable.Dispose();
            });

            var navigatedDirectory = addedFolderViewModel;
            navigatedDirectory.HandleForbiddenness(selectedLocation.ForbiddenContainerTypes);

            // If the children already hold an item with the same Id, that item is reused and
            // navigated to instead of adding a duplicate at the top.
            var existedFolderToInsert = selectedLocation.Children.FirstOrDefault(children => children.Id.AreIdsEqual(navigatedDirectory.Id));
            if (existedFolderToInsert == null)
            {
                selectedLocation.Children.Insert(0, navigatedDirectory);
            }
            else
            {
                navigatedDirectory = existedFolderToInsert;
            }

            navigationTree.SetNavigatedDirectory(navigatedDirectory);
            // Selectable trees also toggle the check state of the new or reused folder.
            if (navigationTree is NavigationSelectableTreeViewModel navigationSelectable)
            {
                navigationSelectable.InvertDirectoryCheckState.Execute(navigatedDirectory);
            }
        }

        /// <summary>
        /// Observable.Start runs the adapter call on a background scheduler; the result tuple
        /// carries either the operation result with a null exception or an empty result with the
        /// exception caught by Catch.
        /// </summary>
        private IObservable<Tuple<OperationResult<StorageItemInfo>, Exception>> CreateFolder(ItemViewModel selectedLocation) => Observable.Start(() =>
        {
            var parentLocation = selectedLocation;
            // A FoldersItemViewModel is a grouping node, so the folder is created in its Parent,
            // while the parent cabinet is still looked up from the selected node.
            if (selectedLocation is FoldersItemViewModel)
                parentLocation = selectedLocation.Parent;

            return Tuple.Create(ndFileExplorerAdapter
                .CreateFolder(FolderName.Trim(), parentLocation.Model, selectedLocation.GetParentCabinet().NullCheck(parentCabinet => parentCabinet.Id)).ContinueWith(result =>
                {
                    // After creating in a cabinet, HideFoldersNode is cleared so the folders node
                    // can appear; the adapter result is passed through unchanged.
                    if (parentLocation.Model?.ItemType.IsCabinet() == true)
                    {
                        parentLocation.Model.HideFoldersNode = false;
                    }
                    return result;
                }), (Exception)null);
        }).Catch<Tuple<OperationResult<StorageItemInfo>, Exception>, Exception>(ex => Observable.Return(Tuple.Create(new OperationResult<StorageItemInfo>(), ex)));

        private bool ValidateFolderName(string folderName)
        {
            // An empty name clears the listed errors but still returns false, so creation stays
            // disabled without showing a message.
            if (string.IsNullOrEmpty(folderName))
            {
                SetValidationErrors(Enumerable.Empty<string>());
                return false;
            }

            var validationErrors = new List<string>();
            if (folderName.Any(character => NOT_ALLOWED_CHARACTERS.Contains(character)))
            {
                validationErrors.Add(Resources.CharactersArentAllowedInFolderName);
            }

            // Both checks are independent, e.g. a 1001-character name containing '*' gets two
            // errors.
            if (folderName.Length > MAX_FOLDER_LENGTH)
            {
                validationErrors.Add(Resources.MaximumFolderLengthCaption);
            }

            SetValidationErrors(validationErrors);
            // Validity comes from HasErrors after SetValidationErrors, not from the local list.
            return (!HasErrors);
        }

        private void OnViewClosing(CancelEventArgs args)
        {
            // Closing is refused only while a request is running; the flag lets the result handler
            // close the dialog afterwards.
            if (IsDialogBusy)
            {
                wasCloseInitiated = true;
                args.Cancel = true;
            }
        }
        #endregion
    }
}
