using System;
using System.ServiceModel;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using ReactiveUI;
using SimpleInjector;
using ZentaNor.Authorization.PKCE;
using ZentaNor.Authorization.PKCE.Helpers;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Interfaces.Infrastructure;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.ContainerBuilders;
using ZentaNor.Client.Service;
using ZentaNor.Decorators.Contract.DecoratorFactories;
using ZentaNor.IoC.Interfaces;
using ZentaNor.IoC.SimpleInjector;
using ZentaNor.NdClickClient;
using ClientSettings = ZentaNor.Client.Properties.Settings;
using CommonSettings = ZentaNor.Client.Common.Properties.Settings;
using InjectionContainer = ZentaNor.Client.Common.Contracts.Infrastructure.InjectionContainer;

namespace ZentaNor.Client
{
	/// <summary>
	/// The start of the client host renviDex, one for each Windows user: builds the container, publishes the COM services,
	/// opens the WCF services for the add-ins on their named pipes, starts the NdClick server and the echoing (which starts
	/// the document import for the signed-in user) and shows the tray until the Exit command.
	/// </summary>
	internal static class Program
	{
		[STAThread]
		private static void Main(string[] args)
		{
			// The browser's sign-in answer (renvidex://OAuthCallback) starts the host again: it goes to the sign-in waiting for it.
			if (AuthorizationHelper.ContainsAuthorizationResponse(args))
			{
				AuthorizationProvider.ProcessSignInResponseAsync(args[0], 10).Wait();
				return;
			}

			IEnvironmentHelper environmentHelper = new EnvironmentHelper();
			using (new Mutex(true, environmentHelper.EchoingClientMutexName, out var isFirstInstance))
			{
				if (!isFirstInstance)
				{
					return;
				}

				var app = new App { ShutdownMode = ShutdownMode.OnExplicitShutdown };
				var exitCommand = ReactiveCommand.Create();
				exitCommand.Subscribe(_ => app.Shutdown());

				var container = BuildContainer(app, exitCommand);
				app.Container = container;
				// The view models' UI work (RxApp.MainThreadScheduler) goes to this thread's dispatcher from here on.
				container.Resolve<Presentation.RxExceptionHandler>().Initialize();
				HandOnExceptionsToSplunk(container);
				container.Resolve<IResourceCultureManager>().SetCultureFromSettings();

				ComServerInitializer.InitializeComServer(BuildExtensibilityContainer(new SimpleInjectorWrapper(new Container()), container, app.Dispatcher));

				using (OpenServiceHost<EchoingService, IEchoingService>(environmentHelper.EchoingNamedPipeUri))
				using (OpenServiceHost<NotificationService, INotificationService>(environmentHelper.NotificationNamedPipeUri))
				{
					var ndClickServerController = new NdClickServerController(container);
					ndClickServerController.InitServer();
					ndClickServerController.InitializeContext();

					// The tray first: the echoing's start pushes the online state that the tray shows.
					var notificationAreaPresenter = container.Resolve<NotificationAreaPresenter>();
					notificationAreaPresenter.StartNotificationAreaPresenter();

					var echoing = container.Resolve<IEchoingProcess>();
					echoing.Start();
					var connectionMonitor = container.Resolve<IConnectionMonitor>();
					connectionMonitor.StartTrackConnectionState(echoing.State == EchoingState.Started);
					app.Run();

					notificationAreaPresenter.UnsubscribeTrayIconEvents();
					connectionMonitor.StopTrackConnectionState();
					echoing.Stop(false);
					ndClickServerController.StopServer();
					ndClickServerController.DisposeServer();
				}
			}
		}

		internal static IInjectionContainer BuildContainer(App app, IReactiveCommand<object> exitCommand)
		{
			var container = new SimpleInjectorWrapper(new Container());
			new EchoingClientContainerBuilder(
				container,
				new SimpleInjectorRegistrationFactory(),
				CommonSettings.Default,
				app,
				CommonSettings.Default,
				ClientSettings.Default.Hosts,
				exitCommand,
				app,
				ClientSettings.Default,
				CommonSettings.Default,
				ClientSettings.Default.UserCacheLifeTime,
				new RegistrationsComparer(),
				CommonSettings.Default,
				ClientSettings.Default,
				ClientSettings.Default).InitializeContainer();

			// The services that the COM and WCF runtimes create, and the woven decorators, find the container here.
			InjectionContainer.Current = container;
			DecoratorsInjectionContainer.Current = container;
			return container;
		}

		/// <summary>
		/// The host's own exceptions, which its exception loggers push on the event stream, go to Splunk through the host's
		/// publisher, as the add-ins hand theirs on (OfficeAddInBase) and the host's EchoingService takes them from the add-ins.
		/// </summary>
		internal static void HandOnExceptionsToSplunk(IInjectionContainer container)
		{
			var splunkEventsPublisher = container.Resolve<ISplunkEventsPublisher>();
			container.Resolve<IEventStream>().Of<LogExceptionToSplunkMessage>()
				.Subscribe(message =>
				{
					// An exception raised while one is handed on (the uploader logs its failed write) is not handed on again:
					// the uploader would wait on this thread for the queue it holds.
					if (handingOnToSplunk)
					{
						return;
					}

					handingOnToSplunk = true;
					try
					{
						splunkEventsPublisher.LogException(message.TargetProcessInfo, message.ExceptionInfo);
					}
					finally
					{
						handingOnToSplunk = false;
					}
				});
		}

		[ThreadStatic]
		private static bool handingOnToSplunk;

		/// <summary>
		/// The COM services' container (filled in the one given): the extensibility proxies and implementations, their dialogs on the host's dispatcher,
		/// message boxes and exception logger, over the host's services, which stay the host container's singletons.
		/// </summary>
		internal static IInjectionContainer BuildExtensibilityContainer(IInjectionContainer extensibilityContainer, IInjectionContainer container, Dispatcher dispatcher)
		{
			new ExtensibilityContainerBuilder(
				extensibilityContainer,
				new SimpleInjectorRegistrationFactory(),
				dispatcher,
				new RegistrationsComparer()).InitializeContainer(container);

			// The COM services' decorators (ExtensibilityFactory) and the services the COM runtime creates find it here.
			InjectionContainer.ExtensibilityContainer = extensibilityContainer;
			DecoratorsInjectionContainer.ExtensibilityContainer = extensibilityContainer;
			return extensibilityContainer;
		}

		private static ServiceHost OpenServiceHost<TService, TContract>(Uri address)
		{
			var serviceHost = new ServiceHost(typeof(TService));
			serviceHost.AddServiceEndpoint(typeof(TContract), new NetNamedPipeBinding(), address);
			serviceHost.Open();
			return serviceHost;
		}
	}
}
