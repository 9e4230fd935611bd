/*
 * Declares document operations for extensibility callers: save, check-in, check-out, download,
 * import and profile editing. Results come back through events whose handler types come from the
 * COM interfaces namespace. Import reports through two events, one per imported document and one
 * when all imports finish. GetLocalDocumentInfo and CheckSaveResult return their results directly
 * instead.
 */
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.Common.Contracts.Interfaces;

public interface IExtensibilityProvider
{
    event SaveResultEventHandler SaveResultEvent;

    event CheckInResultEventHandler CheckInResultEvent;

    /// <summary>
    /// Unlike the other events, check-out uses ProcessDocumentEventHandler.
    /// </summary>
    event ProcessDocumentEventHandler CheckOutResultEvent;

    event DownloadResultEventHandler DownloadResultEvent;

    event DocumentImportedEventHandler DocumentImportedEvent;

    event DocumentsImportFinishedEventHandler DocumentsImportFinishedEvent;

    event EditProfileEventHandler EditProfileResultEvent;

    /// <summary>
    /// The authorization context is set through this method, not passed to each operation.
    /// </summary>
    void SetAuthorizationContext(IAuthorizationContext context);

    /// <summary>
    /// Both addToRecents and raiseEvent default to true.
    /// </summary>
    void Save(string fileName, bool addToRecents = true, bool raiseEvent = true);

    void Checkin(string filePath);

    void Checkout(string id, int? version = null, bool addToRecents = true);

    IDocumentInfo GetLocalDocumentInfo(string fullFileName);

    void Download(string localFolderPath, string docID, int? version = null, bool addToRecents = true);

    void Import(IImportDocumentsRequestCollection importRequests);

    ISaveResult CheckSaveResult();

    void EditProfile(string docID, IProfileAttributesCollection attributes);
}
