/*
 * Exposes document-opening, cabinet, attachment, user and permission operations by forwarding each
 * call to a client through the base-class helpers CallService and CallServiceWithResult. Each
 * method captures its arguments in a lambda and hands it to one of those helpers, so any handling
 * around the call is whatever those helpers do. The class adds no checks or state of its own.
 */
#region

using System.Collections.Generic;
using DecoratorAddin.Decorators;
using ZentaNor.Client.AddIn.Dal.EchoingService;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Infrastructure.ObtainDocument;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Decorators.Contract;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using CabinetInfo = ZentaNor.Client.Common.Contracts.Models.CabinetInfo;
using NavigationSettings = ZentaNor.Client.Common.Contracts.Models.NavigationSettings;

#endregion

namespace ZentaNor.Client.AddIn.Dal
{
    public partial class EchoingServiceAdapter : EchoingServiceAdapterBase, IEchoingServiceAdapter, IAreaAwareClass
    {
        #region Public Methods

        public void OpenDocument(ObtainDocumentWorkerRequest request)
        {
            // The request goes through unchanged, and nothing is returned to the caller.
            CallService(client => client.OpenDocument(request));
        }

        public void OpenDocuments(List<ObtainDocumentWorkerRequest> requests)
        {
            // The list is passed as is, without a null or empty check here.
            CallService(client => client.OpenDocuments(requests));
        }

        public void OpenReadOnlyAttachments(List<ObtainDocumentWorkerRequest> attachmentRequests)
        {
            CallService(client => client.OpenReadOnlyAttachments(attachmentRequests));
        }

        public OperationResult<NdCabinetSettings> GetCabinetSettings(string cabinetId)
        {
            return CallServiceWithResult(client => client.GetCabinetSettings(cabinetId));
        }

        /// <summary>
        /// Because of the using alias, CabinetInfo here means the Common.Contracts model.
        /// </summary>
        public OperationResult<CabinetInfo> GetCabinetInfo(string id)
        {
            return CallServiceWithResult(client => client.GetCabinetInfo(id));
        }

        /// <summary>
        /// Unlike the OperationResult methods here, this and GetNavigationSettings return the
        /// client's value unwrapped.
        /// </summary>
        public string CreateUniqueAttachmentByNameAndSource(CreateUniqueAttachmentRequest request)
        {
            return CallServiceWithResult(client => client.CreateUniqueAttachmentByNameAndSource(request));
        }

        public OperationResult<string> GetCurrentUserId()
        {
            return CallServiceWithResult(client => client.GetCurrentUserId());
        }

        public NavigationSettings GetNavigationSettings()
        {
            return CallServiceWithResult(client => client.GetNavigationSettings());
        }

        public OperationResult<List<NdDocumentPermission>> GetItemPermissions(StorageItemInfo itemInfo)
        {
            return CallServiceWithResult(client => client.GetItemPermissions(itemInfo));
        }

        #endregion
    }
}
