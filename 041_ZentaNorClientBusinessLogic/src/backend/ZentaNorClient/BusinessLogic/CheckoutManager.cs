/*
 * Keeps a per-user list of opened document versions in step with their checkout state on the
 * server. Each public method takes the same lock, then combines record operations on the checkout
 * list with server calls through the ZentaNor adapter. This way, on one instance, a record change
 * and its matching server checkout or check-in cannot interleave with another call. Whenever a
 * record is added, reopened, closed or deleted, the document status adapter is told the opened or
 * closed state. Some of these changes also write a journal entry.
 */
using System;
using System.Linq;
using System.Net;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Common.Infrastructure.Tracing;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Exceptions;
using ZentaNor.Rest.Contracts.Models;

namespace ZentaNor.Client.BusinessLogic
{
    public class CheckoutManager : ICheckoutManager
    {
        private readonly IZentaNorAdapter zentaNorAdapter;
        private readonly IExceptionLogger     exceptionLogger;
        private readonly ICheckoutListAdapter checkoutListAdapter;
        private readonly IDocumentStatusesAdapter documentStatusesAdapter;
        private readonly IEchoingDataAdapter echoingDataAdapter;
        /// <summary>
        /// Taken by every public method; the private helpers below are only called with it already
        /// held.
        /// </summary>
        private readonly object locker;
        private readonly OperationStatus[] operationStatusToRetry;

        public CheckoutManager(IZentaNorAdapter zentaNorAdapter, IExceptionLogger exceptionLogger, ICheckoutListAdapter checkoutListAdapter,
            IDocumentStatusesAdapter documentStatusesAdapter, IEchoingDataAdapter echoingDataAdapter)
        {
            this.zentaNorAdapter = zentaNorAdapter;
            this.exceptionLogger = exceptionLogger;
            this.checkoutListAdapter = checkoutListAdapter;
            this.documentStatusesAdapter = documentStatusesAdapter;
            this.echoingDataAdapter = echoingDataAdapter;
            locker = new object();
            // A check-in refused for these is tried again later (the record stays): the server was not reached or the sign-in lapsed.
            operationStatusToRetry = new[] { OperationStatus.ConnectionIssue, OperationStatus.ConnectionFailure, OperationStatus.Unauthenticated };
        }

        public void SetClosedState(string id, int version, string user, bool isClosed)
        {
            lock (locker)
            {
                CloseDocument(id, version, user, isClosed);
            }
        }

        /// <summary>
        /// The server check-in only happens when, judged through NullCheck, the user's record for
        /// this version is closed or close is requested. Otherwise nothing changes, Success is
        /// returned and the server checkout stays in place.
        /// </summary>
        public OperationResult<CheckinResult> Checkin(string id, int version, string user, bool close = false)
        {
            lock (locker)
            {
                try
                {
                    var record = checkoutListAdapter.Get(id, version, user);
                    if (record.NullCheck(i => i.IsClosed || close))
                    {
                        // A read-only record never took the server checkout. When another writable
                        // version of the document is still open for this user, the checkout is
                        // left for that version. In both cases only the local record is dropped.
                        if (record.IsReadOnly || checkoutListAdapter.HasOtherNonReadOnlyVersions(id, user, version))
                        {
                            DeleteCheckoutRecord(id, version, user);
                            return OperationResult.Successful(CheckinResult.CheckinNotAllowedOnReadOnly);
                        }

                        var checkinResult = zentaNorAdapter.Checkin(id, user)
                            .WithResult(CheckinResult.Checkin);

                        if (checkinResult.IsSuccessful || !operationStatusToRetry.Contains(checkinResult.Status))
                            DeleteCheckoutRecord(id, version, user);

                        // Conflict is not a retry status, so the record was already deleted above;
                        // the caller then sees an ordinary successful check-in.
                        if (checkinResult.Status == OperationStatus.Conflict)
                            checkinResult = OperationResult.Successful(CheckinResult.Checkin);
                        
                        return checkinResult;
                    }
                    else
                    {
                        return OperationResult.Successful(CheckinResult.Success);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception also drops the record, so nothing is retried. HttpStatusCode
                    // comes from an NdException and is 0 for any other exception, while Result
                    // stays Success next to the Failed status.
                    exceptionLogger.Log(ex, true);
	                var statusCode = (int) ((ex as NdException)?.StatusCode ?? 0);
                    DeleteCheckoutRecord(id, version, user);

                    return new OperationResult<CheckinResult>
                    {
                        Result = CheckinResult.Success,
                        Status = OperationStatus.Failed,
                        StatusMessage = ex.Message,
                        HttpStatusCode = statusCode
                    };
                }
            }
        }

        public void CreateCheckoutRecord(string id, int version, string versionLabel, string user, bool isReadOnly = false, bool isForceCheckout = false, bool persistCloseState = false)
        {
            lock (locker)
            {
                AddOrUpdateCheckoutRecord(id, version, versionLabel, user, isReadOnly, persistCloseState, false);
            }
        }

        /// <summary>
        /// Deletes a version on the server. It checks the document in first whenever the server
        /// checkout may be held, and afterwards checks out again the user's remaining writable
        /// version, if there is one.
        /// </summary>
        public OperationResult DeleteDocumentVersion(string id, int version, string user)
        {
            OperationResult deleteResult;
            lock (locker) {
                var record = checkoutListAdapter.Get(id, version, user);
                // No record, or a read-only one, means this version does not hold the server
                // checkout. The record is removed before GetFirstNonReadOnly runs, so the version
                // being deleted cannot be chosen as the one to check out again.
                bool justDeletingRecord = record == null || record.IsReadOnly;
                record.NullCheck(i => DeleteCheckoutRecord(id, version, user));

                var anyCheckedOutVersion = checkoutListAdapter.GetFirstNonReadOnly(id, user);
                if (justDeletingRecord)
                {
                    // Another writable version holds the checkout, so it is released for the
                    // delete and then taken back for that version; each step is chained onto the
                    // previous result with ContinueWith.
                    if (anyCheckedOutVersion != null)
                    {
                        deleteResult = zentaNorAdapter.Checkin(id, user)
                            .ContinueWith(() => zentaNorAdapter.DeleteDocumentVersion(id, version)
                            .ContinueWith(() => zentaNorAdapter.Checkout(id, false, anyCheckedOutVersion.Version, user)));
                    }
                    else
                    {
                        deleteResult = zentaNorAdapter.DeleteDocumentVersion(id, version);
                    }
                }
                else
                {
                    // This version holds the checkout itself, so it is released before the version
                    // is deleted.
                    OperationResult checkinResult = zentaNorAdapter.Checkin(id, user).ContinueWith(() =>
                        zentaNorAdapter.DeleteDocumentVersion(id, version));

                    deleteResult = anyCheckedOutVersion != null ? checkinResult.ContinueWith(() =>
                        zentaNorAdapter.Checkout(id, false, anyCheckedOutVersion.Version, user)) : checkinResult;
                }
            }

            return deleteResult;
        }

        public OperationResult<bool> Checkout(string id, int version, string user, bool addToRecent, bool isReadOnly = false, bool isForceCheckout = false, bool persistCloseState = false, bool isPrintRequest = false)
        {
	        return Checkout(id, version, user, null, addToRecent, isReadOnly, isForceCheckout, persistCloseState, false, isPrintRequest);
        }

        /// <summary>
        /// Opens a version for the user. If an open record already exists it is reused and Result
        /// is false. Otherwise the document is checked out on the server, unless the open is
        /// read-only, and on success the version is recorded. In that case Result is true next to
        /// whatever status the checkout gave.
        /// </summary>
        public OperationResult<bool> Checkout(string id, int version, string user, DocumentInfo documentInfo, bool addToRecent, bool isReadOnly = false, bool isForceCheckout = false, bool persistCloseState = false, bool returnActualResultIgnoreCheckoutRecords = false, bool isPrintRequest = false)
        {
	        lock (locker)
            {
                var record = checkoutListAdapter.Get(id, version, user);

                // Document info is fetched from the server only when the caller passed none, and
                // only on the first read of Value. The same result serves both the checked-out
                // test and the version label.
                Lazy<OperationResult<DocumentInfo>> lazyInfo = new Lazy<OperationResult<DocumentInfo>>(() => documentInfo == null ? zentaNorAdapter.GetDocumentInfo(id, version, true, null, false, true, OptionalAttributesHolder.CheckOutManagerCheckOut) : OperationResult.Successful(documentInfo));

                // An open record means the version is already open for this user. If both the
                // record and the request are writable and the server reports the document checked
                // in, the checkout is taken again; failures are only logged.
                if (record != null && !record.IsClosed)
                {
                    OperationResult<StorageItemInfo> doNotOwnCheckoutResult = null;
                    if (!isReadOnly && !record.IsReadOnly)
                    {
                        try
                        {
                            if (lazyInfo.Value.HasResult && !lazyInfo.Value.Result.IsCheckedOut)
                            {
                                TracingHelper.WriteIfEnabled($"Document is checked in. Trying to check out: {id}");
                                doNotOwnCheckoutResult = zentaNorAdapter.Checkout(id, addToRecent, version, user);
                            }
                        }
                        catch (Exception ex)
                        {
                            exceptionLogger.Log(ex, true);
                        }
                    }

	                // Normally this is success with false. With
	                // returnActualResultIgnoreCheckoutRecords set, the re-checkout result is
	                // returned with false, or plain success when no re-checkout was tried.
	                return returnActualResultIgnoreCheckoutRecords ? doNotOwnCheckoutResult?.WithResult(false) ?? OperationResult.Successful(false) : OperationResult.Successful(false);
                }
                var checkoutResult = OperationResult.Successful();

                // Read-only opens never touch the server checkout, so checkoutResult stays
                // successful.
                if (!isReadOnly)
                {
                    // A forced checkout first checks the document in for this user, then checks
                    // out this version.
                    if (isForceCheckout)
                    {
                        checkoutResult = zentaNorAdapter.Checkin(id, user)
                            .ContinueWith(() => zentaNorAdapter.Checkout(id, addToRecent, version, user));
                    }
                    else if(checkoutListAdapter.HasOtherNonReadOnlyVersions(id, user))
                    {
                        // Another writable version is already open for this user. The server
                        // checkout is only requested when the document info shows it is not
                        // checked out by this user.
                        checkoutResult = lazyInfo.Value.ContinueWith(x => x.CheckedoutByUserId == user ? OperationResult.Successful() : zentaNorAdapter.Checkout(id, addToRecent, version, user));
                    }
                    else
                    {
                        checkoutResult = zentaNorAdapter.Checkout(id, addToRecent, version, user);
                    }
                }

                // The label comes from the document info, or else the version number as text; for
                // example, version 3 gives "3". Reading lazyInfo here fetches info from the server
                // even for a read-only open when none was supplied.
                if (checkoutResult.IsSuccessful)
                    AddOrUpdateCheckoutRecord(id, version, lazyInfo.Value?.Result?.VersionLabel ?? version.ToString(), user, isReadOnly, persistCloseState, isPrintRequest);

                return checkoutResult.WithResult(true);
            }
        }

        public void RegisterNewDocument(string id, int version, string versionLabel, string user)
        {
            lock (locker)
            {
                AddCheckoutRecord(id, version, versionLabel, user);
            }
        }

        /// <summary>
        /// The old record's closed flag is read first and copied onto the new record. Only then is
        /// the old record deleted, which reports the old version as closed.
        /// </summary>
        public void RegisterNewVersionFromExisting(string id, int existingDocumentVersion, int newDocumentVersion, string newVersionLabel, string user)
        {
            lock (locker)
            {
                var previousRecord = checkoutListAdapter.Get(id, existingDocumentVersion, user);

                AddCheckoutRecord(id, newDocumentVersion, newVersionLabel, user);
                CloseDocument(id, newDocumentVersion, user, previousRecord.IsClosed);
                DeleteCheckoutRecord(id, existingDocumentVersion, user);
            }
        }

        /// <summary>
        /// Unlike AddOrUpdateCheckoutRecord, this writes no journal entry and takes the read-only
        /// flag from the stored record.
        /// </summary>
        private void AddCheckoutRecord(string documentId, int documentVersion, string versionLabel, string userId)
        {
            var record = checkoutListAdapter.Add(documentId, documentVersion, userId);
            if (record != null)
            {
                documentStatusesAdapter.ProcessOpenedVersionState(documentId, documentVersion, versionLabel, userId, record.OpenedUtcTicks, record.IsReadOnly);
            }
        }

        /// <summary>
        /// The status update uses the requested setReadOnly flag, not the stored one. The journal
        /// entry reads Printed for print requests and Opened otherwise.
        /// </summary>
        private void AddOrUpdateCheckoutRecord(string documentId, int documentVersion, string versionLabel, string userId, bool setReadOnly, bool persistCloseState, bool isPrintRequest)
        {
            var record = checkoutListAdapter.AddOrUpdate(documentId, documentVersion, userId, setReadOnly, persistCloseState);
            if (record != null)
            {
                JournalHelper.AddRecord(isPrintRequest ? "Printed" : "Opened", userId, documentId, documentVersion);
                documentStatusesAdapter.ProcessOpenedVersionState(documentId, documentVersion, versionLabel, userId, record.OpenedUtcTicks, setReadOnly);
            }
        }

        /// <summary>
        /// Nothing is reported when SetClosed returns no record. The label falls back to the
        /// version number when the echoing data has none.
        /// </summary>
        private void CloseDocument(string documentId, int documentVersion, string userId, bool setClosed)
        {
            var record = checkoutListAdapter.SetClosed(documentId, documentVersion, userId, setClosed);
            if (record != null)
            {
                var versionLabel = echoingDataAdapter.GetVersionLabel(documentId, documentVersion, userId) ?? documentVersion.ToString();

                if (setClosed)
                {
                    documentStatusesAdapter.ProcessClosedVersionState(documentId, documentVersion, versionLabel, userId);
                    JournalHelper.AddRecord("Closed", userId, documentId, documentVersion);
                }
                else
                {
                    JournalHelper.AddRecord("Opened", userId, documentId, documentVersion);
                    documentStatusesAdapter.ProcessOpenedVersionState(documentId, documentVersion, versionLabel, userId, record.OpenedUtcTicks, record.IsReadOnly);
                }
            }
        }

        /// <summary>
        /// The closed state is reported whatever Delete did, because its result is not checked.
        /// </summary>
        private void DeleteCheckoutRecord(string documentId, int documentVersion, string userId)
        {
            checkoutListAdapter.Delete(documentId, documentVersion, userId);
            documentStatusesAdapter.ProcessClosedVersionState(documentId, documentVersion, echoingDataAdapter.GetVersionLabel(documentId, documentVersion, userId) ?? documentVersion.ToString(), userId);
        }
    }
}
