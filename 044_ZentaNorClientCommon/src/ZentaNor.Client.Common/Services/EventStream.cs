using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace System.Reactive
{
    /// <summary>
    /// The global event stream of the client: an event pushed to it reaches every subscriber of its type (or of a type it derives from).
    /// </summary>
    public class EventStream : IEventStream, ZentaNor.Client.Common.Contracts.netfx.System.Reactive.IEventStream
    {
        private readonly ISubject<object> events = Subject.Synchronize(new Subject<object>());

        public void Push<TEvent>(TEvent @event)
        {
            events.OnNext(@event);
        }

        public void Push<TEvent>(IEventPattern<TEvent> @event)
        {
            Push(@event.EventArgs);
        }

        public void Push<TEvent>(ZentaNor.Client.Common.Contracts.netfx.System.Reactive.IEventPattern<TEvent> @event)
        {
            Push(@event.EventArgs);
        }

        public IObservable<TEvent> Of<TEvent>()
        {
            return events.OfType<TEvent>();
        }
    }
}
