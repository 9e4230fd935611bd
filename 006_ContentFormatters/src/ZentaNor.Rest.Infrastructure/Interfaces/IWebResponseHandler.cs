/*
 * Contract for code that sees each HTTP response before its status is evaluated.
 */
using System.Net.Http;

namespace ZentaNor.Rest.Infrastructure.Interfaces
{
    public interface IWebResponseHandler
    {
        void Handle(HttpResponseMessage message);
    }
}
