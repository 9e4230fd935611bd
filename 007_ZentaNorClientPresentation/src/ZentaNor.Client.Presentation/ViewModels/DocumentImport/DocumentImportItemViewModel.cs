using System;
using System.IO;
using System.Windows.Media.Imaging;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.ViewModels.FlatTree;
using ZentaNor.DocumentImport.Contracts.Enumerations;
using ZentaNor.DocumentImport.Contracts.Models;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels.DocumentImport
{
    /// <summary>
    /// A file or folder of an import session in the import tab's tree: its state and status text, and its upload
    /// progress, which it tells its parent folder so that the folder's progress sums its children's.
    /// </summary>
    public abstract class DocumentImportItemViewModel : FlatTreeItemViewModel<DocumentImportItemViewModel>
    {
        protected readonly object progressSyncObject = new object();

        private readonly SynchronizedObservableCollection<DocumentImportItemViewModel> children;
        private readonly Lazy<BitmapSource> image;
        private DocumentImportItemViewModel parent;
        private DocumentImportItemState state;
        private string status;
        private decimal progress;
        private bool isProgressBarIndeterminate;
        private int failedFilesCount;

        protected DocumentImportItemViewModel()
        {
            image = new Lazy<BitmapSource>(CreateImage);
            children = new SynchronizedObservableCollection<DocumentImportItemViewModel>(RxApp.MainThreadScheduler);
            children.CollectionChanged += (sender, args) =>
            {
                HasItems = children.Count > 0;
                IsExpanderVisible = HasItems;
            };
            IsVisible = true;
        }

        /// <summary>Sets the session item shown and its place in the tree, and shows whether it can be imported.</summary>
        public virtual void Initialize(ImportSessionItem model, DocumentImportItemViewModel parentItem)
        {
            Model = model;
            Parent = parentItem;
            var ownState = model?.State == ImportSessionItemState.InvalidItem
                ? DocumentImportItemState.ValidationError
                : DocumentImportItemState.ShowingInfo;
            SetState(CheckChildItemsValidation(ownState));
        }

        public ImportSessionItem Model { get; private set; }

        public abstract bool IsFolder { get; }

        public string FullPath => Model?.FullPath;

        public string Name => string.IsNullOrEmpty(FullPath) ? string.Empty : Path.GetFileName(FullPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));

        public long TotalSize => Model?.TotalSize ?? 0;

        public int FilesCount => Model?.FilesCount ?? 0;

        public int FailedFilesCount
        {
            get { return failedFilesCount; }
            protected set { this.RaiseAndSetIfChanged(ref failedFilesCount, value); }
        }

        public DocumentImportItemState State
        {
            get { return state; }
            protected set { this.RaiseAndSetIfChanged(ref state, value); }
        }

        public string Status
        {
            get { return status; }
            protected set { this.RaiseAndSetIfChanged(ref status, value); }
        }

        /// <summary>Gets the upload progress in percent.</summary>
        public decimal Progress
        {
            get { return progress; }
            protected set { this.RaiseAndSetIfChanged(ref progress, value); }
        }

        public bool IsProgressBarIndeterminate
        {
            get { return isProgressBarIndeterminate; }
            set { this.RaiseAndSetIfChanged(ref isProgressBarIndeterminate, value); }
        }

        public BitmapSource Image => image.Value;

        public override int Level => Parent == null ? 0 : Parent.Level + 1;

        public override DocumentImportItemViewModel Parent
        {
            get { return parent; }
            set { this.RaiseAndSetIfChanged(ref parent, value); }
        }

        public override SynchronizedObservableCollection<DocumentImportItemViewModel> Children => children;

        public override string AutomationId => "DocumentImportItem_" + Model?.Id;

        public abstract void SetState(DocumentImportItemState newState);

        /// <summary>Sets <see cref="Status" /> from <see cref="State" />.</summary>
        public abstract void InvalidateStatus();

        /// <summary>Takes a child's progress change into this item's own progress.</summary>
        public abstract void AcknowledgeChildProgressChange(decimal oldProgress, decimal currentProgress, int newFailuresCount, int completedFilesCount,
            DocumentImportItemViewModel item);

        /// <summary>Takes a status message of the import about this item.</summary>
        public abstract void OnStatusMessage(DocumentImportStatusMessage message);

        protected abstract BitmapSource CreateImage();

        /// <summary>Gets the state the item shows given the one it has on its own (subclasses look at their children).</summary>
        protected virtual DocumentImportItemState CheckChildItemsValidation(DocumentImportItemState noErrorsState)
        {
            return noErrorsState;
        }

        /// <summary>Tells the parent folder that this item's progress (or failures, or completed files) changed.</summary>
        protected void NotifyProgressChanged(decimal oldProgress, decimal newProgress, int newFailuresCount, int completedFilesCount)
        {
            Parent?.AcknowledgeChildProgressChange(oldProgress, newProgress, newFailuresCount, completedFilesCount, this);
        }
    }
}
