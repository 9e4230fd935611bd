/*
 * Adapts an Outlook appointment to the shared OutlookItem contract, so the base class can read,
 * save, close, delete and release it like other item kinds. SetOutlookObject must be called first
 * to attach the appointment, and every member reads that one stored object. Most getters go
 * through GetSafe with a fallback of an empty string, null or a default value. UserProperties,
 * ResponseStatus, GetInspector, IsInConflictState, SaveOutlookItem and ReleaseOutlookItem use the
 * object directly.
 */
using Microsoft.Office.Interop.Outlook;
using ZentaNor.LorsaZa.Common.Interfaces;
using ZentaNor.LorsaZa.OutlookAddIn.Extensions;
using ZentaNor.LorsaZa.OutlookAddIn.Interfaces;
using System;
using Appointment = Microsoft.Office.Interop.Outlook.AppointmentItem;
using IExceptionLogger = ZentaNor.Client.Common.Contracts.Interfaces.IExceptionLogger;

namespace ZentaNor.LorsaZa.OutlookAddIn
{
    public class OutlookAppointmentItem : OutlookItem
    {
        public OutlookAppointmentItem(IExceptionLogger exceptionLogger, ISecurityProvider securityProvider, IOutlookApplicationService outlookApplicationService, IOutlookItemCreationService outlookItemCreationService, IAutoRefreshService autoRefreshService, IOutlookItemCheckingStateService outlookItemCheckingStateService, IOutlookItemHelper outlookItemHelper, IOutlookItemsStateService outlookItemsStateService) :
            base(exceptionLogger, securityProvider, outlookApplicationService, outlookItemCreationService, autoRefreshService, outlookItemCheckingStateService, outlookItemHelper, outlookItemsStateService)
        {
        }

        /// <summary>
        /// Null until SetOutlookObject runs; the members that read it directly would then throw a
        /// NullReferenceException.
        /// </summary>
        public Appointment OutlookObjectModelAppointmentItem { get; private set; }

        public override string EntryId => OutlookObjectModelAppointmentItem.GetSafe(x => x.EntryID, string.Empty);

        public override string MessageClass => OutlookObjectModelAppointmentItem.GetSafe(x => x.MessageClass, string.Empty);

        public override string Subject => OutlookObjectModelAppointmentItem.GetSafe(x => x.Subject, string.Empty);

        public override string Location => OutlookObjectModelAppointmentItem.GetSafe(x => x.Location, string.Empty);

        public override string ConversationIndex => OutlookObjectModelAppointmentItem.GetSafe(x => x.ConversationIndex, string.Empty);

        public override string Body
        {
            get { return OutlookObjectModelAppointmentItem.GetSafe(x => x.Body, string.Empty); }
        }

        /// <summary>
        /// Uses the creation time, not a send time, formatted with the sortable "s" pattern
        /// (yyyy-MM-ddTHH:mm:ss); the default(DateTime) fallback formats as the minimum DateTime
        /// value.
        /// </summary>
        public override string SentDate => string.Format("{0:s}", OutlookObjectModelAppointmentItem.GetSafe(x => x.CreationTime, default(DateTime)));

        public override PropertyAccessor PropertyAccessor
        {
            get { return OutlookObjectModelAppointmentItem.GetSafe(x => x.PropertyAccessor, null); }
        }

        public override Recipients Recipients
        {
            get { return OutlookObjectModelAppointmentItem.GetSafe(x => x.Recipients, null); }
        }

        public override Attachments Attachments
        {
            get { return OutlookObjectModelAppointmentItem.GetSafe(x => x.Attachments, null); }
        }

        /// <summary>
        /// The appointment's organizer stands in as the sender, obtained through GetOrganizer.
        /// </summary>
        public override AddressEntry Sender => OutlookObjectModelAppointmentItem.GetSafe(x => x.GetOrganizer(), null);

        /// <summary>
        /// Follows Sender, so with no organizer this is an empty string instead of null.
        /// </summary>
        public override string SenderEmailType => Sender?.Type ?? string.Empty;

        /// <summary>
        /// Appointments always report as not sent.
        /// </summary>
        public override bool Sent => false;

        public override Account SendUsingAccount
        {
            get { return OutlookObjectModelAppointmentItem.GetSafe(x => x.SendUsingAccount, null); }
        }

        public override NameSpace Session => OutlookObjectModelAppointmentItem.GetSafe(x => x.Session, null);

        /// <summary>
        /// The as cast gives null whenever the parent is not a Folder.
        /// </summary>
        public override Folder ParentFolder => OutlookObjectModelAppointmentItem.GetSafe(x => x.Parent, null) as Folder;

        /// <summary>
        /// Appointments have no folder for saved sent copies.
        /// </summary>
        public override Folder SaveSentMessageFolder => null;

        protected override UserProperties UserProperties
        {
            get { return OutlookObjectModelAppointmentItem.UserProperties; }
        }

        /// <summary>
        /// Like SenderEmailType, falls back to an empty string when there is no organizer.
        /// </summary>
        protected override string SenderEmailAddress => Sender?.Address ?? string.Empty;

        protected override OlSensitivity Sensitivity => OutlookObjectModelAppointmentItem.GetSafe(x => x.Sensitivity, OlSensitivity.olNormal);

        protected override OlResponseStatus ResponseStatus
        {
            get { return OutlookObjectModelAppointmentItem.ResponseStatus; }
        }

        public override void SetOutlookObject(object item)
        {
            // The direct cast throws InvalidCastException if the object is not an AppointmentItem,
            // leaving the previous value in place.
            OutlookObjectModelAppointmentItem = (Appointment) item;
        }

        public override Inspector GetInspector()
        {
            return OutlookObjectModelAppointmentItem.GetInspector;
        }

        public override void Delete()
        {
            try
            {
                // If Delete throws, the release below is skipped and the exception is only logged,
                // so the caller is not told.
                OutlookObjectModelAppointmentItem.Delete();
                ReleaseOutlookItem();
            }
            catch (Exception exception)
            {
                _exceptionLogger.Log(exception);
            }
        }

        public override bool IsInConflictState()
        {
            // Any entry in the Conflicts collection counts as a conflict.
            return OutlookObjectModelAppointmentItem.Conflicts.Count > 0;
        }

        protected override void ReleaseOutlookItem()
        {
            ReleaseComObject(OutlookObjectModelAppointmentItem);
        }

        protected override void SaveOutlookItem()
        {
            OutlookObjectModelAppointmentItem.Save();
        }

        protected override void Close(OlInspectorClose closeAction)
        {
            try
            {
                // COM failures while closing are swallowed without logging; other exceptions are
                // logged.
                OutlookObjectModelAppointmentItem.Close(closeAction);
            }
            catch (System.Runtime.InteropServices.COMException)
            {
            }
            catch (Exception exception)
            {
                _exceptionLogger.Log(exception);
            }
        }
    }
}
