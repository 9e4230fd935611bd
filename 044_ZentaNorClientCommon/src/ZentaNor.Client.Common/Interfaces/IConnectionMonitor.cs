using System;

using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Rest.Client;

namespace ZentaNor.Client.Common.Interfaces
{
    /// <summary>
    /// Represents Internet connection monitor.
    /// </summary>
    public interface IConnectionMonitor
    {
        /// <summary>
        /// Gets current connection state
        /// </summary>
        ConnectionToZentaNorState GetCurrentConnectionState();

        /// <summary>
        /// Handle OperationResult status for changing internet connection state
        /// </summary>
        void HandleOperationResultStatus(OperationStatus status);

        /// <summary>
        /// Used for observing connection state changes
        /// </summary>
        IObservable<ConnectionToZentaNorState> ConnectionStateChangedObservable { get; }

        /// <summary>
        /// Start connection monitoring
        /// </summary>
        /// <param name="isLoggedIn">Indicate if user is logged or not</param>
        void StartTrackConnectionState(bool isLoggedIn);

        /// <summary>
        /// Stop connection monitoring
        /// </summary>
        void StopTrackConnectionState();
    }
}
