/*
 * Fans one save or check-in outcome out to every result holder and callback carried by a
 * PopulateApiSaveResultData. Result objects are initialized synchronously, and import and upload
 * results are appended to their collections before their callbacks are queued through
 * AsyncEventHelper. The save, check-in and sub-versioning callbacks depend on RaiseEvent, while
 * the import and upload callbacks depend only on their handler being set. Each RaiseAsyncEvent
 * call pairs a guard with the action that invokes a callback.
 */
namespace ZentaNor.Client.Common.AfterSaveCommands.Executor
{
    using System;
    using Contracts;
    using Contracts.Models;
    using Helpers;
    using ZentaNor.Client.COM;
    using Client.COM.Models;
    using ZentaNor.Client.COM.Enums;
    using Client.COM.Interfaces;

    public static class PopulateApiSaveResultHelper
    {
        /// <summary>
        /// A LastModified that converts to this UTC moment is treated as unset before the save
        /// callback runs.
        /// </summary>
        private static readonly DateTime zeroDate = new DateTime(1899, 12, 30, 0, 0, 0, System.DateTimeKind.Utc);

        public static void PopulateApiSaveResult(
            AsyncEventHelper asyncEventHelper,
            DocumentEchoInfo documentEchoInfo,
            PopulateApiSaveResultData populateApiSaveResultData, ExtensibilityResult result = ExtensibilityResult.Ok)
        {
            // With no result data there is nothing to fill or notify, so the call does nothing.
            if (populateApiSaveResultData == null)
                return;

            // The same result and document info built from ServerDocumentProfile go to the
            // synchronous result holder as to the save callback below.
            populateApiSaveResultData.SaveDocumentResult.NullCheck(i => i.InitializeResult(result, populateApiSaveResultData.OriginalFileName, documentEchoInfo?.LocalFileName, documentEchoInfo?.ToExtensibilityDocumentInfo(populateApiSaveResultData.ServerDocumentProfile)));
            populateApiSaveResultData.CheckInResult.NullCheck(i => i.InitializeResult(result));

            if (populateApiSaveResultData.RaiseEvent)
            {
                // Document info is rebuilt inside the action, so the date reset below affects only
                // the object passed to this callback.
                asyncEventHelper.RaiseAsyncEvent(() => populateApiSaveResultData.SaveCallBack != null,
                                                 () =>
                                                 {
                                                     var docInfo = documentEchoInfo?.ToExtensibilityDocumentInfo(populateApiSaveResultData.ServerDocumentProfile);

                                                     if (docInfo != null)
                                                     {
                                                         //Due to Outlook 2016 issue when a mail is sent, the app raises EventReceived event and we populate the LastModified by zero date.
                                                         //To avoid the issue we need reset this date before calling of a callback of the Save event.
                                                         var createdDate = docInfo.LastModified;
                                                         // A value with Local or Unspecified kind is
                                                         // converted as local time, so only a date that
                                                         // equals zeroDate after conversion is replaced with
                                                         // the current local time.
                                                         createdDate = createdDate.ToUniversalTime();
                                                         if (createdDate.Equals(zeroDate))
                                                         {
                                                             docInfo.LastModified = DateTime.Now;
                                                         }
                                                     }

                                                     var saveEventArg = new SaveEventArg(result, populateApiSaveResultData.OriginalFileName, documentEchoInfo?.LocalFileName, docInfo);
                                                     populateApiSaveResultData.SaveCallBack.Invoke(populateApiSaveResultData.EventSender, saveEventArg);
                                                 });

                // The check-in callback is raised only when a CheckInResult holder also exists,
                // not just the callback.
                asyncEventHelper.RaiseAsyncEvent(() => populateApiSaveResultData.CheckInResult != null && populateApiSaveResultData.CheckInCallBack != null,
                    () => populateApiSaveResultData.CheckInCallBack.Invoke(populateApiSaveResultData.EventSender, new CheckInEventArg(result)));

                // The sub-versioning callback gets document info that also carries the document's
                // VersionLabel.
                asyncEventHelper.RaiseAsyncEvent(() => populateApiSaveResultData.SaveWithSubVersioningCallBack != null,
                    () => populateApiSaveResultData.SaveWithSubVersioningCallBack.Invoke(populateApiSaveResultData.EventSender, new SaveWithSubVersioningEventArg(result, populateApiSaveResultData.OriginalFileName, documentEchoInfo?.LocalFileName, documentEchoInfo?.ToExtensibilityDocumentInfo3(populateApiSaveResultData.ServerDocumentProfile, documentEchoInfo.VersionLabel))));
            }

            // This block and the two below are independent, so any combination of import and
            // upload callbacks can fire for one call.
            if (populateApiSaveResultData.ImportCallBack != null)
            {
                var importResult = new ImportDocumentResult(result, documentEchoInfo?.LocalFileName,
                    populateApiSaveResultData.ImportRequest);

                // Added before the event is queued, so the collection already holds the result
                // while the callback is still pending.
                populateApiSaveResultData.ImportResultsCollection.Add(importResult);

                // The guard is constant true because the handler's presence was checked just
                // above.
                asyncEventHelper.RaiseAsyncEvent(() => true,
                    () => populateApiSaveResultData.ImportCallBack.Invoke(
                        populateApiSaveResultData.EventSender,
                        new DocumentImportedEventArg(importResult)));
            }

            // Same pattern as the block above, using the second request and result types and its
            // own collection.
            if (populateApiSaveResultData.ImportCallback3 != null)
            {
                var importResult = new ImportDocumentResult2(result, documentEchoInfo?.LocalFileName,
                    populateApiSaveResultData.ImportRequest2);

                populateApiSaveResultData.ImportDocumentsResultCollection2.Add(importResult);

                asyncEventHelper.RaiseAsyncEvent(() => true,
                    () => populateApiSaveResultData.ImportCallback3.Invoke(
                        populateApiSaveResultData.EventSender,
                        new DocumentImportedEventArg3(importResult)));
            }

            if (populateApiSaveResultData.DocumentNewVersionUploadFinishedHandler != null)
            {
                // The failure reason is always NotSet here, whatever the result.
                var documentNewVersionUploadResult = new DocumentNewVersionUploadResult(result,
                    SaveFailureReason.NotSet, documentEchoInfo?.LocalFileName,
                    populateApiSaveResultData.DocumentNewVersionUploadDto);

                populateApiSaveResultData.DocumentsNewVersionUploadResultCollection.Add(documentNewVersionUploadResult);

                asyncEventHelper.RaiseAsyncEvent(() => true,
                    () => populateApiSaveResultData.DocumentNewVersionUploadFinishedHandler.Invoke(
                        populateApiSaveResultData.EventSender,
                        new DocumentNewVersionUploadFinishedEventArg(documentNewVersionUploadResult)));
            }
        }
    }
}
