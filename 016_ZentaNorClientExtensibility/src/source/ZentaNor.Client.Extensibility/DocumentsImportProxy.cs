/*
 * Lets a COM client ask for a document import session to be started on a set of file or folder
 * paths, and reports the outcome both through an event and through a result object it can poll.
 * InitializeImportSession resets the stored result and then runs its checks on a background task:
 * authentication, internet connection, path filtering, and whether the user already has an active
 * import session. Each outcome passes through PopulateImportSessionInitializationResult, which can
 * raise the event and also fills the shared result object that CheckResult returns. On success an
 * InitializeDocumentImportSession message carrying the filtered paths is pushed onto the event
 * stream.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ZentaNor.Client.COM;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.COM.Models;
using ZentaNor.Client.Common;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models.Messages.DocumentImport;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Extensibility.Helpers;
using ZentaNor.DocumentImport.Contracts.Interfaces;
using ZentaNor.Rest.Contracts.Models;

namespace ZentaNor.Client.Extensibility
{
    public class DocumentsImportProxy : Common.Contracts.AutorizationContextBase, Client.COM.Interfaces.IDocumentsImportProxy
    {
        private readonly AsyncEventHelper asyncEventHelper;
        private readonly ITaskFactoryHelper taskFactoryHelper;
        private readonly IFileInfoHelper fileInfoHelper;
        private readonly IUserAdapter userAdapter;
        private readonly IInternetConnectionAdapter internetConnectionAdapter;
        private readonly IDocumentImportStorageService documentImportStorageService;
        private readonly IExceptionLogger exceptionLogger;
        private readonly IEventStream eventStream;
        private readonly IUserSettingsAdapter userSettingsAdapter;
        /// <summary>
        /// Replaced on each InitializeImportSession call and filled later by the background work;
        /// it stays null until the first call.
        /// </summary>
        private IDocumentsImportSessionInitializationResult importSessionInitializationResult;

        public DocumentsImportProxy(AsyncEventHelper asyncEventHelper,
            IOfflineModeManager offlineModeManager,
            ITaskFactoryHelper taskFactoryHelper,
            IFileInfoHelper fileInfoHelper,
            IUserAdapter userAdapter,
            IInternetConnectionAdapter internetConnectionAdapter,
            IDocumentImportStorageService documentImportStorageService,
            IExceptionLogger exceptionLogger,
            IEventStream eventStream,
            IUserSettingsAdapter userSettingsAdapter) : base(offlineModeManager)
        {
            this.asyncEventHelper = asyncEventHelper;
            this.taskFactoryHelper = taskFactoryHelper;
            this.fileInfoHelper = fileInfoHelper;
            this.userAdapter = userAdapter;
            this.internetConnectionAdapter = internetConnectionAdapter;
            this.documentImportStorageService = documentImportStorageService;
            this.exceptionLogger = exceptionLogger;
            this.eventStream = eventStream;
            this.userSettingsAdapter = userSettingsAdapter;
        }

        public event COM.Interfaces.DocumentsImportSessionInitializationResultEventHandler DocumentsImportSessionInitializationResultEvent;

        /// <summary>
        /// The checks run in the background, so a caller polling right after
        /// InitializeImportSession can get an object that has not been given a result yet.
        /// </summary>
        public IDocumentsImportSessionInitializationResult CheckResult()
        {
            return importSessionInitializationResult;
        }

        public void InitializeImportSession(IStringCollection documents, bool raiseEvent = true)
        {
            // Created before the background work starts, so a poll made now sees a fresh object
            // rather than the outcome of an earlier call.
            importSessionInitializationResult = new DocumentsImportSessionInitializationResult();

            async void CallInit()
            {
                // The callback routes any result it receives through
                // PopulateImportSessionInitializationResult with the same raiseEvent flag; on
                // failure this branch adds no result of its own.
                if (!TryAuthenticate(operationResult => PopulateImportSessionInitializationResult(operationResult, raiseEvent), autoLogin: true))
                {
                    ExtensibilityTracingHelper.WriteIfEnabled("InitializeImportSession: Com object is not authenticated.");
                    return;
                }

                if (!internetConnectionAdapter.IsInternetConnected())
                {
                    ExtensibilityTracingHelper.WriteIfEnabled("InitializeImportSession: No internet connection.");
                    PopulateImportSessionInitializationResult(ExtensibilityResult.ErrorGeneralException, raiseEvent);
                    return;
                }

                // For example, with ["C:\a.pdf", "   ", "missing"] where only the first path
                // exists, only "C:\a.pdf" is kept; if nothing survives, a general error is
                // reported.
                var itemsForImport = GetItemsForImporting(documents);

                if (!itemsForImport.Any())
                {
                    ExtensibilityTracingHelper.WriteIfEnabled("InitializeImportSession: No valid items in the provided collection.");
                    PopulateImportSessionInitializationResult(ExtensibilityResult.ErrorGeneralException, raiseEvent);
                    return;
                }

                bool hasActiveSession;
                // Any exception from the session lookup is logged and reported as a general error
                // instead of ending the background work without a result.
                try
                {
                    hasActiveSession = await CheckUserHasActiveSession().ConfigureAwait(false);
                }
                catch (Exception exception)
                {
                    exceptionLogger.Log(exception, true, false);
                    PopulateImportSessionInitializationResult(ExtensibilityResult.ErrorGeneralException, raiseEvent);
                    return;
                }

                if (hasActiveSession)
                {
                    ExtensibilityTracingHelper.WriteIfEnabled("InitializeImportSession: User has active import session.");
                    PopulateImportSessionInitializationResult(ExtensibilityResult.ErrorActiveImportSessionExists, raiseEvent);
                    return;
                }

                // The message is pushed before success is reported, so a subscriber to the event
                // or a poller sees success only after the session request has gone out.
                eventStream.Push(new InitializeDocumentImportSession(itemsForImport));
                PopulateImportSessionInitializationResult(ExtensibilityResult.Successfully, raiseEvent);
            }

            // The second delegate is the exception handler given to StartNew; it logs the
            // exception and reports a general error so that every failure still produces a result.
            taskFactoryHelper.StartNew(CallInit, exception =>
            {
                exceptionLogger.Log(exception, true, false);

                PopulateImportSessionInitializationResult(ExtensibilityResult.ErrorGeneralException, raiseEvent);
            });
        }

        /// <summary>
        /// Null and whitespace-only entries are skipped. An existence check runs on the untrimmed
        /// string, but the trimmed string is stored. Duplicates are kept, and an empty collection
        /// gives an empty list.
        /// </summary>
        private List<string> GetItemsForImporting(IStringCollection itemsCollection)
        {
            List<string> itemsForImport = new List<string>();

            for (var idx = 0; idx < itemsCollection.Count; idx++)
            {
                string item = itemsCollection[idx];

                if (string.IsNullOrWhiteSpace(item))
                {
                    continue;
                }

                if (fileInfoHelper.Exists(item) || fileInfoHelper.FolderExists(item))
                {
                    itemsForImport.Add(item.Trim());
                }
            }

            return itemsForImport;
        }

        private async Task<bool> CheckUserHasActiveSession()
        {
            // In Simple mode the storage service is queried with the current user's id; in any
            // other mode, a stored editing session id that is not null counts as an active
            // session.
            if (userSettingsAdapter.GetSelectedDocumentImportMode() == DocumentImportMode.Simple)
            {
                var userId = userAdapter.GetCurrentUserId().ToResultOrException();
                var activeSession = await documentImportStorageService.GetActiveSessionAsync(userId, default).ConfigureAwait(false);
                return activeSession != null;
            }

            return userSettingsAdapter.GetDocumentImportEditingSessionId() != null;
        }

        /// <summary>
        /// If raiseEvent is false, only the polled result object is updated. The event is raised
        /// through asyncEventHelper, which is given a check that a handler is attached.
        /// </summary>
        private void PopulateImportSessionInitializationResult(ExtensibilityResult result, bool raiseEvent = true)
        {
            if (raiseEvent)
            {
                var eventArg = new DocumentsImportSessionInitializationResultEventArg(result);

                TraceHelper.TraceEvent(DocumentsImportSessionInitializationResultEvent, typeof(COM.Interfaces.DocumentsImportSessionInitializationResultEventHandler), eventArg);

                asyncEventHelper.RaiseAsyncEvent(() => DocumentsImportSessionInitializationResultEvent != null, () =>
                {
                    DocumentsImportSessionInitializationResultEvent(this, eventArg);
                });
            }

            // NullCheck guards the case where the field has not been set yet.
            importSessionInitializationResult.NullCheck(i => i.InitializeResult(result));
        }

        /// <summary>
        /// The explicit interface member forwards to the base class, so COM callers reach the
        /// shared authorization handling.
        /// </summary>
        void Client.COM.Interfaces.IDocumentsImportProxy.SetAuthorizationContext(Client.COM.Interfaces.IAuthorizationContext context)
        {
            base.SetAuthorizationContext(context);
        }
    }
}
