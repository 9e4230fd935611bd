using ZentaNor.Rest.Contracts.Controllers.ndThread;

namespace ZentaNor.Rest.ndThread
{
    public class NdThreadFacade : INdThreadFacade
    {
        public NdThreadFacade(IDocument document)
        {
            Document = document;
        }

        public IDocument Document { get; set; }
    }
}
