/*
 * Builds the Outlook add-in on the shared Office add-in base. The constructor passes the common
 * services to the base and stores the many helpers used by the class's other parts. It sets up
 * server settings that are read lazily, and it hooks the attach download worker so that each
 * finished download goes to AttachDocument. The CreateDocumentLink overloads turn a storage item,
 * a version or an item's attachment into link data. The latter two start from the item's own link
 * and override fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using Microsoft.Office.Interop.Outlook;
using ZentaNor.Client.AddIn;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Infrastructure;
using RetainProfileAttributeMode = ZentaNor.Client.Common.Contracts.Infrastructure.RetainProfileAttributeMode;
using ZentaNor.Client.OutlookAddIn.Interfaces;
using ZentaNor.IoC.Interfaces;

namespace ZentaNor.Client.OutlookAddIn
{
    /// <summary>
    /// The Outlook add-in: it saves e-mails and their attachments to ZentaNor (from the ribbon, by quick file, and the e-mails
    /// sent with "Send and File" once they are in the sent items), and attaches documents of ZentaNor to the e-mails written.
    /// </summary>
    public partial class OutlookAddIn : OfficeAddInBase
    {
        /// <summary>
        /// Filled with a type's title and extension: "Document" and "pdf" give "Document (*.pdf)".
        /// </summary>
        private const string DOCUMENT_TYPE_FILTER_TITLE_FORMAT = "{0} (*.{1})";

        /// <summary>
        /// Resolves view models, adapters and other services when they are needed, not at
        /// construction.
        /// </summary>
        private readonly IInjectionContainer container;
        private readonly IEchoingServiceAdapter adapter;
        private readonly INdFileExplorerAdapter ndFileExplorerAdapter;
        private readonly IEventStream globalEvents;
        private readonly IMarshalWrapper marshalWrapper;
        private readonly IEmailHelper emailHelper;
        private readonly IOutlookDataHelper outlookDataHelper;
        private readonly IEmailAddressValidationHelper emailAddressValidationHelper;
        private readonly IOutlookRibbonControlsInvalidationHelper outlookRibbonControlsInvalidationHelper;
        private readonly IEmailAttachmentsRegistrationHelper emailAttachmentsRegistrationHelper;
        private readonly IEmailAttachmentHelper emailAttachmentHelper;
        private readonly IEmailLinksPlacer emailLinksPlacer;
        private readonly IFilingPropertiesSetter filingPropertiesSetter;
        private readonly IDocumentLinkingHelper documentLinkingHelper;
        private readonly IFileNameValidator fileNameValidator;
        private readonly IScheduler asyncScheduler;
        /// <summary>
        /// Holds the downloads of documents to attach; CancelAttachingFiles walks its pending
        /// requests to take an e-mail's container out of their owners.
        /// </summary>
        private readonly DownloadWorker<DownloadDocumentToAttachRequest, DownloadDocumentToAttachResult> downloadAttachWorker;

        /// <summary>
        /// Parameters up to platformConnectionStateProvider go to the base, and the rest are kept
        /// here for the other parts of the class.
        /// </summary>
        public OutlookAddIn(
            IOfficeApplication officeApplication,
            IEchoingServiceAdapter adapter,
            IExceptionLogger exceptionLogger,
            IMessageProvider messageProvider,
            IDialogFactory dialogFactory,
            INotificationAdapter notificationAdapter,
            IOfflineModeManager offlineModeManager,
            IEventStream globalEvents,
            IProcessesHelper processesHelper,
            IInternetConnectionAdapter internetConnectionAdapter,
            ITaskFactoryHelper taskFactoryHelper,
            IEnvironmentHelper environmentHelper,
            ISplunkEventsPublisher splunkEventsPublisher,
            IPlatformConnectionStateProvider platformConnectionStateProvider,
            IInjectionContainer container,
            INdFileExplorerAdapter ndFileExplorerAdapter,
            IMarshalWrapper marshalWrapper,
            IEmailHelper emailHelper,
            IOutlookDataHelper outlookDataHelper,
            IEmailAddressValidationHelper emailAddressValidationHelper,
            IOutlookRibbonControlsInvalidationHelper outlookRibbonControlsInvalidationHelper,
            IEmailAttachmentsRegistrationHelper emailAttachmentsRegistrationHelper,
            IEmailAttachmentHelper emailAttachmentHelper,
            IEmailLinksPlacer emailLinksPlacer,
            IFilingPropertiesSetter filingPropertiesSetter,
            IDocumentLinkingHelper documentLinkingHelper,
            IFileNameValidator fileNameValidator,
            IScheduler asyncScheduler,
            DownloadWorker<DownloadDocumentToAttachRequest, DownloadDocumentToAttachResult> downloadAttachWorker)
            : base(officeApplication, adapter, exceptionLogger, messageProvider, dialogFactory, notificationAdapter, offlineModeManager, globalEvents,
                   processesHelper, internetConnectionAdapter, taskFactoryHelper, environmentHelper, splunkEventsPublisher, platformConnectionStateProvider)
        {
            this.container = container;
            this.adapter = adapter;
            this.ndFileExplorerAdapter = ndFileExplorerAdapter;
            // The same event stream the base gets; the saving code pushes quick file, first stage
            // and progress messages on it.
            this.globalEvents = globalEvents;
            this.marshalWrapper = marshalWrapper;
            this.emailHelper = emailHelper;
            this.outlookDataHelper = outlookDataHelper;
            this.emailAddressValidationHelper = emailAddressValidationHelper;
            this.outlookRibbonControlsInvalidationHelper = outlookRibbonControlsInvalidationHelper;
            this.emailAttachmentsRegistrationHelper = emailAttachmentsRegistrationHelper;
            this.emailAttachmentHelper = emailAttachmentHelper;
            this.emailLinksPlacer = emailLinksPlacer;
            this.filingPropertiesSetter = filingPropertiesSetter;
            // Links the e-mails and attachments saved together once every location has been tried.
            this.documentLinkingHelper = documentLinkingHelper;
            this.fileNameValidator = fileNameValidator;
            this.asyncScheduler = asyncScheduler;
            this.downloadAttachWorker = downloadAttachWorker;
            // Both settings are read from the server adapter on the first use of Value, not while
            // the add-in is built, and then kept.
            RetainProfileAttributesMode = new Lazy<RetainProfileAttributeMode>(adapter.GetRetainProfileAttributesMode);
            // preserveAttachmentMarkup is a readonly field declared in another part of this class,
            // so it can be set only here in the constructor.
            preserveAttachmentMarkup = new Lazy<bool>(adapter.GetPreserveAttachmentMarkup);

            // Subscribing last means every field is set before any result of the worker is handed
            // to AttachDocument.
            downloadAttachWorker.SubscribeSafe(result => AttachDocument(result), exceptionLogger);
        }

        // The links InsertLink and InsertSecuredLink put in an e-mail: a container, a document version or a document's attachment.
        private static DocumentLinkInfo CreateDocumentLink(StorageItemInfo item)
        {
            // A blank or whitespace extension falls back to one derived from the item type, so an
            // item without an extension, such as a container, still gets one.
            return new DocumentLinkInfo
            {
                Id = item.Id,
                Identifier = item.Identifier,
                Name = item.Name,
                Extension = !string.IsNullOrWhiteSpace(item.Extension) ? item.Extension : StorageItemInfo.TranslateExtensionFromItemType(item.ItemType)
            };
        }

        private static DocumentLinkInfo CreateDocumentLink(StorageItemVersionInfo version)
        {
            // The base link carries the item's id, identifier, name and extension; only the
            // version number is added.
            DocumentLinkInfo link = CreateDocumentLink(version.StorageItem);
            // Version stays null when the version info carries no version.
            link.Version = version.Version?.Number;
            return link;
        }

        private static DocumentLinkInfo CreateDocumentLink(StorageItemAttacmentInfo attachment)
        {
            // The item's ids stay, but its name and extension are replaced by the attachment's
            // own, as they are, with no fallback for a blank extension.
            DocumentLinkInfo link = CreateDocumentLink(attachment.StorageItem);
            link.Name = attachment.Name;
            link.Extension = attachment.Extension;
            return link;
        }

        /// <summary>The add-in's container (the explorers take their helpers from it).</summary>
        internal IInjectionContainer Container => container;

        /// <summary>Whether Outlook shows its classic ribbon (with the full save buttons) or the single-line one.</summary>
        public bool IsClassinRibbonView { get; set; } = true;

        /// <summary>Whether the profile values of the last filing are kept for the next one, as the client's settings say.</summary>
        public Lazy<RetainProfileAttributeMode> RetainProfileAttributesMode { get; }
    }
}
