/*
 * Contract for getting an observable stream of boolean network-availability values.
 */
using System;

namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface INetworkAvailabilityObservableProvider
    {
        IObservable<bool> CreateNetworkAvailabilityObservable();
    }
}
