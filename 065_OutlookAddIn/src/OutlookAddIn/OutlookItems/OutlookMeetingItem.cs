/*
 * Wraps an Outlook object model MeetingItem in the add-in's OutlookItem base class.
 * SetOutlookObject stores the COM meeting item, and the overrides read from it, mostly through
 * GetSafe. Sender is resolved through the base GetSenderUsingEntryId, not the item's own property.
 * A static dictionary shared by every instance maps a meeting request's conversation index to its
 * conversation id. A later response item strips its own trailing index block to find the request's
 * entry and copy that id.
 */
using System;
using System.Collections.Generic;
using ZentaNor.LorsaZa.Common.Interfaces;
using ZentaNor.LorsaZa.OutlookAddIn.Extensions;
using ZentaNor.LorsaZa.OutlookAddIn.Interfaces;
using Microsoft.Office.Interop.Outlook;
using IExceptionLogger = ZentaNor.Client.Common.Contracts.Interfaces.IExceptionLogger;

namespace ZentaNor.LorsaZa.OutlookAddIn
{
    public class OutlookMeetingItem : OutlookItem
    {
        /// <summary>
        /// Shared by all instances and kept for the process lifetime. The key is a request's
        /// ConversationIndex and the value is the id from GetConversationId. Nothing shown removes
        /// entries except an overwrite of the same key.
        /// </summary>
        private static readonly Dictionary<string, string> _conversationDictionary = new Dictionary<string, string>();
        /// <summary>
        /// Guards writes to _conversationDictionary, which different instances may reach at the
        /// same time.
        /// </summary>
        private static readonly object _lockerForSavingConversationIdInMemory = new object();

        public OutlookMeetingItem(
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

        public MeetingItem OutlookObjectModelMeetingItem { get; private set; }

        public override string EntryId => this.OutlookObjectModelMeetingItem.GetSafe(x => x.EntryID, string.Empty);

        public override string MessageClass => this.OutlookObjectModelMeetingItem.GetSafe(x => x.MessageClass, string.Empty);

        public override string Subject => this.OutlookObjectModelMeetingItem.GetSafe(x => x.Subject, string.Empty);

        public override string Location => string.Empty;

        public override string ConversationIndex => this.OutlookObjectModelMeetingItem.GetSafe(x => x.ConversationIndex, string.Empty);

        public override string Body => this.OutlookObjectModelMeetingItem.GetSafe(x => x.Body, string.Empty);

        public override string SentDate => $@"{this.OutlookObjectModelMeetingItem.GetSafe(x => x.SentOn):s}";

        public override PropertyAccessor PropertyAccessor => this.OutlookObjectModelMeetingItem.GetSafe(x => x.PropertyAccessor);

        public override Recipients Recipients => this.OutlookObjectModelMeetingItem.GetSafe(x => x.Recipients);

        public override Attachments Attachments => this.OutlookObjectModelMeetingItem.GetSafe(x => x.Attachments);

        /// <summary>
        /// Unlike the mail wrapper, the sender comes from the base GetSenderUsingEntryId rather
        /// than the item's Sender property.
        /// </summary>
        public override AddressEntry Sender => this.GetSenderUsingEntryId();

        public override string SenderEmailType => this.OutlookObjectModelMeetingItem.GetSafe(x => x.SenderEmailType);

        public override bool Sent => this.OutlookObjectModelMeetingItem.GetSafe(x => x.Sent);

        public override Account SendUsingAccount => this.OutlookObjectModelMeetingItem.GetSafe(x => x.SendUsingAccount);

        public override NameSpace Session => this.OutlookObjectModelMeetingItem.GetSafe(x => x.Session);

        public override Folder ParentFolder => this.OutlookObjectModelMeetingItem.GetSafe(x => x.Parent) as Folder;

        public override Folder SaveSentMessageFolder => this.OutlookObjectModelMeetingItem.GetSafe(x => x.SaveSentMessageFolder) as Folder;

        protected override string SenderEmailAddress => this.OutlookObjectModelMeetingItem.GetSafe(x => x.SenderEmailAddress, string.Empty);

        protected override UserProperties UserProperties => this.OutlookObjectModelMeetingItem.GetSafe(x => x.UserProperties);

        protected override OlSensitivity Sensitivity => this.OutlookObjectModelMeetingItem.GetSafe(x => x.Sensitivity);

        protected override OlResponseStatus ResponseStatus => OlResponseStatus.olResponseNone;

        public override void SetOutlookObject(object item)
        {
            // Throws InvalidCastException for anything that is not a MeetingItem, leaving the
            // stored item unchanged.
            OutlookObjectModelMeetingItem = (MeetingItem)item;
        }

        public override bool IsInConflictState()
        {
            return this.OutlookObjectModelMeetingItem.Conflicts.Count > 0;
        }

        public override bool IsModificationResolutionItem()
        {
            return string.IsNullOrEmpty(this.OutlookObjectModelMeetingItem.SenderEmailAddress);
        }

        protected override void ReleaseOutlookItem()
        {
            this.ReleaseComObject(this.OutlookObjectModelMeetingItem);
        }

        public override Inspector GetInspector()
        {
            return this.OutlookObjectModelMeetingItem.GetInspector;
        }

        public override void Delete()
        {
            try
            {
                this.OutlookObjectModelMeetingItem.Delete();
                // Release is reached only if Delete succeeds. Any exception from either call is
                // logged and swallowed.
                this.ReleaseOutlookItem();
            }
            catch (Exception e)
            {
                this._exceptionLogger.Log(e);
            }
        }

        protected override void SaveOutlookItem()
        {
            // Save errors are not caught here and propagate to the caller.
            this.OutlookObjectModelMeetingItem.Save();
        }

        protected override void Close(OlInspectorClose closeAction)
        {
            try
            {
                // Close failures are logged and swallowed, so the caller cannot tell whether the
                // inspector closed.
                this.OutlookObjectModelMeetingItem.Close(closeAction);
            }
            catch (Exception e)
            {
                this._exceptionLogger.Log(e);
            }
        }

        private void SaveConversationId()
        {
            // Only meeting requests with a non-empty index are stored, so the empty string never
            // becomes a key. ConversationIndex reads the COM item on each access.
            if (this.IsMeetingRequest() && !string.IsNullOrEmpty(this.ConversationIndex))
            {
                lock (_lockerForSavingConversationIdInMemory)
                {
                    // Remove-then-Add makes a repeat save of the same request overwrite the old id
                    // instead of throwing on a duplicate key.
                    if (_conversationDictionary.ContainsKey(this.ConversationIndex))
                    {
                        _conversationDictionary.Remove(this.ConversationIndex);
                    }

                    // The id comes from the base GetConversationId with an empty-string argument.
                    _conversationDictionary.Add(this.ConversationIndex, this.GetConversationId(string.Empty));
                }
            }
        }

        private void SetConversationIdForResponseItem()
        {
            // The length check keeps Substring from getting a negative length. An index of 10
            // characters or fewer is skipped, so 10 characters would leave an empty key.
            if (this.IsNewResponseItem() && this.ConversationIndex.Length > 10)
            {
                // Drops the last 10 characters: a 54-character response index gives its first 44
                // characters as the lookup key. That is the index of the request the response
                // extends.
                var requestConversationIndex = this.ConversationIndex.Substring(0, this.ConversationIndex.Length - 10);
                // The read happens outside the lock. With no matching request entry, the
                // response's conversation id is left unchanged.
                if (_conversationDictionary.TryGetValue(requestConversationIndex, out string conversationId))
                {
                    this.SetNdConversationId(conversationId, false);
                }
            }
        }
    }
}
