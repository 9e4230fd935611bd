/*
 * Contract for check-in, check-out and checkout records, keyed by document id, version number and
 * user. Results of the check-in, check-out and delete calls are wrapped in OperationResult.
 */
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Rest.Contracts.Models;

namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface ICheckoutManager
    {
        OperationResult<CheckinResult> Checkin(string id, int version, string user, bool close = false);
        OperationResult<bool> Checkout(
	        string id, int version, string user, bool addToRecent, bool isReadOnly = false, bool isForceCheckout = false, bool persistCloseState = false,
	        bool isPrintRequest = false);

		/// <summary>
		/// This overload inserts DocumentInfo after user and places
		/// returnActualResultIgnoreCheckoutRecords before isPrintRequest, so positional arguments
		/// shift between the overloads; naming the optional arguments avoids the mismatch.
		/// </summary>
		OperationResult<bool> Checkout(
	        string id, int version, string user, DocumentInfo documentInfo, bool addToRecent, bool isReadOnly = false, bool isForceCheckout = false, bool persistCloseState = false,
	        bool returnActualResultIgnoreCheckoutRecords = false, bool isPrintRequest = false);

		void CreateCheckoutRecord(string id, int version, string versionLabel, string user, bool isReadOnly = false, bool isForceCheckout = false, bool persistCloseState = false);
        OperationResult DeleteDocumentVersion(string id, int version, string user);
        void RegisterNewDocument(string id, int version, string versionLabel, string user);
        void SetClosedState(string id, int version, string user, bool isClosed);
        /// <summary>
        /// Takes both the existing and the new version number, plus the label for the new version.
        /// </summary>
        void RegisterNewVersionFromExisting(string id, int existingDocumentVersion, int newDocumentVersion, string newVersionLabel, string user);
    }
}
