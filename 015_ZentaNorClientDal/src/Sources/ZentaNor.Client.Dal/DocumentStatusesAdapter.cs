/*
 * Keeps a local record of which documents and document versions each user has handled, with their
 * upload, download and backup state, and pushes UI notification messages on an event stream when
 * that state changes. Most public methods resolve a fresh IUnitOfWork from the container, read or
 * edit DocumentStatuses and DocumentVersionStatuses rows, and then push a message built from the
 * row or from the arguments. A version row is identified by document id, version number and user
 * id. Its UpdatedUtcTicks holds the last activity and its SaveStatusUtcTicks the last upload time.
 * Version rows are created only through PersistDocumentVersionData, which also trims each user's
 * rows to a fixed cap. Every method body is wrapped in the same trace decorator calls, and the
 * persist, rename and delete paths share one instance lock.
 */
using DecoratorAddin.Decorators;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.Messages.NotificationArea;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Dal.Entities;
using ZentaNor.Decorators.Contract;
using ZentaNor.IoC.Interfaces;
using ZentaNor.Rest.Contracts.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace ZentaNor.Client.Dal
{
    /// <summary>
    /// Every member repeats one wrapper. A CallInformation naming the instance, method and
    /// arguments goes to OnEntry, and the body runs inside try. A thrown exception goes to
    /// OnException and is rethrown only when that returns false. OnExit then receives the result.
    /// When an exception is swallowed, the method returns whatever returnValue held at that point,
    /// which is its initial null or false.
    /// </summary>
    public class DocumentStatusesAdapter : IDocumentStatusesAdapter
    {
        #region Constants

        /// <summary>
        /// This is the per-user cap on version status rows. When a new version row is added, the
        /// user's existing rows beyond the newest 199 are removed, so with the new row the user
        /// holds at most 200. For example, 250 existing rows lead to 51 deletions.
        /// </summary>
        private const int MaxStoredDatabaseRecordsInVersionStatusesTable = 200;

        #endregion Constants

        #region Fields

        /// <summary>
        /// Used only to resolve a new IUnitOfWork for each operation, and each resolved unit of
        /// work is disposed by a using block before the method leaves.
        /// </summary>
        private readonly IInjectionContainer container;
        private readonly IUserAdapter userAdapter;
        private readonly IEventStream eventStream;
        private readonly IDateTimeHelper dateTimeHelper;
        private readonly IExceptionLogger exceptionLogger;
        /// <summary>
        /// IsOutlookMessage compares extensions against these entries without a leading dot and
        /// ignoring case. Versions with these extensions are not newly recorded unless emails are
        /// set to show in the activity center.
        /// </summary>
        private readonly string[] filteredOutlookMessages = { "eml", "msg" };
        /// <summary>
        /// Copied from the email filing settings once in the constructor, so later changes to that
        /// setting do not reach an existing adapter.
        /// </summary>
        private readonly bool showEmailsInActivityCenter;
        /// <summary>
        /// Per-instance lock held by PersistDocumentVersionData, RenameDocument,
        /// DeleteDocumentVersion and DeleteDocument, the methods that create, rename or remove
        /// document rows. The other methods read and update rows without it.
        /// </summary>
        private readonly object locker = new object();

        #endregion Fields

        #region ctor

        /// <summary>
        /// Stores the dependencies and reads the email setting at once, so the settings object
        /// itself is not kept.
        /// </summary>
        public DocumentStatusesAdapter(IInjectionContainer container, IUserAdapter userAdapter, IEventStream eventStream,
            IDateTimeHelper dateTimeHelper, IEmailFilingSettings emailFilingSettings, IExceptionLogger exceptionLogger)
        {
            this.container = container;
            this.userAdapter = userAdapter;
            this.eventStream = eventStream;
            this.dateTimeHelper = dateTimeHelper;
            this.exceptionLogger = exceptionLogger;
            showEmailsInActivityCenter = emailFilingSettings.ShowEmailsInAC;
        }

        #endregion ctor

        #region Implemented methods

        /// <summary>
        /// Returns every document status row as DocumentStatusInfo, with the envelope id taken from
        /// DocumentId. The rows are not filtered by user.
        /// </summary>
        public IEnumerable<DocumentStatusInfo> GetProcessedDocumentsStatuses()
        {
            #region decorator initialization

            // The argument array mirrors the parameter list, here empty, so the trace decorator
            // can record the call. The same shape appears in every method below.
            CallInformation decoratorCallInformation = new CallInformation { Instance = this, Method = MethodInfo.GetCurrentMethod(), MethodArguments = new object[] { } };
            IEnumerable<DocumentStatusInfo> returnValue = null;
            try
            {
                // OnEntry sits inside the try, so an exception thrown by the decorator itself also
                // goes through OnException.
                ITraceLogCallDecorator.Value.OnEntry(decoratorCallInformation);

                #endregion decorator initialization

                using (IUnitOfWork unitOfWork = container.Resolve<IUnitOfWork>())
                {
                    returnValue = unitOfWork.DocumentStatusesRepository.Get()
                        .Select(documentStatus => new DocumentStatusInfo { EnvelopeId = documentStatus.DocumentId, Identifier = documentStatus.Identifier, Name = documentStatus.Name });
                }
            }
            catch (Exception exception)
            {
                // A true result from OnException means the decorator handled the error: execution
                // falls through to OnExit and the method returns null. A false result rethrows
                // with the original stack trace because of the bare throw.
                if (!ITraceLogCallDecorator.Value.OnException(decoratorCallInformation, exception))
                {
                    throw;
                }
            }

            #region decorator OnExit

            // OnExit sits outside the try, so it runs after a normal body and after a swallowed
            // exception, but not after a rethrow.
            ITraceLogCallDecorator.Value.OnExit(decoratorCallInformation, returnValue);

            #endregion decorator OnExit

            return returnValue;
        }

        /// <summary>
        /// Registers a download attempt to a version. It ensures that the document has a local record and an entry for this version exists too.
        /// It push a message that will drive the UI to display the document (note that the UI must update even if the main form is not created).
        /// </summary>
        /// <param name="updateUtcTicks">The time of the attempt in ticks.</param>
        /// <param name="info">The storage information to reist.</param>
        public void PersistDocumentVersionData(long updateUtcTicks, StorageItemInfo info, string userId)
        {

            #region decorator initialization

            // The caller supplies the user id, which is used for the version row lookup and the
            // cached-document rename. It is not resolved from the current user here.
            CallInformation decoratorCallInformation = new CallInformation { Instance = this, Method = MethodInfo.GetCurrentMethod(), MethodArguments = new object[] { updateUtcTicks, info, userId } };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(decoratorCallInformation);

                #endregion decorator initialization

                // Holding the lock across lookup and insert keeps two concurrent registrations of
                // the same version from both finding no row and both inserting. It also keeps
                // trimming from interleaving with the locked deletes and renames.
                lock (locker)
                {
                    using (IUnitOfWork unitOfWork = container.Resolve<IUnitOfWork>())
                    {
                        // The single | evaluates both sides, so cached document names are updated
                        // even when the status update already returned true. The messages go out
                        // when either side reports a change. For example, a filtered email returns
                        // false from the status side, but a true cached-name result still pushes
                        // both messages.
                        if (UpdateDocumentStatuses(unitOfWork, updateUtcTicks, info, userId) | UpdateChachedDocumentNames(unitOfWork, info, userId))
                        {
                            // Both messages carry values from info rather than from the stored
                            // rows, so the UI sees the name, identifier and label exactly as
                            // passed in.
                            eventStream.Push(new DocumentInfoNotificationMessage
                            {
                                EnvelopeId = info.Id,
                                Identifier = info.Identifier,
                                Name = info.Name
                            });
                            // The attempt time is converted from UTC to local ticks by the date
                            // helper. It is the same value just stored as UpdatedUtcTicks on both
                            // rows.
                            eventStream.Push(new VersionInfoNotificationMessage
                            {
                                EnvelopeId = info.Id,
                                Extension = info.Extension,
                                VersionNumber = info.Version,
                                VersionLabel = info.VersionLabel,
                                LocalTicks = dateTimeHelper.ConvertUTCToLocalTicks(updateUtcTicks)
                            });
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                if (!ITraceLogCallDecorator.Value.OnException(decoratorCallInformation, exception))
                {
                    throw;
                }
            }

            #region decorator OnExit

            ITraceLogCallDecorator.Value.OnExit(decoratorCallInformation, null);

            #endregion decorator OnExit
        }

        public IEnumerable<DocumentVersionStatusInfo> GetProcessedVersionsStatuses()
        {
            #region decorator initialization

            CallInformation decoratorCallInformation = new CallInformation { Instance = this, Method = MethodInfo.GetCurrentMethod(), MethodArguments = new object[] { } };
            IEnumerable<DocumentVersionStatusInfo> returnValue = null;
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(decoratorCallInformation);

                #endregion decorator initialization

                // Read methods scope their results to the current user id from the user adapter.
                // Most writers below take the user id as a parameter instead.
                var userIdResult = userAdapter.GetCurrentUserId();
                if (userIdResult.HasResult)
                {
                    using (IUnitOfWork unitOfWork = container.Resolve<IUnitOfWork>())
                    {
                        returnValue = unitOfWork.DocumentVersionStatusesRepository.Get(d => d.UserId == userIdResult.Result)
                                                       .Select(ToDocumentVersionStatusInfo);
                    }
                }
                else
                {
                    // No unit of work is opened when there is no user id.
                    returnValue = Enumerable.Empty<DocumentVersionStatusInfo>();
                }
            }
            catch (Exception exception)
            {
                if (!ITraceLogCallDecorator.Value.OnException(decoratorCallInformation, exception))
                {
                    throw;
                }
            }

            #region decorator OnExit

            ITraceLogCallDecorator.Value.OnExit(decoratorCallInformation, returnValue);

            #endregion decorator OnExit

            return returnValue;
        }

        /// <summary>
        /// Gets the top N processed versions info.
        /// </summary>
        /// <param name="count">The number of records to get.</param>
        /// <returns>IEnumerable of top N versions.</returns>
        public IEnumerable<DocumentVersionShortInfo> GetTopProcessedVersionsInfo(int count)
        {
            #region decorator initialization

            CallInformation decoratorCallInformation = new CallInformation { Instance = this, Method = MethodInfo.GetCurrentMethod(), MethodArguments = new object[] { count } };
            IEnumerable<DocumentVersionShortInfo> returnValue = null;
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(decoratorCallInformation);

                #endregion decorator initialization

                // With no current user id, the method returns an empty sequence without touching
                // the database.
                var userIdResult = userAdapter.GetCurrentUserId();
                if (userIdResult.HasResult)
                {
                    using (IUnitOfWork unitOfWork = container.Resolve<IUnitOfWork>())
                    {
                        returnValue = unitOfWork.DocumentVersionStatusesRepository
                                                       .Include(i => i.DocumentStatus)
                                                       .Get(d => d.UserId == userIdResult.Result,
                                                            x => x.OrderByDescending(record => record.UpdatedUtcTicks > record.SaveStatusUtcTicks ? record.UpdatedUtcTicks
                                                                                                                                                          : record.SaveStatusUtcTicks),
                                                            count)
                                                       .Select(ToDocumentVersionShortInfo);
                    }
                }
                else
                {
                    returnValue = Enumerable.Empty<DocumentVersionShortInfo>();
                }
            }
            catch (Exception exception)
            {
                if (!ITraceLogCallDecorator.Value.OnException(decoratorCallInformation, exception))
                {
                    throw;
                }
            }

            #region decorator OnExit

            ITraceLogCallDecorator.Value.OnExit(decoratorCallInformation, returnValue);

            #endregion decorator OnExit

            return returnValue;
        }

        /// <summary>
        /// Sets the version label for at the specified item.
        /// </summary>
        /// <param name="documentId">The document id.</param>
        /// <param name="versionNumber">The version number.</param>
        /// <param name="versionLabel">The version label.</param>
        public void SetVersionLabel(string documentId, int versionNumber, string versionLabel)
        {
            #region decorator initialization

            CallInformation decoratorCallInformation = new CallInformation { Instance = this, Method = MethodInfo.GetCurrentMethod(), MethodArguments = new object[] { documentId, versionNumber, versionLabel } };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(decoratorCallInformation);

                #endregion decorator initialization

                // Only the current user's row is changed. When there is no user id or no matching
                // row, nothing is written, and in every case no message is pushed.
                var userIdResult = userAdapter.GetCurrentUserId();
                if (userIdResult.HasResult)
                {
                    using (IUnitOfWork unitOfWork = container.Resolve<IUnitOfWork>())
                    {
                        var documentVersionStatusInfo = GetDocumentVersionStatusEntity(unitOfWork, documentId, versionNumber, userIdResult.Result);
                        if (documentVersionStatusInfo != null)
                        {
                            documentVersionStatusInfo.VersionLabel = versionLabel;
                            unitOfWork.DocumentVersionStatusesRepository.Update(documentVersionStatusInfo);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                if (!ITraceLogCallDecorator.Value.OnException(decoratorCallInformation, exception))
                {
                    throw;
                }
            }

            #region decorator OnExit

            ITraceLogCallDecorator.Value.OnExit(decoratorCallInformation, null);

            #endregion decorator OnExit
        }
        /// <summary>
        /// Clears an Error save status on the version row and then pushes the resulting state to
        /// the UI. When userId is omitted, the current user is used.
        /// </summary>
        public void DropFailedUploadState(string id, int version, string userId = null)
        {
            #region decorator initialization

            CallInformation decoratorCallInformation = new CallInformation { Instance = this, Method = MethodInfo.GetCurrentMethod(), MethodArguments = new object[] { id, version, userId } };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(decoratorCallInformation);

                #endregion decorator initialization

                // A null userId is replaced by the current user's id through ToResultOrException
                // before any lookup.
                if (userId == null)
                {
                    userId = userAdapter.GetCurrentUserId().ToResultOrException();
                }

                using (IUnitOfWork unitOfWork = container.Resolve<IUnitOfWork>())
                {
                    var documentVersionStatusInfo = GetDocumentVersionStatusEntity(unitOfWork, id, version, userId);
                    // Rows in any state other than Error are left untouched, but the message below
                    // is still pushed with their current values.
                    if (documentVersionStatusInfo != null && documentVersionStatusInfo.SaveStatus == SaveStatus.Error)
                    {
                        // A zero SaveStatusUtcTicks means no upload time was ever recorded, so the
                        // row reverts to NewFile. Any nonzero upload time reverts it to Done.
                        documentVersionStatusInfo.SaveStatus = documentVersionStatusInfo.SaveStatusUtcTicks == 0
                            ? SaveStatus.NewFile
                            : SaveStatus.Done;
                        unitOfWork.DocumentVersionStatusesRepository.Update(documentVersionStatusInfo);
                    }

                    // When no row exists, the message falls back to status NewFile and to the
                    // current time as the update time. It also gets a null last upload date,
                    // because ConvertToLocalNullableDate maps 0 to null.
                    eventStream.Push(new VersionUploadProgressNotificationMessage(id, version, documentVersionStatusInfo?.VersionLabel,
                                                                                  documentVersionStatusInfo?.SaveStatus ?? SaveStatus.NewFile,
                                                                                  dateTimeHelper.ConvertUTCToLocalTicks(documentVersionStatusInfo?.UpdatedUtcTicks ?? dateTimeHelper.GetCurrentUtcTicks()),
                                                                                  ConvertToLocalNullableDate(documentVersionStatusInfo?.SaveStatusUtcTicks ?? 0), string.Empty));
                }
            }
            catch (Exception exception)
            {
                if (!ITraceLogCallDecorator.Value.OnException(decoratorCallInformation, exception))
                {
                    throw;
                }
            }

            #region decorator OnExit

            ITraceLogCallDecorator.Value.OnExit(decoratorCallInformation, null);

            #endregion decorator OnExit
        }
        /// <summary>
        /// Marks the version row as failed with its reason and time, then pushes an Error progress
        /// message. If no row matches, nothing is written, but the message is still pushed, with a
        /// null label.
        /// </summary>
        public void SetFailedUploadState(string id, int version, string userId, long ticks, UploadFailureReason failureReason)
        {
            #region decorator initialization

            CallInformation decoratorCallInformation = new CallInformation { Instance = this, Method = MethodInfo.GetCurrentMethod(), MethodArguments = new object[] { id, version, userId, ticks, failureReason } };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(decoratorCallInformation);

                #endregion decorator initialization

                using (IUnitOfWork unitOfWork = container.Resolve<IUnitOfWork>())
                {
                    var documentVersionStatusInfo = GetDocumentVersionStatusEntity(unitOfWork, id, version, userId);
                    if (documentVersionStatusInfo != null)
                    {
                        documentVersionStatusInfo.SaveStatus = SaveStatus.Error;
                        documentVersionStatusInfo.UpdatedUtcTicks = ticks;
                        documentVersionStatusInfo.UploadFailureReason = failureReason;

                        unitOfWork.DocumentVersionStatusesRepository.Update(documentVersionStatusInfo);
                    }

                    // The pushed status is always Error with the given failure reason and the
                    // given time converted to local ticks, whether or not the row was found.
                    eventStream.Push(new VersionUploadProgressNotificationMessage(id, version, documentVersionStatusInfo?.VersionLabel,
                                                                                  SaveStatus.Error,
                                                                                  dateTimeHelper.ConvertUTCToLocalTicks(ticks))
                    { UploadFailureReason = failureReason });
                }
            }
            catch (Exception exception)
            {
                if (!ITraceLogCallDecorator.Value.OnException(decoratorCallInformation, exception))
                {
                    throw;
                }
            }

            #region decorator OnExit

            ITraceLogCallDecorator.Value.OnExit(decoratorCallInformation, null);

            #endregion decorator OnExit
        }

        /// <summary>
        /// Records the backup ticks and description on the version row. With updateAccessedTicks,
        /// the same ticks also become the version's and the document's UpdatedUtcTicks. That can
        /// move the version up in GetTopProcessedVersionsInfo and keeps it longer when old rows are
        /// trimmed.
        /// </summary>
        public void SaveBackupData(string id, int version, string userId, long backupTicks, string backupDescription, bool updateAccessedTicks)
        {
            #region decorator initialization

            CallInformation decoratorCallInformation = new CallInformation
            {
                Instance = this,
                Method = MethodInfo.GetCurrentMethod(),
                MethodArguments = new object[] { id, version, userId, backupTicks, backupDescription, updateAccessedTicks }
            };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(decoratorCallInformation);

                #endregion decorator initialization

                using (IUnitOfWork unitOfWork = container.Resolve<IUnitOfWork>())
                {
                    var documentVersionStatusInfo = GetDocumentVersionStatusEntity(unitOfWork, id, version, userId);
                    if (documentVersionStatusInfo != null)
                    {
                        documentVersionStatusInfo.BackupStatusUtcTicks = backupTicks;
                        documentVersionStatusInfo.BackupStatusDescription = backupDescription;
                        // The backup time doubles as the activity time only when the caller asks
                        // for it. Otherwise the version's UpdatedUtcTicks keeps its earlier value.
                        if (updateAccessedTicks)
                        {
                            documentVersionStatusInfo.UpdatedUtcTicks = backupTicks;
                        }
                        unitOfWork.DocumentVersionStatusesRepository.Update(documentVersionStatusInfo);
                    }
                    // The document row is handled independently of the version row, so it is
                    // updated even when this user has no row for the version.
                    if (updateAccessedTicks)
                    {
                        var documentStatus = unitOfWork.DocumentStatusesRepository.GetById(id);
                        if (documentStatus != null)
                        {
                            documentStatus.UpdatedUtcTicks = backupTicks;
                            unitOfWork.DocumentStatusesRepository.Update(documentStatus);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                if (!ITraceLogCallDecorator.Value.OnException(decoratorCallInformation, exception))
                {
                    throw;
                }
            }

            #region decorator OnExit

            ITraceLogCallDecorator.Value.OnExit(decoratorCallInformation, null);

            #endregion decorator OnExit
        }

        /// <summary>
        /// Returns the current user's row for the version as info. When there is no user or no row,
        /// it returns a new empty DocumentVersionStatusInfo, so callers get a non-null object
        /// unless the decorator swallows an exception.
        /// </summary>
        public DocumentVersionStatusInfo GetVersionStatus(string documentId, int version)
        {
            #region decorator initialization

            CallInformation decoratorCallInformation = new CallInformation { Instance = this, Method = MethodInfo.GetCurrentMethod(), MethodArguments = new object[] { documentId, version } };
            DocumentVersionStatusInfo returnValue = null;
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(decoratorCallInformation);

                #endregion decorator initialization

                var userIdResult = userAdapter.GetCurrentUserId();
                if (userIdResult.HasResult)
                {
                    using (IUnitOfWork unitOfWork = container.Resolve<IUnitOfWork>())
                    {
                        returnValue = ZentaNor.Client.Common.Contracts.IfNotNullExtension.NullCheck(GetDocumentVersionStatusEntity(unitOfWork, documentId, version, userIdResult.Result),
                              ToDocumentVersionStatusInfo) ?? new DocumentVersionStatusInfo();
                    }
                }
                else
                {
                    returnValue = new DocumentVersionStatusInfo();
                }
            }
            catch (Exception exception)
            {
                if (!ITraceLogCallDecorator.Value.OnException(decoratorCallInformation, exception))
                {
                    throw;
                }
            }

            #region decorator OnExit

            ITraceLogCallDecorator.Value.OnExit(decoratorCallInformation, returnValue);

            #endregion decorator OnExit

            return returnValue;
        }

        /// <summary>
        /// Allows to change the state of a version to a Saving, Uploading, Padding but pushing an event to the UI.
        /// </summary>
        /// <param name="id">The envelopeId.</param>
        /// <param name="version">The version number.</param>
        /// <param name="userId">The userId.</param>
        /// <param name="progressPercentage">A value associated to the operation.</param>
        /// <param name="uploadingStatus">A status value. Mut be Uploading or Padding</param>
        public void ProcessUploadingVersionState(string id, int version, string userId, int progressPercentage, SaveStatus uploadingStatus = SaveStatus.Uploading)
        {
            #region decorator initialization

            // Reports upload progress to the UI. The row is written only for the two late states
            // handled below, so ordinary progress reports cause no database write.
            CallInformation decoratorCallInformation = new CallInformation { Instance = this, Method = MethodInfo.GetCurrentMethod(), MethodArguments = new object[] { id, version, userId, progressPercentage, uploadingStatus } };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(decoratorCallInformation);

                #endregion decorator initialization

                // The uploader names the pending, started and finishing states NeedToBeUploaded, SaveInProcess and PostProcessing.
                if (!new[] { SaveStatus.Uploading, SaveStatus.Padding, SaveStatus.WaitingForCompleteUploadNotification, SaveStatus.NeedToBeUploaded, SaveStatus.SaveInProcess, SaveStatus.PostProcessing }.Contains(uploadingStatus))
                {
                    // Any other status, for example Done or Error, is rejected before the clock is
                    // read or the database is opened.
                    throw new ArgumentException(@"Incorrect uploading status", nameof(uploadingStatus));
                }

                // One clock reading serves both the stored UTC ticks and the local ticks in the
                // message, so the two describe the same moment.
                long ticks = dateTimeHelper.GetCurrentUtcTicks();
                long localTicks = dateTimeHelper.ConvertUTCToLocalTicks(ticks);

       
                using (IUnitOfWork unitOfWork = container.Resolve<IUnitOfWork>())
                {
                    var documentVersionStatusInfo = GetDocumentVersionStatusEntity(unitOfWork, id, version, userId);
                    // Only WaitingForCompleteUploadNotification and PostProcessing refresh
                    // UpdatedUtcTicks. Uploading, Padding, NeedToBeUploaded and SaveInProcess
                    // leave the row as it is.
                    if (documentVersionStatusInfo != null && (uploadingStatus == SaveStatus.WaitingForCompleteUploadNotification || uploadingStatus == SaveStatus.PostProcessing))
                    {
                        UpdateDocumentVersionTicks(ticks, unitOfWork, documentVersionStatusInfo);
                    }
                    // The progress message is pushed for every accepted status, with a null label
                    // when the version has no row for this user.
                    eventStream.Push(new VersionUploadProgressNotificationMessage(id, version, documentVersionStatusInfo?.VersionLabel, progressPercentage,
                                                                                  localTicks,
                                                                                  uploadingStatus));
                }
            }
            catch (Exception exception)
            {
                if (!ITraceLogCallDecorator.Value.OnException(decoratorCallInformation, exception))
                {
                    throw;
                }
            }

            #region decorator OnExit

            ITraceLogCallDecorator.Value.OnExit(decoratorCallInformation, null);

            #endregion decorator OnExit
        }
               
        /// <summary>
        /// Sets a version state to WaitingForConnection. The version gets displayed in the UI.
        ///  </summary>
        /// <param name="id">The envelopeId.</param>
        /// <param name="version">The version number.</param>
        /// <param name="versionLabel">The version label to display (if any).</param>
        public void ProcessWaitingForConnectionState(string id, int version, string versionLabel)
        {
            #region decorator initialization

            CallInformation decoratorCallInformation = new CallInformation { Instance = this, Method = MethodInfo.GetCurrentMethod(), MethodArguments = new object[] { id, version, versionLabel } };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(decoratorCallInformation);

                #endregion decorator initialization

                // This only pushes the message. Nothing is read from or written to the database,
                // and no user id is involved.
                eventStream.Push(new VersionWaitingForConnectionStateMessage(id, version, versionLabel));
            }
            catch (Exception exception)
            {
                if (!ITraceLogCallDecorator.Value.OnException(decoratorCallInformation, exception))
                {
                    throw;
                }
            }

            #region decorator OnExit

            ITraceLogCallDecorator.Value.OnExit(decoratorCallInformation, null);

            #endregion decorator OnExit
        }
        /// <summary>
        /// Changes a version state to Uploaded
        /// </summary>
        /// <param name="id">The envelopeId.</param>
        /// <param name="version">The version number.</param>
        /// <param name="userId">The userId.</param>
        /// <param name="shouldSaveUploadResultToDatabase">If a value is true, the upload time and last version date will be saved to the database.</param>
        /// <param name="uploadUTCTicks">The value from the service when this version was uploaded.</param>
        public void ProcessUploadedVersionState(string id, int version, string userId, bool shouldSaveUploadResultToDatabase = false, long? uploadUTCTicks = null)
        {
            #region decorator initialization

            CallInformation decoratorCallInformation = new CallInformation { Instance = this, Method = MethodInfo.GetCurrentMethod(), MethodArguments = new object[] { id, version, userId, shouldSaveUploadResultToDatabase, uploadUTCTicks } };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(decoratorCallInformation);

                #endregion decorator initialization

                // The current time becomes the version's UpdatedUtcTicks on either path.
                // uploadUTCTicks is a separate upload time supplied by the caller and may differ
                // from it.
                long utcTicks = dateTimeHelper.GetCurrentUtcTicks();
                var localTicks = dateTimeHelper.ConvertUTCToLocalTicks(utcTicks);

                // With saving enabled, the row gets status Done, the upload time and the update
                // time, and a Done message is pushed even without a row. A missing upload time
                // defaults to the current time.
                if (shouldSaveUploadResultToDatabase)
                {
                    uploadUTCTicks = uploadUTCTicks ?? utcTicks;
                    SaveUploadTimeAndPushNotification(id, version, userId, uploadUTCTicks.Value, utcTicks);
                }
                else if (UpdateDocumentVersionTicks(id, version, userId, utcTicks))
                {
                    // Without saving, only UpdatedUtcTicks is refreshed. The Done message is
                    // pushed only when a row existed and the update succeeded, because the helper
                    // returns false otherwise.
                    DateTime? lastUploadDate = null;
                    if (uploadUTCTicks.HasValue)
                    {
                        // Here the last upload date is built as a UTC DateTime directly from the
                        // given ticks. It stays null when no ticks are supplied.
                        lastUploadDate = new DateTime(uploadUTCTicks.Value, DateTimeKind.Utc);
                    }

                    using (IUnitOfWork unitOfWork = container.Resolve<IUnitOfWork>())
                    {
                        // The label comes from the echo info for this document, user and version,
                        // falling back to the version number as text. For example, version 3 with
                        // no echo row gets the label 3.
                        var versionLabel = unitOfWork.DocumentEchoInfoRepository
                                                     .GetFirstOrDefault(info => info.DocumentId == id && info.UserId == userId && info.Version == version)
                                                     ?.VersionLabel ?? version.ToString();

                        // The status is fixed to Done regardless of what the row holds, and the
                        // update time in the message is the local form of the time just stored.
                        eventStream.Push(new VersionUploadProgressNotificationMessage(id, version, versionLabel, SaveStatus.Done,
                                                                                      localTicks, lastUploadDate,
                                                                                      string.Empty));
                    }
                }
            }
            catch (Exception exception)
            {
                if (!ITraceLogCallDecorator.Value.OnException(decoratorCallInformation, exception))
                {
                    throw;
                }
            }

            #region decorator OnExit

            ITraceLogCallDecorator.Value.OnExit(
                decoratorCallInformation, null);

            #endregion decorator OnExit
        }

        /// <summary>
        /// Processes the downloading version state.
        /// </summary>
        /// <param name="id">The document envelope identifier.</param>
        /// <param name="version">The version number.</param>
        /// <param name="isDownloading">if set to <c>true</c> download will be started. Otherwise downloading will be finished.</param>
        public void ProcessDownloadingVersionState(string id, int version, string userId, bool isDownloading)
        {
            #region decorator initialization

            CallInformation decoratorCallInformation = new CallInformation { Instance = this, Method = MethodInfo.GetCurrentMethod(), MethodArguments = new object[] { id, version, userId, isDownloading } };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(decoratorCallInformation);

                #endregion decorator initialization

                long utcTicks = dateTimeHelper.GetCurrentUtcTicks();
                var localTicks = dateTimeHelper.ConvertUTCToLocalTicks(utcTicks);

                //We must update the document for operations with backup
                using (IUnitOfWork unitOfWork = container.Resolve<IUnitOfWork>())
                {
                    var documentVersionStatusInfo = GetDocumentVersionStatusEntity(unitOfWork, id, version, userId);
                    // A version without a row for this user produces neither a write nor a
                    // message.
                    if (documentVersionStatusInfo != null)
                    {
                        // Only the start of a download refreshes UpdatedUtcTicks. The finish just
                        // reports the state with the current local time.
                        if (isDownloading)
                        {
                            UpdateDocumentVersionTicks(utcTicks, unitOfWork, documentVersionStatusInfo);
                        }
                        // The message reads the label from the row, which is why it sits inside
                        // the null check.
                        eventStream.Push(new VersionDownloadNotificationMessage(id, version, documentVersionStatusInfo.VersionLabel, isDownloading, localTicks));
                    }
                }
            }
            catch (Exception exception)
            {
                if (!ITraceLogCallDecorator.Value.OnException(decoratorCallInformation, exception))
                {
                    throw;
                }
            }

            #region decorator OnExit

            ITraceLogCallDecorator.Value.OnExit(decoratorCallInformation, null);

            #endregion decorator OnExit
        }

        /// <summary>
        /// Processes the state of the opened version.
        /// </summary>
        /// <param name="id">The document envelope identifier.</param>
        /// <param name="version">The version number.</param>
        /// <param name="versionLabel">VersionLabel (if set).</param>
        /// <param name="userId">The user identifier.</param>
        /// <param name="updatedUTCTicks">The updated UTC ticks.</param>
        /// <param name="isReadOnly">Flag which indicates if document was opened in read-only mode.</param>
        public void ProcessOpenedVersionState(string id, int version, string versionLabel, string userId, long updatedUTCTicks, bool isReadOnly)
        {
            #region decorator initialization

            CallInformation decoratorCallInformation = new CallInformation { Instance = this, Method = MethodInfo.GetCurrentMethod(), MethodArguments = new object[] { id, version, versionLabel, userId, updatedUTCTicks, isReadOnly } };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(decoratorCallInformation);

                #endregion decorator initialization

                // The boolean result is ignored, so the opened message is pushed even when no row
                // exists or the update failed. That helper logs database errors instead of
                // throwing them.
                UpdateDocumentVersionTicks(id, version, userId, updatedUTCTicks);

                // The local time in the message is derived from the caller's UTC ticks, the same
                // value just stored on the row.
                eventStream.Push(new VersionOpenedNotificationMessage
                {
                    EnvelopeId = id,
                    VersionNumber = version,
                    VersionLabel = versionLabel,
                    IsReadOnly = isReadOnly,
                    LocalTicks = dateTimeHelper.ConvertUTCToLocalTicks(updatedUTCTicks)
                });
            }
            catch (Exception exception)
            {
                if (!ITraceLogCallDecorator.Value.OnException(decoratorCallInformation, exception))
                {
                    throw;
                }
            }

            #region decorator OnExit

            ITraceLogCallDecorator.Value.OnExit(decoratorCallInformation, null);

            #endregion decorator OnExit
        }

        /// <summary>
        /// Processes the state of the closed version.
        /// </summary>
        /// <param name="id">The document envelope identifier.</param>
        /// <param name="version">The version number.</param>
        /// <param name="versionLabel">VersionLabel (if set).</param>
        /// <param name="userId">The user identifier.</param>
        public void ProcessClosedVersionState(string id, int version, string versionLabel, string userId)
        {
            #region decorator initialization

            CallInformation decoratorCallInformation = new CallInformation { Instance = this, Method = MethodInfo.GetCurrentMethod(), MethodArguments = new object[] { id, version, versionLabel, userId } };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(decoratorCallInformation);

                #endregion decorator initialization

                using (IUnitOfWork unitOfWork = container.Resolve<IUnitOfWork>())
                {
                    // The closed message is pushed only when this user has a row for the version,
                    // so versions never recorded locally produce no UI event. Nothing is written
                    // here.
                    if (unitOfWork.DocumentVersionStatusesRepository.Any(ver => ver.DocumentId == id &&
                                                                                ver.VersionNumber == version &&
                                                                                ver.UserId == userId))
                    {
                        eventStream.Push(new VersionClosedNotificationMessage
                        {
                            EnvelopeId = id,
                            VersionNumber = version,
                            VersionLabel = versionLabel
                        });
                    }
                }
            }
            catch (Exception exception)
            {
                if (!ITraceLogCallDecorator.Value.OnException(decoratorCallInformation, exception))
                {
                    throw;
                }
            }

            #region decorator OnExit

            ITraceLogCallDecorator.Value.OnExit(decoratorCallInformation, null);

            #endregion decorator OnExit
        }

        /// <summary>
        /// Deletes the document version.
        /// </summary>
        /// <param name="id">The document envelope identifier.</param>
        /// <param name="version">The version.</param>
        /// <param name="userId">The user identifier.</param>
        public void DeleteDocumentVersion(string id, int version, string userId)
        {
            #region decorator initialization

            CallInformation decoratorCallInformation = new CallInformation { Instance = this, Method = MethodInfo.GetCurrentMethod(), MethodArguments = new object[] { id, version, userId } };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(decoratorCallInformation);

                #endregion decorator initialization

                // Holding the shared lock keeps the delete from interleaving with
                // PersistDocumentVersionData inserting or trimming rows.
                lock (locker)
                {
                    using (IUnitOfWork unitOfWork = container.Resolve<IUnitOfWork>())
                    {
                        var versionInfo = GetDocumentVersionStatusEntity(unitOfWork, id, version, userId);
                        // A missing row gives null, which DeleteVersionImpl ignores, so deleting
                        // an unknown version writes nothing and pushes no message.
                        DeleteVersionImpl(unitOfWork, versionInfo);
                    }
                }
            }
            catch (Exception exception)
            {
                if (!ITraceLogCallDecorator.Value.OnException(decoratorCallInformation, exception))
                {
                    throw;
                }
            }

            #region decorator OnExit

            ITraceLogCallDecorator.Value.OnExit(decoratorCallInformation, null);

            #endregion decorator OnExit
        }

        /// <summary>
        /// Deletes the document.
        /// </summary>
        /// <param name="id">The document envelope identifier.</param>
        public void DeleteDocument(string id, string userId)
        {
            #region decorator initialization

            CallInformation decoratorCallInformation = new CallInformation { Instance = this, Method = MethodInfo.GetCurrentMethod(), MethodArguments = new object[] { id, userId } };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(decoratorCallInformation);

                #endregion decorator initialization

                lock (locker)
                {
                    using (IUnitOfWork unitOfWork = container.Resolve<IUnitOfWork>())
                    {
                        // A document with no status row is skipped without opening a transaction
                        // scope.
                        if (unitOfWork.DocumentStatusesRepository.GetById(id) != null)
                        {
                            // The per-version deletes and the document delete run inside a single
                            // PerformInTransactionScope call.
                            unitOfWork.PerformInTransactionScope(() =>
                            {
                                var versionInfos = unitOfWork.DocumentVersionStatusesRepository
                                                             .Get(i => i.UserId == userId && i.DocumentId == id)
                                                             .ToList();
                                // The document row is deleted only when this user had at least one
                                // version row for it; with none, the document row stays. Each
                                // deleted version pushes its own DeleteDocumentVersionMessage
                                // through DeleteVersionImpl.
                                if (versionInfos.Any())
                                {
                                    foreach (var version in versionInfos)
                                    {
                                        DeleteVersionImpl(unitOfWork, version);
                                    }

                                    // The document row is removed regardless of version rows held
                                    // by other users, since the version query above is limited to
                                    // this user.
                                    unitOfWork.DocumentStatusesRepository.Delete(id);
                                }
                            });
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                if (!ITraceLogCallDecorator.Value.OnException(decoratorCallInformation, exception))
                {
                    throw;
                }
            }

            #region decorator OnExit

            ITraceLogCallDecorator.Value.OnExit(decoratorCallInformation, null);

            #endregion decorator OnExit
        }

        /// <summary>
        /// Gets the processed document status by document id.
        /// </summary>
        /// <param name="envelopeId">The envelope id.</param>
        /// <returns>The document status if found; otherwise null.</returns>
        public DocumentStatusInfo GetProcessedDocumentsStatusById(string envelopeId)
        {
            #region decorator initialization

            CallInformation decoratorCallInformation = new CallInformation { Instance = this, Method = MethodInfo.GetCurrentMethod(), MethodArguments = new object[] { envelopeId } };
            DocumentStatusInfo returnValue = null;
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(decoratorCallInformation);

                #endregion decorator initialization

                using (IUnitOfWork unitOfWork = container.Resolve<IUnitOfWork>())
                {
                    // The lookup is by document id. A missing row yields null rather than an empty
                    // info, unlike GetVersionStatus.
                    var documentStatus = unitOfWork.DocumentStatusesRepository.GetById(envelopeId);
                    returnValue = documentStatus == null
                        ? null
                        : new DocumentStatusInfo
                        {
                            EnvelopeId = documentStatus.DocumentId,
                            Identifier = documentStatus.Identifier,
                            Name = documentStatus.Name
                        };
                }
            }
            catch (Exception exception)
            {
                if (!ITraceLogCallDecorator.Value.OnException(decoratorCallInformation, exception))
                {
                    throw;
                }
            }

            #region decorator OnExit

            ITraceLogCallDecorator.Value.OnExit(decoratorCallInformation, returnValue);

            #endregion decorator OnExit

            return returnValue;
        }

        /// <summary>
        /// Gets the processed version status by the document and version number.
        /// </summary>
        /// <param name="envelopeId">The document envelope id.</param>
        /// <param name="versionNumber">The version number.</param>
        /// <returns>
        /// The version status.
        /// </returns>
        public DocumentVersionStatusInfo GetProcessedVersionStatus(string envelopeId, int versionNumber)
        {
            #region decorator initialization

            CallInformation decoratorCallInformation = new CallInformation { Instance = this, Method = MethodInfo.GetCurrentMethod(), MethodArguments = new object[] { envelopeId, versionNumber } };
            DocumentVersionStatusInfo returnValue = null;
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(decoratorCallInformation);

                #endregion decorator initialization

                using (IUnitOfWork unitOfWork = container.Resolve<IUnitOfWork>())
                {
                    // Matches on document id and version number alone, with no user filter. When
                    // several users hold the version, the first matching row is used, and no match
                    // maps to null.
                    var documentVersionStatusInfo = unitOfWork.DocumentVersionStatusesRepository
                                                              .GetFirstOrDefault(ver => ver.DocumentId == envelopeId && ver.VersionNumber == versionNumber);
                    returnValue = ToDocumentVersionStatusInfo(documentVersionStatusInfo);
                }
            }
            catch (Exception exception)
            {
                if (!ITraceLogCallDecorator.Value.OnException(decoratorCallInformation, exception))
                {
                    throw;
                }
            }

            #region decorator OnExit

            ITraceLogCallDecorator.Value.OnExit(decoratorCallInformation, returnValue);

            #endregion decorator OnExit

            return returnValue;
        }

        /// <summary>
        /// Renames the document. It updates the documents in the list to download and their versions.
        /// </summary>
        /// <param name="info">The document information.</param>
        public void RenameDocument(StorageItemInfo info)
        {
            #region decorator initialization

            CallInformation decoratorCallInformation = new CallInformation { Instance = this, Method = MethodInfo.GetCurrentMethod(), MethodArguments = new object[] { info } };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(decoratorCallInformation);

                #endregion decorator initialization

                lock (locker)
                {
                    using (IUnitOfWork unitOfWork = container.Resolve<IUnitOfWork>())
                    {
                        // The single | makes both renames run: the document status row and the
                        // cached documents. One message is pushed if either changed.
                        // UpdateChachedDocumentNames gets no user id here, so it falls back to the
                        // current user.
                        if (UpdateUpdateDocumentNames(unitOfWork, info) | UpdateChachedDocumentNames(unitOfWork, info))
                        {
                            eventStream.Push(new DocumentInfoNotificationMessage
                            {
                                EnvelopeId = info.Id,
                                Identifier = info.Identifier,
                                Name = info.Name
                            });
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                if (!ITraceLogCallDecorator.Value.OnException(decoratorCallInformation, exception))
                {
                    throw;
                }
            }

            #region decorator OnExit

            ITraceLogCallDecorator.Value.OnExit(decoratorCallInformation, null);

            #endregion decorator OnExit
        }

        public void SaveMultipartUploadCleanupKey(string id, int versionNumber, string userId, string cleanupKey)
        {
            #region decorator initialization

            CallInformation decoratorCallInformation = new CallInformation { Instance = this, Method = MethodInfo.GetCurrentMethod(), MethodArguments = new object[] { id, versionNumber, userId, cleanupKey } };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(decoratorCallInformation);

                #endregion decorator initialization

                using (IUnitOfWork unitOfWork = container.Resolve<IUnitOfWork>())
                {
                    var documentVersionStatusInfo = GetDocumentVersionStatusEntity(unitOfWork, id, versionNumber, userId);
                    if (documentVersionStatusInfo != null)
                    {
                        documentVersionStatusInfo.MultipartUploadCleanupKey = cleanupKey;

                        unitOfWork.DocumentVersionStatusesRepository.Update(documentVersionStatusInfo);
                    }
                }
            }
            catch (Exception exception)
            {
                if (!ITraceLogCallDecorator.Value.OnException(decoratorCallInformation, exception))
                {
                    throw;
                }
            }

            #region decorator OnExit

            ITraceLogCallDecorator.Value.OnExit(decoratorCallInformation, null);

            #endregion decorator OnExit
        }

        #endregion Implemented methods

        #region Private methods

        /// <summary>
        /// Converts to local nullable date time.
        /// </summary>
        /// <param name="ticks">The ticks.</param>
        /// <returns>Local date time, or null when the ticks are zero.</returns>
        private DateTime? ConvertToLocalNullableDate(long ticks)
        {
            #region decorator initialization

            CallInformation decoratorCallInformation = new CallInformation { Instance = this, Method = MethodInfo.GetCurrentMethod(), MethodArguments = new object[] { ticks } };
            DateTime? returnValue = null;
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(decoratorCallInformation);

                #endregion decorator initialization

                // Zero stands for no recorded time and yields null. For example, a version never
                // uploaded has SaveStatusUtcTicks 0 and so a null LastUploadDate.
                if (ticks != 0)
                {
                    var utcRecord = new DateTime(ticks, DateTimeKind.Utc);
                    // The conversion uses the machine's time zone through DateTime.ToLocalTime,
                    // not the date helper used for local ticks elsewhere in this class.
                    returnValue = utcRecord.ToLocalTime();
                }
            }
            catch (Exception exception)
            {
                if (!ITraceLogCallDecorator.Value.OnException(decoratorCallInformation, exception))
                {
                    throw;
                }
            }

            #region decorator OnExit

            ITraceLogCallDecorator.Value.OnExit(decoratorCallInformation, returnValue);

            #endregion decorator OnExit

            return returnValue;
        }

        /// <summary>
        /// Refreshes a version's UpdatedUtcTicks in a unit of work of its own and reports whether a
        /// row was found and saved. Errors in the lookup or update are logged by the inner catch
        /// and become false, so they do not reach the caller.
        /// </summary>
        private bool UpdateDocumentVersionTicks(string id, int version, string userId, long updatedTicks)
        {
            #region decorator initialization

            CallInformation decoratorCallInformation = new CallInformation { Instance = this, Method = MethodInfo.GetCurrentMethod(), MethodArguments = new object[] { id, version, userId, updatedTicks } };
            bool returnValue = false;
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(decoratorCallInformation);

                #endregion decorator initialization

                // Starts as false, so a missing row and a logged exception both return false.
                bool updated = false;
                using (IUnitOfWork unitOfWork = container.Resolve<IUnitOfWork>())
                {
                    try
                    {
                        var documentVersionStatusesEntity = GetDocumentVersionStatusEntity(unitOfWork, id, version, userId);
                        updated = UpdateDocumentVersionTicks(updatedTicks, unitOfWork, documentVersionStatusesEntity);
                    }
                    catch (Exception exception)
                    {
                        exceptionLogger.Log(exception);
                    }
                }
                returnValue = updated;
            }
            catch (Exception exception)
            {
                if (!ITraceLogCallDecorator.Value.OnException(decoratorCallInformation, exception))
                {
                    throw;
                }
            }

            #region decorator OnExit

            ITraceLogCallDecorator.Value.OnExit(decoratorCallInformation, returnValue);

            #endregion decorator OnExit

            return returnValue;
        }

        /// <summary>
        /// Sets UpdatedUtcTicks on an entity already loaded in the caller's unit of work and saves
        /// it. It returns false for a null entity or when Update throws, in which case the
        /// exception is logged.
        /// </summary>
        private bool UpdateDocumentVersionTicks(long updatedTicks, IUnitOfWork unitOfWork,
            DocumentVersionStatusEntity documentVersionStatusesEntity)
        {
            #region decorator initialization

            CallInformation decoratorCallInformation = new CallInformation { Instance = this, Method = MethodInfo.GetCurrentMethod(), MethodArguments = new object[] { updatedTicks, unitOfWork, documentVersionStatusesEntity } };
            bool returnValue = false;
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(decoratorCallInformation);

                #endregion decorator initialization

                bool updated = false;
                try
                {
                    // A null entity, as the lookup returns for an unknown version, is a no-op
                    // reported as false.
                    if (documentVersionStatusesEntity != null)
                    {
                        documentVersionStatusesEntity.UpdatedUtcTicks = updatedTicks;
                        unitOfWork.DocumentVersionStatusesRepository.Update(documentVersionStatusesEntity);
                        updated = true;
                    }
                }
                catch (Exception exception)
                {
                    exceptionLogger.Log(exception);
                }

                returnValue = updated;
            }
            catch (Exception exception)
            {
                if (!ITraceLogCallDecorator.Value.OnException(decoratorCallInformation, exception))
                {
                    throw;
                }
            }

            #region decorator OnExit

            ITraceLogCallDecorator.Value.OnExit(decoratorCallInformation, returnValue);

            #endregion decorator OnExit

            return returnValue;
        }

        /// <summary>
        /// Looks up one version row by the triple of document id, version number and user id, and
        /// returns null when none matches. Only the first match is returned, so if the triple were
        /// duplicated only one row would be seen.
        /// </summary>
        private DocumentVersionStatusEntity GetDocumentVersionStatusEntity(IUnitOfWork unitOfWork, string documentId, int version, string userId)
        {
            #region decorator initialization

            CallInformation decoratorCallInformation = new CallInformation { Instance = this, Method = MethodInfo.GetCurrentMethod(), MethodArguments = new object[] { unitOfWork, documentId, version, userId } };
            DocumentVersionStatusEntity returnValue = null;
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(decoratorCallInformation);

                #endregion decorator initialization

                returnValue = unitOfWork.DocumentVersionStatusesRepository.GetFirstOrDefault(i => i.DocumentId == documentId &&
                                                                                  i.VersionNumber == version &&
                                                                                  i.UserId == userId);
            }
            catch (Exception exception)
            {
                if (!ITraceLogCallDecorator.Value.OnException(decoratorCallInformation, exception))
                {
                    throw;
                }
            }

            #region decorator OnExit

            ITraceLogCallDecorator.Value.OnExit(decoratorCallInformation, returnValue);

            #endregion decorator OnExit

            return returnValue;
        }

        /// <summary>
        /// Marks a version as uploaded: SaveStatusUtcTicks gets the upload time, the status becomes
        /// Done, and UpdatedUtcTicks gets the time of this call. The Done message is pushed even
        /// when no row matches.
        /// </summary>
        private void SaveUploadTimeAndPushNotification(string id, int version, string userId, long uploadUTCTicks, long updatedUTCticks)
        {
            #region decorator initialization

            CallInformation decoratorCallInformation = new CallInformation { Instance = this, Method = MethodInfo.GetCurrentMethod(), MethodArguments = new object[] { id, version, userId, uploadUTCTicks, updatedUTCticks } };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(decoratorCallInformation);

                #endregion decorator initialization

                using (IUnitOfWork unitOfWork = container.Resolve<IUnitOfWork>())
                {
                    var documentVersionStatusInfo = GetDocumentVersionStatusEntity(unitOfWork, id, version, userId);
                    if (documentVersionStatusInfo != null)
                    {
                        documentVersionStatusInfo.SaveStatusUtcTicks = uploadUTCTicks;
                        documentVersionStatusInfo.SaveStatus = SaveStatus.Done;
                        documentVersionStatusInfo.UpdatedUtcTicks = updatedUTCticks;
                        unitOfWork.DocumentVersionStatusesRepository.Update(documentVersionStatusInfo);
                    }

                    // The upload date in the message is converted to local time, or is null when
                    // the upload ticks are 0. The update time is converted to local ticks by the
                    // date helper.
                    eventStream.Push(new VersionUploadProgressNotificationMessage(id, version, documentVersionStatusInfo?.VersionLabel,
                                                                                  SaveStatus.Done,
                                                                                  dateTimeHelper.ConvertUTCToLocalTicks(updatedUTCticks),
                                                                                  ConvertToLocalNullableDate(uploadUTCTicks),
                                                                                  string.Empty));
                }
            }
            catch (Exception exception)
            {
                if (!ITraceLogCallDecorator.Value.OnException(decoratorCallInformation, exception))
                {
                    throw;
                }
            }

            #region decorator OnExit

            ITraceLogCallDecorator.Value.OnExit(decoratorCallInformation, null);

            #endregion decorator OnExit
        }

        /// <summary>
        /// Deletes one version row by its Id and tells the UI to drop it. The message takes the
        /// document id, number and label from the entity object still in memory.
        /// </summary>
        private void DeleteVersionImpl(IUnitOfWork unitOfWork, DocumentVersionStatusEntity version)
        {
            #region decorator initialization

            CallInformation decoratorCallInformation = new CallInformation { Instance = this, Method = MethodInfo.GetCurrentMethod(), MethodArguments = new object[] { unitOfWork, version } };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(decoratorCallInformation);

                #endregion decorator initialization

                // Null is accepted because callers pass a lookup result straight through. A null
                // version does nothing and pushes no message.
                if (version != null)
                {
                    unitOfWork.DocumentVersionStatusesRepository.Delete(version.Id);
                    eventStream.Push(new DeleteDocumentVersionMessage(version.DocumentId, version.VersionNumber, version.VersionLabel));
                }
            }
            catch (Exception exception)
            {
                if (!ITraceLogCallDecorator.Value.OnException(decoratorCallInformation, exception))
                {
                    throw;
                }
            }

            #region decorator OnExit

            ITraceLogCallDecorator.Value.OnExit(decoratorCallInformation, null);

            #endregion decorator OnExit
        }

        /// <summary>
        /// Maps a version row to the info model. LocalTicks comes from UpdatedUtcTicks, and
        /// LastUploadDate from SaveStatusUtcTicks, which is null when that is 0. The backup
        /// description is exposed as BackupFileName, and a null entity maps to null.
        /// </summary>
        private DocumentVersionStatusInfo ToDocumentVersionStatusInfo(DocumentVersionStatusEntity entity)
        {
            #region decorator initialization

            CallInformation decoratorCallInformation = new CallInformation { Instance = this, Method = MethodInfo.GetCurrentMethod(), MethodArguments = new object[] { entity } };
            DocumentVersionStatusInfo returnValue = null;
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(decoratorCallInformation);

                #endregion decorator initialization

                returnValue = entity == null
                    ? null
                    : new DocumentVersionStatusInfo
                    {
                        EnvelopeId = entity.DocumentId,
                        LocalTicks = dateTimeHelper.ConvertUTCToLocalTicks(entity.UpdatedUtcTicks),
                        VersionNumber = entity.VersionNumber,
                        VersionLabel = entity.VersionLabel,
                        Extension = entity.Extension,
                        SaveStatus = entity.SaveStatus,
                        LastUploadDate = ConvertToLocalNullableDate(entity.SaveStatusUtcTicks),
                        BackupFileName = entity.BackupStatusDescription,
                        UploadFailureReason = entity.UploadFailureReason,
                        MultipartUploadCleanupKey = entity.MultipartUploadCleanupKey
                    };
            }
            catch (Exception exception)
            {
                if (!ITraceLogCallDecorator.Value.OnException(decoratorCallInformation, exception))
                {
                    throw;
                }
            }

            #region decorator OnExit

            ITraceLogCallDecorator.Value.OnExit(decoratorCallInformation, returnValue);

            #endregion decorator OnExit

            return returnValue;
        }

        /// <summary>
        /// Compares the bare extension ignoring case: msg and MSG match, while .msg with a dot does
        /// not.
        /// </summary>
        private bool IsOutlookMessage(string extension)
        {
            #region decorator initialization

            CallInformation decoratorCallInformation = new CallInformation { Instance = this, Method = MethodInfo.GetCurrentMethod(), MethodArguments = new object[] { extension } };
            bool returnValue = false;
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(decoratorCallInformation);

                #endregion decorator initialization

                returnValue = filteredOutlookMessages.Contains(extension, StringComparer.OrdinalIgnoreCase);
            }
            catch (Exception exception)
            {
                if (!ITraceLogCallDecorator.Value.OnException(decoratorCallInformation, exception))
                {
                    throw;
                }
            }

            #region decorator OnExit

            ITraceLogCallDecorator.Value.OnExit(decoratorCallInformation, returnValue);

            #endregion decorator OnExit

            return returnValue;
        }

        /// <summary>
        /// Reads entity.DocumentStatus, so the entity must come with its document loaded, as the
        /// Include in GetTopProcessedVersionsInfo arranges. A null entity maps to null.
        /// </summary>
        private DocumentVersionShortInfo ToDocumentVersionShortInfo(DocumentVersionStatusEntity entity)
        {
            #region decorator initialization

            CallInformation decoratorCallInformation = new CallInformation { Instance = this, Method = MethodInfo.GetCurrentMethod(), MethodArguments = new object[] { entity } };
            DocumentVersionShortInfo returnValue = null;
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(decoratorCallInformation);

                #endregion decorator initialization

                returnValue = entity == null
                    ? null
                    : new DocumentVersionShortInfo
                    {
                        DocumentIdentifier = entity.DocumentStatus.Identifier,
                        DocumentId = entity.DocumentStatus.DocumentId,
                        DocumentName = entity.DocumentStatus.Name,
                        Extension = entity.Extension,
                        VersionLabel = entity.VersionLabel,
                        VersionNumber = entity.VersionNumber
                    };
            }
            catch (Exception exception)
            {
                if (!ITraceLogCallDecorator.Value.OnException(decoratorCallInformation, exception))
                {
                    throw;
                }
            }

            #region decorator OnExit

            ITraceLogCallDecorator.Value.OnExit(decoratorCallInformation, returnValue);

            #endregion decorator OnExit

            return returnValue;
        }

        /// <summary>
        /// Creates or refreshes the document row and the user's version row for one download
        /// attempt, and returns whether anything was written. A new version row first triggers
        /// trimming of the user's older rows.
        /// </summary>
        private bool UpdateDocumentStatuses(IUnitOfWork unitOfWork, long updateUtcTicks, StorageItemInfo info, string userId)
        {
            #region decorator initialization

            CallInformation decoratorCallInformation = new CallInformation { Instance = this, Method = MethodInfo.GetCurrentMethod(), MethodArguments = new object[] { unitOfWork, updateUtcTicks, info, userId } };
            bool returnValue = false;
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(decoratorCallInformation);

                #endregion decorator initialization

                // An empty id or a zero version is rejected before any lookup, because both values
                // identify the rows read and written below.
                Guard.NotNullOrEmpty(() => info.Id, info.Id);
                Guard.NotZero(() => info.Version, info.Version);
                var documentStatusInfo = unitOfWork.DocumentStatusesRepository.GetById(info.Id);
                var documentVersionStatusInfo = GetDocumentVersionStatusEntity(unitOfWork, info.Id, info.Version, userId);

                // An eml or msg version is not recorded when emails are hidden from the activity
                // center and either row is missing, but if both rows already exist they are still
                // refreshed. The false result leaves PersistDocumentVersionData relying on the
                // cached-name update alone.
                if (IsOutlookMessage(info.Extension) && !showEmailsInActivityCenter &&
                    (documentStatusInfo == null || documentVersionStatusInfo == null))
                {
                    returnValue = false;
                }
                else
                {
                    // Writing the document row, trimming and writing the version row all run in
                    // one PerformInTransactionScope call. The lambda assigns to the captured
                    // locals, so entities created inside are the ones upserted.
                    unitOfWork.PerformInTransactionScope(() =>
                    {
                        if (documentStatusInfo == null)
                        {
                            documentStatusInfo = new DocumentStatusEntity();
                        }

                        // Id, name, identifier and activity time are overwritten on each attempt,
                        // so the latest values from info replace the stored ones.
                        documentStatusInfo.DocumentId = info.Id;
                        documentStatusInfo.Name = info.Name;
                        documentStatusInfo.Identifier = info.Identifier;
                        documentStatusInfo.UpdatedUtcTicks = updateUtcTicks;

                        if (documentVersionStatusInfo == null)
                        {
                            // A new version row takes its label only at creation. Later attempts
                            // keep the stored label, which SetVersionLabel may have changed.
                            documentVersionStatusInfo = new DocumentVersionStatusEntity { DocumentId = info.Id, VersionNumber = info.Version, VersionLabel = info.VersionLabel, UserId = userId };

                            // Newest first by UpdatedUtcTicks, the first 199 rows survive and the
                            // rest are deleted, leaving room for the new row. With 200 existing
                            // rows, the oldest one goes; with 150, none do. Only this user's rows
                            // are counted.
                            var versionsStatusesToDelete = unitOfWork.DocumentVersionStatusesRepository
                                                                     .Get(x => x.UserId == userId)
                                                                     .OrderByDescending(versionStatusEntity => versionStatusEntity.UpdatedUtcTicks)
                                                                     .Skip(MaxStoredDatabaseRecordsInVersionStatusesTable - 1)
                                                                     .ToList();
                            DeleteVersionStatuses(unitOfWork, versionsStatusesToDelete, documentVersionStatusInfo);
                        }

                        // Extension, activity time and the DocumentStatus link are set on both new
                        // and existing rows. The link ties the version to the document row
                        // upserted in the same scope.
                        documentVersionStatusInfo.UpdatedUtcTicks = updateUtcTicks;
                        documentVersionStatusInfo.Extension = info.Extension;
                        documentVersionStatusInfo.DocumentStatus = documentStatusInfo;

                        // The document row is upserted before the version row that refers to it.
                        unitOfWork.DocumentStatusesRepository.Upsert(documentStatusInfo);
                        unitOfWork.DocumentVersionStatusesRepository.Upsert(documentVersionStatusInfo);
                    });

                    returnValue = true;
                }
            }
            catch (Exception exception)
            {
                if (!ITraceLogCallDecorator.Value.OnException(decoratorCallInformation, exception))
                {
                    throw;
                }
            }

            #region decorator OnExit

            ITraceLogCallDecorator.Value.OnExit(decoratorCallInformation, returnValue);

            #endregion decorator OnExit

            return returnValue;
        }

        /// <summary>
        /// Deletes the given version rows, then any document row that no remaining version row
        /// points to. The remaining rows include those of all users plus the version about to be
        /// added, so that version's document survives.
        /// </summary>
        private void DeleteVersionStatuses(IUnitOfWork unitOfWork, List<DocumentVersionStatusEntity> versionsStatusesToDelete, DocumentVersionStatusEntity documentVersionStatusInfo)
        {
            #region decorator initialization

            CallInformation decoratorCallInformation = new CallInformation { Instance = this, Method = MethodInfo.GetCurrentMethod(), MethodArguments = new object[] { unitOfWork, versionsStatusesToDelete, documentVersionStatusInfo } };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(decoratorCallInformation);

                #endregion decorator initialization

                // With an empty list, the method does nothing, not even the document check.
                if (versionsStatusesToDelete.Any())
                {
                    // Remaining rows are all version rows minus those to delete, plus the new
                    // entity, which is not yet stored. Their document ids form the set of
                    // documents still in use.
                    var existingDocumentsIdsInVersionStatusesTable = unitOfWork.DocumentVersionStatusesRepository.Get()
                                                                         .Except(versionsStatusesToDelete)
                                                                         .Union(new[] { documentVersionStatusInfo })
                                                                         .Select(versionStatusEntity => versionStatusEntity.DocumentId);
                    // ToList runs this query before any delete, so the check reads the tables as
                    // they stand before the loops. For example, if document A's only rows are
                    // among those deleted and the new version belongs to B, A's document row is
                    // deleted and B's is kept.
                    var documentsStatusesToDelete = unitOfWork.DocumentStatusesRepository
                                                              .Get(documentStatusEntity => !existingDocumentsIdsInVersionStatusesTable.Contains(documentStatusEntity.DocumentId))
                                                              .ToList();

                    // Versions are deleted before documents. Trimmed rows push no
                    // DeleteDocumentVersionMessage, unlike deletes through DeleteVersionImpl.
                    foreach (var version in versionsStatusesToDelete)
                    {
                        unitOfWork.DocumentVersionStatusesRepository.Delete(version.Id);
                    }

                    foreach (var documentStatus in documentsStatusesToDelete)
                    {
                        unitOfWork.DocumentStatusesRepository.Delete(documentStatus.DocumentId);
                    }
                }
            }
            catch (Exception exception)
            {
                if (!ITraceLogCallDecorator.Value.OnException(decoratorCallInformation, exception))
                {
                    throw;
                }
            }

            #region decorator OnExit

            ITraceLogCallDecorator.Value.OnExit(decoratorCallInformation, null);

            #endregion decorator OnExit
        }

        /// <summary>
        /// Renames every locally cached document for this envelope and user to info.Name. It
        /// returns true when at least one cached entry exists, because the name is written even if
        /// unchanged, so true means entries were found rather than that a name differed.
        /// </summary>
        private bool UpdateChachedDocumentNames(IUnitOfWork unitOfWork, StorageItemInfo info, string userId = null)
        {
            #region decorator initialization

            CallInformation decoratorCallInformation = new CallInformation { Instance = this, Method = MethodInfo.GetCurrentMethod(), MethodArguments = new object[] { unitOfWork, info, userId } };
            bool returnValue = false;
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(decoratorCallInformation);

                #endregion decorator initialization

                // A null userId falls back to the current user's id, read through Result.
                userId = userId ?? userAdapter.GetCurrentUserId().Result;
                // ToList loads the matching entries before the transaction, so the loop below
                // edits objects already in memory.
                var cachedDocuments = unitOfWork.LocalCachedDocumentsRepository.Get(i => i.UserId == userId && i.EnvelopId == info.Id).ToList();

                if (cachedDocuments?.Any() == true)
                {
                    // All cached entries are updated inside one PerformInTransactionScope call.
                    unitOfWork.PerformInTransactionScope(() =>
                    {
                        foreach (var doc in cachedDocuments)
                        {
                            doc.DocumentName = info.Name;
                            unitOfWork.LocalCachedDocumentsRepository.Update(doc);
                        }
                    });
                    returnValue = true;
                }
                else
                {
                    returnValue = false;
                }
            }
            catch (Exception exception)
            {
                if (!ITraceLogCallDecorator.Value.OnException(decoratorCallInformation, exception))
                {
                    throw;
                }
            }

            #region decorator OnExit

            ITraceLogCallDecorator.Value.OnExit(decoratorCallInformation, returnValue);

            #endregion decorator OnExit

            return returnValue;
        }

        /// <summary>
        /// Sets the document status row's name from info and returns true when the row exists.
        /// Versions and cached entries are not touched here.
        /// </summary>
        private bool UpdateUpdateDocumentNames(IUnitOfWork unitOfWork, StorageItemInfo info)
        {
            #region decorator initialization

            CallInformation decoratorCallInformation = new CallInformation { Instance = this, Method = MethodInfo.GetCurrentMethod(), MethodArguments = new object[] { unitOfWork, info } };
            bool returnValue = false;
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(decoratorCallInformation);

                #endregion decorator initialization

                var documentStatusInfo = unitOfWork.DocumentStatusesRepository.GetById(info.Id);
                if (documentStatusInfo != null)
                {
                    documentStatusInfo.Name = info.Name;
                    unitOfWork.DocumentStatusesRepository.Update(documentStatusInfo);
                    returnValue = true;
                }
                else
                {
                    returnValue = false;
                }
            }
            catch (Exception exception)
            {
                if (!ITraceLogCallDecorator.Value.OnException(decoratorCallInformation, exception))
                {
                    throw;
                }
            }

            #region decorator OnExit

            ITraceLogCallDecorator.Value.OnExit(decoratorCallInformation, returnValue);

            #endregion decorator OnExit

            return returnValue;
        }

        #endregion Private methods

        #region Decorators

        /// <summary>
        /// Static and lazy: the default factory creates one trace decorator on first use, and every
        /// instance and method of this class shares it. Lazy's default thread-safety mode makes
        /// that first creation happen once even under concurrent calls.
        /// </summary>
        private static Lazy<ITraceLogCallDecorator> ITraceLogCallDecorator = new Lazy<ITraceLogCallDecorator>(DecoratorFactories.DefaultFactory.GetDecorator<ITraceLogCallDecorator>);

        #endregion  Decorators
    }
}
