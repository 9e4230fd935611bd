/*
 * Gives each Outlook inspector that shows a mail item a wrapper holding an attachments container
 * for that e-mail. The wrapper listens for the inspector's Close event. On close it unhooks
 * itself, has the add-in drop the pending document attachments aimed at the container, disposes
 * the container and raises InspectorClosed.
 */
using System;
using System.Collections.Generic;
using Microsoft.Office.Interop.Outlook;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.OutlookAddIn.Interfaces;

namespace ZentaNor.Client.OutlookAddIn.InspectorWrappers
{
    /// <summary>
    /// Makes the wrapper ThisAddIn keeps for each Outlook inspector that shows an e-mail (written from ThisAddIn's call;
    /// other inspectors, of appointments, contacts or tasks, get none).
    /// </summary>
    public static class InspectorWrapperFactory
    {
        public static IInspectorWrapper Create(Inspector inspector, IExceptionLogger exceptionLogger, IEventStream globalEvents,
            OutlookAddIn outlookAddIn, IMarshalWrapper marshalWrapper)
        {
            // A null inspector leaves item null, so it too yields null instead of a wrapper.
            object item = inspector?.CurrentItem;
            if (!(item is MailItem))
            {
                return null;
            }

            return new InspectorWrapper(inspector, item, exceptionLogger, globalEvents, outlookAddIn, marshalWrapper);
        }
    }

    /// <summary>An e-mail's inspector: the e-mail that documents are attached to, its suggested locations, its closing.</summary>
    public class InspectorWrapper : IInspectorWrapper
    {
        private readonly IExceptionLogger exceptionLogger;
        private readonly OutlookAddIn outlookAddIn;
        private readonly InspectorEvents_10_Event inspectorEvents;
        private AttachmentsContainer attachmentsContainer;

        public InspectorWrapper(Inspector inspector, object item, IExceptionLogger exceptionLogger, IEventStream globalEvents,
            OutlookAddIn outlookAddIn, IMarshalWrapper marshalWrapper)
        {
            Inspector = inspector;
            Id = Guid.NewGuid();
            this.exceptionLogger = exceptionLogger;
            this.outlookAddIn = outlookAddIn;

            // The Word editor is passed as a delegate, so it is read from the inspector when the
            // container needs it, not at construction.
            attachmentsContainer = new AttachmentsContainer(exceptionLogger, marshalWrapper,
                outlookAddIn.Container.Resolve<IEmailAttachmentsRegistrationHelper>(), new OutlookWin32Window(inspector), item,
                () => inspector.WordEditor);

            // Without the events interface no Close handler is attached, so the container is never
            // disposed here and InspectorClosed never fires.
            inspectorEvents = inspector as InspectorEvents_10_Event;
            if (inspectorEvents != null)
            {
                inspectorEvents.Close += OnInspectorClose;
            }
        }

        public event EventHandler<WrapperEventArgs> InspectorClosed;

        public Inspector Inspector { get; }

        public IAttachmentsContainer AttachmentsContainer => attachmentsContainer;

        public Guid Id { get; }

        public string SuggestiveLocationEmail { get; set; }

        public string EmailSubject { get; set; }

        public List<RecentLocationStorageInfo> SuggestiveLocations { get; set; }

        /// <summary>Sends the inspector's e-mail as Outlook's Send button does.</summary>
        public void CallOutlookSend()
        {
            // The send is made through dynamic dispatch on the current item, inside the exception
            // logger's Process.
            exceptionLogger.Process(() => ((dynamic)Inspector.CurrentItem).Send());
        }

        private void OnInspectorClose()
        {
            if (inspectorEvents != null)
            {
                // Unhooking first keeps a repeated Close from running the cleanup twice.
                inspectorEvents.Close -= OnInspectorClose;
            }

            if (attachmentsContainer != null)
            {
                // Pending downloads must drop this container before it is disposed, or a finished
                // download would still try to attach to it.
                outlookAddIn.CancelAttachingFiles(attachmentsContainer);
                attachmentsContainer.Dispose();
                // Null marks the container as released, and AttachmentsContainer then returns
                // null.
                attachmentsContainer = null;
            }

            InspectorClosed?.Invoke(this, new WrapperEventArgs());
        }
    }
}
