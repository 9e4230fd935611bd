/*
 * Groups the document, user, cabinet and DLP API parts behind one contract.
 */
namespace ZentaNor.NdClick.Contracts.Interfaces.Api
{
    public interface IApiClient
    {
        IDocument Document { get; }

        IUser User { get; }

        ICabinet Cabinet { get; }

        IDlp Dlp { get; }
    }
}
