/*
 * Checks whether a file path is among the deleted documents, either synchronously or on a
 * background task, and looks up a document's information through the echoing adapter. Each public
 * method first records its call and arguments with the shared journal decorator, then
 * authenticates before doing any work. Both deleted-shell checks replace the shared
 * deletedShellResult field and then send every outcome (authentication failure, success or
 * exception) through RaiseDeletedShellEvent. That helper fills the result object and, on the
 * background path only, also raises DocumentDeletedShellEvent. Because the field is shared and is
 * read only when an outcome arrives, CheckDeletedShellResult shows whatever the most recent check
 * last wrote to it.
 */
using DecoratorAddin.Decorators;
using ZentaNor.Client.COM;
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.COM.Models;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Extensibility.Helpers;
using ZentaNor.Decorators.Contract.DecoratorFactories;
using System;
using System.Reflection;

namespace ZentaNor.Client.Extensibility
{
    public class ExtensibilityServiceProxy3 : Common.Contracts.AutorizationContextBase, IExtensibilityServiceProxy3
    {
        /// <summary>
        /// Static, so every proxy instance shares one decorator, which ExtensibilityFactory creates
        /// on the first access to Value.
        /// </summary>
        private static readonly Lazy<Decorators.Contract.IExtensibilityJournalDecorator> IExtensibilityJournalDecorator = new Lazy<Decorators.Contract.IExtensibilityJournalDecorator>(ExtensibilityFactory.GetDecorator<Decorators.Contract.IExtensibilityJournalDecorator>);

        private readonly IDeletedDocumentsAdapter deletedDocumentsAdapter;
        private readonly IEchoingServiceAdapter echoingServiceAdapter;
        private readonly IExceptionLogger exceptionLogger;
        private readonly ITaskFactoryHelper taskFactoryHelper;
        private readonly AsyncEventHelper asyncEventHelper;
        /// <summary>
        /// Outcome of the most recent deleted-shell check; it is null until the first check runs.
        /// </summary>
        private IDeletedShellResult deletedShellResult;

        public ExtensibilityServiceProxy3(
            IDeletedDocumentsAdapter deletedDocumentsAdapter,
            IExceptionLogger exceptionLogger,
            ITaskFactoryHelper taskFactoryHelper,
            AsyncEventHelper asyncEventHelper,
            IEchoingServiceAdapter echoingServiceAdapter,
            IOfflineModeManager offlineModeManager)
            : base(offlineModeManager)
        {
            this.deletedDocumentsAdapter = deletedDocumentsAdapter;
            this.exceptionLogger = exceptionLogger;
            this.taskFactoryHelper = taskFactoryHelper;
            this.asyncEventHelper = asyncEventHelper;
            this.echoingServiceAdapter = echoingServiceAdapter;
        }

        /// <summary>
        /// Raised only from the background check, through asyncEventHelper.
        /// </summary>
        public event DocumentDeletedShellEventHandler DocumentDeletedShellEvent;

        [JournalMethod]
        public bool CheckDeletedShell([JournalParameter(Name = "file")]string filePath)
        {
            IExtensibilityJournalDecorator.Value.OnEntry(new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { filePath }
            });

            // Created before authentication so that an authentication failure can also be recorded
            // in it.
            deletedShellResult = new DeletedShellResult();

            // Synchronous path: autoLogin is off, and raiseEvent is left false, so the callback
            // only fills deletedShellResult and fires no event.
            if (!TryAuthenticate(operationResult => RaiseDeletedShellEvent(operationResult), autoLogin: false))
            {
                return false;
            }

            try
            {
                // True when the adapter reports the path among the deleted documents; that value
                // is both recorded and returned.
                var deletedShellOccured = deletedDocumentsAdapter.ContainDocument(filePath);

                RaiseDeletedShellEvent(ExtensibilityResult.Success, deletedShellOccured);

                return deletedShellOccured;
            }
            catch (Exception ex)
            {
                exceptionLogger.Log(ex);
                // isDeletedShellOccured defaults to false, so a failed check is recorded as not
                // deleted.
                RaiseDeletedShellEvent(ExtensibilityResult.UnhandledError);

                return false;
            }
        }

        [JournalMethod]
        public void CheckDeletedShellAsync([JournalParameter(Name = "file")]string filePath)
        {
            IExtensibilityJournalDecorator.Value.OnEntry(new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { filePath }
            });

            deletedShellResult = new DeletedShellResult();

            // The method returns as soon as the task is queued; the caller learns the outcome from
            // the event or by polling CheckDeletedShellResult.
            taskFactoryHelper.StartNew(() =>
            {
                // Unlike the synchronous path, this one allows autoLogin and raises the event for
                // every outcome, including authentication failure.
                if (!TryAuthenticate(operationResult => RaiseDeletedShellEvent(operationResult, raiseEvent: true), autoLogin: true))
                {
                    return;
                }

                try
                {
                    var deletedShellOccured = deletedDocumentsAdapter.ContainDocument(filePath);

                    RaiseDeletedShellEvent(ExtensibilityResult.Success, deletedShellOccured, raiseEvent: true);
                }
                catch (Exception ex)
                {
                    exceptionLogger.Log(ex);
                    RaiseDeletedShellEvent(ExtensibilityResult.UnhandledError, raiseEvent: true);
                }
            });
        }

        /// <summary>
        /// While a background check is still running, the returned object may not hold that check's
        /// outcome yet.
        /// </summary>
        public IDeletedShellResult CheckDeletedShellResult() => deletedShellResult;

        [JournalMethod]
        public IGetDocumentInfoResult2 GetDocumentInfo2([JournalParameter(Name = "file")]string fullFileName)
        {
            IExtensibilityJournalDecorator.Value.OnEntry(new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { fullFileName }
            });

            var documentEchoInfo = default(ZentaNor.Client.Common.Contracts.Models.DocumentEchoInfo);
            var result = new GetDocumentInfoResult2();
            var operationResult = ExtensibilityResult.UnhandledError;
            // Pre-filled with UnhandledError and no info, so a null echo lookup leaves the caller
            // with UnhandledError.
            result.InitializeResult(operationResult, null);

            // If authentication fails, the callback overwrites the pre-filled status with the
            // token result.
            if (!TryAuthenticate(tokenOperationResult => result.InitializeResult(tokenOperationResult, null), autoLogin: false))
            {
                return result;
            }

            // There is no try/catch here, so adapter exceptions reach the caller instead of being
            // logged.
            documentEchoInfo = echoingServiceAdapter.GetDocumentEchoInfoWithUpdatedIsOfficialFlag(fullFileName);

            if (documentEchoInfo != null)
            {
                operationResult = ExtensibilityResult.Success;

                // The echo info is converted twice, with an empty folder path and the echo's own
                // version label.
                result.InitializeResult(operationResult, documentEchoInfo
                    .FromEchoInfoToDocumentInfo()
                    .ToExtensibilityDocumentInfo3(folderPath: string.Empty, versionLabel: documentEchoInfo.VersionLabel));
            }

            return result;
        }

        private void RaiseDeletedShellEvent(ExtensibilityResult result, bool isDeletedShellOccured = false, bool raiseEvent = false)
        {
            if (raiseEvent)
            {
                var eventArg = new DocumentDeletedShellEventArg(result, isDeletedShellOccured);
                TraceHelper.TraceEvent(DocumentDeletedShellEvent, typeof(DocumentDeletedShellEventArg), eventArg);

                // The null check is passed as a delegate, so the helper tests for subscribers
                // before invoking them.
                asyncEventHelper.RaiseAsyncEvent(() => DocumentDeletedShellEvent != null,
                                                         () => DocumentDeletedShellEvent.Invoke(this, eventArg));
            }

            // Null-conditional, so the call does nothing if no result object has been set.
            deletedShellResult?.InitializeResult(result, isDeletedShellOccured);
        }

        /// <summary>
        /// Explicit interface implementation that forwards to the base class, so the interface
        /// reaches the shared authorization state.
        /// </summary>
        void IExtensibilityServiceProxy3.SetAuthorizationContext(global::ZentaNor.Client.COM.Interfaces.IAuthorizationContext context)
        {
            base.SetAuthorizationContext(context);
        }

    }
}
