/*
 * Opens Outlook compose, reply and forward windows through COM interop and fills them with
 * document links, downloaded document attachments or a given HTML body. Each public entry point
 * first checks that Outlook's COM class is registered, and the attachment flows also check for an
 * internet connection. The work then runs on a background task from the task factory helper. Every
 * COM object obtained along the way (application, session, mail item, inspector, editor,
 * responses) is added to a per-call objectsToDispose list, which is released in a finally block or
 * a continuation, and most COM calls go through ExecuteComOperation. Documents are downloaded into
 * unique cache folders, renamed by the cabinet's attachment-name pattern and attached with
 * optional registration metadata, while busy-Outlook errors become a user message and other errors
 * are logged.
 */
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;

namespace ZentaNor.Client.BusinessLogic
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Threading.Tasks;
    using System.Web;
    using System.Windows;
    using System.Windows.Forms;

    using Microsoft.CSharp.RuntimeBinder;
    using Microsoft.Office.Core;
    using Microsoft.Office.Interop.Outlook;

    using ZentaNor.Client.Common.Contracts;
    using ZentaNor.Client.Common.Contracts.Infrastructure;
    using ZentaNor.Client.Common.Contracts.Interfaces;
    using ZentaNor.Client.Common.Contracts.Models;
    using ZentaNor.Client.Common.Helpers;
    using ZentaNor.Client.Common.Properties;
    using ZentaNor.Rest.Contracts.Exceptions;
    using ZentaNor.Rest.Contracts.Models;
    using ZentaNor.Rest.Contracts.Models.V1;

    using Action = System.Action;
    using Application = Microsoft.Office.Interop.Outlook.Application;
    using EmailAttachment = ZentaNor.NdClick.Contracts.Models.EmailAttachment;
    using Exception = System.Exception;
    using MailItem = Microsoft.Office.Interop.Outlook.MailItem;

    public partial class EmailsCreator : IEmailsCreator
    {
        /// <summary>
        /// Key passed to COMAddIns.Item in ConvertEmlToMsgIfNeeded to find the add-in whose Object
        /// exposes ConvertEmlToMsg.
        /// </summary>
        private const string OutlookAddin = "ZentaNor.Client.OutlookAddIn";
        /// <summary>
        /// Compared case-insensitively with a downloaded file's extension, so "EML" and "eml" both
        /// trigger conversion before OpenSharedItem.
        /// </summary>
        private const string EmlExtension = "eml";
        /// <summary>
        /// COM error code that InsertDocumentToEmail handles by showing a warning box owned by the
        /// inspector window instead of passing the exception to the logger.
        /// </summary>
        private const int AttachLimitError = -2147467259;
        /// <summary>
        /// Retry count handed to RetryNumberOfTimes by both ExecuteComOperation overloads, so every
        /// wrapped COM call shares the same limit.
        /// </summary>
        private const int ComOperationMaxRetryCount = 5;
        private readonly IMarshalWrapper marshalWrapper;
        private readonly IExceptionLogger exceptionLogger;
        /// <summary>
        /// Supplies the unique per-attachment folders, the document downloads and the renamed
        /// cached copies that end up attached to mails.
        /// </summary>
        private readonly IFileCacheManager fileCacheManager;
        private readonly IMessageProvider messageProvider;
        private readonly ITaskFactoryHelper taskFactoryHelper;
        /// <summary>
        /// Receives DocumentStatusMessage notifications, both when a download for an email starts
        /// and when it fails with an NdException.
        /// </summary>
        private readonly IEventStream globalEvents;
        private readonly ICabinetManagementAdapter cabinetManagementAdapter;
        private readonly INdFileExplorerAdapter ndFileExplorerAdapter;
        private readonly IInternetConnectionAdapter internetConnectionAdapter;
        private readonly IEmailAttachmentHelper emailAttachmentHelper;
        private readonly IFileInfoHelper fileInfoHelper;
        /// <summary>
        /// Used after an attachment is added, to tie document metadata to that attachment through
        /// its display name.
        /// </summary>
        private readonly IEmailAttachmentsRegistrationHelper emailAttachmentsRegistrationHelper;

        public EmailsCreator(
            IMarshalWrapper marshalWrapper,
            IEmailLinksPlacer emailLinksPlacer,
            IExceptionLogger exceptionLogger,
            IFileCacheManager fileCacheManager,
            IMessageProvider messageProvider,
            ITaskFactoryHelper taskFactoryHelper,
            IEventStream globalEvents,
            ICabinetManagementAdapter cabinetManagementAdapter,
            INdFileExplorerAdapter ndFileExplorerAdapter,
            IInternetConnectionAdapter internetConnectionAdapter,
            IEmailAttachmentHelper emailAttachmentHelper,
            IOutlookWrapper outlookWrapper,
            IFileInfoHelper fileInfoHelper,
            IEmailAttachmentsRegistrationHelper emailAttachmentsRegistrationHelper)
        {
            // Each dependency is stored exactly as given, with no null checks; only
            // ndFileExplorerAdapter is later called with a null-conditional operator.
            this.marshalWrapper = marshalWrapper;
            this.emailLinksPlacer = emailLinksPlacer;
            this.exceptionLogger = exceptionLogger;
            this.fileCacheManager = fileCacheManager;
            this.messageProvider = messageProvider;
            this.taskFactoryHelper = taskFactoryHelper;
            this.globalEvents = globalEvents;
            this.cabinetManagementAdapter = cabinetManagementAdapter;
            this.ndFileExplorerAdapter = ndFileExplorerAdapter;
            this.internetConnectionAdapter = internetConnectionAdapter;
            this.emailAttachmentHelper = emailAttachmentHelper;
            this.outlookWrapper = outlookWrapper;
            this.fileInfoHelper = fileInfoHelper;
            this.emailAttachmentsRegistrationHelper = emailAttachmentsRegistrationHelper;
        }

        /// <summary>
        /// Builds a new mail whose body starts with a link block for the given documents.
        /// documentLinksInfo must hold at least one item, because First() is called on it. If
        /// Outlook is not registered, the returned task only shows an information message.
        /// Otherwise the order matters: the inspector is displayed before the editor is fetched,
        /// because the link placer works on that editor. The link is inserted only after the window
        /// is brought forward. A busy error completes the task normally; any other error is logged
        /// and faults it.
        /// </summary>
        public Task CreateEmailWithDocumentsLinks(
            List<DocumentLinkInfo> documentLinksInfo,
            string hostName,
            string userName,
            string subject = null,
            List<string> recipients = null,
            string text = null,
            bool allowDownloadForSecuredLinks = false,
            DateTime? expirationDate = null)
        {
            // This flow checks only for Outlook registration, not for an internet connection as
            // the attachment flows do.
            if (!this.CheckOutlookApplicationComIsRegistered())
            {
                return this.taskFactoryHelper.StartNew(
                    () =>
                        {
                            this.messageProvider.ShowInformation(Properties.Resources.OutlookIsNotInstalledMessage, true);
                        });
            }

            return this.taskFactoryHelper.StartNew(
                () =>
                    {
                        // Collects each COM object acquired inside this task so the finally block
                        // can release all of them, whichever step throws.
                        var objectsToDispose = new List<object>();

                        try
                        {
                            var outlookApplication = this.CreateOutlookApplication(objectsToDispose);
                            var outlookMailItem = this.CreateMailItem(outlookApplication, objectsToDispose);

                            var inspector = this.GetInspectorFromEmail(outlookMailItem, objectsToDispose);

                            // On an empty list, First() throws InvalidOperationException, which
                            // reaches the general catch, is logged and faults the task.
                            var firstDocument = documentLinksInfo.First();

                            this.ExecuteComOperation(
                                () =>
                                    {
                                        // An explicit subject always wins. Otherwise two or more
                                        // links give the multi-link format with the user name, and
                                        // exactly one link gets its name from
                                        // GetDefaultSubjectForSingleLink.
                                        if (subject != null)
                                        {
                                            outlookMailItem.Subject = subject;
                                        }
                                        else
                                        {
                                            outlookMailItem.Subject = documentLinksInfo.Count > 1
                                                                          ? string.Format(
                                                                              Properties.Resources
                                                                                  .EmailWithDocumentLinksSubjectFormat,
                                                                              userName)
                                                                          : this.GetDefaultSubjectForSingleLink(
                                                                              firstDocument,
                                                                              userName);
                                        }

                                        if (recipients != null)
                                        {
                                            // Only exact empty strings are filtered out;
                                            // whitespace-only or null entries still reach
                                            // Recipients.Add.
                                            foreach (var recepient in recipients.Where(x => x != string.Empty))
                                            {
                                                outlookMailItem.Recipients.Add(recepient);
                                            }
                                        }
                                    });

                            // Display(false) opens the window non-modally, so this task continues
                            // while the user sees the mail.
                            this.ExecuteComOperation(() => { inspector.Display(false); });
                            var mailEditor = this.GetEditorFromInspector(inspector, objectsToDispose);

                            // Non-empty text is HTML-encoded, so characters such as < and & reach
                            // the link builder as entities; null or empty text passes through
                            // unchanged.
                            var linkToInsert = this.ExecuteComOperation(
                                () => this.emailLinksPlacer.BuildEmailLink(
                                    outlookMailItem,
                                    mailEditor,
                                    hostName,
                                    documentLinksInfo,
                                    this.ndFileExplorerAdapter,
                                    string.IsNullOrEmpty(text) ? text : HttpUtility.HtmlEncode(text),
                                    allowDownloadForSecuredLinks,
                                    expirationDate));
                            // Focus failures are swallowed inside SetInspectorAsForegroundWindow,
                            // so link insertion still runs if the window cannot be brought
                            // forward.
                            this.SetInspectorAsForegroundWindow(inspector);
                            this.ExecuteComOperation(
                                () =>
                                    {
                                        this.emailLinksPlacer.InsertLinkToBeginningOfEmail(
                                            outlookMailItem,
                                            mailEditor,
                                            linkToInsert);
                                    });
                            return;
                        }
                        catch (ApplicationIsBusyException)
                        {
                            // The busy message is queued on its own task, so this task completes
                            // without waiting for the user to dismiss it.
                            this.taskFactoryHelper.StartNew(
                                () =>
                                    {
                                        this.messageProvider.ShowError(
                                            Properties.Resources.OutlookApplicationIsBusy,
                                            false,
                                            true);
                                    });
                            return;
                        }
                        catch (Exception exception)
                        {
                            // Logging and then rethrowing leaves the returned Task faulted, so the
                            // caller can observe the failure.
                            this.exceptionLogger.Log(exception, true);
                            throw;
                        }
                        finally
                        {
                            // Runs after a normal return, a busy return or a rethrow alike, so the
                            // COM references are released on every path.
                            this.marshalWrapper.FinalReleaseComObjects(objectsToDispose);
                        }
                    });
        }

        /// <summary>
        /// Opens an HTML mail with the given To string, subject, body and attachments. When Outlook
        /// is not registered it returns silently, without the information message the link flow
        /// shows. The started task is not returned to the caller. Property assignments here are not
        /// wrapped in ExecuteComOperation, and there is no catch, so an exception only passes
        /// through the finally block that releases the COM objects.
        /// </summary>
        public void CreateEmailWithHtmlBody(
            string to,
            string subject,
            string htmlBody,
            List<EmailAttachment> emailAttachments)
        {
            if (!this.CheckOutlookApplicationComIsRegistered())
            {
                return;
            }

            this.taskFactoryHelper.StartNew(
                () =>
                    {
                        var objectsToDispose = new List<object>();

                        try
                        {
                            var outlookApplication = this.CreateOutlookApplication(objectsToDispose);
                            var outlookMailItem = this.CreateMailItem(outlookApplication, objectsToDispose);

                            var inspector = this.GetInspectorFromEmail(outlookMailItem, objectsToDispose);

                            // The body format is switched to HTML before HTMLBody is assigned, so
                            // the body is stored as HTML markup.
                            outlookMailItem.BodyFormat = OlBodyFormat.olFormatHTML;
                            outlookMailItem.To = to;
                            outlookMailItem.Subject = subject;
                            outlookMailItem.HTMLBody = htmlBody;

                            // Attachments are added before the window is displayed. Each
                            // attachment with a non-blank DocumentId also gets registration
                            // metadata.
                            this.InsertDocumentsToEmail(emailAttachments, outlookMailItem, inspector);

                            this.ExecuteComOperation(
                                () => { inspector.Display(false); });
                            this.SetInspectorAsForegroundWindow(inspector);
                        }
                        finally
                        {
                            this.marshalWrapper.FinalReleaseComObjects(objectsToDispose);
                        }
                    });
        }

        /// <summary>
        /// Downloads one stored email document and opens a reply, reply-all or forward window for
        /// it. The download runs on Task.Run. The first continuation opens the file, converting an
        /// .eml through the add-in first, then builds a mail or meeting response. The second
        /// continuation releases the collected COM objects. It is scheduled without options, so it
        /// runs whether the first continuation succeeds or faults.
        /// </summary>
        public void CreateResponseForEmail(DocumentInfo email, EmailResponseType responseType)
        {
            if (!this.CheckEmailCanBeCreated())
            {
                return;
            }

            // Shared by both continuations: the first adds objects to it and the last one releases
            // them.
            var objectsToDispose = new List<object>();

            try
            {
                // The outer try only covers exceptions thrown while the tasks are being scheduled,
                // not exceptions thrown later inside them.
                Task.Run(
                        () =>
                        this.DownloadDocumentsToUseInEmail(
                            new List<EmailDocumentAttachmentInfo>
                                {
                                    new EmailDocumentAttachmentInfo(
                                        email,
                                        null)
                                }))
                    .ContinueWith(
                        documents =>
                            {
                                // If the download task faulted, Result throws an
                                // AggregateException here and faults this continuation; the
                                // release continuation still runs.
                                var obtainedDocuments = documents.Result;
                                this.CheckDownloadedDocuments(obtainedDocuments);

                                if (obtainedDocuments.Any())
                                {
                                    try
                                    {
                                        // Any() was just checked, so the first item exists. Only
                                        // the first downloaded file is used, because the request
                                        // holds one document.
                                        var emailFilePath = obtainedDocuments.FirstOrDefault()?.Path;

                                        var outlookApplication =
                                            this.CreateOutlookApplication(objectsToDispose);

                                        // For a non-.eml path the same path comes back, so only
                                        // .eml files go through the add-in.
                                        emailFilePath =
                                            this.ConvertEmlToMsgIfNeeded(outlookApplication, emailFilePath);

                                        var session = this.CreateOutlookSession(outlookApplication, objectsToDispose);
                                        // Held as dynamic because OpenSharedItem can return
                                        // different item kinds; the type tests below pick the
                                        // response path.
                                        dynamic openedAttachmentAsItem =
                                            this.ExecuteComOperation(() => session.OpenSharedItem(emailFilePath));

                                        // Added before the type tests, so an item of an
                                        // unsupported kind is still released.
                                        objectsToDispose.Add(openedAttachmentAsItem);

                                        Inspector responseInspector = null;

                                        if (openedAttachmentAsItem is MailItem)
                                        {
                                            responseInspector = this.CreateMailResponse(
                                                openedAttachmentAsItem as MailItem,
                                                responseType,
                                                objectsToDispose);
                                        }
                                        else if (openedAttachmentAsItem is MeetingItem)
                                        {
                                            responseInspector = this.CreateMeetingResponse(
                                                openedAttachmentAsItem as MeetingItem,
                                                responseType,
                                                objectsToDispose);
                                        }
                                        else
                                        {
                                            // An item that is neither a mail nor a meeting only
                                            // produces an information message, and no window
                                            // opens.
                                            this.taskFactoryHelper.StartNew(() =>
                                                                                {
                                                                                    this.messageProvider
                                                                                        .ShowInformation(
                                                                                        Properties
                                                                                            .Resources
                                                                                            .ActionIsNotAvailableForMessage,
                                                                                        true);
                                                                                });
                                        }

                                        // The inspector is null when responseType matches none of
                                        // the handled cases, and then nothing is displayed.
                                        if (responseInspector != null)
                                        {
                                            objectsToDispose.Add(responseInspector);
                                            this.ExecuteComOperation(() => { responseInspector.Display(false); });
                                        }
                                    }
                                    catch (ApplicationIsBusyException)
                                    {
                                        this.taskFactoryHelper.StartNew(() =>
                                                                            {
                                                                                this.messageProvider.ShowError(
                                                                                    Properties.Resources
                                                                                        .OutlookApplicationIsBusy,
                                                                                    false,
                                                                                    true);
                                                                            });
                                    }
                                    catch (Exception exception)
                                    {
                                        this.exceptionLogger.Log(exception, true);
                                        throw;
                                    }
                                }
                            })
                    .ContinueWith(_ => this.marshalWrapper.FinalReleaseComObjects(objectsToDispose));
            }
            catch
            {
                // Reached only if scheduling itself throws; in that case the list is released here
                // instead of by the continuation.
                this.marshalWrapper.FinalReleaseComObjects(objectsToDispose);
            }
        }

        /// <summary>
        /// Overload for a file that is already on disk. The temporary file is copied into the
        /// attachment cache under the cabinet-pattern name, the original is deleted, and the shared
        /// CreateEmail builds the mail. Unlike the list overload, it writes no history entry.
        /// </summary>
        public void CreateEmailWithDocumentsAttachments(
            string tempFilePath,
            DocumentEchoInfo echoInfo,
            string userName)
        {
            if (!this.CheckEmailCanBeCreated())
            {
                return;
            }

            this.taskFactoryHelper.StartNew(
                () =>
                    {
                        var obtainedDocuments = new List<DownloadedDocumentInfo>
                                                    {
                                                        this.CopyDocument(tempFilePath, echoInfo)
                                                    };

                        this.CreateEmail(obtainedDocuments, userName);
                    });
        }

        /// <summary>
        /// The history entries and the download-and-compose work run as two separate tasks. Their
        /// order is not enforced, so the mail can open before every history entry is written.
        /// </summary>
        public void CreateEmailWithDocumentsAttachments(
            List<EmailDocumentAttachmentInfo> documentsAttachmentsInfo,
            string userName)
        {
            if (!this.CheckEmailCanBeCreated())
            {
                return;
            }

            this.taskFactoryHelper.StartNew(() => { this.WriteHistoryLogEmailCopyAction(documentsAttachmentsInfo); });

            this.taskFactoryHelper.StartNew(() =>
                                                {
                                                    var obtainedDocuments =
                                                        this.DownloadDocumentsToUseInEmail(
                                                            documentsAttachmentsInfo);

                                                    this.CreateEmail(obtainedDocuments, userName);
                                                });
        }

        /// <summary>
        /// Combines links and attachments in one mail. Documents are downloaded first and nothing
        /// opens unless at least one download succeeds. Then come the window, the editor and the
        /// link block, followed by the subject, the link insertion and finally the attachments,
        /// each COM step going through the retry wrapper.
        /// </summary>
        public void CreateEmailWithDocumentsAttachmentsAndLinks(
            List<EmailDocumentAttachmentInfo> documentsAttachmentsInfo,
            List<DocumentLinkInfo> documentLinksInfo,
            string hostName,
            string userName)
        {
            if (!this.CheckEmailCanBeCreated())
            {
                this.taskFactoryHelper.StartNew(
                    () =>
                    this.messageProvider.ShowInformation(
                        Properties.Resources.OutlookIsNotInstalledMessage,
                        true));
                return;
            }

            this.taskFactoryHelper.StartNew(() => { this.WriteHistoryLogEmailCopyAction(documentsAttachmentsInfo); });

            this.taskFactoryHelper.StartNew(
                () =>
                    {
                        // The downloads finish before any COM object is created, so a failed
                        // download never leaves a half-built Outlook window.
                        var obtainedDocuments = this.DownloadDocumentsToUseInEmail(documentsAttachmentsInfo);

                        this.CheckDownloadedDocuments(obtainedDocuments);

                        if (obtainedDocuments.Any())
                        {
                            var objectsToDispose = new List<object>();

                            try
                            {
                                var outlookApplication = this.CreateOutlookApplication(objectsToDispose);
                                var outlookMailItem = this.CreateMailItem(outlookApplication, objectsToDispose);

                                var inspector = this.GetInspectorFromEmail(outlookMailItem, objectsToDispose);
                                // The inspector must be displayed before the editor is fetched
                                // from it; this call is not wrapped in ExecuteComOperation.
                                inspector.Display(false);

                                var mailEditor = this.GetEditorFromInspector(inspector, objectsToDispose);

                                // No custom text, no download permission for secured links and no
                                // expiration date are passed for this combined mail.
                                var linkToInsert = this.ExecuteComOperation(
                                    () => this.emailLinksPlacer.BuildEmailLink(
                                        outlookMailItem,
                                        mailEditor,
                                        hostName,
                                        documentLinksInfo,
                                        this.ndFileExplorerAdapter,
                                        null,
                                        false,
                                        null));
                                this.SetInspectorAsForegroundWindow(inspector);
                                this.ExecuteComOperation(
                                    () =>
                                        {
                                            // The count comes from the requested attachments, not
                                            // the downloaded ones. For example, 3 requested with 1
                                            // downloaded still gives the multi-document subject,
                                            // while exactly 1 requested takes the name of the
                                            // first downloaded file without its extension.
                                            outlookMailItem.Subject = documentsAttachmentsInfo.Count > 1
                                                                          ? string.Format(
                                                                              Properties.Resources
                                                                                  .EmailCopySelectedMoreThanOneDocument,
                                                                              userName)
                                                                          : string.Format(
                                                                              Properties.Resources
                                                                                  .EmailCopySelectedOneDocument,
                                                                              userName,
                                                                              Path.GetFileNameWithoutExtension(
                                                                                  obtainedDocuments.First().FileName));
                                        });

                                // The link block is inserted after the subject is set and before
                                // the attachments are added.
                                this.ExecuteComOperation(
                                    () =>
                                        {
                                            this.emailLinksPlacer.InsertLinkToBeginningOfEmail(
                                                outlookMailItem,
                                                mailEditor,
                                                linkToInsert);
                                        });

                                // The whole attachment loop is one wrapped operation.
                                // InsertDocumentToEmail catches COMException itself, so a failure
                                // on one file does not stop the others.
                                this.ExecuteComOperation(
                                    () =>
                                        {
                                            this.InsertDocumentsToEmail(
                                                obtainedDocuments,
                                                outlookMailItem,
                                                inspector);
                                        });
                            }
                            catch (ApplicationIsBusyException)
                            {
                                this.taskFactoryHelper.StartNew(
                                    () =>
                                        {
                                            this.messageProvider.ShowError(
                                                Properties.Resources.OutlookApplicationIsBusy,
                                                false,
                                                true);
                                        });
                                return;
                            }
                            catch (Exception exception)
                            {
                                this.exceptionLogger.Log(exception, true);
                                throw;
                            }
                            finally
                            {
                                this.marshalWrapper.FinalReleaseComObjects(objectsToDispose);
                            }
                        }
                    });
        }

        /// <summary>
        /// Exposes the same registration check the create methods use, so callers can test for
        /// Outlook before offering email actions.
        /// </summary>
        public bool CheckIfOutlookPresent()
        {
            return this.CheckOutlookApplicationComIsRegistered();
        }

        /// <summary>
        /// Shared by both CreateEmailWithDocumentsAttachments overloads and runs on the caller's
        /// background task. An empty list opens nothing. The subject uses the multi-document format
        /// for more than one document; for exactly one it uses the file name without its extension,
        /// so a FileName of "Report_v2.pdf" gives "Report_v2".
        /// </summary>
        private void CreateEmail(List<DownloadedDocumentInfo> obtainedDocuments, string userName)
        {
            this.CheckDownloadedDocuments(obtainedDocuments);

            if (obtainedDocuments.Any())
            {
                var objectsToDispose = new List<object>();

                try
                {
                    var outlookApplication = this.CreateOutlookApplication(objectsToDispose);
                    var outlookMailItem = this.CreateMailItem(outlookApplication, objectsToDispose);
                    var inspector = this.GetInspectorFromEmail(outlookMailItem, objectsToDispose);
                    // The window is shown and brought forward before the subject and attachments
                    // are set, so the user sees it while it fills.
                    inspector.Display(false);
                    this.SetInspectorAsForegroundWindow(inspector);
                    this.ExecuteComOperation(
                        () =>
                            {
                                outlookMailItem.Subject = obtainedDocuments.Count > 1
                                                              ? string.Format(
                                                                  Properties.Resources
                                                                      .EmailCopySelectedMoreThanOneDocument,
                                                                  userName)
                                                              : string.Format(
                                                                  Properties.Resources.EmailCopySelectedOneDocument,
                                                                  userName,
                                                                  Path.GetFileNameWithoutExtension(
                                                                      obtainedDocuments.First().FileName));
                            });

                    this.ExecuteComOperation(
                        () => { this.InsertDocumentsToEmail(obtainedDocuments, outlookMailItem, inspector); });
                }
                catch (ApplicationIsBusyException)
                {
                    this.taskFactoryHelper.StartNew(() =>
                                                        {
                                                            this.messageProvider.ShowError(
                                                                Properties.Resources.OutlookApplicationIsBusy,
                                                                false,
                                                                true);
                                                        });
                    // Returns quietly after queuing the busy message, so the caller's task
                    // completes normally.
                    return;
                }
                catch (Exception exception)
                {
                    this.exceptionLogger.Log(exception, true);
                    throw;
                }
                finally
                {
                    this.marshalWrapper.FinalReleaseComObjects(objectsToDispose);
                }
            }
        }

        /// <summary>
        /// Builds the subject for a single link. The cabinet-pattern name is used only when the
        /// link has a version, is not forced to be a document link and has a cabinet id; otherwise
        /// the plain Name is used. The extension is stripped either way, so a Name of "Plan.docx"
        /// with no version gives "Plan". Secured links wrap that name in a format that also
        /// includes the user name.
        /// </summary>
        private string GetDefaultSubjectForSingleLink(DocumentLinkInfo firstDocument, string userName)
        {
            // Taking the pattern branch calls the cabinet settings and version services, so
            // building the subject can cost remote calls.
            var linkToInsertName = firstDocument.Version.HasValue && !firstDocument.ForceDocumentLink
                                   && !string.IsNullOrEmpty(firstDocument.DocumentCabinetId)
                                       ? Path.GetFileNameWithoutExtension(
                                           this.GetDocumentNameBasedOnCabinetPattern(
                                               firstDocument.DocumentCabinetId,
                                               firstDocument.Id,
                                               firstDocument.Identifier,
                                               firstDocument.Name,
                                               firstDocument.Extension,
                                               firstDocument.Version.Value))
                                       : Path.GetFileNameWithoutExtension(firstDocument.Name);

            var defaultSubject = firstDocument.IsSecuredLink
                                     ? string.Format(
                                         Properties.Resources.EmailWithSecuredLinkSubjectFormat,
                                         userName,
                                         linkToInsertName)
                                     : linkToInsertName;

            return defaultSubject;
        }

        /// <summary>
        /// Copies a local file into the attachment cache under the cabinet-pattern name. The name
        /// is computed before the try, so exceptions from that lookup are not caught here. An
        /// NdException during the copy is logged and null is returned instead of a document.
        /// </summary>
        private DownloadedDocumentInfo CopyDocument(string tempFilePath, DocumentEchoInfo echoInfo)
        {
            var fileNameWithCabinetDocumentPattern = this.GetDocumentNameBasedOnCabinetPattern(
                echoInfo.NdDocumentEchoInfo.Cabinet,
                echoInfo.Id,
                echoInfo.NdDocumentEchoInfo.Identifier,
                echoInfo.NdDocumentEchoInfo.Name,
                echoInfo.LocalFileName.GetFileExtensionWithoutDot(),
                echoInfo.Version);
            try
            {
                var tempFolder = this.fileCacheManager.CreateUniqueFolderInAttachmentsFolder();
                var cachedFilePath = this.fileCacheManager.CreateUniqueAttachmentByNameAndSource(
                    fileNameWithCabinetDocumentPattern,
                    tempFilePath,
                    false,
                    echoInfo.VersionLabel,
                    tempFolder);
                // The temporary file is deleted only after the cached copy exists; if the copy
                // throws, the temporary file stays on disk.
                this.fileInfoHelper.Delete(tempFilePath);

                // The extension comes from the local file name, while Name comes from the document
                // info, so the two can describe different sources.
                return new DownloadedDocumentInfo
                {
                    FileName = fileNameWithCabinetDocumentPattern,
                    Path = cachedFilePath,
                    Extension = echoInfo.LocalFileName.GetFileExtensionWithoutDot(),
                    Name = echoInfo.NdDocumentEchoInfo.Name,
                    EmailNdAttachmentMetaData = new EmailNdAttachmentMetaData(echoInfo.Id)
                };
            }
            catch (NdException exception)
            {
                this.exceptionLogger.Log(exception, true);
                return null;
            }
        }

        /// <summary>
        /// The session is read once, through the retry wrapper, and recorded for release together
        /// with the other objects of the call.
        /// </summary>
        private NameSpace CreateOutlookSession(
            Application outlookApplication,
            List<object> objectsToDispose)
        {
            var session = this.ExecuteComOperation(() => outlookApplication.Session);
            objectsToDispose.Add(session);

            return session;
        }

        /// <summary>
        /// The wrapper also receives the dispose list, and the returned mail item is then added to
        /// it here.
        /// </summary>
        private MailItem CreateMailItem(
            Application outlookApplication,
            List<object> objectsToDispose)
        {
            var outlookMailItem = this.ExecuteComOperation(
                () => this.outlookWrapper.CreateMailItem(outlookApplication, objectsToDispose));
            objectsToDispose.Add(outlookMailItem);
            return outlookMailItem;
        }

        /// <summary>
        /// The inspector is taken from the mail item's GetInspector property and tracked, so later
        /// Display and focus calls have a window to act on.
        /// </summary>
        private Inspector GetInspectorFromEmail(MailItem outlookMailItem, List<object> objectsToDispose)
        {
            var inspector = this.ExecuteComOperation(() => outlookMailItem.GetInspector);
            objectsToDispose.Add(inspector);

            return inspector;
        }

        /// <summary>
        /// Returned as a plain object because its concrete type comes from the wrapper; it is
        /// passed unchanged to the link placer.
        /// </summary>
        private object GetEditorFromInspector(Inspector inspector, List<object> objectsToDispose)
        {
            var editor = this.ExecuteComOperation(() => this.outlookWrapper.GetEditorForMail(inspector));
            objectsToDispose.Add(editor);

            return editor;
        }

        /// <summary>
        /// Converts an .eml file to a message file through the add-in and returns the new path; any
        /// other extension returns the input unchanged. The add-in objects go into a local list
        /// that is released with ReleaseComObjects, not with the final release the callers use.
        /// </summary>
        private string ConvertEmlToMsgIfNeeded(Application application, string fileName)
        {
            var resultFileName = fileName;
            if (string.Equals(fileName.GetFileExtensionWithoutDot(), EmlExtension, StringComparison.OrdinalIgnoreCase))
            {
                var objectsToDispose = new List<object>();
                try
                {
                    // Boxed into an object variable because COMAddIns.Item takes its index by ref
                    // object.
                    object renviDexOutlookAddin = OutlookAddin;

                    COMAddIns comAddins = this.ExecuteComOperation(() => application.COMAddIns);
                    objectsToDispose.Add(comAddins);

                    COMAddIn ndAddin = this.ExecuteComOperation(() => comAddins.Item(ref renviDexOutlookAddin));
                    objectsToDispose.Add(ndAddin);

                    dynamic utils = this.ExecuteComOperation(() => ndAddin.Object);

                    // The call is bound at runtime through dynamic, and the converted path comes
                    // back through the out argument into resultFileName.
                    this.ExecuteComOperation(
                        () => { utils.ConvertEmlToMsg(fileName, out resultFileName); });
                }
                finally
                {
                    this.marshalWrapper.ReleaseComObjects(objectsToDispose);
                }
            }

            return resultFileName;
        }

        /// <summary>
        /// Creates a reply, reply-all or forward for a mail item and returns its inspector. Any
        /// other response type leaves response null and returns null. The response item is tracked
        /// here, and the caller tracks the inspector.
        /// </summary>
        private Inspector CreateMailResponse(
            MailItem mailItem,
            EmailResponseType responseType,
            List<object> objectsToDispose)
        {
            MailItem response = null;
            switch (responseType)
            {
                case EmailResponseType.Reply:
                    response = this.ExecuteComOperation(() => mailItem.Reply());
                    break;
                case EmailResponseType.ReplyAll:
                    response = this.ExecuteComOperation(() => mailItem.ReplyAll());
                    break;
                case EmailResponseType.Forward:
                    response = this.ExecuteComOperation(() => mailItem.Forward());
                    break;
            }

            if (response != null)
            {
                objectsToDispose.Add(response);
                return this.ExecuteComOperation(() => response.GetInspector);
            }

            return null;
        }

        /// <summary>
        /// Same pattern for meeting items. Each response object is tracked before its inspector is
        /// read, and a response type outside the three cases returns null.
        /// </summary>
        private Inspector CreateMeetingResponse(
            MeetingItem meetingItem,
            EmailResponseType responseType,
            List<object> objectsToDispose)
        {
            switch (responseType)
            {
                case EmailResponseType.Reply:
                    var replyMail = this.ExecuteComOperation(() => meetingItem.Reply());
                    objectsToDispose.Add(replyMail);

                    return this.ExecuteComOperation(() => replyMail.GetInspector);
                case EmailResponseType.ReplyAll:
                    var replyAllMail = this.ExecuteComOperation(() => meetingItem.ReplyAll());
                    objectsToDispose.Add(replyAllMail);

                    return this.ExecuteComOperation(() => replyAllMail.GetInspector);
                case EmailResponseType.Forward:
                    var forwardMeeting = this.ExecuteComOperation(() => meetingItem.Forward());
                    objectsToDispose.Add(forwardMeeting);

                    return this.ExecuteComOperation(() => forwardMeeting.GetInspector);
            }

            return null;
        }

        /// <summary>
        /// Routes a value-returning COM call through RetryNumberOfTimes with the shared count, and
        /// returns whatever that call yields.
        /// </summary>
        private T ExecuteComOperation<T>(Func<T> calleeMethod)
        {
            return ComRetryLaterInterceptionBehavior.RetryNumberOfTimes(calleeMethod, ComOperationMaxRetryCount);
        }

        /// <summary>
        /// Overload for COM calls with no result, using the same retry count.
        /// </summary>
        private void ExecuteComOperation(Action action)
        {
            ComRetryLaterInterceptionBehavior.RetryNumberOfTimes(action, ComOperationMaxRetryCount);
        }

        /// <summary>
        /// The internet check comes first, and its error is shown directly on the calling thread.
        /// Only if that passes is Outlook registration checked, and that message is queued on a
        /// task. At most one of the two messages is shown per call.
        /// </summary>
        private bool CheckEmailCanBeCreated()
        {
            if (!this.internetConnectionAdapter.IsInternetConnected())
            {
                this.messageProvider.ShowError(Resources.NoInternetMessage, false, true);
                return false;
            }

            if (!this.CheckOutlookApplicationComIsRegistered())
            {
                this.taskFactoryHelper.StartNew(
                    () =>
                        {
                            this.messageProvider.ShowInformation(
                                Properties.Resources.OutlookIsNotInstalledMessage,
                                true);
                        });
                return false;
            }

            return true;
        }

        /// <summary>
        /// Starts from "{name}.{extension}", so "Contract" and "pdf" give "Contract.pdf". If
        /// cabinet settings return a result and version info is found, the attachment helper builds
        /// the name from the pattern instead. In that case the version's extension replaces the
        /// given one, and the identifier, version label and version name are added. Missing
        /// settings or missing version info keep the default name.
        /// </summary>
        private string GetDocumentNameBasedOnCabinetPattern(
            string cabinetId,
            string documentId,
            string documentIdentifier,
            string documentName,
            string documentExtension,
            int version)
        {
            var emailSettingsResult = this.cabinetManagementAdapter
                .GetCabinetSettings(cabinetId);

            string fileNameWithCabinetDocumentPattern = string.Format(
                "{0}.{1}",
                documentName,
                documentExtension);

            if (emailSettingsResult.HasResult)
            {
                // Null-conditional access yields a null pattern when EmailSettings is null; that
                // null is passed to the helper as is.
                var attachmentNamePattern = emailSettingsResult.Result.EmailSettings?.AttachmentNamePattern;

                var versionInformation = this.ndFileExplorerAdapter.GetVersionInfo(
                    documentId,
                    version).ToResult();

                // A null version result leaves the default "{name}.{extension}" name in place.
                if (versionInformation != null)
                {
                    fileNameWithCabinetDocumentPattern =
                        this.emailAttachmentHelper.GetAttachmentName(
                            attachmentNamePattern,
                            string.Format("{0}.{1}", documentName, versionInformation.Extension),
                            documentIdentifier,
                            versionInformation.VersionLabel,
                            versionInformation.VersionName);
                }
            }

            return fileNameWithCabinetDocumentPattern;
        }

        /// <summary>
        /// Downloads each requested document in list order and returns only the ones that succeed,
        /// so the result can be shorter than the input. A failed download shows a rejected notice
        /// and is skipped, and an NdException is logged and pushed as a rejected status. Each
        /// success is copied into a fresh unique folder under the pattern name and version label,
        /// and the raw download is deleted.
        /// </summary>
        private List<DownloadedDocumentInfo> DownloadDocumentsToUseInEmail(
            List<EmailDocumentAttachmentInfo> documentForDownloading)
        {
            List<DownloadedDocumentInfo> documents = new List<DownloadedDocumentInfo>();

            foreach (var documentInfo in documentForDownloading)
            {
                // The start notification is pushed before the name lookup and download, so it
                // appears even if those later fail.
                this.ShowDownloadNotificationMessage(documentInfo.DocumentInfo);

                var fileNameWithCabinetDocumentPattern = this.GetDocumentNameBasedOnCabinetPattern(
                    documentInfo.DocumentInfo.CabinetId,
                    documentInfo.DocumentInfo.Id,
                    documentInfo.DocumentInfo.Identifier,
                    documentInfo.DocumentInfo.Name,
                    documentInfo.DocumentInfo.Extension,
                    documentInfo.DocumentInfo.Version);

                try
                {
                    var tempFolder = this.fileCacheManager.CreateUniqueFolderInAttachmentsFolder();

                    var downloadResult =
                        this.fileCacheManager.DownloadDocument(tempFolder, documentInfo.DocumentInfo);

                    if (!downloadResult.IsSuccessful)
                    {
                        this.messageProvider.ShowError(
                            new NotifyStatusModel
                                {
                                    Message = Properties.Resources.NoInternetMessage,
                                    Extension = documentInfo.DocumentInfo.Extension,
                                    Name = documentInfo.DocumentInfo.Name,
                                    Version = documentInfo.DocumentInfo.Version,
                                    VersionLabel = documentInfo.DocumentInfo.VersionLabel,
                                    Id = documentInfo.DocumentInfo.Id,
                                    Identifier = documentInfo.DocumentInfo.Identifier,
                                    Status = NotificationStatus.Rejected,
                                    IsTopMostWindow = true,
                                    IsVersionSpecific = true
                                });
                        // Failed documents are left out of the result; the remaining documents are
                        // still processed.
                        continue;
                    }

                    var cachedFilePath = this.fileCacheManager.CreateUniqueAttachmentByNameAndSource(
                        fileNameWithCabinetDocumentPattern,
                        downloadResult.Result,
                        false,
                        documentInfo.DocumentInfo.VersionLabel,
                        tempFolder);
                    // Only the renamed cached copy is kept, and it is the path that ends up
                    // attached to the mail.
                    this.fileInfoHelper.Delete(downloadResult.Result);

                    documents.Add(
                        new DownloadedDocumentInfo
                            {
                                FileName = fileNameWithCabinetDocumentPattern,
                                Path = cachedFilePath,
                                Extension = documentInfo.DocumentInfo.Extension,
                                Name = documentInfo.DocumentInfo.Name,
                                EmailNdAttachmentMetaData = documentInfo.EmailNdAttachmentMetaData
                            });
                }
                catch (NdException exception)
                {
                    this.exceptionLogger.Log(exception, true);
                    this.globalEvents.Push(
                        new Common.Contracts.Models.Messages.DocumentStatusMessage
                            {
                                Model = new NotifyStatusModel
                                            {
                                                Status = NotificationStatus.Rejected,
                                                Name = documentInfo.DocumentInfo.Name,
                                                Extension = documentInfo.DocumentInfo.Extension,
                                                IsVersionSpecific = true,
                                                IsTopMostWindow = true,
                                                Version = documentInfo.DocumentInfo.Version,
                                                VersionLabel = documentInfo.DocumentInfo.VersionLabel,
                                                Message = Resources.ErrorMessageForErrorWhileDocumentOpening,
                                                Url = documentInfo.DocumentInfo.Url
                                            }
                            });
                }
            }

            return documents;
        }

        /// <summary>
        /// The attachment is shown under its pattern-based FileName. Name plus Extension, for
        /// example "Budget" and "xlsx" giving "Budget.xlsx", appears only in the attach-failure
        /// warning.
        /// </summary>
        private void InsertDocumentsToEmail(List<DownloadedDocumentInfo> documents, MailItem mail, Inspector inspector)
        {
            foreach (var downloadedDocumentInfo in documents)
            {
                this.InsertDocumentToEmail(
                    mail,
                    inspector,
                    downloadedDocumentInfo.Path,
                    downloadedDocumentInfo.FileName,
                    downloadedDocumentInfo.Name + "." + downloadedDocumentInfo.Extension,
                    downloadedDocumentInfo.EmailNdAttachmentMetaData);
            }
        }

        /// <summary>
        /// DisplayName serves as both the attachment name and the name in the warning. Attachments
        /// with a blank DocumentId get no registration metadata.
        /// </summary>
        private void InsertDocumentsToEmail(List<EmailAttachment> emailAttachments, MailItem mail, Inspector inspector)
        {
            foreach (var emailAttachment in emailAttachments)
            {
                var emailNdAttachmentMetaData =
                    !string.IsNullOrWhiteSpace(emailAttachment.DocumentId)
                        ? new EmailNdAttachmentMetaData(emailAttachment.DocumentId)
                        : null;
                this.InsertDocumentToEmail(
                    mail,
                    inspector,
                    emailAttachment.Path,
                    emailAttachment.DisplayName,
                    emailAttachment.DisplayName,
                    emailNdAttachmentMetaData);
            }
        }

        /// <summary>
        /// Adds the file by value under the display name, leaving the position as Type.Missing,
        /// then registers metadata keyed by that display name. A COMException with AttachLimitError
        /// shows a warning box owned by the inspector, naming the document and the COM message; any
        /// other COMException goes to the logger. Exceptions that are not COM exceptions propagate
        /// to the caller.
        /// </summary>
        private void InsertDocumentToEmail(
            MailItem mail,
            Inspector inspector,
            string filePath,
            string displayName,
            string documentName,
            EmailNdAttachmentMetaData emailNdAttachmentMetaData)
        {
            try
            {
                mail.Attachments.Add(filePath, OlAttachmentType.olByValue, Type.Missing, displayName);
                if (emailNdAttachmentMetaData != null)
                {
                    this.emailAttachmentsRegistrationHelper.RegisterNdDocumentData(
                        mail,
                        displayName,
                        emailNdAttachmentMetaData);
                }
            }
            catch (COMException ex)
            {
                if (ex.ErrorCode == AttachLimitError)
                {
                    this.messageProvider.ShowMessageBoxWithOwner(
                        new OutlookWin32Window(inspector),
                        string.Format(Properties.Resources.CannotAttachFile, documentName, ex.Message),
                        Resources.DialogCaption,
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning,
                        MessageBoxResult.None);
                }
                else
                {
                    this.exceptionLogger.Handle(ex);
                }
            }
        }

        /// <summary>
        /// Stops at the first document with an empty Path. The error message is shown on a separate
        /// Task.Run so the caller does not wait for it; the task starts even when nothing failed,
        /// and then does nothing.
        /// </summary>
        private void CheckDownloadedDocuments(List<DownloadedDocumentInfo> documents)
        {
            var isFailedDownloadExists = false;
            foreach (var documentInfo in documents)
            {
                if (documentInfo.Path == string.Empty)
                {
                    isFailedDownloadExists = true;
                    break;
                }
            }

            Task.Run(
                () =>
                    {
                        if (isFailedDownloadExists)
                        {
                            this.messageProvider.ShowError(
                                Resources.ErrorMessageFor302And500HttpStatuses,
                                false,
                                true);
                        }
                    });
        }

        /// <summary>
        /// Pushes a StartedEmail status carrying the document's id, name, version and label, once
        /// for each document downloaded for an email.
        /// </summary>
        private void ShowDownloadNotificationMessage(DocumentInfo info)
        {
            this.globalEvents.Push(
                new Common.Contracts.Models.Messages.DocumentStatusMessage
                    {
                        Model = new NotifyStatusModel
                                    {
                                        Id = info.Id,
                                        Name = info.Name,
                                        Extension = info.Extension,
                                        IsVersionSpecific = true,
                                        IsTopMostWindow = true,
                                        Message = Properties.Resources.DownloadToEmail,
                                        Status = NotificationStatus.StartedEmail,
                                        Version = info.Version,
                                        VersionLabel = info.VersionLabel
                                    }
                    });
        }

        /// <summary>
        /// A failure to focus the window is logged and swallowed, so the mail flow continues with
        /// the window left where it is.
        /// </summary>
        private void SetInspectorAsForegroundWindow(Inspector inspector)
        {
            try
            {
                OutlookWin32Window.SetForegroundWindow(new OutlookWin32Window(inspector).Handle);
            }
            catch (Exception exception)
            {
                this.exceptionLogger.Log(exception, true);
            }
        }

        /// <summary>
        /// Checks for the Outlook.Application COM type; every public entry point depends on this
        /// result.
        /// </summary>
        private bool CheckOutlookApplicationComIsRegistered()
        {
            return this.marshalWrapper.CheckComTypeIsRegistered("Outlook.Application");
        }

        /// <summary>
        /// Records one email-copy history entry per document with its id and version; the
        /// null-conditional operator skips every entry when the adapter is null.
        /// </summary>
        private void WriteHistoryLogEmailCopyAction(IList<EmailDocumentAttachmentInfo> documents)
        {
            foreach (var documentAttachmentInfo in documents)
            {
                this.ndFileExplorerAdapter?.RegisterDocumentEmailCopyAction(
                    documentAttachmentInfo.DocumentInfo.Id,
                    documentAttachmentInfo.DocumentInfo.Version,
                    "Emailed Document (renviDex)");
            }
        }
    }
}
