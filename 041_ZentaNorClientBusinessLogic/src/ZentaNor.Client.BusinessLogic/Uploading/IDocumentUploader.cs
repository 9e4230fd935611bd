/*
 * Declares a generic uploader contract over an upload object TData and a result TResult. The
 * members cover reporting uploading and waiting-for-connection states and copying a document to a
 * temporary file. They also cover uploading it, saving the upload state, writing journal records,
 * and deciding whether content upload is skipped.
 */
using System;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models;
using System.Windows.Forms;
using ZentaNor.Client.Common;
using ZentaNor.Client.Common.Contracts.Enums;
using System.Security.Principal;

namespace ZentaNor.Client.BusinessLogic.Uploading
{
    public interface IDocumentUploader<TData, TResult>
        where TData : BaseUploadObject
        where TResult : class
    {
        /// <summary>
        /// UploadFinished is a settable delegate property, not an event. Assigning it replaces
        /// whatever handler it already held, and any code holding the uploader can invoke it.
        /// </summary>
        EventHandler<DocumentSaveArgs<TData, TResult>> UploadFinished { get; set; }
        long MaxUploadSize { get; }

        /// <summary>
        /// uploadingStatus defaults to SaveStatus.Uploading, so progress reports need only the
        /// object and percentage.
        /// </summary>
        void ProcessUploadingState(TData uploadObject, int progressPercentage, SaveStatus uploadingStatus = SaveStatus.Uploading);
        void ProcessWaitingForConnectionState(TData uploadObject);
        void SaveUploadState(TData uploadObject, OperationResult<TResult> uploadOperation);
        void AddJournalRecord(TData uploadObject, string filePath, string journalRecord);
        void AddJournalRecord(TData uploadObject, OperationResult<TResult> uploadOperationResult, string journalRecord);
        void CopyDocumentToTempFolder(TData uploadObject, string sourceFileName, string tempFileName);
        OperationResult<TResult> UploadDocument(TData uploadObject, string sourceFileName, string tempFileName);
        void LoadUploadObjectData(TData uploadObject);
        bool CheckContentUploadingShouldBeOmitted(TData uploadObject);
    }
}
