/*
 * Outgoing dispatch interface with one result callback per operation: save, check-in, check-out,
 * download, per-document import, import completion and profile edit. Each handler receives the
 * sender and a typed argument. Dispatch ids 1 to 7 identify the callbacks to late-bound sinks.
 */
using System;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(true)]
    [Guid("00BE5F69-009E-4DD7-9A3E-C5BBB9F9E07E")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IExtensibilityEvents
    {
        [DispId(1)]
        void SaveResultEvent(object sender, ISaveEventArg arg);

        [DispId(2)]
        void CheckInResultEvent(object sender, ICheckInEventArg arg);

        /// <summary>
        /// Check-out reports through the generic IProcessDocumentEventArg rather than a dedicated
        /// argument type.
        /// </summary>
        [DispId(3)]
        void CheckOutResultEvent(object sender, IProcessDocumentEventArg arg);

        [DispId(4)]
        void DownloadResultEvent(object sender, IDownloadEventArg arg);

        [DispId(5)]
        void DocumentImportedEvent(object sender, IDocumentImportedEventArg arg);

        [DispId(6)]
        void DocumentsImportFinishedEvent(object sender, IDocumentsImportFinishedEventArg arg);

        [DispId(7)]
        void EditProfileResultEvent(object sender, IEditProfileEventArg arg);
    }
}
