/*
 * Extends the Impl5 utilities with the unsaved-changes result. The extra helper is not passed to
 * the base; it only gets a handler here.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.Common.Infrastructure
{
    public class RenviDexAddInUtilitiesImpl6 : RenviDexAddInUtilitiesImpl5, IRenviDexAddInUtilitiesImpl6
    {
        public RenviDexAddInUtilitiesImpl6(Contracts.netfx.System.Reactive.IEventStream eventStream, IExceptionLogger exceptionLogger, IEchoingServiceAdapter echoingServiceAdapter, IFileInfoHelper fileInfoHelper, IUnsavedChangesEventsHelper unsavedChangesEventsHelper)
            : base(eventStream, exceptionLogger, echoingServiceAdapter, fileInfoHelper)
        {
            // The lambda reads the event when the helper calls it, so later subscribers still
            // receive results, and with none attached the result is dropped.
            unsavedChangesEventsHelper.SetHandler(args => NdUnsavedChangesResultEvent?.Invoke(this, args));
        }

        public event NdUnsavedChangesResultEventHandler NdUnsavedChangesResultEvent;
    }
}
