using System;
using System.Reactive;

namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    /// <summary>
    /// Each signal is a Unit with no payload, so only its arrival matters.
    /// </summary>
    public interface INetworkUnavailableObservableProvider
    {
        /// <summary>
        /// Creates an observable that signals when a network failure occurs.
        /// </summary>
        /// <returns>The observable object.</returns>
        IObservable<Unit> CreateNetworkUnavailableObservable();
    }
}
