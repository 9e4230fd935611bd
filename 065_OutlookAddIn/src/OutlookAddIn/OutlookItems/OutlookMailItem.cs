/*
 * Wraps an Outlook object model MailItem in the add-in's OutlookItem base class. SetOutlookObject
 * stores the COM mail item, and every override after that reads from or acts on it. Most property
 * reads go through GetSafe. The conflict, resolution, save, delete and close members call the COM
 * object directly. Location and ResponseStatus return constants instead of reading the item.
 * Delete and Close log and swallow exceptions, while SaveOutlookItem lets them reach its caller.
 */
using System;
using ZentaNor.LorsaZa.Common.Interfaces;
using ZentaNor.LorsaZa.OutlookAddIn.Extensions;
using ZentaNor.LorsaZa.OutlookAddIn.Interfaces;
using Microsoft.Office.Interop.Outlook;
using IExceptionLogger = ZentaNor.Client.Common.Contracts.Interfaces.IExceptionLogger;

namespace ZentaNor.LorsaZa.OutlookAddIn
{
    public class OutlookMailItem : OutlookItem
    {
        public OutlookMailItem(
            IExceptionLogger exceptionLogger,
            ISecurityProvider securityProvider,
            IOutlookApplicationService outlookApplicationService,
            IOutlookItemCreationService outlookItemCreationService,
            IAutoRefreshService autoRefreshService,
            IOutlookItemCheckingStateService outlookItemCheckingStateService,
            IOutlookItemHelper outlookItemHelper, 
            IOutlookItemsStateService outlookItemsStateService) : base(exceptionLogger, securityProvider, outlookApplicationService, outlookItemCreationService, autoRefreshService, outlookItemCheckingStateService, outlookItemHelper, outlookItemsStateService)
        {
        }

        /// <summary>
        /// Stays null until SetOutlookObject runs, so that call must come before any member below
        /// that dereferences this COM object.
        /// </summary>
        public MailItem OutlookObjectModelMailItem { get; private set; }

        public override string EntryId => this.OutlookObjectModelMailItem.GetSafe(x => x.EntryID, string.Empty);

        public override string MessageClass => this.OutlookObjectModelMailItem.GetSafe(x => x.MessageClass, string.Empty);

        public override string Subject => this.OutlookObjectModelMailItem.GetSafe(x => x.Subject, string.Empty);

        /// <summary>
        /// Constant empty string; the mail item is never queried for a location.
        /// </summary>
        public override string Location => string.Empty;

        public override string ConversationIndex => this.OutlookObjectModelMailItem.GetSafe(x => x.ConversationIndex, string.Empty);

        public override string Body => this.OutlookObjectModelMailItem.GetSafe(x => x.Body, string.Empty);

        /// <summary>
        /// The "s" format writes the sent time in the sortable pattern year-month-day, a literal T,
        /// then hours:minutes:seconds, with no time-zone suffix. The verbatim interpolated string
        /// adds no other text.
        /// </summary>
        public override string SentDate => $@"{this.OutlookObjectModelMailItem.GetSafe(x => x.SentOn):s}";

        public override PropertyAccessor PropertyAccessor => this.OutlookObjectModelMailItem.GetSafe(x => x.PropertyAccessor);

        public override Recipients Recipients => this.OutlookObjectModelMailItem.GetSafe(x => x.Recipients);

        public override Attachments Attachments => this.OutlookObjectModelMailItem.GetSafe(x => x.Attachments);

        public override AddressEntry Sender => this.OutlookObjectModelMailItem.GetSafe(x => x.Sender);

        public override string SenderEmailType => this.OutlookObjectModelMailItem.GetSafe(x => x.SenderEmailType);

        public override bool Sent => this.OutlookObjectModelMailItem.GetSafe(x => x.Sent);

        public override Account SendUsingAccount => this.OutlookObjectModelMailItem.GetSafe(x => x.SendUsingAccount);

        public override NameSpace Session => this.OutlookObjectModelMailItem.GetSafe(x => x.Session);

        /// <summary>
        /// The "as" cast returns null whenever the returned parent is not a Folder, so callers must
        /// handle a null folder.
        /// </summary>
        public override Folder ParentFolder => this.OutlookObjectModelMailItem.GetSafe(x => x.Parent) as Folder;

        public override Folder SaveSentMessageFolder => this.OutlookObjectModelMailItem.GetSafe(x => x.SaveSentMessageFolder) as Folder;

        /// <summary>
        /// This is the raw voting text. HasVotingResponse treats null or empty as "no vote".
        /// </summary>
        public string VotingResponse => this.OutlookObjectModelMailItem.GetSafe(x => x.VotingResponse);

        protected override UserProperties UserProperties => this.OutlookObjectModelMailItem.GetSafe(x => x.UserProperties);

        protected override string SenderEmailAddress => this.OutlookObjectModelMailItem.GetSafe(x => x.SenderEmailAddress, string.Empty);

        protected override OlSensitivity Sensitivity => this.OutlookObjectModelMailItem.GetSafe(x => x.Sensitivity);

        /// <summary>
        /// Constant for mail items; nothing is read from the COM object.
        /// </summary>
        protected override OlResponseStatus ResponseStatus => OlResponseStatus.olResponseNone;

        public override void SetOutlookObject(object item)
        {
            // The direct cast throws InvalidCastException if the object is not a MailItem, and
            // nothing is stored in that case.
            this.OutlookObjectModelMailItem = (MailItem)item;
        }

        public override bool IsInConflictState()
        {
            // Conflicts is read without GetSafe, so a COM error, or a null item before
            // SetOutlookObject, propagates to the caller.
            return this.OutlookObjectModelMailItem.Conflicts.Count > 0;
        }

        public override bool IsModificationResolutionItem()
        {
            // True when the sender address is null or empty. The address is read directly, so COM
            // failures are not absorbed here.
            return string.IsNullOrEmpty(this.OutlookObjectModelMailItem.SenderEmailAddress);
        }

        protected override void ReleaseOutlookItem()
        {
            // Hands the wrapped mail item to the base ReleaseComObject.
            this.ReleaseComObject(this.OutlookObjectModelMailItem);
        }

        public override bool HasVotingResponse()
        {
            return !string.IsNullOrEmpty(this.VotingResponse);
        }

        public override Inspector GetInspector()
        {
            return this.OutlookObjectModelMailItem.GetInspector;
        }

        public override void Delete()
        {
            try
            {
                // Release runs only after a successful Delete. If Delete throws, the catch logs it
                // and the wrapper keeps its reference.
                this.OutlookObjectModelMailItem.Delete();
                this.ReleaseOutlookItem();
            }
            catch (Exception e)
            {
                this._exceptionLogger.Log(e);
            }
        }

        protected override void SaveOutlookItem()
        {
            // No try/catch here, unlike Delete and Close, so save failures reach the base-class
            // caller.
            this.OutlookObjectModelMailItem.Save();
        }

        protected override void Close(OlInspectorClose closeAction)
        {
            try
            {
                // Failures of Close are logged and swallowed. The caller gets no signal that the
                // item stayed open.
                this.OutlookObjectModelMailItem.Close(closeAction);
            }
            catch (Exception e)
            {
                this._exceptionLogger.Log(e);
            }
        }
    }
}
