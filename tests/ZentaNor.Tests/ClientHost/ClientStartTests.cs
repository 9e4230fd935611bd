using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Threading;
using ReactiveUI;
using SimpleInjector;
using Xunit;
using ZentaNor.Client.BusinessLogic.DocumentImport;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.ContainerBuilders;
using ZentaNor.Client.Dal;
using ZentaNor.Client.Service;
using ZentaNor.IoC.Interfaces;
using ZentaNor.IoC.SimpleInjector;
using ZentaNor.NdClick.Contracts.Interfaces;
using ZentaNor.NdClickClient.BusinessLogic.Infrastructure.Interfaces;
using ClientSettings = ZentaNor.Client.Properties.Settings;
using CommonSettings = ZentaNor.Client.Common.Properties.Settings;

namespace ZentaNor.Tests.ClientHost
{
    // Job A1: the containers that Main builds (the host's, through EchoingClientContainerBuilder, and the COM services', through
    // ExtensibilityContainerBuilder over it) hold, down to the last constructor parameter, what the start sets going: the echoing
    // (which starts the document import), the WCF services' adapters, what the NdClick server controller asks for and the COM
    // services that ComServerInitializer publishes. Mono can neither make the WPF objects nor build these containers as Windows
    // does, so nothing is created: the registrations are followed. Where Mono stops: DalModule reads the user's SID, which Mono
    // does not implement (its lines for the echoing stand in), the WPF types and the interfaces that name them cannot be
    // registered (they count as registered), and the library's types are read one by one where a module scans them.
    public class ClientStartTests
    {
        private class MonoContainer : SimpleInjectorWrapper
        {
            public MonoContainer() : base(new Container())
            {
            }

            // The services registered here that only Windows can register (WPF), and those whose class the consumer chooses (loggers).
            public HashSet<Type> RegisteredUnseen { get; } = new HashSet<Type>();

            public override IInjectionContainer AddRegistration(IRegistration registration)
            {
                try
                {
                    if (registration is FactoryConditionalRegistration)
                    {
                        RegisteredUnseen.Add((Type)typeof(FactoryConditionalRegistration).GetField("serviceType", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(registration));
                    }

                    return base.AddRegistration(registration);
                }
                catch (Exception e) when (e is TypeLoadException || e is FileNotFoundException || e is ArgumentNullException
                    || e is InvalidOperationException && e.Message.StartsWith("Unable to load types"))
                {
                    var typeRegistration = registration as TypeRegistration;
                    RegisteredUnseen.Add(typeRegistration?.From ?? typeRegistration?.To ?? (registration as InstanceRegistration)?.InstanceType ?? typeof(void));
                    return this;
                }
            }

            public override IEnumerable<Type> GetTypesToRegister<TService>(params Assembly[] assemblies) =>
                assemblies.SelectMany(LoadableTypes).Where(type => !type.IsAbstract && Implements(type, typeof(TService)));

            private static bool Implements(Type type, Type service)
            {
                try
                {
                    return service.IsAssignableFrom(type);
                }
                catch (TypeLoadException)
                {
                    return false;
                }
            }

            private static IEnumerable<Type> LoadableTypes(Assembly assembly)
            {
                try
                {
                    return assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    return e.Types.Where(type => type != null);
                }
            }
        }

        private class NoUploads : INotifyAboutOngoingUploads
        {
            public bool? ConfirmStopUploadingDocuments(bool isTopmost) => null;
        }

        // Main's builder with Main's settings; the dialog factory is App, which Mono cannot make.
        private class HostBuilder : EchoingClientContainerBuilder
        {
            public HostBuilder(IInjectionContainer container)
                : base(container, new SimpleInjectorRegistrationFactory(), CommonSettings.Default, null, CommonSettings.Default,
                    ClientSettings.Default.Hosts, ReactiveCommand.Create(), new NoUploads(), ClientSettings.Default, CommonSettings.Default,
                    ClientSettings.Default.UserCacheLifeTime, new RegistrationsComparer(), CommonSettings.Default, ClientSettings.Default,
                    ClientSettings.Default)
            {
                Modules[Modules.FindIndex(module => module is DalModule)] = new ClientCore.LocalDatabase.DalLines(new SimpleInjectorRegistrationFactory());
            }
        }

        // Mono remembers a WPF class that it failed to load (the add-in tests register the message box helper) and then cannot
        // compile EchoingClientContainerBuilder's constructor, which names that class: the start is followed in a domain of its own.
        [Fact]
        public void TheContainersMainBuildsHoldWhatTheStartSetsGoing()
        {
            var domain = AppDomain.CreateDomain("A1", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.DoCallBack(FollowTheStart);
                Assert.Equal(41, domain.GetData("published COM services"));
                Assert.True((string)domain.GetData("host") == "", (string)domain.GetData("host"));
                Assert.True((string)domain.GetData("COM") == "", (string)domain.GetData("COM"));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        // What the host's and the COM services' containers do not hold (the answer goes back to the test's domain).
        private static void FollowTheStart()
        {
            var host = new MonoContainer();
            new HostBuilder(host).InitializeContainer();
            var com = new MonoContainer();
            new ExtensibilityContainerBuilder(com, new SimpleInjectorRegistrationFactory(), Dispatcher.CurrentDispatcher, new RegistrationsComparer())
                .InitializeContainer(host);

            var wcfAdapters = typeof(EchoingService).GetProperties().Concat(typeof(NotificationService).GetProperties())
                .Select(property => property.PropertyType).Where(type => type.IsInterface);
            AppDomain.CurrentDomain.SetData("host", Unregistered(host,
                new[] { typeof(IEchoingProcess), typeof(IDocumentImportService), typeof(IContextInitializer), typeof(INdClickLogger) }.Concat(wcfAdapters)));
            var comServices = PublishedComServices().ToList();
            AppDomain.CurrentDomain.SetData("published COM services", comServices.Count);
            AppDomain.CurrentDomain.SetData("COM", Unregistered(com, comServices));
        }

        // The classes that ComServerInitializer publishes: its calls of ExeCOMServer.RegisterServiceFactory<TService, TInterface>.
        private static IEnumerable<Type> PublishedComServices()
        {
            var initializer = Assembly.Load("renviDex").GetType("ZentaNor.Client.ComServerInitializer").GetMethod("InitializeComServer", BindingFlags.Static | BindingFlags.NonPublic);
            var code = initializer.GetMethodBody().GetILAsByteArray();
            var services = new List<Type>();
            for (var offset = 0; offset + 4 < code.Length; offset++)
            {
                if (code[offset] == 0x6F /* callvirt */ && TryResolve(initializer.Module, BitConverter.ToInt32(code, offset + 1)) is MethodInfo call && call.Name == "RegisterServiceFactory")
                {
                    services.Add(call.GetGenericArguments()[0]);
                }
            }

            return services;
        }

        private static MethodBase TryResolve(Module module, int token)
        {
            try
            {
                return module.ResolveMethod(token);
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        // What the services need, constructor by constructor, and no registration gives (a WPF class's constructor is not read).
        private static string Unregistered(MonoContainer container, IEnumerable<Type> services)
        {
            var unregistered = new List<string>();
            var seen = new HashSet<Type>();
            var pending = new Queue<Type>(services);
            while (pending.Count > 0)
            {
                var service = pending.Dequeue();
                if (!seen.Add(service) || container.RegisteredUnseen.Contains(service) || service.IsArray
                    || service.IsGenericType && service.GetGenericTypeDefinition() == typeof(IEnumerable<>))
                {
                    continue;
                }

                // The container makes a class nobody registered (the COM services that ExtensibilityModule does not name).
                var implementations = Producers(container.Container, service).Select(producer => producer.Registration.ImplementationType).ToList();
                if (implementations.Count == 0 && !service.IsAbstract)
                {
                    implementations.Add(service);
                }

                if (implementations.Count == 0)
                {
                    unregistered.Add(service.FullName);
                }

                foreach (var implementation in implementations.Where(type => !type.IsAbstract))
                {
                    try
                    {
                        foreach (var parameter in implementation.GetConstructors().Single().GetParameters())
                        {
                            pending.Enqueue(parameter.ParameterType);
                        }
                    }
                    catch (TypeLoadException)
                    {
                    }
                }
            }

            return string.Join(", ", unregistered);
        }

        // A conditional registration is chosen by its consumer, so it is looked up among all registrations.
        private static IEnumerable<InstanceProducer> Producers(Container container, Type service)
        {
            try
            {
                var producer = container.GetRegistration(service);
                if (producer != null)
                {
                    return new[] { producer };
                }
            }
            catch (Exception)
            {
            }

            return container.GetCurrentRegistrations().Where(producer => producer.ServiceType == service);
        }
    }
}
