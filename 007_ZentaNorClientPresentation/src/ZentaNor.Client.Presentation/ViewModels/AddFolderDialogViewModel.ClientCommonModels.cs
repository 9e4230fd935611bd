/*
 * View model for a dialog that creates a folder under the navigation tree's current directory and
 * then places and selects it in the tree. Each FolderName change runs ValidateFolderName, which
 * updates the error list exposed through INotifyDataErrorInfo and drives IsDialogValid, and that
 * in turn enables CreateFolderCommand. Running the command sets IsDialogBusy and calls the adapter
 * in the background. The result comes back on the UI thread, where the folder is inserted into the
 * tree or an error is shown. Closing the window while busy is cancelled and replayed once the
 * result has been handled.
 */
using ZentaNor.Client.Common.Interfaces;
using ZentaNor.Client.Common.Models;
using ZentaNor.Client.Presentation.ViewModels;
using ZentaNor.Rest.Client;
using ReactiveUI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.ComponentModel;
using System.Windows;
using ZentaNor.Client.Presentation.Tools;
using System.Reactive.Disposables;

namespace ZentaNor.Client.Presentation
{
    public class AddFolderDialogViewModel : DialogReactiveObject, INotifyDataErrorInfo
    {
        /// <summary>
        /// Passed to property-changed and ErrorsChanged notifications and checked in GetErrors, so
        /// it has to match the FolderName property name.
        /// </summary>
        private const string VALIDATED_PROPERTY_NAME = "FolderName";
        private const int MAX_FOLDER_LENGTH = 100;
        private List<char> NOT_ALLOWED_CHARACTERS = new List<char> { '\\', '/', ':', '*', '?', '"', '<', '>', '|' };

        private bool isDialogBusy;
        private string folderName;
        private INdFileExplorerAdapter ndFileExplorerAdapter;
        private IExceptionLogger exceptionLogger;
        private IDisposable disposableObserver;
        /// <summary>
        /// Replaced or cleared by ValidateFolderName and read by HasErrors and GetErrors.
        /// </summary>
        private List<string> validationErrors = new List<string>();
        /// <summary>
        /// Set when a close was cancelled because a create was running; the result handler then
        /// closes the dialog itself and suppresses the error message.
        /// </summary>
        private bool wasCloseInitiated;

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        private readonly ObservableAsPropertyHelper<bool> isDialogValid;

        public AddFolderDialogViewModel(IExceptionLogger exceptionLogger, INdFileExplorerAdapter ndFileExplorerAdapter, IMessageProvider messageProvider,
                                        NavigationTreeViewModel navigationTree, ViewModelFactory viewModelFactory)
        {
            this.ndFileExplorerAdapter = ndFileExplorerAdapter;
            this.exceptionLogger = exceptionLogger;

            // The directory is captured once, when the dialog is built, so every execution of the
            // command targets it even if the tree selection changes later.
            ItemViewModel selectedLocation = navigationTree.PopulatedDirectory;

            IsWindowClosing = ReactiveCommand.Create(null, ImmediateScheduler.Instance).OnExecuteCompleted(cancelEventArgs => OnViewClosing((CancelEventArgs)cancelEventArgs));

            // The command is executable only while IsDialogValid is true.
            CreateFolderCommand = ReactiveCommand.Create(this.ObservableForProperty(vm => vm.IsDialogValid)
                                                             .Select(change => change.Value));

            // Switch keeps only the newest CreateFolder observable, so if the command runs again,
            // the result of an earlier call still pending is ignored; CreateFolder never errors,
            // so the pipeline survives failures.
            CreateFolderCommand.Do(_ => IsDialogBusy = true)
                               .Select(_ => CreateFolder(selectedLocation))
                               .Switch()
                               .SubscribeUISafe(result =>
                                    {
                                        try
                                        {
                                            IsDialogBusy = false;
                                            // Item2 holds an exception caught in CreateFolder;
                                            // otherwise Item1 holds either the created folder or a
                                            // status message to show.
                                            if (result.Item2 != null) exceptionLogger.Log(result.Item2);
                                            else if (result.Item1.HasResult)
                                            {
                                                InsertAndPopulateFolder(navigationTree, viewModelFactory, selectedLocation, result.Item1.Result);
                                                CloseDialogCommand.Execute(true);
                                            }
                                            else if(!wasCloseInitiated) messageProvider.ShowError(result.Item1.StatusMessage, true, false);
                                        }
                                        catch (Exception ex)
                                        {
                                            IsDialogBusy = false;
                                            exceptionLogger.Log(ex);
                                        }
                                        finally
                                        {
                                            // closing was requested while the operation was running
                                            if (wasCloseInitiated) CloseDialogCommand.Execute(true);
                                        }

                                    }, 
                                    exceptionLogger);

            isDialogValid = this.WhenAnyValue(vm => vm.FolderName)
                                             .Where(foldername => this.folderName != null)
                                             .Select(folderName => ValidateFolderName(folderName))
                                             .ToProperty(this, vm => vm.IsDialogValid, false, RxApp.MainThreadScheduler);

        }

        // Inside a cabinet the new folder goes under its "Folders" node when there is one. Otherwise the new folder will appear on the top of the tree.
        private void InsertAndPopulateFolder(NavigationTreeViewModel navigationTree, ViewModelFactory viewModelFactory, ItemViewModel selectedLocation, StorageItemInfo folderInfo)
        {
            if (selectedLocation.Model.ItemType.IsCabinet())
            {
                // If the cabinet has a FoldersItemViewModel child, the NullCheck delegate
                // reassigns selectedLocation to it; the returned value itself is not used.
                var isFoldersCabinetExist = selectedLocation.Children.FirstOrDefault(children => children is FoldersItemViewModel)
                                                                     .NullCheck(folders => selectedLocation = folders, null);
            }

            //Create a new directory to be populated
            var addedFolderViewModel = viewModelFactory.Create(folderInfo, selectedLocation);
            addedFolderViewModel.Parent = selectedLocation;

            // When selected location is not expanded insert a new folder in its children in case of need when population of the tree finished.
            if (!selectedLocation.IsExpanded)
            {
                // The subscription is made before IsExpanded is set, so a WasChildrenListExpanded
                // change that follows the expansion is not missed; InsertFolder disposes it.
                disposableObserver = selectedLocation.ObservableForProperty(locationViewModel => locationViewModel.WasChildrenListExpanded)
                                                     .SubscribeUISafe(_ => InsertFolder(navigationTree, selectedLocation, addedFolderViewModel), exceptionLogger);
                selectedLocation.IsExpanded = true;
            }
            // Otherwise insert a new folder right to its children
            else InsertFolder(navigationTree, selectedLocation, addedFolderViewModel);
        }

        private void InsertFolder(NavigationTreeViewModel navigationTree, ItemViewModel selectedLocation, ItemViewModel addedFolderViewModel)
        {
            // Disposing first makes a later WasChildrenListExpanded change trigger no further
            // insert from this subscription.
            disposableObserver.NullCheck(disposable => disposable.Dispose());

            // When you try to add several folders simultaneously and when tree is populated this method can be called more than once. Because the navigation tree is
            // ViewModel first every change made to ViewModel like WhitLastExpanded will triggle the event. This is an edge case anyway.
            var alreadyExistedFolder = selectedLocation.Children.FirstOrDefault(children => children.Id == addedFolderViewModel.Id);
            
            // When a child with the same Id is already present, nothing is inserted and that
            // existing node is selected instead.
            if (alreadyExistedFolder == null)
            {
                selectedLocation.Children.Insert(GetInsertPositionForFolder(selectedLocation.Children.ToList(), addedFolderViewModel), addedFolderViewModel);
                navigationTree.PopulatedDirectory = addedFolderViewModel;
            }
            else navigationTree.PopulatedDirectory = alreadyExistedFolder;                
        }

        /// <summary>
        /// Works on a copy of the children: adds the new folder, sorts the names of the
        /// NdQueryItemViewModel entries, and returns the new name's index in that order. For
        /// example, with Alpha and Gamma present, Beta sorts to index 1.
        /// </summary>
        private int GetInsertPositionForFolder(List<ItemViewModel> elements, ItemViewModel folderToInsert)
        {
            elements.Add(folderToInsert);

            // We know that custom folders have their name as ItemType. We have to insert the custom folder into right alphabetical position among other folders.
            var result = elements.Where(location => location is NdQueryItemViewModel).Select(location => location.Name).OrderBy(locationName => locationName)
                                                                              .ToList().IndexOf(folderToInsert.Name);                                                                       

           return result;
        }

        private IObservable<Tuple<OperationResult<StorageItemInfo>, Exception>> CreateFolder(ItemViewModel selectedLocation)
        {
            // Observable.Start runs the adapter call off the calling thread; the result is handled
            // on the UI thread by the subscriber in the constructor.
            return Observable.Start(() =>
                {
                    // Folders created from the "Folders" node belong to its parent
                    ItemViewModel selectedFolder = selectedLocation;
                    // The parent cabinet Id, or null outside a cabinet, is passed along, and the
                    // name is trimmed the same way ValidateFolderName trims it.
                    if (selectedLocation is FoldersItemViewModel) selectedFolder = selectedLocation.Parent;

                    return Tuple.Create(ndFileExplorerAdapter.CreateFolder(FolderName.Trim(), selectedFolder.Model, 
                                               selectedLocation.GetParentCabinet().NullCheck(parentCabinet => parentCabinet.Id, null)), (Exception)null);
                })
                .Catch<Tuple<OperationResult<StorageItemInfo>, Exception>, Exception>(ex => Observable.Return(Tuple.Create(new OperationResult<StorageItemInfo>(), ex)));
        }

        public bool IsDialogBusy
        {
            get { return isDialogBusy; }
            private set { this.RaiseAndSetIfChanged(ref isDialogBusy, value); }
        }

        /// <summary>
        /// Trims the name, then checks for forbidden characters and for length over
        /// MAX_FOLDER_LENGTH; both errors can be reported together. For example, "a:b" fails the
        /// character check, and a 101-character name fails the length check.
        /// </summary>
        private bool ValidateFolderName(string folderName)
        {            
            folderName = folderName.Trim();

            // An empty or whitespace-only name returns false before the error list or
            // ErrorsChanged are touched, so any earlier errors stay displayed.
            if (string.IsNullOrEmpty(folderName)) return false;

            List<string> validationErrors = new List<string>();

            if (folderName.Any(character => NOT_ALLOWED_CHARACTERS.Contains(character))) validationErrors.Add(Properties.Resources.CharactersArentAllowedInFolderName);
            if (folderName.Length > MAX_FOLDER_LENGTH) validationErrors.Add(Properties.Resources.MaximumFolderLengthCaption);
           
            // Raise and clear
            if (validationErrors.Count !=0 )
            {                
                // The local list, which shadows the field, replaces the field's list here; with no
                // errors, the field's existing list is emptied instead.
                this.validationErrors = validationErrors;                
            }

            else this.validationErrors.Clear();

            // ErrorsChanged is raised on every check, including when errors are cleared, so the
            // view refreshes either way.
            if (ErrorsChanged != null)
                ErrorsChanged(this, new DataErrorsChangedEventArgs(VALIDATED_PROPERTY_NAME));

            return validationErrors.Count == 0;
        }

        private void OnViewClosing(CancelEventArgs args)
        {
            // Closing is vetoed only while a create is running; the result handler's finally block
            // then closes the dialog.
            if (IsDialogBusy)
            {
                wasCloseInitiated = true;
                args.Cancel = true;
            }
        }

        public string FolderName
        {
            get { return folderName; }
            set { this.RaiseAndSetIfChanged(ref folderName, value, VALIDATED_PROPERTY_NAME); }
        }

        /// <summary>
        /// Returns the current messages only for FolderName while errors exist; for any other
        /// property, or with no errors, it returns null.
        /// </summary>
        public IEnumerable GetErrors(string propertyName)
        {
            if ( propertyName == VALIDATED_PROPERTY_NAME && HasErrors)
            return this.validationErrors;

            return null;
        }

        public bool HasErrors
        {
            get { return this.validationErrors.Any(); }
        }

        /// <summary>
        /// Backed by the ObservableAsPropertyHelper built in the constructor, with a starting value
        /// of false and updates on the main thread scheduler.
        /// </summary>
        public bool IsDialogValid
        {
            get { return isDialogValid.Value; }
        }
        #region Commands

        public IReactiveCommand<object> CreateFolderCommand { get; private set; }

        /// <summary>
        /// Used by the behavior to inform the view model that the window is about to
        /// close so that, if need be, it can cancel the closing. 
        /// </summary>        
        public IReactiveCommand<object> IsWindowClosing { get; private set; }

        #endregion
    }
}
