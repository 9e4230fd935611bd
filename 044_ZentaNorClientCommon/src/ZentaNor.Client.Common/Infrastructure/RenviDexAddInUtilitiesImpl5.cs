/*
 * Extends the Impl4 utilities with the NdBeforeBrowseEvent event and passes all four dependencies
 * to the base unchanged.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.Common.Infrastructure
{
    public class RenviDexAddInUtilitiesImpl5 : RenviDexAddInUtilitiesImpl4, IRenviDexAddInUtilitiesImpl5
    {
        public RenviDexAddInUtilitiesImpl5(Contracts.netfx.System.Reactive.IEventStream eventStream, IExceptionLogger exceptionLogger, IEchoingServiceAdapter echoingServiceAdapter, IFileInfoHelper fileInfoHelper)
            : base(eventStream, exceptionLogger, echoingServiceAdapter, fileInfoHelper)
        {
        }

        public event NdBeforeBrowseEventHandler NdBeforeBrowseEvent;
    }
}
