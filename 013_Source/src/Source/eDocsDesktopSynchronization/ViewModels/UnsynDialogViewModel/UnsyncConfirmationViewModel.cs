/*
 * Confirmation dialog listing a single folder-tree root in a CompositeCollection with Unsync and
 * Cancel commands. Each command sets the window passed as its parameter to DialogResult true or
 * false. A merged subscription to both commands then runs CloseDialogCommand.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Reactive.Linq;
using ZentaNor.SyncClient.ViewModels.FolderTreeNode;
using ReactiveUI;
using static ZentaNor.Client.Presentation.Tools.ObservableExtensions;

namespace ZentaNor.SyncClient.ViewModels
{
    public class UnsyncConfirmationViewModel : DialogReactiveObject
    {
        public UnsyncConfirmationViewModel(FolderTreeSynchronizableNodeViewModelBase synchronizableRootFolderTreeNode)
        {
            Nodes = new CompositeCollection { synchronizableRootFolderTreeNode };
            UnsyncCommand = ReactiveCommand.Create()
                .OnExecuteCompleted(dialog => SetDialogResult(dialog as Window, true));
            CancelCommand = ReactiveCommand.Create()
                .OnExecuteCompleted(dialog => SetDialogResult(dialog as Window, false));

            // Either command closes the dialog, whether or not a window parameter was given.
            Observable.Merge(UnsyncCommand, CancelCommand)
                .Subscribe(_ => CloseDialogCommand.Execute(null));
        }

        public ReactiveCommand<object> UnsyncCommand { get; }

        public ReactiveCommand<object> CancelCommand { get; }

        public CompositeCollection Nodes { get; }

        private void SetDialogResult(Window unsyncDialog, bool dialogResult)
        {
            // A parameter that is not a Window becomes null through the as cast and is ignored.
            if (unsyncDialog == null)
                return;

            unsyncDialog.DialogResult = dialogResult;
        }
    }
}
