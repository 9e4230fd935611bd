/*
 * Connection state to the server is available on request or as changes through an observable.
 * Operation statuses are fed in through HandleOperationResultStatus, and tracking is switched on
 * and off by the Start and Stop methods.
 */
using System;

using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Rest.Contracts.Enums;

namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface IConnectionMonitor
    {
        ConnectionToZentaNorState GetCurrentConnectionState();
        void HandleOperationResultStatus(OperationStatus status);
        IObservable<ConnectionToZentaNorState> ConnectionStateChangedObservable { get; }
        void StartTrackConnectionState(bool isLoggedIn);
        void StopTrackConnectionState();
        void AddConnectionStateSubscriber(string subsriber, Guid eventId);
        void InvalidateInternetConnectionState();
    }
}
