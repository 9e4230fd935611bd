// Stand-in for Topshelf: HostFactory.Run takes the service's configuration and runs the service in the console,
// starting it and stopping it on Ctrl+C. Installing it as a Windows service is not done by this stand-in.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Topshelf
{
    public enum TopshelfExitCode
    {
        Ok = 0,
        AbnormalExit = 1,
        StartServiceFailed = 2,
    }

    /// <summary>Where the host writes what it does; UseNLog (Topshelf.NLog) points it at NLog.</summary>
    public interface LogWriter
    {
        void Info(string message);
        void Error(string message, Exception exception);
    }

    public static class HostLogger
    {
        public static LogWriter Current { get; private set; } = new ConsoleLogWriter();

        public static void UseLogger(LogWriter logWriter) => Current = logWriter ?? throw new ArgumentNullException(nameof(logWriter));

        private sealed class ConsoleLogWriter : LogWriter
        {
            public void Info(string message) => Console.WriteLine(message);

            public void Error(string message, Exception exception) => Console.Error.WriteLine($"{message}: {exception}");
        }
    }

    public interface InstallHostSettings
    {
        string ServiceName { get; }
    }

    internal interface ServiceControl
    {
        void Start();
        void Stop();
    }

    public class ServiceConfigurator<T> where T : class
    {
        private Func<T> factory;
        private Action<T> start;
        private Action<T> stop;

        public void ConstructUsing(Func<T> serviceFactory) => factory = serviceFactory;

        public void WhenStarted(Action<T> startAction) => start = startAction;

        public void WhenStopped(Action<T> stopAction) => stop = stopAction;

        internal ServiceControl Build() => new Service(factory ?? throw new InvalidOperationException("ConstructUsing was not called."), start, stop);

        private sealed class Service : ServiceControl
        {
            private readonly Func<T> factory;
            private readonly Action<T> start;
            private readonly Action<T> stop;
            private T instance;

            public Service(Func<T> factory, Action<T> start, Action<T> stop)
            {
                this.factory = factory;
                this.start = start;
                this.stop = stop;
            }

            public void Start()
            {
                instance = factory();
                start?.Invoke(instance);
            }

            public void Stop()
            {
                if (instance != null)
                    stop?.Invoke(instance);
            }
        }
    }

    public class HostConfigurator : InstallHostSettings
    {
        /// <summary>
        /// Recorded but never read by Run, and neither are the credential prompt and delayed start,
        /// because nothing is installed here; Topshelf applies them when it installs the Windows
        /// service.
        /// </summary>
        internal readonly List<Action<InstallHostSettings>> BeforeInstallActions = new List<Action<InstallHostSettings>>();
        internal readonly List<string> Dependencies = new List<string>();
        internal Func<ServiceControl> ServiceFactory;

        public string ServiceName { get; private set; } = AppDomain.CurrentDomain.FriendlyName;

        /// <summary>Account prompt and delayed start apply to an installed Windows service only.</summary>
        public bool PromptForCredentials { get; private set; }

        public bool DelayedAutoStart { get; private set; }

        public void SetServiceName(string name) => ServiceName = name;

        public void RunAsPrompt() => PromptForCredentials = true;

        public void StartAutomaticallyDelayed() => DelayedAutoStart = true;

        public void AddDependency(string serviceName) => Dependencies.Add(serviceName);

        public void DependsOnMsSql() => AddDependency("MSSQLSERVER");

        public void DependsOnEventLog() => AddDependency("Eventlog");

        public void BeforeInstall(Action<InstallHostSettings> action) => BeforeInstallActions.Add(action);

        public void Service<T>(Action<ServiceConfigurator<T>> configure) where T : class
        {
            var configurator = new ServiceConfigurator<T>();
            configure(configurator);
            ServiceFactory = configurator.Build;
        }
    }

    public static class HostFactory
    {
        public static TopshelfExitCode Run(Action<HostConfigurator> configure)
        {
            var configurator = new HostConfigurator();
            configure(configurator);
            var log = HostLogger.Current;

            var command = Environment.GetCommandLineArgs().Skip(1).FirstOrDefault()?.ToLowerInvariant();
            // Any first argument other than run ends with AbnormalExit; Topshelf itself also
            // handles commands such as install, uninstall, start and stop, and parses options such
            // as -servicename.
            if (command != null && command != "run")
            {
                log.Info($"'{command}': this host runs {configurator.ServiceName} in the console only (no Windows service commands).");
                return TopshelfExitCode.AbnormalExit;
            }

            if (configurator.ServiceFactory == null)
                throw new InvalidOperationException("No service was configured.");

            var service = configurator.ServiceFactory();
            using (var stopRequested = new ManualResetEventSlim())
            {
                ConsoleCancelEventHandler onCancel = (sender, e) =>
                {
                    e.Cancel = true;
                    stopRequested.Set();
                };
                Console.CancelKeyPress += onCancel;
                try
                {
                    log.Info($"Starting {configurator.ServiceName}");
                    try
                    {
                        service.Start();
                    }
                    catch (Exception exception)
                    {
                        log.Error($"{configurator.ServiceName} failed to start", exception);
                        service.Stop();
                        return TopshelfExitCode.StartServiceFailed;
                    }

                    log.Info($"{configurator.ServiceName} is running; press Ctrl+C to stop");
                    stopRequested.Wait();

                    log.Info($"Stopping {configurator.ServiceName}");
                    service.Stop();
                    log.Info($"{configurator.ServiceName} stopped");
                    return TopshelfExitCode.Ok;
                }
                catch (Exception exception)
                {
                    log.Error($"{configurator.ServiceName} ended abnormally", exception);
                    return TopshelfExitCode.AbnormalExit;
                }
                finally
                {
                    Console.CancelKeyPress -= onCancel;
                }
            }
        }
    }
}
