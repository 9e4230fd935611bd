/*
 * Base class for Office add-ins that stores the injected services as properties set only here. It
 * routes the Office application's Startup and Shutdown events to virtual methods run through
 * ExceptionLogger.Process. It listens on the global event stream, passing error or
 * connection-issue messages to OnErrorNotification and exception messages to the Splunk publisher.
 * On startup the notification adapter is subscribed on a background task, and on shutdown it is
 * unsubscribed.
 */
using System;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation;

namespace ZentaNor.Client.AddIn
{
    public abstract class OfficeAddInBase : ErrorNotificationBase
    {
        private readonly INotificationAdapter notificationAdapter;

        protected OfficeAddInBase(
            IOfficeApplication officeApplication, 
            IEchoingServiceAdapter adapter,
            IExceptionLogger exceptionLogger,
            IMessageProvider messageProvider,
            IDialogFactory dialogFactory,
            INotificationAdapter notificationAdapter,
            IOfflineModeManager offlineModeManager,
            IEventStream globalEvents,
            IProcessesHelper processesHelper,
            IInternetConnectionAdapter internetConnectionAdapter,
            ITaskFactoryHelper taskFactoryHelper,
            IEnvironmentHelper environmentHelper,
            ISplunkEventsPublisher splunkEventsPublisher,
            IPlatformConnectionStateProvider platformConnectionStateProvider) 
            : base(messageProvider, internetConnectionAdapter)
        {
            this.notificationAdapter = notificationAdapter;
            Adapter = adapter;
            // ExceptionLogger has to be assigned before the SubscribeSafe call below, which reads
            // the property.
            ExceptionLogger = exceptionLogger;
            MessageProvider = messageProvider;
            DialogFactory = dialogFactory;
            OfflineModeManager = offlineModeManager;
            ProcessesHelper = processesHelper;
            TaskFactoryHelper = taskFactoryHelper;
            EnvironmentHelper = environmentHelper;
            SplunkEventsPublisher = splunkEventsPublisher;
            PlatformConnectionStateProvider = platformConnectionStateProvider;
            // The handlers are attached in the constructor, so overrides of Startup and Shutdown
            // in subclasses are what actually run.
            officeApplication.Startup += OfficeAppicationOnStartup;
            officeApplication.Shutdown += OfficeAppicationOnShutdown;
            globalEvents.Of<ErrorNotificationOrConnectionIssueMessage>().SubscribeSafe(OnErrorNotification, ExceptionLogger);
            // Unlike the subscription above, this one is given no exception logger.
            globalEvents.Of<LogExceptionToSplunkMessage>().Subscribe((message) =>
                {
                    splunkEventsPublisher.LogException(message.TargetProcessInfo, message.ExceptionInfo);
                });
        }

        #region Events/EventHandlers Handling

        /// <summary>
        /// Running through ExceptionLogger.Process means exceptions from Startup overrides pass
        /// through the logger.
        /// </summary>
        private void OfficeAppicationOnStartup(object sender, EventArgs eventArgs)
            => ExceptionLogger.Process(Startup);

        private void OfficeAppicationOnShutdown(object sender, EventArgs eventArgs)
            => ExceptionLogger.Process(Shutdown);

        #endregion

        /// <summary>
        /// The subscription runs on a task from TaskFactoryHelper, so Startup returns before it
        /// completes. Overrides should call the base method to keep the subscription.
        /// </summary>
        protected virtual void Startup()
            => TaskFactoryHelper.StartNew(() =>
            {
                notificationAdapter.Subscribe();
            });

        /// <summary>
        /// This runs synchronously on the calling thread, unlike Startup.
        /// </summary>
        protected virtual void Shutdown() 
            => notificationAdapter.Unsubscribe();

        public IExceptionLogger ExceptionLogger { get; private set; }

        public IMessageProvider MessageProvider { get; private set; }

        public IDialogFactory DialogFactory { get; private set; }

        public IOfflineModeManager OfflineModeManager { get; private set; }

        public IEchoingServiceAdapter Adapter { get; private set; }
        public IProcessesHelper ProcessesHelper { get; private set; }
        public ISplunkEventsPublisher SplunkEventsPublisher { get; private set; }

        public ITaskFactoryHelper TaskFactoryHelper { get; private set; }

        public IEnvironmentHelper EnvironmentHelper { get; private set; }

        public IPlatformConnectionStateProvider PlatformConnectionStateProvider { get; private set; }
    }
}
