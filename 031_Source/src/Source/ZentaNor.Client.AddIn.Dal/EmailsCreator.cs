/*
 * Implements email-creation operations by wrapping each public method in trace-log decorator
 * calls. OnEntry receives the reflected method and its arguments, then the body runs, then OnExit
 * receives the result. An exception in the body goes to OnException. If the decorator reports it
 * as handled, execution continues to OnExit and the method returns its default result. Otherwise
 * the exception is rethrown and OnExit is skipped. Only the documents-links method reaches the
 * echoing service, through the base class's asynchronous helper.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using DecoratorAddin.Decorators;
using ZentaNor.Client.AddIn.Dal.Cancellation;
using ZentaNor.Client.AddIn.Dal.EchoingService;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Decorators;
using ZentaNor.Decorators.Contract;
using ZentaNor.NdClick.Contracts.Models;
using ZentaNor.Decorators.Contract.DecoratorFactories;


namespace ZentaNor.Client.AddIn.Dal
{
    public class EmailsCreator : EchoingServiceAdapterBase, IEmailsCreator
    {
        #region [ Decorators ]

        /// <summary>
        /// Shared by every EmailsCreator instance; the factory is asked for the decorator only when
        /// a method first reads Value.
        /// </summary>
        private static Lazy<ITraceLogCallDecorator> ITraceLogCallDecorator = new Lazy<ITraceLogCallDecorator>(DefaultFactory.GetDecorator<ITraceLogCallDecorator>);

        #endregion

        /// <summary>
        /// The base class needs the environment helper for the named-pipe address of each service
        /// call.
        /// </summary>
        public EmailsCreator(IEnvironmentHelper environmentHelper) : base(environmentHelper) { }

        public bool CheckIfOutlookPresent()
        {
            // Returned as false when OnException reports an exception as handled.
            var result = default(bool);
            // The argument array is empty because the method takes no parameters.
            var CallInfo = new CallInformation {Instance = this, Method = System.Reflection.MethodInfo.GetCurrentMethod(), MethodArguments = new object[] { }};
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(CallInfo);

                throw new NotImplementedException();
            }
            catch (Exception exception)
            {
                var isHandled = ITraceLogCallDecorator.Value.OnException(CallInfo, exception);
                // An unhandled exception leaves through a bare throw, which keeps the original
                // stack trace and skips OnExit.
                if (!isHandled) throw;
            }

            ITraceLogCallDecorator.Value.OnExit(CallInfo, result);
            return result;
        }

        [SuppressMessage("Usage", "CC0022:Should dispose object", Justification = "No need")]
        public void CreateEmailWithDocumentsAttachments(string tempFilePath, DocumentEchoInfo echoInfo, string userName)
        {
            // GetCurrentMethod yields this overload's own MethodInfo, so the decorator can tell it
            // apart from the list-based overload below.
            var CallInfo = new CallInformation {Instance = this, Method = System.Reflection.MethodInfo.GetCurrentMethod(), MethodArguments = new object[] {tempFilePath, echoInfo, userName}};
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(CallInfo);

                throw new NotImplementedException();
            }
            catch (Exception exception)
            {
                var isHandled = ITraceLogCallDecorator.Value.OnException(CallInfo, exception);
                if (!isHandled) throw;
            }

            // OnExit receives null because the method returns nothing.
            ITraceLogCallDecorator.Value.OnExit(CallInfo, null);
        }

        [SuppressMessage("Usage", "CC0022:Should dispose object", Justification = "No need")]
        public void CreateEmailWithDocumentsAttachments(List<EmailDocumentAttachmentInfo> documentsAttachmentsInfo, string userName)
        {
            // Arguments are recorded in declaration order, so the decorator sees the list and the
            // user name exactly as passed.
            var CallInfo = new CallInformation {Instance = this, Method = System.Reflection.MethodInfo.GetCurrentMethod(), MethodArguments = new object[] {documentsAttachmentsInfo, userName}};
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(CallInfo);

                throw new NotImplementedException();
            }
            catch (Exception exception)
            {
                var isHandled = ITraceLogCallDecorator.Value.OnException(CallInfo, exception);
                if (!isHandled) throw;
            }

            ITraceLogCallDecorator.Value.OnExit(CallInfo, null);
        }

        public void CreateEmailWithDocumentsAttachmentsAndLinks(List<EmailDocumentAttachmentInfo> documentsAttachmentsInfo, List<DocumentLinkInfo> documentLinksInfo, string hostName, string userName)
        {
            var CallInfo = new CallInformation {Instance = this, Method = System.Reflection.MethodInfo.GetCurrentMethod(), MethodArguments = new object[] {documentsAttachmentsInfo, documentLinksInfo, hostName, userName}};
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(CallInfo);

                throw new NotImplementedException();
            }
            catch (Exception exception)
            {
                var isHandled = ITraceLogCallDecorator.Value.OnException(CallInfo, exception);
                if (!isHandled) throw;
            }

            // Reached only when the body finished without an exception or OnException handled one.
            ITraceLogCallDecorator.Value.OnExit(CallInfo, null);
        }

        [SuppressMessage("Usage", "CC0022:Should dispose object", Justification = "No need")]
        public Task CreateEmailWithDocumentsLinks(List<DocumentLinkInfo> documentLinksInfo, string hostName, string userName, string subject = null, List<string> recipients = null, string text = null, bool allowDownloadForSecuredLinks = false, System.DateTime? expirationDate = null)
        {
            // Stays null unless the core call returns. In that case, null is what OnExit and the
            // caller receive after a handled exception.
            var result = default(Task);
            // Defaulted optional parameters are recorded too. For example, with only the first
            // three arguments given, subject, recipients, text and expirationDate appear as null,
            // and allowDownloadForSecuredLinks appears as false.
            var CallInfo = new CallInformation {Instance = this, Method = System.Reflection.MethodInfo.GetCurrentMethod(), MethodArguments = new object[] {documentLinksInfo, hostName, userName, subject, recipients, text, allowDownloadForSecuredLinks, expirationDate}};
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(CallInfo);

                // The task is returned without being awaited. OnExit therefore fires once the task
                // exists, not when the service call finishes. Because the core method is async,
                // service faults surface when the caller awaits the task, not through OnException.
                result = CreateEmailWithDocumentsLinksCoreAsync(documentLinksInfo, hostName, userName, subject, recipients, text, allowDownloadForSecuredLinks, expirationDate);
            }
            catch (Exception exception)
            {
                var isHandled = ITraceLogCallDecorator.Value.OnException(CallInfo, exception);
                if (!isHandled) throw;
            }

            ITraceLogCallDecorator.Value.OnExit(CallInfo, result);
            return result;
        }

        /// <summary>
        /// Uses the same service operation as the adapter's method, called through
        /// CallServiceAsync. Each call gets a fresh client that is closed afterward or aborted on
        /// failure, and REST faults are converted to NdException.
        /// </summary>
        private async Task CreateEmailWithDocumentsLinksCoreAsync(List<DocumentLinkInfo> documentLinksInfo, string hostName, string userName, string subject, List<string> recipients, string text, bool allowDownloadForSecuredLinks, System.DateTime? expirationDate)
            => await CallServiceAsync(client => client.CreateEmailWithDocumentsLinksExtendedAsync(documentLinksInfo, hostName, userName, subject, recipients, text, allowDownloadForSecuredLinks, expirationDate)).ConfigureAwait(false);

        public void CreateEmailWithHtmlBody(string to, string subject, string htmlBody, List<EmailAttachment> emailAttachments)
        {
            // The recipient, subject, HTML body and attachment list are recorded in that order for
            // the decorator.
            var CallInfo = new CallInformation {Instance = this, Method = System.Reflection.MethodInfo.GetCurrentMethod(), MethodArguments = new object[] {to, subject, htmlBody, emailAttachments}};
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(CallInfo);

                throw new NotImplementedException();
            }
            catch (Exception exception)
            {
                var isHandled = ITraceLogCallDecorator.Value.OnException(CallInfo, exception);
                if (!isHandled) throw;
            }

            ITraceLogCallDecorator.Value.OnExit(CallInfo, null);
        }

        public void CreateResponseForEmail(DocumentInfo email, EmailResponseType responseType)
        {
            // The email document and the requested response type are both recorded for the
            // decorator.
            var CallInfo = new CallInformation {Instance = this, Method = System.Reflection.MethodInfo.GetCurrentMethod(), MethodArguments = new object[] {email, responseType}};
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(CallInfo);

                throw new NotImplementedException();
            }
            catch (Exception exception)
            {
                var isHandled = ITraceLogCallDecorator.Value.OnException(CallInfo, exception);
                if (!isHandled) throw;
            }

            // As in the other void methods, OnExit receives null as the result.
            ITraceLogCallDecorator.Value.OnExit(CallInfo, null);
        }
    }
}
