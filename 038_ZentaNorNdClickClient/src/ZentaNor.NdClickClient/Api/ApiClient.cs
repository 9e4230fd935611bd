/*
 * Bundles the document, user, cabinet and DLP API parts given to the constructor into one object,
 * with no logic of its own.
 */
using ZentaNor.NdClick.Contracts.Interfaces.Api;

namespace ZentaNor.NdClickClient.Api
{
    public class ApiClient : IApiClient
    {
        public ApiClient(IDocument document, IUser user, ICabinet cabinet, IDlp dlp)
        {
            Document = document;
            User = user;
            Cabinet = cabinet;
            Dlp = dlp;
        }

        public IDocument Document { get; }

        public IUser User { get; }

        public ICabinet Cabinet { get; }

        public IDlp Dlp { get; }
    }
}
