#region using

using System;
using DecoratorAddin.Decorators;
using ZentaNor.Client.COM;
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.COM.Models;
using ZentaNor.Client.COM.States;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Extensibility.Helpers;
using ZentaNor.Decorators.Contract;
using ZentaNor.Decorators.Contract.DecoratorFactories;

#endregion

namespace ZentaNor.Client.Extensibility
{
    /// <summary>
    /// Represents a proxy for document attachment operations.
    /// </summary>
    public class DocumentAttachmentOperationsProxy : Common.Contracts.AutorizationContextBase, IDocumentAttachmentOperationsProxy
    {
        /// <summary>
        /// Resolved on first journal call and shared by every instance of this proxy.
        /// </summary>
        private static readonly Lazy<IExtensibilityJournalDecorator> IExtensibilityJournalDecorator =
            new Lazy<IExtensibilityJournalDecorator>(ExtensibilityFactory.GetDecorator<IExtensibilityJournalDecorator>);

        private readonly AsyncEventHelper asyncEventHelper;

        private readonly IEchoingServiceAdapter echoingServiceAdapter;

        private readonly IExceptionLogger exceptionLogger;

        private readonly ITaskFactoryHelper taskFactoryHelper;

        private CloseDocumentAttachmentResult closeDocumentAttachmentResult;

        /// <summary>
        /// Initializes a new instance of the <see cref="DocumentAttachmentOperationsProxy"/> class.
        /// </summary>
        /// <param name="echoingServiceAdapter">The echoing service adapter.</param>
        /// <param name="taskFactoryHelper">The task factory helper.</param>
        /// <param name="exceptionLogger">The exception logger.</param>
        /// <param name="asyncEventHelper">The AsyncEventHelper instance</param>
        // ReSharper disable once TooManyDependencies
        public DocumentAttachmentOperationsProxy(IEchoingServiceAdapter echoingServiceAdapter,
                                                 ITaskFactoryHelper taskFactoryHelper,
                                                 IExceptionLogger exceptionLogger,
                                                 AsyncEventHelper asyncEventHelper, IOfflineModeManager offlineModeManager) : base(offlineModeManager)
        {
            this.taskFactoryHelper = taskFactoryHelper;
            this.echoingServiceAdapter = echoingServiceAdapter;
            this.exceptionLogger = exceptionLogger;
            this.asyncEventHelper = asyncEventHelper;
        }

        /// <summary>
        /// Should be raised after document attachment has been closed.
        /// </summary>
        public event CloseDocumentAttachmentResultEventHandler CloseDocumentAttachmentResultEvent;

        /// <summary>
        /// Synchronously reads a document attachment info from a local file .nd and returns it.
        /// </summary>
        /// <param name="fullFileName">Full file name</param>
        /// <returns>Attachment info</returns>
        public IDocumentAttachmentInfo GetLocalDocumentAttachmentInfo(string fullFileName)
        {
            return echoingServiceAdapter.ReadDocumentAttachment(fullFileName)
                                        .NullCheck(DocumentAttachmentInfoHelpers.ToExtensibilityDocumentAttachmentInfo, default(DocumentAttachmentInfo));
        }
        /// <summary>
        /// Returns value of the result of closing a document attachment.
        /// </summary>
        /// <returns>Result of closing a document attachment.</returns>
        public ICloseDocumentAttachmentResult CheckCloseDocumentAttachmentResult()
        {
            // Null before the first CloseDocumentAttachment call. While the background task runs,
            // this is the fresh result that has not been initialized yet.
            return closeDocumentAttachmentResult;
        }

        /// <summary>
        /// Closes a document attachment.
        /// </summary>
        /// <param name="fullFileName">Full name of a closed document attachment file.</param>
        /// <param name="raiseEvent">Indicates are there needed to raise event with result from that method or return result from the method.</param>
        [JournalMethod]
        public void CloseDocumentAttachment([JournalParameter(Name = "file")] string fullFileName, bool raiseEvent = true)
        {
            // Journals the call on the calling thread with the arguments as passed, before any
            // background work starts.
            IExtensibilityJournalDecorator.Value.OnEntry(new CallInformation
            {
                Instance = this,
                Method = System.Reflection.MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { fullFileName, raiseEvent }
            });
            // Replaced before the task starts so polling callers read this call's result, not an
            // earlier one. Every path below ends in RaiseCloseDocumentAttachmentResultEventEvent,
            // which fills it in.
            closeDocumentAttachmentResult = new CloseDocumentAttachmentResult();
            taskFactoryHelper.StartNew(() =>
            {
                // If authentication fails, its outcome goes through the same raise path, and the
                // closure is not processed.
                if (!TryAuthenticate(operationResult => RaiseCloseDocumentAttachmentResultEventEvent(operationResult, null, fullFileName, raiseEvent)))
                {
                    return;
                }

                var attachmentInfo = echoingServiceAdapter.ReadDocumentAttachment(fullFileName);
                // If the attachment file cannot be read, the result is Failed and
                // ProcessDocumentClosure is skipped.
                if (attachmentInfo == null)
                {
                    RaiseCloseDocumentAttachmentResultEventEvent(ExtensibilityResult.Failed, null, fullFileName, raiseEvent);
                    return;
                }

                // The attachment info was read before closure processing, so the success result
                // carries the info as it was before closing.
                echoingServiceAdapter.ProcessDocumentClosure(fullFileName);

                RaiseCloseDocumentAttachmentResultEventEvent(ExtensibilityResult.Success, attachmentInfo.ToExtensibilityDocumentAttachmentInfo(),
                                                             fullFileName, raiseEvent);
            },
                                    ex =>
                                    {
                                        // An exception in the task body is logged and reported as
                                        // an Exception result, so the caller still gets an
                                        // outcome.
                                        exceptionLogger.Log(ex);

                                        RaiseCloseDocumentAttachmentResultEventEvent(ExtensibilityResult.Exception,
                                                                                     null, fullFileName, raiseEvent);
                                    });
        }

        /// <summary>
        /// Sets the attachement state
        /// </summary>
        /// <param name="fullFileName">Full name of the document attachment file.</param>
        /// <param name="state">The echoing file state.</param>
        public void SetAttachmentState(string fullFileName, int state)
        {
            // The int is cast without a range check, so a value not defined in EchoingFileState is
            // passed on as is.
            echoingServiceAdapter.UpdateAttachmentState(fullFileName, (EchoingFileState)state);
        }

        /// <summary>
        /// The event is raised only when raiseEvent is true, but the stored result is filled in
        /// either case. Callers that poll CheckCloseDocumentAttachmentResult work in both modes.
        /// </summary>
        private void RaiseCloseDocumentAttachmentResultEventEvent(ExtensibilityResult result,
                                                                  IDocumentAttachmentInfo attachmentInfo, string attachmentPath, bool raiseEvent)
        {
            if (raiseEvent)
            {
                var eventArg = new CloseDocumentAttachmentResultEventArg(result, attachmentInfo, attachmentPath);
                TraceHelper.TraceEvent(CloseDocumentAttachmentResultEvent, typeof(CloseDocumentAttachmentResultEventArg),
                                       eventArg);
                
                asyncEventHelper.RaiseAsyncEvent(() => CloseDocumentAttachmentResultEvent != null,
                                                 () => CloseDocumentAttachmentResultEvent.Invoke(this, eventArg));
            }

            // Filled in after the event is handed to asyncEventHelper.
            closeDocumentAttachmentResult?.InitializeResult(result, attachmentInfo, attachmentPath);
        }

        /// <summary>
        /// Explicit interface member that forwards to the base, so the context can be set through
        /// IDocumentAttachmentOperationsProxy.
        /// </summary>
        void IDocumentAttachmentOperationsProxy.SetAuthorizationContext(IAuthorizationContext context)
        {
            base.SetAuthorizationContext(context);
        }
    }
}
