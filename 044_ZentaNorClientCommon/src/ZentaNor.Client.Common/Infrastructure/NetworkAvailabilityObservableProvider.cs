/*
 * Produces one observable of connectivity changes from two static NetworkChange events. An
 * availability change pushes its own IsAvailable flag, and an address change pushes a fresh check
 * from IInternetConnectionAdapter; both are merged into one stream.
 */
using System;
using System.Net.NetworkInformation;
using System.Reactive.Linq;
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.Client.Common.Infrastructure
{
    public class NetworkAvailabilityObservableProvider : INetworkAvailabilityObservableProvider
    {
        private readonly IInternetConnectionAdapter internetConnectionAdapter;

        public NetworkAvailabilityObservableProvider(IInternetConnectionAdapter internetConnectionAdapter)
        {
            this.internetConnectionAdapter = internetConnectionAdapter;
        }
        
        public IObservable<bool> CreateNetworkAvailabilityObservable()
        {
            // FromEvent attaches the static handler on subscription and detaches it on dispose, so
            // each subscriber gets its own handler and no change is seen before subscribing.
            var networkAddressChangedObservable = Observable
                .FromEvent<NetworkAddressChangedEventHandler, EventArgs>(handler => (sender, args) => { handler(args); }, 
                    handler => NetworkChange.NetworkAddressChanged += handler, 
                    handler => NetworkChange.NetworkAddressChanged -= handler)
                .Select(args => this.internetConnectionAdapter.IsInternetConnected());

            // No scheduler or deduplication is applied, so consecutive values may repeat or
            // disagree between the two sources.
            return Observable.Merge(
                Observable
                    .FromEvent<NetworkAvailabilityChangedEventHandler, NetworkAvailabilityEventArgs>(handler => (sender, args) => { handler(args); },
                        handler => NetworkChange.NetworkAvailabilityChanged += handler,
                        handler => NetworkChange.NetworkAvailabilityChanged -= handler)
                    .Select(args => args.IsAvailable), 
                networkAddressChangedObservable)
                .Select(isInternetConnected => isInternetConnected);
        }
    }
}
