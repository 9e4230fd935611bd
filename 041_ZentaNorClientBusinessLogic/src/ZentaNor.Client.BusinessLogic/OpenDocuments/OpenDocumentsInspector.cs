/*
 * Scans the current user's opened documents and either forces them to be checked in or raises
 * warnings. The choice depends on how long each copy has gone unaccessed and whether its editing
 * application is still running. Check reads the checkout list, loads echo data for each entry, and
 * groups the copies not yet checked in by file extension and by whether an independent process
 * holds a lock. Results go out as messages on the event stream, and every forced check-in is also
 * written to the journal through ForceCheckIn. The cancellation token is tested before starting
 * and between groups and documents.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models.Messages.OpenedDocuments;
using ZentaNor.Client.Common.Contracts.Models.Messages.NotificationArea;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Rest.Infrastructure;
using System;
using System.Linq;
using System.Threading;
using ZentaNor.Client.Common.Contracts.Infrastructure;

namespace ZentaNor.Client.BusinessLogic.OpenDocuments
{
    /// <summary>
    /// Represent inspector of opened documents and responsible for force checkin of documents
    /// and notification about need to check in
    /// </summary>
    public class OpenDocumentsInspector : IOpenDocumentsInspector
    {
        /// <summary>
        /// Supplies the two day thresholds and the flag that enables warnings.
        /// </summary>
        private readonly IOpenedDocumentsSettings settings;
        /// <summary>
        /// Receives both the warning messages and the forced check-in messages.
        /// </summary>
        private readonly IEventStream eventStream;
        private readonly ICheckoutListAdapter checkoutListAdapter;
        private readonly IEchoingDataAdapter echoingDataAdapter;
        private readonly IUserAdapter userAdapter;
        private readonly IOfficeAppInspector officeAppInspector;

        public OpenDocumentsInspector(
            IOpenedDocumentsSettings settings,
            IEventStream eventStream,
            ICheckoutListAdapter checkoutListAdapter,
            IEchoingDataAdapter echoingDataAdapter, 
            IUserAdapter userAdapter,
            IOfficeAppInspector officeAppInspector)
        {
            this.settings = settings;
            this.eventStream = eventStream;
            this.checkoutListAdapter = checkoutListAdapter;
            this.echoingDataAdapter = echoingDataAdapter;
            this.userAdapter = userAdapter;
            this.officeAppInspector = officeAppInspector;
        }

        /// <summary>
        /// Nothing happens when the current user id cannot be obtained. The query below is
        /// deferred, so the adapter calls run only when the foreach starts. GroupBy reads every
        /// document's echo data before it produces the first group, so cancellation is first
        /// honoured after all reads.
        /// </summary>
        public void Check(CancellationToken token, OpenDocumentsCheckOptions options = null)
        {   
            if (token.IsCancellationRequested)
                return;

            var userId = userAdapter.GetCurrentUserId();
            if (userId.HasResult)
            {
                // An opened entry is dropped only when its id, version and user all match the
                // closed document in options, so the document just closed is not processed again.
                var statesOfOpenedDocs = checkoutListAdapter.GetAllOpened()
                    .Where(document => document.DocumentId != options?.ClosedDocumentId
                                       || document.Version != options?.ClosedDocumentVersion
                                       || document.UserId != options?.ClosedDocumentUser)
                    .SelectMany(document => echoingDataAdapter.ReadByIdAndVersion(userId.Result, document.DocumentId, document.Version))
                    .Where(info => info.State != COM.States.EchoingFileState.CheckedIn);

                // Both cutoffs lie in the past. Example: with WarningThreshold 3 and
                // CheckInThreshold 7, a copy last accessed 5 days ago gets a warning, and one
                // accessed 10 days ago is forced in.
                var openedDocumentsNotificationDate = DateTime.Now.AddDays(-settings.WarningThreshold);
                var forceCheckInDate = DateTime.Now.AddDays(-settings.CheckInThreshold);

                foreach (var queryByExtensionAndIsLocked in statesOfOpenedDocs
                             .GroupBy(info =>
                                 new
                                 {
                                     extension = info.LocalFileName.GetFileExtensionWithoutDot(),
                                     info.IsLockedByIndependentProcess
                                 })
                             .TakeWhile(_ => !token.IsCancellationRequested))
                {
                    // A group that no independent process locks and whose application is not
                    // running has every copy in it checked in, whatever its age.
                    if (!queryByExtensionAndIsLocked.Key.IsLockedByIndependentProcess
                        && !officeAppInspector.IsAccordingApplicationRunning(queryByExtensionAndIsLocked.Key.extension))
                    {
                        foreach (var echoInfo in queryByExtensionAndIsLocked.TakeWhile(_ => !token.IsCancellationRequested))
                        {
                            ForceCheckIn(echoInfo, userId.Result);
                        }
                        continue;
                    }

                    // In the other groups age decides. A copy older than the check-in cutoff is
                    // forced in, and the warning is considered only for copies that were not
                    // forced.
                    foreach (var echoInfo in queryByExtensionAndIsLocked.TakeWhile(_ => !token.IsCancellationRequested))
                    {
                        if (echoInfo.Accessed < forceCheckInDate)
                        {
                            ForceCheckIn(echoInfo, userId.Result);
                            continue;
                        }

                        if (settings.OpenedDocumentsWarningEnabled && echoInfo.Accessed < openedDocumentsNotificationDate)
                        {
                            // Each warning carries the caller's trigger source, or a fresh GUID
                            // when none is given.
                            eventStream.Push(new OpenedStatusWarningMessage
                            {
                                DocumentIdentifier = echoInfo.NdDocumentEchoInfo?.Identifier,
                                EnvelopId = echoInfo.Id,
                                UserId = echoInfo.UserId,
                                Version = echoInfo.Version,
                                VersionLabel = echoInfo.VersionLabel,
                                FilePath = echoInfo.LocalFileName,
                                TriggerSource = options?.TriggerSource ?? Guid.NewGuid().ToString()
                            });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Requests a forced check-in through the event stream and records the attempt in the
        /// journal, together with the file's last access time.
        /// </summary>
        private void ForceCheckIn(DocumentEchoInfo echoInfo, string user)
        {
            eventStream.Push(
                new DocumentCheckInNotificationMessage(echoInfo.Id,
                    echoInfo.Version,
                    echoInfo.VersionLabel)
                { 
                    ForceCheckIn = true,
                    FilePath = echoInfo.LocalFileName
                });

            JournalHelper.AddForceCheckInRecord("Silent check-in started", 
                user, 
                echoInfo.Id, 
                echoInfo.Version,
                echoInfo.LocalFileName,
                echoInfo.Accessed);
        }
    }
}
