/*
 * Loads one document's metadata for the save-attachment dialog and exposes it as bindable
 * properties. Initialize records whether the document is the original or the revised one, sets the
 * group caption and builds LoadingInfoObservable. When that sequence is subscribed, the
 * GetDocumentInfo result passes through InitViewModelFromDocumentInfo into FileName,
 * FileExtension, Identifier, Id and IsDocumentLocked. IsLoadedSuccessfully stays null until
 * loading ends, then becomes true, or false when no result came back or the call threw.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public class DocumentToSaveAttachmentViewModel : ReactiveObject
    {
        private readonly INdFileExplorerAdapter fileExplorerAdapter;
        private readonly IExceptionLogger logger;
       /// <summary>
       /// Scheduler that Observable.Start uses to run the document-info request, keeping the fetch
       /// off the caller's thread.
       /// </summary>
       private readonly IScheduler asyncSchedulerInstance;

        /// <summary>
        /// Three-state load flag: null before loading finishes, true after a result was applied,
        /// false after an empty result or an exception.
        /// </summary>
        private bool? isLoadedSuccessfully;
        private bool isDocumentLocked;
        private string fileName;
        private string fileExtension;
        private string identifier;

        public DocumentToSaveAttachmentViewModel(INdFileExplorerAdapter fileExplorerAdapter, IExceptionLogger logger, IScheduler asyncSchedulerInstance)
        {
            this.fileExplorerAdapter = fileExplorerAdapter;
            this.logger = logger;
           this.asyncSchedulerInstance = asyncSchedulerInstance;
        }

        /// <summary>
        /// A result without HasResult only sets the flag to false and leaves any earlier file
        /// fields as they were. Every field is assigned before IsLoadedSuccessfully becomes true,
        /// so a binding that reacts to that flag already sees the new values.
        /// </summary>
        private void InitViewModelFromDocumentInfo(OperationResult<DocumentInfo> documentInfo)
        {
            if (!documentInfo.HasResult)
            {
                IsLoadedSuccessfully = false;

                return;
            }

            FileName = documentInfo.Result.FileName;
            FileExtension = documentInfo.Result.FileName.GetFileExtensionWithoutDot();
            Identifier = documentInfo.Result.Identifier;
            Id = documentInfo.Result.Id;
            IsDocumentLocked = documentInfo.Result.IsLocked;

            IsLoadedSuccessfully = true;
        }

        public void Initialize(string documentId, bool isOriginalDocument)
        {
            IsOriginalDocument = isOriginalDocument;
            // The Do step fills the properties for each subscription. Catch logs the exception,
            // marks the load as failed and then completes with a single Unit, so subscribers see a
            // normal completion rather than an error.
            LoadingInfoObservable = Observable.Start(() => this.fileExplorerAdapter.GetDocumentInfo(documentId, optionalAttributes: OptionalAttributesHolder.DocumentToSaveAttachmentViewModelAttachmentInfo),
                               asyncSchedulerInstance)
                           .Do(InitViewModelFromDocumentInfo)
                           .Select(_ => Unit.Default)
                           .Catch<Unit, Exception>(ex =>
                               {
                                   logger.Log(ex);

                                   IsLoadedSuccessfully = false;

                                   return Observable.Return(Unit.Default);
                               });

            // The caption is picked from resources by document kind, and a colon is appended to
            // it: caption "X" becomes "X:".
            GroupName = isOriginalDocument
                            ? Resources.OriginalDocumentCaption
                            : Resources.RevisedDocumentCaption;
            GroupName += ":";
        }

        public IObservable<Unit> LoadingInfoObservable { get; private set; }

        public bool? IsLoadedSuccessfully
        {
            get { return isLoadedSuccessfully; }
            private set { this.RaiseAndSetIfChanged(ref isLoadedSuccessfully, value); }
        }

        public bool IsDocumentLocked
        {
            get { return isDocumentLocked; }
            private set { this.RaiseAndSetIfChanged(ref isDocumentLocked, value); }
        }

        public bool IsOriginalDocument { get; private set; }
        public string GroupName { get; private set; }

        public string FileName
        {
            get { return fileName; }
            private set { this.RaiseAndSetIfChanged(ref fileName, value); }
        }

        public string FileExtension
        {
            get { return fileExtension; }
            private set { this.RaiseAndSetIfChanged(ref fileExtension, value); }
        }

        public string Identifier
        {
            get { return identifier; }
            private set { this.RaiseAndSetIfChanged(ref identifier, value); }
        }

        /// <summary>
        /// Unlike the other document fields, Id raises no change notification, so a view bound to
        /// it is not told when loading sets it.
        /// </summary>
        public string Id { get; private set; }
       
    }
}
