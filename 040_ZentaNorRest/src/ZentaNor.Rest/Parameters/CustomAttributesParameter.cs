/*
 * Sends a collection of document attributes under the name "customAttributes", passed to the base
 * unchanged.
 */
using System.Collections.Generic;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Infrastructure.RequestParameters;

namespace ZentaNor.Rest.V1.Parameters
{
    public class CustomAttributesParameter: RequestParameter<IEnumerable<NdDocumentAttribute>>
    {
        public CustomAttributesParameter(IEnumerable<NdDocumentAttribute> value) : base("customAttributes", value, false) { }
    }
}
