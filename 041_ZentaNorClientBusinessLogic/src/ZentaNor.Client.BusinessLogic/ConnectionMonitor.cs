/*
 * Tracks whether the client can reach the ZentaNor service and publishes the result as a
 * ConnectionToZentaNorState through a BehaviorSubject. StartTrackConnectionState wires logout,
 * unauthentication, echoing and offline-mode messages, plus the network availability observable,
 * into that subject. A failed operation or a lost network switches the state to Disconnected and
 * starts a 2-second timer that pings until the state is Connected or LoggedOut, or offline mode is
 * on. Each network change also gets a new eventId and is pushed as a
 * SystemInternetConnectionStateChangedMessage. A 3-second timer re-pushes that message until every
 * subscriber registered through AddConnectionStateSubscriber reports that eventId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Subjects;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Rest.Contracts.Controllers.V1;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Models;
using System.Reactive.Linq;

namespace ZentaNor.Client.BusinessLogic
{
    public class ConnectionMonitor : IConnectionMonitor
    {
        /// <summary>
        /// Period of the retry timer that re-runs CheckState while the state stays Disconnected.
        /// </summary>
        private const int CheckConnectionIntervalSeconds = 2;
        /// <summary>
        /// Period of the timer that re-pushes the latest connection message while any subscriber
        /// lags behind eventId.
        /// </summary>
        private const int CheckConnectionForSubscribersSeconds = 3;

        private readonly IInternetConnectionAdapter internetConnectionAdapter;
        private readonly IEventStream eventStream;
        private readonly IExceptionLogger logger;
        private readonly INetworkAvailabilityObservableProvider networkUnavailableObservableProvider;
        private readonly IScheduler asyncScheduler;
        private readonly IUser user;

        /// <summary>
        /// Starts as Connected, so GetCurrentConnectionState reports Connected until
        /// StartTrackConnectionState sets a real value.
        /// </summary>
        private readonly BehaviorSubject<ConnectionToZentaNorState> connectionStateChangedSubject =
            new BehaviorSubject<ConnectionToZentaNorState>(ConnectionToZentaNorState.Connected);

        /// <summary>
        /// Handle of the 2-second retry timer; null means no timer is running, which
        /// StartCheckInterval relies on to keep at most one.
        /// </summary>
        private IDisposable connectionTrackDisposable;
        private IDisposable allActiveConnectionsLostDisposable;
        private IDisposable connectionStateChangedDisposable;
        private IDisposable connectionCheckDisposable;
        private List<IDisposable> eventStreamSubscriptions;

        private volatile bool isLoggedIn;
        private volatile bool isOfflineMode;

        /// <summary>
        /// Maps each subscriber name to the last eventId it reported; a repeated name overwrites
        /// its earlier entry.
        /// </summary>
        private Dictionary<string, Guid> connectionSubscribers;
        /// <summary>
        /// Id of the latest network availability change, replaced by a new Guid on each change and
        /// stamped on every pushed connection message.
        /// </summary>
        private Guid eventId;
        /// <summary>
        /// Guards connectionSubscribers and connectionTrackDisposable between scheduler timer
        /// callbacks and outside callers.
        /// </summary>
        private readonly object locker = new object();

        public ConnectionMonitor(IInternetConnectionAdapter internetConnectionAdapter,
            IEventStream eventStream,
            IExceptionLogger logger,
            INetworkAvailabilityObservableProvider networkUnavailableObservableProvider,
            IScheduler asyncScheduler,
            IUser user)
        {
            this.internetConnectionAdapter = internetConnectionAdapter;
            this.eventStream = eventStream;
            this.logger = logger;
            this.networkUnavailableObservableProvider = networkUnavailableObservableProvider;
            this.asyncScheduler = asyncScheduler;
            this.user = user;
            eventStreamSubscriptions = new List<IDisposable>();
            connectionSubscribers = new Dictionary<string, Guid>();
        }

        public IObservable<ConnectionToZentaNorState> ConnectionStateChangedObservable
        {
            // DistinctUntilChanged hides repeated pushes of the same state, so Disconnected set
            // twice in a row reaches observers once, while GetCurrentConnectionState still reads
            // the subject's latest value.
            get { return connectionStateChangedSubject.DistinctUntilChanged(); }
        }

        private void CheckConnectionForSubscribers()
        {
            lock (locker)
            {
                // Re-pushes only while some subscriber has not recorded the current eventId; the
                // message keeps the same eventId but carries a fresh internet check.
                if (connectionSubscribers.Any(x => x.Value != eventId))
                {
                    eventStream.Push(new SystemInternetConnectionStateChangedMessage
                    {
                        IsInternetConnected = internetConnectionAdapter.IsInternetConnected(),
                        Id = eventId
                    });
                }
            }
        }

        private bool Ping()
        {
            // Reachability needs both a local internet connection and a GetUserInfo call that does
            // not end in CommunicationError; any other status, even a failure, counts as
            // reachable, and an exception is logged and counts as unreachable.
            try
            {
                if (!internetConnectionAdapter.IsInternetConnected())
                {
                    return false;
                }

                var result = user.GetUserInfo(null);
                return result.Status != OperationStatus.CommunicationError;
            }
            catch (Exception ex)
            {
                logger.Log(ex);
                return false;
            }
        }

        private void CheckState()
        {
            // Runs on each retry tick: logged out wins over everything, and while offline mode is
            // on the state is left as is and no ping is made.
            if (!isLoggedIn)
            {
                connectionStateChangedSubject.OnNext(ConnectionToZentaNorState.LoggedOut);
            }
            else if (!isOfflineMode)
            {
                connectionStateChangedSubject.OnNext(Ping()
                    ? ConnectionToZentaNorState.Connected
                    : ConnectionToZentaNorState.Disconnected);
            }

            // The timer keeps running only while the user is logged in, offline mode is off and
            // the state is still Disconnected.
            if (isOfflineMode || GetCurrentConnectionState() == ConnectionToZentaNorState.Connected ||
                GetCurrentConnectionState() == ConnectionToZentaNorState.LoggedOut)
            {
                StopCheckInterval();
            }
        }

        private void SetDisconnectedStateAndStartCheckInterval()
        {
            // Logged-out or offline sessions never enter Disconnected here, so neither the state
            // nor the timer changes.
            if (!isLoggedIn || isOfflineMode)
            {
                return;
            }

            connectionStateChangedSubject.OnNext(ConnectionToZentaNorState.Disconnected);
            StartCheckInterval();
        }

        private void StartCheckInterval()
        {
            lock (locker)
            {
                // Repeated calls while a timer runs keep the existing timer instead of stacking a
                // second one.
                if (connectionTrackDisposable == null)
                {
                    connectionTrackDisposable = Observable.Interval(TimeSpan.FromSeconds(CheckConnectionIntervalSeconds), asyncScheduler).Subscribe(_ =>
                    {
                        CheckState();
                    });
                }
            }
        }

        private void StopCheckInterval()
        {
            lock (locker)
            {
                connectionTrackDisposable?.Dispose();
                // Clearing the field lets a later StartCheckInterval create a new timer.
                connectionTrackDisposable = null;
            }
        }

        private void SetInitialConnectionState()
        {
            // Uses only the local internet check, not a server ping, so Connected here can still
            // be overturned later by a failed operation.
            connectionStateChangedSubject.OnNext(internetConnectionAdapter.IsInternetConnected()
                ? ConnectionToZentaNorState.Connected
                : ConnectionToZentaNorState.Disconnected);
        }

        public void InvalidateInternetConnectionState()
        {
            // Reuses the current eventId instead of creating one, so subscribers that already hold
            // it are not marked as lagging.
            eventStream.Push(new SystemInternetConnectionStateChangedMessage { IsInternetConnected = internetConnectionAdapter.IsInternetConnected(), Id = eventId });
        }

        public void HandleOperationResultStatus(OperationStatus status)
        {
            // Only CommunicationError counts as a connection loss; every other status is ignored.
            if (status == OperationStatus.CommunicationError)
            {
                SetDisconnectedStateAndStartCheckInterval();
            }
        }

        public ConnectionToZentaNorState GetCurrentConnectionState()
        {
            return connectionStateChangedSubject.Value;
        }

        public void StartTrackConnectionState(bool isLoggedIn)
        {
            this.isLoggedIn = isLoggedIn;

            eventStreamSubscriptions.Add(eventStream.Of<LogoutMessage>().Subscribe((LogoutMessage message) =>
            {
                this.isLoggedIn = false;
                connectionStateChangedSubject.OnNext(ConnectionToZentaNorState.LoggedOut);
            }));

            eventStreamSubscriptions.Add(eventStream.Of<UnauthenticatedMessage>().Subscribe((UnauthenticatedMessage _) =>
            {
                this.isLoggedIn = false;
                connectionStateChangedSubject.OnNext(ConnectionToZentaNorState.LoggedOut);
            }));

            // Only the Echoed state marks a login, and the connection state is recomputed only if
            // it was LoggedOut.
            eventStreamSubscriptions.Add(eventStream.Of<EchoingStateMessage>().Where(m => m.State == EchoingState.Echoed).Subscribe((EchoingStateMessage m) =>
            {
                this.isLoggedIn = true;
                if (GetCurrentConnectionState() == ConnectionToZentaNorState.LoggedOut)
                {
                    SetInitialConnectionState();
                }
            }));

            eventStreamSubscriptions.Add(eventStream.Of<OfflineModeChangedMessage>().Subscribe(message =>
            {
                isOfflineMode = message.IsOfflineMode;
                if (isOfflineMode)
                {
                    StopCheckInterval();
                }
                else
                {
                    // Leaving offline mode pings at once instead of waiting for a tick, and starts
                    // the retry timer only if that ping fails.
                    if (GetCurrentConnectionState() != ConnectionToZentaNorState.LoggedOut)
                    {
                        var state = Ping()
                            ? ConnectionToZentaNorState.Connected
                            : ConnectionToZentaNorState.Disconnected;

                        connectionStateChangedSubject.OnNext(state);
                        if (state == ConnectionToZentaNorState.Disconnected)
                        {
                            StartCheckInterval();
                        }
                    }
                }
            }));

            if (isLoggedIn)
            {
                SetInitialConnectionState();
            }
            else
            {
                connectionStateChangedSubject.OnNext(ConnectionToZentaNorState.LoggedOut);
            }

            // An initial Disconnected is pushed again, which DistinctUntilChanged hides from
            // observers, so the real effect of this call is starting the retry timer.
            if (GetCurrentConnectionState() == ConnectionToZentaNorState.Disconnected)
            {
                SetDisconnectedStateAndStartCheckInterval();
            }

            ConnectionStateChangedObservable.Subscribe(state => JournalHelper.AddRecord("Connection state changed: " + Enum.GetName(typeof(ConnectionToZentaNorState), state)));

            // The same availability observable is subscribed twice: once to react only to losses,
            // once to announce every change under a new eventId.
            IObservable<bool> observable = networkUnavailableObservableProvider.CreateNetworkAvailabilityObservable();
            allActiveConnectionsLostDisposable = observable
                .Where(isConnected => !isConnected)
                .Subscribe(_ =>
                {
                    SetDisconnectedStateAndStartCheckInterval();
                });

            connectionStateChangedDisposable = observable.Subscribe(isConnected =>
            {
                eventId = Guid.NewGuid();
                eventStream.Push(new SystemInternetConnectionStateChangedMessage { IsInternetConnected = isConnected, Id = eventId });
            });

            // Runs for the whole tracking session, independently of the retry timer.
            connectionCheckDisposable = Observable.Interval(TimeSpan.FromSeconds(CheckConnectionForSubscribersSeconds), asyncScheduler).Subscribe(_ =>
            {
                CheckConnectionForSubscribers();
            });
        }

        public void StopTrackConnectionState()
        {
            StopCheckInterval();
            allActiveConnectionsLostDisposable?.Dispose();
            connectionStateChangedDisposable?.Dispose();
            connectionCheckDisposable?.Dispose();
        }

        /// <summary>
        /// Subscribers call this with the eventId they handled; once every entry matches the
        /// current eventId, the 3-second re-push stops.
        /// </summary>
        public void AddConnectionStateSubscriber(string subsriber, Guid eventId)
        {
            lock (locker)
            {
                connectionSubscribers[subsriber] = eventId;
            }
        }
    }
}
