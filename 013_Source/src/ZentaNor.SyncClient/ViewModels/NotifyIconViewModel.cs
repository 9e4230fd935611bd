/*
 * Drives the tray icon of the sync client from the synchronization manager's state streams and
 * from global event messages. Initialize wires mouse handlers and merges the tracking, paused,
 * no-connection, circuit-breaker, login and sync-finished streams into one static-icon stream,
 * while a separate subscription starts a timer-driven frame animation whenever pull or push sync
 * begins. GetCurrentStateIconImage resolves competing states by a fixed priority and may itself
 * restart the animation. Icons are loaded lazily into a static cache shared by all instances.
 * Initialize must be called after construction.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading;
using System.Windows;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Messages;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing;
using ZentaNor.SyncClient.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Properties;
using ReactiveUI;

namespace ZentaNor.SyncClient.ViewModels
{
    public class NotifyIconViewModel : ReactiveObject, IDisposable
	{
		/// <summary>
		/// Keys into iconsUris and iconsCache; GetIcon returns null for any key not listed there.
		/// </summary>
		private const string SyncIconKey = "Synchronization";
        private const string SyncPausedIconKey = "SyncPaused";
        private const string SyncSuspendedIconKey = "SyncSuspended";
        private const string TrackingLocalChangesIconKey = "TrackingLocalChanges";
        private const string NoInternetConnectionIconKey = "NoInternetConnection";
        private const string NoLoggedInUserIconKey = "NoLoggedInUser";
        /// <summary>
        /// Frame keys of the rotating sync animation, played in the order given by
        /// syncIconAnimationKeys.
        /// </summary>
        private const string Animation1stSyncIconKey = "ndSync22";
        private const string Animation2stSyncIconKey = "ndSync45";
        private const string Animation3stSyncIconKey = "ndSync67";
        private const string Animation4stSyncIconKey = "ndSync90";
        private const string Animation5stSyncIconKey = "ndSync112";
        private const string Animation6stSyncIconKey = "ndSync135";
        private const string Animation7stSyncIconKey = "ndSync157";
        private const string Animation8stSyncIconKey = "ndSync180";
        private const string Animation9stSyncIconKey = "ndSync202";
        private const string Animation10stSyncIconKey = "ndSync225";
        private const string Animation11stSyncIconKey = "ndSync247";
        private const string Animation12stSyncIconKey = "ndSync270";
        private const string Animation13stSyncIconKey = "ndSync292";
        private const string Animation14stSyncIconKey = "ndSync315";
        private const string Animation15stSyncIconKey = "ndSync337";

        /// <summary>
        /// Milliseconds per animation frame; with 16 frames in syncIconAnimationKeys one full turn
        /// takes 16 × 70 = 1120 ms.
        /// </summary>
        private const int SyncIconAnimationInterval = 70;

        private readonly ISynchronizationManager synchronizationManager;
        private readonly IEventStream globalEvents;
        private readonly IExceptionLogger exceptionLogger;
        private readonly ITrayIcon trayIcon;
        private readonly IActivityListPresenter activityListPresenter;
        private readonly Lazy<IObservable<Icon>> syncIconAnimationObservable;
        private readonly IActionLogger actionLogger;

        /// <summary>
        /// Static, so filled once by the static constructor and shared by every instance.
        /// </summary>
        private static Dictionary<string, string> iconsUris;
        private static Dictionary<string, Lazy<Icon>> iconsCache;
        private static List<string> syncIconAnimationKeys;

        /// <summary>
        /// Position in syncIconAnimationKeys; reset to 0 on the UI side and advanced on the timer
        /// thread.
        /// </summary>
        private int animateIndex;
        /// <summary>
        /// Replaced on every animation start; a cancelled source means no animation is running.
        /// </summary>
        private CancellationTokenSource syncIconAnimationCancellationTokenSource;

        static NotifyIconViewModel()
        {
            // Order matters: InitializeIconsCache iterates iconsUris, so that dictionary must
            // exist first.
            InitializeIconsUris();
            InitializeSyncIconAnimationKeys();
            InitializeIconsCache();
        }

        public NotifyIconViewModel(IEventStream globalEvents, ISynchronizationManager synchronizationManager,
           ITrayIcon trayIcon, IActivityListPresenter activityListPresenter, IExceptionLogger exceptionLogger, IActionLogger actionLogger)
        {
            this.globalEvents = globalEvents;
            this.exceptionLogger = exceptionLogger;
            this.synchronizationManager = synchronizationManager;
            this.trayIcon = trayIcon;
            this.activityListPresenter = activityListPresenter;
            this.actionLogger = actionLogger;
            // Created with a zero delay so it counts as cancelled almost at once, letting
            // GetCurrentStateIconImage treat the animation as stopped before one has ever started.
            syncIconAnimationCancellationTokenSource = new CancellationTokenSource(0);
            // Deferred so the timer pipeline is built only on the first AnimateSyncIcon call.
            syncIconAnimationObservable = new Lazy<IObservable<Icon>>(GetSyncIconAnimationObservable);
        }

        public void Initialize()
        {
            trayIcon.ToolTip = Resources.NdSyncMessageBoxCaption;
            trayIcon.MouseClick += TrayIconMouseClick;
            trayIcon.MouseDoubleClick += TrayIconMouseDoubleClick;

            // Each flag stream maps true to its own icon and false to a recomputed current icon,
            // so clearing one condition falls back to whichever other state still holds by
            // priority.
            var trackingLocalChanges = synchronizationManager.TrackingLocalChangesObservable
                .Select(isTrackingLocalChanges => isTrackingLocalChanges ? GetIcon(TrackingLocalChangesIconKey) : GetCurrentStateIconImage());

            var syncPaused = synchronizationManager.SyncPausedObservable
                .Select(isSyncPaused => isSyncPaused ? GetIcon(SyncPausedIconKey) : GetCurrentStateIconImage());

            var internetConnectionAbsent = synchronizationManager.InternetConnectionAbsentObservable
                .Select(isInternetAbsent => isInternetAbsent ? GetIcon(NoInternetConnectionIconKey) : GetCurrentStateIconImage());

            var circuitBreakerTriggeredObservable = globalEvents.Of<CircuitBreakerStateMessage>()
                .Select(message => message.IsTriggered)
                .Select(isCircuitBreakerTriggered => isCircuitBreakerTriggered ? GetIcon(SyncSuspendedIconKey) : GetCurrentStateIconImage());

            // Unlike the other flags, login state picks its icon directly without consulting the
            // other states.
            var userNotLoggedIn = synchronizationManager.UserLoggedInObservable
                .Select(isUserLoggedIn => GetIcon(isUserLoggedIn ? SyncIconKey : NoLoggedInUserIconKey));

            // CombineLatest emits only after both pull and push streams have produced a value;
            // DistinctUntilChanged keeps repeated values from restarting the animation or
            // refreshing the icon.
            var syncInProgressObservable = synchronizationManager.PullSyncInProgressObservable
                .CombineLatest(synchronizationManager.PushSyncInProgressObservable, (isPullSyncInProgress, isPushSyncInProgress) => isPullSyncInProgress || isPushSyncInProgress).DistinctUntilChanged();

            var syncFinished = syncInProgressObservable
                .Where(isSyncInProgress => !isSyncInProgress)
                .Select(_ => GetCurrentStateIconImage());

            // StartWith shows the not-logged-in icon before any state arrives. Nulls, which
            // GetCurrentStateIconImage returns while sync runs, are dropped before the Do step, so
            // they never cancel the animation that call may just have started.
            Observable.Merge(
                    trackingLocalChanges,
                    syncPaused,
                    internetConnectionAbsent,
                    circuitBreakerTriggeredObservable,
                    userNotLoggedIn,
                    syncFinished
                )
               .StartWith(GetIcon(NoLoggedInUserIconKey))
               .Where(iconImage => iconImage != null)
               .Do(_ => CancelSyncIconAnimation())
               .SubscribeUISafe(UpdateTrayIcon, exceptionLogger);

            // Each transition into pull or push sync starts a fresh animation subscription.
            syncInProgressObservable
                .Where(isSyncInProgress => isSyncInProgress)
                .Subscribe(_ => AnimateSyncIcon());

            globalEvents.Of<ShowStandardBalloonMessage>()
               .SubscribeUISafe(ShowBalloonNotification, exceptionLogger);

            globalEvents.Of<LogoutMessage>()
                .SubscribeUISafe(_ => OnLogout(), exceptionLogger);
        }

        private static void CloseAllWindows()
        {
            // Copied to an array because closing a window removes it from the live collection
            // being enumerated.
            var windows = new Window[System.Windows.Application.Current.Windows.Count];
            System.Windows.Application.Current.Windows.CopyTo(windows, 0);
            // False sorts before true, so owned windows close before the ownerless windows that
            // own them.
            foreach (var window in windows.OrderBy(w => w.Owner == null))
                window.Close();
        }

        /// <summary>
        /// The no-connection and not-logged-in keys point to the same file, so those two states
        /// look alike in the tray.
        /// </summary>
        private static void InitializeIconsUris() => iconsUris = new Dictionary<string, string> {
            { SyncPausedIconKey, "pack://application:,,,/ZentaNor;component/Icons/Pause.ico" },
            { SyncSuspendedIconKey, "pack://application:,,,/ZentaNor;component/Icons/Sync suspended.ico" },
            { SyncIconKey, "pack://application:,,,/ZentaNor;component/Icons/NDSync.ico" },
            { NoInternetConnectionIconKey, "pack://application:,,,/ZentaNor;component/Icons/NDSyncTransparent.ico" },
            { NoLoggedInUserIconKey, "pack://application:,,,/ZentaNor;component/Icons/NDSyncTransparent.ico" },
            { TrackingLocalChangesIconKey, "pack://application:,,,/ZentaNor;component/Icons/Tracking local changes.ico" },
            { Animation1stSyncIconKey, "pack://application:,,,/ZentaNor;component/Icons/ndsync_22.ico" },
            { Animation2stSyncIconKey, "pack://application:,,,/ZentaNor;component/Icons/ndsync_45.ico" },
            { Animation3stSyncIconKey, "pack://application:,,,/ZentaNor;component/Icons/ndsync_67.ico" },
            { Animation4stSyncIconKey, "pack://application:,,,/ZentaNor;component/Icons/ndsync_90.ico" },
            { Animation5stSyncIconKey, "pack://application:,,,/ZentaNor;component/Icons/ndsync_112.ico" },
            { Animation6stSyncIconKey, "pack://application:,,,/ZentaNor;component/Icons/ndsync_135.ico" },
            { Animation7stSyncIconKey, "pack://application:,,,/ZentaNor;component/Icons/ndsync_157.ico" },
            { Animation8stSyncIconKey, "pack://application:,,,/ZentaNor;component/Icons/ndsync_180.ico" },
            { Animation9stSyncIconKey, "pack://application:,,,/ZentaNor;component/Icons/ndsync_202.ico" },
            { Animation10stSyncIconKey, "pack://application:,,,/ZentaNor;component/Icons/ndsync_225.ico" },
            { Animation11stSyncIconKey, "pack://application:,,,/ZentaNor;component/Icons/ndsync_247.ico" },
            { Animation12stSyncIconKey, "pack://application:,,,/ZentaNor;component/Icons/ndsync_270.ico" },
            { Animation13stSyncIconKey, "pack://application:,,,/ZentaNor;component/Icons/ndsync_292.ico" },
            { Animation14stSyncIconKey, "pack://application:,,,/ZentaNor;component/Icons/ndsync_315.ico" },
            { Animation15stSyncIconKey, "pack://application:,,,/ZentaNor;component/Icons/ndsync_337.ico" }
        };

        /// <summary>
        /// List order is frame order; SyncIconKey sits at index 0 so each cycle passes through the
        /// plain icon, giving 16 frames.
        /// </summary>
        private static void InitializeSyncIconAnimationKeys() => syncIconAnimationKeys = new List<string> {
            SyncIconKey,
            Animation1stSyncIconKey,
            Animation2stSyncIconKey,
            Animation3stSyncIconKey,
            Animation4stSyncIconKey,
            Animation5stSyncIconKey,
            Animation6stSyncIconKey,
            Animation7stSyncIconKey,
            Animation8stSyncIconKey,
            Animation9stSyncIconKey,
            Animation10stSyncIconKey,
            Animation11stSyncIconKey,
            Animation12stSyncIconKey,
            Animation13stSyncIconKey,
            Animation14stSyncIconKey,
            Animation15stSyncIconKey
        };

        /// <summary>
        /// Each Lazy captures its own loop variable and loads its icon only on first GetIcon for
        /// that key.
        /// </summary>
        private static void InitializeIconsCache()
        {
            iconsCache = new Dictionary<string, Lazy<Icon>>();
            foreach (var iconUri in iconsUris)
                iconsCache.Add(iconUri.Key, new Lazy<Icon>(() => CreateIcon(new Uri(iconUri.Value))));
        }

        /// <summary>
        /// Reads the pack URI from the application's resources and disposes the stream once the
        /// icon is constructed.
        /// </summary>
        private static Icon CreateIcon(Uri iconUri)
        {
            using (var iconStream = System.Windows.Application.GetResourceStream(iconUri).Stream)
                return new Icon(iconStream);
        }

        /// <summary>
        /// The icon cache is static, so disposing its created icons affects every instance; only
        /// Lazy entries already loaded are touched.
        /// </summary>
        public void Dispose()
        {
            trayIcon.MouseClick -= TrayIconMouseClick;
			trayIcon.MouseDoubleClick -= TrayIconMouseDoubleClick;
            trayIcon.Dispose();
            syncIconAnimationCancellationTokenSource.Cancel();
            syncIconAnimationCancellationTokenSource.Dispose();
            foreach (var icon in iconsCache.Values.Where(icon => icon.IsValueCreated).Select(icon => icon.Value))
                icon.Dispose();
        }

        /// <summary>
        /// Single and double click both open the activity list; only the logged action text
        /// differs.
        /// </summary>
        private void TrayIconMouseClick(object sender, EventArgs e)
        {
            actionLogger.Log(ActionTextHelper.UserActionTrayIconMouseClickMessage);
            activityListPresenter.ShowActivityList();
        }

        private void TrayIconMouseDoubleClick(object sender, EventArgs e)
        {
            actionLogger.Log(ActionTextHelper.UserActionTrayIconMouseDoubleClickMessage);
            activityListPresenter.ShowActivityList();
        }

        private void UpdateTrayIcon(Icon icon) => trayIcon.Icon = icon;

        /// <summary>
        /// Ticks every 70 ms on a new thread; Publish().RefCount() shares one timer among
        /// subscribers and stops it when the last subscription, ended by its cancellation token,
        /// goes away.
        /// </summary>
        private IObservable<Icon> GetSyncIconAnimationObservable() => Observable.Interval(TimeSpan.FromMilliseconds(SyncIconAnimationInterval), NewThreadScheduler.Default)
               .Sample(TimeSpan.FromMilliseconds(SyncIconAnimationInterval), NewThreadScheduler.Default)
               .Select(_ => {
                   // Example: after AnimateSyncIcon resets to 0, the first tick yields index 1
                   // (ndSync22); after index 15 the next tick wraps to 0, the plain sync icon.
                   animateIndex++;

                   if (animateIndex >= syncIconAnimationKeys.Count)
                       animateIndex = 0;

                   return syncIconAnimationKeys[animateIndex];
               })
               .Select(GetIcon)
               .Where(iconImage => iconImage != null)
               .Publish().RefCount();

        /// <summary>
        /// Cancelling this token through CancelSyncIconAnimation ends the UI subscription; errors
        /// are only logged.
        /// </summary>
        private void AnimateSyncIcon()
        {
            syncIconAnimationCancellationTokenSource = new CancellationTokenSource();
            animateIndex = 0;

            syncIconAnimationObservable.Value
                .ObserveOnUI()
                .Subscribe(
                    UpdateTrayIcon,
                    ex => exceptionLogger.Log(ex, true, false),
                    syncIconAnimationCancellationTokenSource.Token
                );
        }

        /// <summary>
        /// Called before each static icon is applied so animation frames stop replacing it.
        /// </summary>
        private void CancelSyncIconAnimation() => syncIconAnimationCancellationTokenSource.Cancel();

        /// <summary>
        /// Priority: tracking local changes, paused, no connection, circuit breaker, then idle
        /// (logged in or not). Example: paused while pulling gives the paused icon. If sync runs
        /// and no animation is active, it starts one and leaves iconKey null.
        /// </summary>
        private Icon GetCurrentStateIconImage()
        {
            string iconKey = null;
            if (synchronizationManager.IsTrackingLocalChanges)
                iconKey = TrackingLocalChangesIconKey;
            else if (synchronizationManager.IsSyncPaused)
                iconKey = SyncPausedIconKey;
            else if (synchronizationManager.IsInternetConnectionAbsent)
                iconKey = NoInternetConnectionIconKey;
            else if (synchronizationManager.IsCircuitBreakerTriggered)
                iconKey = SyncSuspendedIconKey;
            else if (!synchronizationManager.IsPullSyncInProgress && !synchronizationManager.IsPushSyncInProgress)
                iconKey = synchronizationManager.IsUserLoggedIn ? SyncIconKey : NoLoggedInUserIconKey;
            else if (syncIconAnimationCancellationTokenSource.IsCancellationRequested)
                AnimateSyncIcon();
            // Null means the animation owns the icon; the merged stream filters it out.
            return string.IsNullOrWhiteSpace(iconKey) ? null : GetIcon(iconKey);
        }

        /// <summary>
        /// Touching Value loads the icon on first use from the cache.
        /// </summary>
        private Icon GetIcon(string iconKey) => iconsCache.TryGetValue(iconKey, out var icon) ? icon.Value : null;

        /// <summary>
        /// Forwards the message fields unchanged to the tray icon.
        /// </summary>
        private void ShowBalloonNotification(ShowStandardBalloonMessage message) => trayIcon.ShowNotification(
            message.Title,
            message.Text,
            message.BalloonIcon
        );

        /// <summary>
        /// Logout closes every open application window via CloseAllWindows.
        /// </summary>
        private void OnLogout() => CloseAllWindows();
    }
}
