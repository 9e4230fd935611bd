/*
 * Exposes the ndThread document controller through one settable, constructor-injected IDocument
 * property.
 */
using ZentaNor.Rest.Contracts.Controllers.NdThread;

namespace ZentaNor.Rest.NdThread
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
