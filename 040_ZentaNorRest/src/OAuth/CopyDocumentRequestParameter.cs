/*
 * Wraps a CopyDocumentRequest as the request parameter named "request" and hands the object to the
 * shared base class.
 */
using ZentaNor.Rest.Contracts.Models.V2;
using ZentaNor.Rest.Infrastructure.RequestParameters;

namespace ZentaNor.Rest.V2.Parameters
{
    public class CopyDocumentRequestParameter : RequestParameter<CopyDocumentRequest>
    {
        public CopyDocumentRequestParameter(CopyDocumentRequest request) : base("request", request, false)
        {
        }
    }
}
