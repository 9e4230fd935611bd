/*
 * Creates an observable of Unit, a stream whose items carry no data beyond their arrival.
 */
using System;
using System.Reactive;

namespace ZentaNor.Client.Common.Interfaces
{
    public interface INetworkUnavailableObservableProvider
    {
        IObservable<Unit> CreateNetworkUnavailableObservable();
    }
}
