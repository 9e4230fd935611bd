/*
 * Extensibility contract built on COM-facing types: callers set an authorization context and
 * invoke save, check-in, check-out, download, import and profile-edit operations, and seven events
 * plus CheckSaveResult carry the outcomes back. GetLocalDocumentInfo reads information about an
 * already local file by its full name.
 */
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.Common.Interfaces
{
    public interface IExtensibilityProvider
    {
        event SaveResultEventHandler SaveResultEvent;

        event CheckInResultEventHandler CheckInResultEvent;

        /// <summary>
        /// Check-out results use a ProcessDocumentEventHandler rather than a handler type named for
        /// check-out, unlike the other result events.
        /// </summary>
        event ProcessDocumentEventHandler CheckOutResultEvent;

        event DownloadResultEventHandler DownloadResultEvent;

        event DocumentImportedEventHandler DocumentImportedEvent;

        event DocumentsImportFinishedEventHandler DocumentsImportFinishedEvent;

        event EditProfileEventHandler EditProfileResultEvent;

        void SetAuthorizationContext(IAuthorizationContext context);

        /// <summary>
        /// JournalMethod tags the journaled operations, and JournalParameter gives chosen
        /// parameters a label such as "file", "doc id" or "doc version"; untagged parameters like
        /// addToRecents and raiseEvent carry no label.
        /// </summary>
        [JournalMethod]
        void Save([JournalParameter(Name = "file")] string fileName, bool addToRecents = true, bool raiseEvent = true);

        [JournalMethod]
        void Checkin([JournalParameter(Name = "file")]string filePath);

        [JournalMethod]
        void Checkout([JournalParameter(Name = "doc id")]string id, [JournalParameter(Name = "doc version")]int? version = null, bool addToRecents = true);

        IDocumentInfo GetLocalDocumentInfo(string fullFileName);

        [JournalMethod]
        void Download(string localFolderPath, [JournalParameter(Name = "doc id")]string docID, [JournalParameter(Name = "doc version")]int? version = null, bool addToRecents = true);

        [JournalMethod]
        void Import(IImportDocumentsRequestCollection importRequests);

        ISaveResult CheckSaveResult();

        [JournalMethod]
        void EditProfile([JournalParameter(Name = "doc id")]string docID, IProfileAttributesCollection attributes);
    }
}
