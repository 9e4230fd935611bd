/*
 * Contract for turning a request's body parameters into HTTP content.
 */
using System.Collections.Generic;
using System.Net.Http;

namespace ZentaNor.Rest.Infrastructure.Interfaces
{
    public interface IContentFormatter
    {
        HttpContent GetContent(IEnumerable<IRequestParameter> parameters);
    }
}
