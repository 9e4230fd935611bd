/*
 * Exposes the echoing service's operations to the add-in. Each public method captures its
 * arguments in a lambda that makes one same-named client call, hands that lambda to
 * CallServiceWithResult and returns what it yields. The arguments reach the client only when the
 * lambda is invoked. This part of the partial class keeps no state of its own.
 */
using System.Collections.Generic;
using System.Linq;
using DecoratorAddin.Decorators;
using ZentaNor.Client.AddIn.Dal.EchoingService;
using ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Decorators.Contract;
using ZentaNor.EmailManagement.AttachMatch;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;

namespace ZentaNor.Client.AddIn.Dal
{
    public partial class EchoingServiceAdapter : EchoingServiceAdapterBase, IEchoingServiceAdapter, IAreaAwareClass
    {
        [BulkDecorator]
        public string GetHostName()
        {
            return CallServiceWithResult(client => client.GetHostName());
        }

        [OperationFromClassInstanceMethodAreaAttributeValue]
        [BulkDecorator]
        public DocumentEchoInfo GetDocumentEchoInfo(string fullFileName)
        {
            return CallServiceWithResult(client => client.GetDocumentEchoInfo(fullFileName));
        }

        [OperationFromClassInstanceMethodAreaAttributeValue]
        [BulkDecorator]
        public DocumentEchoInfo GetDocumentEchoInfoByIdAndVersion(string documentId, int versionNumber)
        {
            // The document id and version number are forwarded unchanged, with no range check
            // here, so zero or negative versions reach the client as given.
            return CallServiceWithResult(client => client.GetDocumentEchoInfoByIdAndVersion(documentId, versionNumber));
        }

        [OperationFromClassInstanceMethodAreaAttributeValue]
        [BulkDecorator]
        public DocumentEchoInfo ReadByLocalFileName(string filePath)
        {
            return CallServiceWithResult(client => client.ReadByLocalFileName(filePath));
        }

        [BulkDecorator]
        public StampLocation GetStampLocation()
        {
            return CallServiceWithResult(client => client.GetStampLocation());
        }

        [BulkDecorator]
        [OperationFromClassInstanceMethodAreaAttributeValue]
        public OperationResult<BaseAfterSaveCommand> Save(SaveModel  model)
        {
            // Save and SaveContent take the same SaveModel but invoke different client operations,
            // and both return an OperationResult typed on BaseAfterSaveCommand.
            return CallServiceWithResult(client => client.Save(model));
        }
        
        [BulkDecorator]
        [OperationFromClassInstanceMethodAreaAttributeValue]
        public OperationResult UpdateDocumentPermissions(
            string envelopeId, ICollection<NdDocumentPermission> permissions, bool? freezeAcl = null)
        {
            // ToList runs inside the lambda, so the permissions are copied into a list only when
            // the lambda is invoked, and a null collection throws ArgumentNullException at that
            // point. freezeAcl passes through as is, including null when the caller omits it.
            return CallServiceWithResult(client => client.UpdateDocumentPermissions(
                envelopeId, permissions.ToList(), freezeAcl));
        }
        
        [BulkDecorator]
        [OperationFromClassInstanceMethodAreaAttributeValue]
        public OperationResult UpdateContainerPermissions(string cabinetId, string containerId,
            ICollection<NdDocumentPermission> permissions)
        {
            // Same deferred list conversion as UpdateDocumentPermissions, with the cabinet and
            // container ids forwarded unchanged.
            return CallServiceWithResult(client => client.UpdateContainerPermissions(
                cabinetId, containerId, permissions.ToList()));
        }
        
        [BulkDecorator]
        [OperationFromClassInstanceMethodAreaAttributeValue]
        public OperationResult<BaseAfterSaveCommand> SaveContent(SaveModel  model)
        {
            return CallServiceWithResult(client => client.SaveContent(model));
        }
    }
}
