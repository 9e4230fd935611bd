/*
 * Checkout contract whose check-in, checkout and version deletion are addressed by id, version and
 * user and return OperationResult values. The registration methods record new documents or new
 * versions without returning a result.
 */
using ZentaNor.Client.Common.Models;
using ZentaNor.Rest.Client;

namespace ZentaNor.Client.Common.Interfaces
{
    public interface ICheckoutManager
    {
        OperationResult<CheckinResult> Checkin(string id, int version, string user, bool close = false);

        OperationResult<bool> Checkout(string id, int version, string user, bool addToRecent, bool isReadOnly = false, bool isForceCheckout = false, bool persistCloseState = false);

        /// <summary>
        /// Same as the shorter overload, but it also receives DocumentInfo for the document being
        /// checked out.
        /// </summary>
        OperationResult<bool> Checkout(string id, int version, string user, DocumentInfo documentInfo, bool addToRecent, bool isReadOnly = false, bool isForceCheckout = false, bool persistCloseState = false);

        OperationResult DeleteDocumentVersion(string id, int version, string user);

        void RegisterNewDocument(string id, int version, string user);

        void SetClosedState(string id, int version, string user, bool isClosed);

        void RegisterNewVersionFromExisting(string id, int existingDocumentVersion, int newDocumentVersion, string user);
    }
}
