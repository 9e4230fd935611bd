using System;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.Client.OutlookAddIn
{
    /// <summary>
    /// The e-mail (or inline response) that documents are attached to: its attachments added or removed invalidate the ribbon's
    /// attachment buttons; messages about it are shown over the Outlook window it is in.
    /// </summary>
    public partial class AttachmentsContainer
    {
        public AttachmentsContainer(IExceptionLogger exceptionLogger,
            IMarshalWrapper marshalWrapper,
            IEmailAttachmentsRegistrationHelper emailAttachmentsRegistrationHelper,
            IWin32Window ownerWindow,
            object outlookItem,
            Func<dynamic> retrieveEditorFunc)
        {
            this.exceptionLogger = exceptionLogger;
            this.marshalWrapper = marshalWrapper;
            this.emailAttachmentsRegistrationHelper = emailAttachmentsRegistrationHelper;
            this.retrieveEditorFunc = retrieveEditorFunc;
            showMessageAction = message => MessageBox.Show(ownerWindow, message);
            OutlookItem = outlookItem;

            if (outlookItem is ItemEvents_10_Event itemEvents)
            {
                itemEvents.AttachmentAdd += AttachmentAdded;
                itemEvents.AttachmentRemove += AttachmentRemoved;
            }
        }

        public void Dispose()
        {
            if (OutlookItem is ItemEvents_10_Event itemEvents)
            {
                itemEvents.AttachmentAdd -= AttachmentAdded;
                itemEvents.AttachmentRemove -= AttachmentRemoved;
            }

            OutlookItem = null;
        }
    }
}
