/*
 * Abstract reactive view model for one synchronized item: subclasses supply the item's data,
 * icons, status, context menu and two actions, navigating to the item and computing its parent
 * container path. The constructor wraps both actions in async commands and sends any exception
 * from either one to the exception logger. It also turns the path command's result and its
 * executing flag into read-only properties. ParentContainerFullPath keeps its default of null
 * until GetParentContainerFullPathCommand has been executed and has produced a value.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Models;
using ReactiveUI;

namespace ZentaNor.SyncClient.ViewModels
{
    public abstract class NdItemViewModelBase : ReactiveObject
    {
        private readonly ObservableAsPropertyHelper<string> parentContainerFullPathPropertyHelper;
        private readonly ObservableAsPropertyHelper<bool> isParentContainerFullPathLoadingPropertyHelper;

        protected NdItemViewModelBase(IExceptionLogger exceptionLogger)
        {
            // The abstract action is started with Task.Factory.StartNew, so it runs as a separate
            // task instead of inline in the command's execute call.
            NavigateToItemCommand = ReactiveCommand.CreateAsyncTask(_ => Task.Factory.StartNew(NavigateToItem));
            GetParentContainerFullPathCommand = ReactiveCommand.CreateAsyncTask(_ => Task<string>.Factory.StartNew(GetParentContainerFullPath));

            // Observing ThrownExceptions on both commands means a failing NavigateToItem or
            // GetParentContainerFullPath is logged instead of being rethrown through ReactiveUI's
            // default exception handler.
            Observable.Merge(NavigateToItemCommand.ThrownExceptions, GetParentContainerFullPathCommand.ThrownExceptions)
                .Subscribe(ex =>
                {
                    exceptionLogger.Log(ex);
                });

            // The path is produced inside a task, but the MainThreadScheduler means the
            // ParentContainerFullPath change notification is raised on the UI thread.
            parentContainerFullPathPropertyHelper = GetParentContainerFullPathCommand
                .ToProperty(this, vm => vm.ParentContainerFullPath, scheduler: RxApp.MainThreadScheduler);
            // This is true while the path task runs and false otherwise, so a view can show a
            // loading state until ParentContainerFullPath arrives.
            isParentContainerFullPathLoadingPropertyHelper = GetParentContainerFullPathCommand.IsExecuting
                .ToProperty(this, vm => vm.IsParentContainerFullPathLoading, scheduler: RxApp.MainThreadScheduler);
        }

        public abstract BitmapSource IconImage { get; }
        public abstract OverlayIconType OverlayIconType { get; }
        public abstract string Name { get; set; }
        public virtual string FullName
        {
            get
            {
                // For example, a document with Name "report" and Extension "pdf" yields
                // "report.pdf". A non-document, or a document whose Extension is null, yields just
                // Name.
                return IsDocument && Extension != null ? $"{Name}.{Extension}" : Name;
            }
        }
        public abstract string Extension { get; set; }
        public abstract string EnvelopeId { get; set; }
        public abstract string Identifier { get; set; }
        public abstract DateTime LastModifiedDateUtc { get; set; }
        public abstract DateTime LastUpdatedTimeUtc { get; set; }
        public abstract bool IsSynchronized { get; }
        public abstract bool IsLinked { get; set; }
        public abstract string Status { get; }
        public abstract bool IsDeleted { get; }
        public abstract bool IsSyncedWithError { get; }
        public abstract bool IsDocument { get; }
        public IReactiveCommand NavigateToItemCommand { get; private set; }
        public ReactiveCommand<string> GetParentContainerFullPathCommand { get; }

        public string ParentContainerFullPath => parentContainerFullPathPropertyHelper.Value;
        public bool IsParentContainerFullPathLoading => isParentContainerFullPathLoadingPropertyHelper.Value;

        public abstract IEnumerable<MenuItem> ContextMenuItems { get; }

        protected abstract void NavigateToItem();
        protected abstract string GetParentContainerFullPath();

        /// <summary>
        /// Each call creates a new async command that passes the same menu item description to the
        /// handler. Caption and IsEnabled are read once, when the MenuItem is built.
        /// </summary>
        protected static MenuItem ToContextMenuItem(NdSyncContextMenuItem ndSyncContextMenuItem, INdSyncContextMenuHandler ndSyncContextMenuHandler)
        {
            return new MenuItem
            {
                Header = ndSyncContextMenuItem.Caption,
                IsEnabled = ndSyncContextMenuItem.IsEnabled,
                Command = ReactiveCommand.CreateAsyncTask(_ => ndSyncContextMenuHandler.ExecuteContextMenuItemAction(ndSyncContextMenuItem))
            };
        }
    }
}
