/*
 * Fourth revision of the callback interface. Ids 1 to 15 match IExtensibilityEvents3. Ids 16 and
 * 17 add third variants of the per-document import and import-completion callbacks, which take the
 * new IDocumentImportedEventArg3 and IDocumentsImportFinishedEventArg3 types.
 */
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(true)]
    [Guid("FC861ACE-A83A-4762-AC6B-6D41EB55E9EC")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IExtensibilityEvents4
    {
        [DispId(1)]
        void SaveResultEvent(object sender, ISaveEventArg arg);

        [DispId(2)]
        void CheckInResultEvent(object sender, ICheckInEventArg arg);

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

        [DispId(8)]
        void CheckOut2ResultEvent(object sender, IProcessDocumentEventArg arg);

        [DispId(9)]
        void Download2ResultEvent(object sender, IDownloadEventArg arg);

        [DispId(10)]
        void EditProfile2ResultEvent(object sender, IEditProfileEventArg arg);

        [DispId(11)]
        void CheckIn2ResultEvent(object sender, ICheckInEventArg arg);

        [DispId(12)]
        void DocumentImported2Event(object sender, IDocumentImportedEventArg arg);

        [DispId(13)]
        void DocumentsImportFinished2Event(object sender, IDocumentsImportFinishedEventArg arg);

        [DispId(14)]
        void Save2ResultEvent(object sender, ISaveEventArg arg);

        [DispId(15)]
        void CheckDeletedShellEvent(object sender, IDocumentDeletedShellEventArg arg);

        /// <summary>
        /// Unlike the second variants, this third variant switches to a dedicated argument type, so
        /// its handler cannot share a signature with DocumentImportedEvent.
        /// </summary>
        [DispId(16)]
        void DocumentImported3Event(object sender, IDocumentImportedEventArg3 arg);

        /// <summary>
        /// Pairs with DocumentImported3Event, mirroring the import and import-finished pairs at ids
        /// 5 and 6 and at ids 12 and 13.
        /// </summary>
        [DispId(17)]
        void DocumentsImportFinished3Event(object sender, IDocumentsImportFinishedEventArg3 arg);
    }
}
