/*
 * Builds one observable that signals each time the machine may have lost network access by merging
 * two system-wide network change events. Availability changes pass only when they report the
 * network as unavailable. Address changes pass only when the adapter then reports no internet
 * connection. Each signal carries no data.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Decorators;
using System;
using System.Net.NetworkInformation;
using System.Reactive;
using System.Reactive.Linq;
using ZentaNor.Decorators.DecoratorFactories;

namespace ZentaNor.Client.Common.Infrastructure
{
    public class NetworkUnavailableObservableProvider : INetworkUnavailableObservableProvider
    {
        private readonly IInternetConnectionAdapter internetConnectionAdapter;
        public NetworkUnavailableObservableProvider(IInternetConnectionAdapter internetConnectionAdapter)
        {
            this.internetConnectionAdapter = internetConnectionAdapter;
        }
        public IObservable<Unit> CreateNetworkUnavailableObservable()
        {
            // The adapter is asked at each address-change event, not at subscription, so each
            // change is judged by the connection state at that moment.
            var networkAddressChanged = Observable
                .FromEvent<NetworkAddressChangedEventHandler, EventArgs>(
                handler => (sender, args) => handler(args),
                handler => NetworkChange.NetworkAddressChanged += handler,
                handler => NetworkChange.NetworkAddressChanged -= handler)
                .Where(_ => !internetConnectionAdapter.IsInternetConnected());

            // Merge accepts both streams because NetworkAvailabilityEventArgs derives from
            // EventArgs; Select then drops the arguments so subscribers receive only Unit.
            return Observable
                .FromEvent<NetworkAvailabilityChangedEventHandler, NetworkAvailabilityEventArgs>(
                        handler => (sender, args) => handler(args),
                        handler => NetworkChange.NetworkAvailabilityChanged += handler,
                        handler => NetworkChange.NetworkAvailabilityChanged -= handler)
                    .Where(args => !args.IsAvailable)
                .Merge(networkAddressChanged)
                .Select(_ => new Unit());
        }

        private static Lazy<TraceLogCallDecorator> TraceLogCallDecorator = new Lazy<TraceLogCallDecorator>(DefaultFactory.GetDecorator<TraceLogCallDecorator>);
    }
}
