/*
 * Handles the user's choice in the low disk space dialog. The first of Proceed or Pause to execute
 * logs the choice, resumes or pauses synchronization and closes the dialog.
 */
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing;
using ReactiveUI;
using System;
using System.Reactive.Linq;

namespace ZentaNor.SyncClient.ViewModels
{
    public class LowDiskSpaceMessageViewModel : DialogReactiveObject
    {
        private readonly ISynchronizationManager synchronizationManager;
        private readonly IActionLogger actionLogger;

        public LowDiskSpaceMessageViewModel(ISynchronizationManager synchronizationManager, IActionLogger actionLogger)
        {
            actionLogger.Log(ActionTextHelper.UserActionInitLowDiskSpaceWindowsMessage);

            this.synchronizationManager = synchronizationManager;
            this.actionLogger = actionLogger;

            ProceedCommand = ReactiveCommand.Create();
            PauseCommand = ReactiveCommand.Create();

            // Take(1) makes only the first executed command count; later clicks before the dialog
            // closes are ignored.
            Observable.Merge(
                ProceedCommand.Select(_ => true),
                PauseCommand.Select(_ => false))
                .Take(1)
                .Subscribe(ApplySelection);
        }

        public ReactiveCommand<object> ProceedCommand { get; private set; }

        public ReactiveCommand<object> PauseCommand { get; private set; }

        private void ApplySelection(bool shouldProceedSynchronization)
        {
            actionLogger.Log(ActionTextHelper.UserActionLowDiskSpaceApplySelectionMessage);

            if (shouldProceedSynchronization)
            {
                synchronizationManager.Resume();
            }
            else
            {
                synchronizationManager.Pause();
            }

            // CloseDialogCommand comes from DialogReactiveObject and runs only after the
            // synchronization state has been changed.
            CloseDialogCommand.Execute(null);
        }
    }
}
