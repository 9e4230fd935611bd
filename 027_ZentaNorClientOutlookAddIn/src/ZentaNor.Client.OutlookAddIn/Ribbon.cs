using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;
using ZentaNor.Client.AddIn;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.OutlookAddIn.Helpers;
using ZentaNor.Client.OutlookAddIn.Interfaces;
using ZentaNor.Client.OutlookAddIn.Messages;
using ZentaNor.IoC.Interfaces;
using ZentaNor.IoC.SimpleInjector;

namespace ZentaNor.Client.OutlookAddIn
{
    /// <summary>
    /// The Outlook add-in's ribbon: it builds the add-in's container (OutlookAddInContainerBuilder), gives Outlook the ribbon of
    /// its explorers and of the e-mails read or written, saves the chosen e-mails to ZentaNor, sends an e-mail to be filed and
    /// attaches documents of ZentaNor to an e-mail written or edits and zips its attachments.
    /// </summary>
    [ComVisible(true)]
    public class Ribbon : AddInRibbonBase
    {
        public readonly string SHOULD_OPEN_SEND_AND_FILE_MAIL_USER_PROPERTY = "NdShouldOpenSendAndFile";

        // ThisAddIn marks an e-mail it sends again itself (one left in the outbox) so that it is not asked about again.
        private const string SHOULDNT_OPEN_SEND_AND_FILE_MAIL_USER_PROPERTY = "shouldntOpenSendAndFile";
        private const string RibbonResourceNameFormat = "ZentaNor.Client.OutlookAddIn.Ribbon.{0}.xml";

        // The buttons of the compose ribbon's recent documents menu, AttachRecentDocument1..10.
        private const int RecentDocumentsCount = 10;

        private readonly ThisAddIn thisAddIn;
        private bool isClassicRibbonView = true;
        private List<DocumentVersionShortInfo> recentDocuments;

        public INotifyUploadFailedAdapter notifyUploadFailedAdapter;

        public Ribbon(ThisAddIn thisAddIn,
            IInjectionContainer container,
            IRegistrationsComparer registrationsComparer,
            ISimpleInjectorRegistrationFactory simpleInjectorRegistrationsFactory)
            : base(container)
        {
            this.thisAddIn = thisAddIn;
            new OutlookAddInContainerBuilder(injectionContainerWrapper, registrationsComparer, simpleInjectorRegistrationsFactory, thisAddIn, this, this)
                .InitializeContainer();
        }

        public OutlookAddIn AddIn { get; set; }

        public IMarshalWrapper MarshalWrapper { get; set; }

        public INdFileExplorerAdapter NdFileExplorerAdapter { get; set; }

        public IEmailHelper EmailHelper { get; set; }

        public ITaskFactoryHelper TaskFactoryHelper { get; set; }

        public IOutlookRibbonControlsInvalidationHelper OutlookRibbonControlsInvalidationHelper { get; set; }

        public IOutlookDataHelper OutlookDataHelper { get; set; }

        public IEchoingServiceAdapter EchoingServiceAdapter { get; set; }

        public IScheduler AsyncScheduler { get; set; }

        public IEmailAddressValidationHelper EmailAddressValidationHelper { get; set; }

        public IOutlookSettingsAdapter OutlookSettingsAdapter { get; set; }

        public IInternetConnectionAdapter InternetConnectionAdapter { get; set; }

        /// <summary>Reads whether Outlook shows its classic ribbon or the single-line one, whose save buttons differ.</summary>
        public void InitializeOutlookRibbonSettings()
        {
            var singleLineRibbon = injectionContainerWrapper.Resolve<IRegistryAdapter>().GetValue<int?>(RegistryHive.CurrentUser,
                string.Format(ThisAddIn.PreferencesRegistryPath, (int)thisAddIn.OfficeVersion), ThisAddIn.EnableSingleLineRibbonRegProperty, false);
            isClassicRibbonView = !singleLineRibbon.HasValue || singleLineRibbon.Value == 0;
        }

        public void Initialize()
            => AddIn.IsClassinRibbonView = isClassicRibbonView;

        public void InitializeGlobalMessageSubscriptions()
        {
            GlobalEvents.Of<SelectedItemChangeMessage>()
                .SubscribeSafe(_ => OutlookRibbonControlsInvalidationHelper.InvalidateMainRibbon(), ExceptionLogger);
            GlobalEvents.Of<ReloadRecentDocumentsMessage>()
                .SubscribeSafe(_ => ReloadRecentDocuments(), ExceptionLogger);
        }

        // Reads the document versions last worked on again (an e-mail is written or documents were attached); Outlook asks the
        // recent documents menu's buttons again.
        private void ReloadRecentDocuments()
        {
            recentDocuments = NdFileExplorerAdapter.GetTopProcessedVersionsInfo(RecentDocumentsCount);
            OutlookRibbonControlsInvalidationHelper.InvalidateRecentDocumentsRibbon(RecentDocumentsCount);
        }

        public void InvalidateSaveGroups()
            => OutlookRibbonControlsInvalidationHelper.InvalidateSaveButtons();

        /// <summary>An e-mail is sent and filed when the user chose "Send and File" for it, or when the client asks to file every e-mail sent.</summary>
        public bool GetShouldOpenSendAndFileDialogForCurrentMail(object item)
            => EmailHelper.GetCustomUserPropertyFromMail(item, SHOULDNT_OPEN_SEND_AND_FILE_MAIL_USER_PROPERTY) == null
               && (EmailHelper.GetCustomUserPropertyFromMail(item, SHOULD_OPEN_SEND_AND_FILE_MAIL_USER_PROPERTY) != null
                   || EchoingServiceAdapter.GetPromptFileEmails());

        /// <summary>The ribbon of an explorer, of an e-mail read or of an e-mail written; Outlook's other windows get none.</summary>
        public override string GetCustomUI(string RibbonID)
        {
            var resourceName = string.Format(RibbonResourceNameFormat, RibbonID);
            return GetType().Assembly.GetManifestResourceInfo(resourceName) == null ? null : GetRibbonResourceText(resourceName);
        }

        protected override void Load(IRibbonUI ribbonUI)
            => ThisAddIn.RibbonUI = ribbonUI;

        #region Ribbon callbacks

        public bool ClassicSaveGroupGetVisible(IRibbonControl control)
            => AddIn.IsClassinRibbonView;

        public bool SimplifiedSaveGroupGetVisible(IRibbonControl control)
            => !AddIn.IsClassinRibbonView;

        /// <summary>Saves the e-mails selected in the explorer, or the e-mail read, to ZentaNor.</summary>
        public void OnSaveToNdButtonAction(IRibbonControl control)
            => ExceptionLogger.Process(() => AddIn.SaveItems(control.Context));

        /// <summary>Sends the e-mail written; Outlook's send then asks where to file it.</summary>
        public void OnSendAndFileButtonAction(IRibbonControl control)
            => ExceptionLogger.Process(() =>
            {
                var item = ((Inspector)control.Context).CurrentItem;
                var userProperties = EmailHelper.GetUserPropertiesCollection(item);
                EmailHelper.AddBooleanCustomUserPropertyToCollection(userProperties, SHOULD_OPEN_SEND_AND_FILE_MAIL_USER_PROPERTY, true);
                ((_MailItem)item).Send();
            });

        /// <summary>Attaches documents of ZentaNor to the e-mail written, or puts links to them in it, as chosen in the insert attachment dialog.</summary>
        public void OnAttachFileFromNdButtonAction(IRibbonControl control)
            => ExceptionLogger.Process(() => AddIn.ShowInsertAttachmentDialog(GetAttachmentsContainer(control)));

        /// <summary>Stops attaching the documents still being obtained for the e-mail written.</summary>
        public void OnCancelAttachFileFromNdButtonAction(IRibbonControl control)
            => ExceptionLogger.Process(() => AddIn.CancelAttachingFiles(GetAttachmentsContainer(control)));

        /// <summary>Renames, reorders or converts to PDF the attachments of the e-mail written.</summary>
        public void OnEditAttachmentsButtonAction(IRibbonControl control)
            => ExceptionLogger.Process(() => AddIn.ShowEditAttachmentsDialog(GetAttachmentsContainer(control)));

        /// <summary>Puts attachments of the e-mail written into one archive attached in their place.</summary>
        public void OnZipAttachmentsButtonAction(IRibbonControl control)
            => ExceptionLogger.Process(() => AddIn.ShowZipAttachmentsDialog(GetAttachmentsContainer(control)));

        /// <summary>A button of the recent documents menu shows while there is a recent document for it.</summary>
        public bool RecentDocumentGetVisible(IRibbonControl control)
            => GetRecentDocument(control) != null;

        public string RecentDocumentGetLabel(IRibbonControl control)
            => GetRecentDocument(control).GetTrimmedLabel();

        public string RecentDocumentGetScreentip(IRibbonControl control)
            => GetRecentDocument(control).GetFullLabel();

        public string RecentDocumentGetSupertip(IRibbonControl control)
            => GetRecentDocument(control).GetDescription();

        /// <summary>Attaches the recent document version of the button to the e-mail written.</summary>
        public void OnAttachRecentDocumentButtonAction(IRibbonControl control)
            => ExceptionLogger.Process(() => AddIn.AttachRecentDocument(GetRecentDocument(control), GetAttachmentsContainer(control)));

        /// <summary>The attachments of the e-mail written can be edited or zipped once it has any (AttachmentsContainer invalidates the buttons as they change).</summary>
        public bool AttachmentOperationsGetEnabled(IRibbonControl control)
            => ((_MailItem)((Inspector)control.Context).CurrentItem).Attachments.Count > 0;

        #endregion Ribbon callbacks

        // The recent document version of a button of the recent documents menu (AttachRecentDocument1 the first), none past the documents read.
        private DocumentVersionShortInfo GetRecentDocument(IRibbonControl control)
            => recentDocuments?.Where((document, index) => control.Id == string.Format(RibbonControlsIds.BUTTON_RECENT_DOCUMENT_FORMAT, index + 1)).FirstOrDefault();

        // The e-mail written in the control's inspector, which documents are attached to (ThisAddIn keeps a wrapper for each inspector).
        private IAttachmentsContainer GetAttachmentsContainer(IRibbonControl control)
            => ThisAddIn.FindWrappedInspectorForInspector((Inspector)control.Context, MarshalWrapper, EmailHelper, OutlookDataHelper, GlobalEvents,
                ExceptionLogger, EmailAddressValidationHelper).AttachmentsContainer;
    }
}
