/*
 * Publishes events by type and exposes each type as an observable through Of.
 */
using System;

namespace System.Reactive
{
    public interface IEventStream
    {
        void Push<TEvent>(TEvent @event);

        void Push<TEvent>(IEventPattern<TEvent> @event);

        IObservable<TEvent> Of<TEvent>();
    }
}
