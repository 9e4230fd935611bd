/*
 * Declares the late-bound callback interface for the open-and-select dialog with attachments, with
 * three callbacks, each taking a sender object and an event argument under a fixed DispId.
 */
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Interfaces;
using System;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(true)]
    [Guid("546022A4-6B40-4979-99D0-8168D5765075")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDocumentOpenDialogWithAttachmentsEvents
    {
        [DispId(1)]
        void OpenResultEvent(object sender, IProcessDocumentOrAttachmentEventArg arg);

        [DispId(2)]
        void SelectResultEvent(object sender, ISelectDocumentOrAttachmentEventArg arg);

        /// <summary>
        /// Takes the same argument type as OpenResultEvent, so only the DispId tells the two
        /// callbacks apart.
        /// </summary>
        [DispId(3)]
        void OpenReadOnlyPdfResultEvent(object sender, IProcessDocumentOrAttachmentEventArg arg);
    }
}
