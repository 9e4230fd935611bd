/*
 * Drives an in-place rename. GoToEditModeCommand enters edit mode, CancelChangesCommand restores
 * OriginalName, and AcceptChangesCommand runs StartRenaming. StartRenaming validates the name,
 * runs RenameItem on the async scheduler, then keeps or reverts the name. RenamingStartedCommand
 * and RenamingFinishedCommand pass this view model to listeners around each server call.
 * OriginalName is the last name known for the item and is set only through UpdateOriginalName or
 * after a successful rename. Commands and subscriptions are disposed together with the view model.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Rest.Contracts.Models;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels.Renaming
{
    /// <summary>
    /// The in-place name editor of a document or a container: edit mode, and the rename on the server once the edited
    /// name is accepted. What a valid name is, whether the item still exists, and how it is renamed are the subclass's.
    /// </summary>
    public abstract class EntryNameViewModel : ViewModelReactiveObject
    {
        private readonly IExceptionLogger exceptionLogger;
        private readonly IScheduler asyncSchedulerInstance;
        /// <summary>
        /// Guards the check and set of IsRenamingInProgress, so two concurrent accepts cannot both
        /// start a rename.
        /// </summary>
        private readonly object renamingProcessLocker = new object();

        private string name;
        private bool isInEditMode;
        private bool isRenamingInProgress;
        private bool isFocusInTextBox;
        private bool nameEditorIsMouseOver;
        /// <summary>
        /// Cleared once the item is found deleted. Nothing shown sets it back, so every later
        /// accept on this instance does nothing.
        /// </summary>
        private bool canRename = true;

        protected EntryNameViewModel(IExceptionLogger exceptionLogger, IScheduler asyncSchedulerInstance)
        {
            this.exceptionLogger = exceptionLogger;
            this.asyncSchedulerInstance = asyncSchedulerInstance;

            // Can execute only while no rename is running, so edit mode cannot be entered during
            // the server call.
            GoToEditModeCommand = ReactiveCommand.Create(this.WhenAnyValue(vm => vm.IsRenamingInProgress).Select(value => !value))
                .OnExecuteCompletedSafe(_ => GoToEditMode(), exceptionLogger)
                .DisposeWith(this);

            // Can execute only while in edit mode.
            CancelChangesCommand = ReactiveCommand.Create(this.WhenAnyValue(vm => vm.IsInEditMode), asyncSchedulerInstance)
                .DisposeWith(this);
            CancelChangesCommand.SubscribeUISafe(_ =>
                {
                    Name = OriginalName;
                    ExitFromEditMode();
                }, exceptionLogger)
                .DisposeWith(this);

            AcceptChangesCommand = ReactiveCommand.Create(scheduler: asyncSchedulerInstance)
                .DisposeWith(this);
            AcceptChangesCommand.SubscribeUISafe(_ => StartRenaming(), exceptionLogger).DisposeWith(this);

            // Both commands can always execute and simply emit their parameter cast to
            // EntryNameViewModel, which is null for any other type. Listeners subscribe to them to
            // learn when a rename starts and ends.
            RenamingFinishedCommand = new ReactiveCommand<EntryNameViewModel>(Observable.Return(true), param => Observable.Return(param as EntryNameViewModel))
                .DisposeWith(this);
            RenamingStartedCommand = new ReactiveCommand<EntryNameViewModel>(Observable.Return(true), param => Observable.Return(param as EntryNameViewModel))
                .DisposeWith(this);

            NameEditorMouseLeaveCommand = ReactiveCommand.Create()
                .OnExecuteCompleted(_ => NameEditorIsMouseOver = false)
                .DisposeWith(this);
            NameEditorMouseEnterCommand = ReactiveCommand.Create()
                .OnExecuteCompleted(_ => NameEditorIsMouseOver = true)
                .DisposeWith(this);
        }

        public string Name
        {
            get { return name; }
            set { this.RaiseAndSetIfChanged(ref name, value); }
        }

        public bool NameEditorIsMouseOver
        {
            get { return nameEditorIsMouseOver; }
            set { this.RaiseAndSetIfChanged(ref nameEditorIsMouseOver, value); }
        }

        public bool IsInEditMode
        {
            get { return isInEditMode; }
            set { this.RaiseAndSetIfChanged(ref isInEditMode, value); }
        }

        public bool IsRenamingInProgress
        {
            get { return isRenamingInProgress; }
            set { this.RaiseAndSetIfChanged(ref isRenamingInProgress, value); }
        }

        public bool IsFocusInTextBox
        {
            get { return isFocusInTextBox; }
            set { this.RaiseAndSetIfChanged(ref isFocusInTextBox, value); }
        }

        public string OriginalName { get; private set; }

        /// <summary>Gets or sets whether the item is looked up on the server before it is renamed (a deleted one is not).</summary>
        public bool CheckItemIsDeletedBeforeRenaming { get; set; }

        public IReactiveCommand<object> CancelChangesCommand { get; private set; }

        public IReactiveCommand<object> AcceptChangesCommand { get; private set; }

        public IReactiveCommand<object> GoToEditModeCommand { get; private set; }

        public IReactiveCommand<object> NameEditorMouseLeaveCommand { get; private set; }

        public IReactiveCommand<object> NameEditorMouseEnterCommand { get; private set; }

        public IReactiveCommand<EntryNameViewModel> RenamingFinishedCommand { get; set; }

        public IReactiveCommand<EntryNameViewModel> RenamingStartedCommand { get; set; }

        public void GoToEditMode()
        {
            // The focus flag lets the view move the keyboard focus into the name box.
            IsInEditMode = true;
            IsFocusInTextBox = true;
        }

        public void UpdateOriginalName(string originalEntryName)
        {
            OriginalName = originalEntryName;

            // While editing or renaming, only OriginalName changes. For example, if the user has
            // typed "B" and UpdateOriginalName("C") arrives, Name stays "B" and a cancel then
            // shows "C".
            if (!IsInEditMode && !IsRenamingInProgress)
            {
                Name = originalEntryName;
            }
        }

        /// <summary>Checks (and may trim) the edited name; tells the user what is wrong with it.</summary>
        protected abstract bool ValidateName();

        /// <summary>Tells whether the item is gone from the server.</summary>
        protected virtual bool CheckItemIsDeleted()
        {
            // By default the item is never reported deleted, so the check before renaming has no
            // effect unless a subclass overrides it.
            return false;
        }

        /// <summary>Renames the item on the server from <see cref="OriginalName" /> to <see cref="Name" />.</summary>
        protected abstract OperationResult<bool> RenameItem();

        private void ExitFromEditMode()
        {
            IsInEditMode = false;
            IsFocusInTextBox = false;
        }

        private void StartRenaming()
        {
            lock (renamingProcessLocker)
            {
                // A second accept during a running rename, or after the item was found deleted, is
                // ignored.
                if (IsRenamingInProgress || !canRename)
                {
                    return;
                }

                // When the item is gone, edit mode and the typed name are left as they are.
                if (CheckItemIsDeletedBeforeRenaming && CheckItemIsDeleted())
                {
                    canRename = false;
                    return;
                }

                // ValidateName runs first because it may trim Name. The ordinal comparison means a
                // change of case only, such as "Doc" to "doc", counts as a rename. An invalid or
                // unchanged name is reverted and edit mode is left.
                if (!ValidateName() || string.Equals(OriginalName, Name, StringComparison.Ordinal))
                {
                    Name = OriginalName;
                    CancelChangesCommand.Execute(null);
                    return;
                }

                // The flag is set before leaving edit mode, so that UpdateOriginalName during the
                // call does not overwrite Name and GoToEditModeCommand stays disabled.
                IsRenamingInProgress = true;
                ExitFromEditMode();
                RenamingStartedCommand.Execute(this);

                // The lock only covers scheduling. RenameItem runs on the async scheduler, and its
                // result is handled through SubscribeUISafe with exceptions logged.
                Observable.Start(RenameItem, asyncSchedulerInstance)
                    .SubscribeUISafe(result =>
                    {
                        // A null result, a missing result or false reverts Name. A success makes
                        // the new name the original.
                        if (result != null && result.HasResult && result.Result)
                        {
                            OriginalName = Name;
                        }
                        else
                        {
                            Name = OriginalName;
                        }

                        // The flag is cleared before RenamingFinishedCommand runs, so listeners
                        // already see the rename as finished.
                        IsRenamingInProgress = false;
                        RenamingFinishedCommand.Execute(this);
                    }, exceptionLogger)
                    .DisposeWith(this);
            }
        }
    }
}
