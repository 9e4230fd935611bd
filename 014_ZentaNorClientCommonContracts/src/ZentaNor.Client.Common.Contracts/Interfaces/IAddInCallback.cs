/*
 * WCF operation contracts that report login, upload, offline-mode and connection changes, and that
 * request a file move.
 */
using System.ServiceModel;

using ZentaNor.Client.Common.Contracts.Models.Messages;

namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface IAddInCallback
    {
        #pragma warning disable CA1716
        [OperationContract]
        bool MoveTo(string localFileName, string newFileName);
        #pragma warning restore

        /// <summary>
        /// Without IsOneWay, each void operation is still request-reply, so the caller waits until
        /// it returns.
        /// </summary>
        [OperationContract]
        void LoginStatusChanged(bool loginState);

        [OperationContract]
        void DocumentUploaded(DocumentUploadedMessage message);

        [OperationContract]
        void OfflineModeChanged(OfflineModeChangedMessage message);

        [OperationContract]
        void InternetConnectionStateChanged(SystemInternetConnectionStateChangedMessage message);
    }
}
