using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Metadata;
using System.Reflection.Metadata.Ecma335;
using System.Reflection.PortableExecutable;
using System.Windows.Threading;
using ReactiveUI;
using SimpleInjector;
using Xunit;
using ZentaNor.Client;
using ZentaNor.Client.BusinessLogic.DocumentImport;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Interfaces.Infrastructure;
using ZentaNor.Client.ContainerBuilders;
using ZentaNor.Client.Dal;
using ZentaNor.Client.Service;
using ZentaNor.Decorators.Contract.DecoratorFactories;
using ZentaNor.IoC.Interfaces;
using ZentaNor.IoC.SimpleInjector;
using ZentaNor.NdClick.Contracts.Interfaces;
using ZentaNor.NdClickClient.BusinessLogic.Infrastructure.Interfaces;
using ClientSettings = ZentaNor.Client.Properties.Settings;
using CommonSettings = ZentaNor.Client.Common.Properties.Settings;

namespace ZentaNor.Tests.ClientHost
{
    // Job A1: the containers that Main builds (the host's, through EchoingClientContainerBuilder, and the COM services', through
    // Program.BuildExtensibilityContainer over it, where the COM services' decorators then find it) hold, down to the last
    // constructor parameter, what the start sets going: the echoing (which starts the document import), the WCF services' adapters, what the NdClick server controller asks for, the resources'
    // culture manager, the tray's presenter with the view models that it and they ask the container for, and the COM services that ComServerInitializer
    // publishes. Mono can neither make the WPF objects nor build these containers as Windows does, so nothing is created: the
    // registrations are followed. Where Mono stops: DalModule reads the user's SID, which Mono does not implement (its lines for
    // the echoing stand in), the WPF types and the interfaces that name them cannot be registered (they count as registered,
    // and a class that Mono cannot load is followed through the assembly's metadata), and the library's types are read one by
    // one where a module scans them.
    public class ClientStartTests
    {
        /// <summary>
        /// SimpleInjector wrapper that carries on where Mono cannot load a registration. It records
        /// the service in RegisteredUnseen instead of failing the build.
        /// </summary>
        internal class MonoContainer : SimpleInjectorWrapper
        {
            public MonoContainer() : base(new Container())
            {
            }

            // The services registered here that only Windows can register (WPF), with their class where the registration names it,
            // and those whose class the consumer chooses (loggers).
            public Dictionary<Type, Type> RegisteredUnseen { get; } = new Dictionary<Type, Type>();

            public override IInjectionContainer AddRegistration(IRegistration registration)
            {
                try
                {
                    if (registration is FactoryConditionalRegistration)
                    {
                        // Conditional factory registrations (the loggers) are recorded before they
                        // are added. The private field name is read by reflection; if it is
                        // renamed, GetField returns null and the exception is not one of those
                        // caught below.
                        RegisteredUnseen[(Type)typeof(FactoryConditionalRegistration).GetField("serviceType", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(registration)] = null;
                    }

                    return base.AddRegistration(registration);
                }
                catch (Exception e) when (e is TypeLoadException || e is FileNotFoundException || e is ArgumentNullException
                    || e is InvalidOperationException && e.Message.StartsWith("Unable to load types"))
                {
                    var typeRegistration = registration as TypeRegistration;
                    // The key is the service (From), else the class, else the instance's type. The
                    // value is the class, so Unregistered can still follow its constructor. A null
                    // value means "counts as registered, nothing to follow".
                    RegisteredUnseen[typeRegistration?.From ?? typeRegistration?.To ?? (registration as InstanceRegistration)?.InstanceType ?? typeof(void)] = typeRegistration?.To;

                    // A custom registration (ClientModule's of the document import tab): the services its Register*<T> calls name.
                    if (registration is CustomRegistration)
                    {
                        // The delegate behind the custom registration is read from a private
                        // field, and its IL is scanned for the services it registers.
                        var action = ((Delegate)typeof(CustomRegistration).GetField("registrationAction", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(registration)).Method;
                        var code = action.GetMethodBody().GetILAsByteArray();
                        // offset + 4 < Length keeps the 4-byte token after the opcode inside the
                        // array. With 10 bytes the last offset is 5, which reads bytes 6 to 9.
                        for (var offset = 0; offset + 4 < code.Length; offset++)
                        {
                            // Every byte is tried as an opcode, so an 0x6F inside an operand also
                            // matches. A token that does not resolve gives null and is dropped by
                            // the MethodInfo test; the names then filter what is left.
                            if (code[offset] == 0x6F /* callvirt */ && TryResolve(action.Module, BitConverter.ToInt32(code, offset + 1)) is MethodInfo call
                                && call.IsGenericMethod && (call.Name == "RegisterConditional" || call.Name == "AddRegistration"))
                            {
                                RegisteredUnseen[call.GetGenericArguments()[0]] = null;
                            }
                        }
                    }

                    // The failed registration is left out of the inner container. Returning this
                    // lets the builder's chained calls go on.
                    return this;
                }
            }

            /// <summary>
            /// Assembly scans use only the types that load, so a module scanning an assembly with
            /// WPF types still finds the rest.
            /// </summary>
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
                    // Types holds null in place of each type that failed to load.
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
                // The SID-reading DalModule is replaced at its own index, so the order of the
                // modules is kept.
                Modules[Modules.FindIndex(module => module is DalModule)] = new ClientCore.LocalDatabase.DalLines(new SimpleInjectorRegistrationFactory());
            }
        }

        // Mono remembers a WPF class that it failed to load (the add-in tests register the message box helper) and then cannot
        // compile EchoingClientContainerBuilder's constructor, which names that class: the start is followed in a domain of its own.
        [Fact]
        public void TheContainersMainBuildsHoldWhatTheStartSetsGoing()
        {
            // The domain gets the current setup, so the same assemblies are found. Results come
            // back only as values through SetData/GetData.
            var domain = AppDomain.CreateDomain("A1", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.DoCallBack(FollowTheStart);
                // This is the number of RegisterServiceFactory calls the scan finds in
                // InitializeComServer. Publishing another COM service changes it.
                Assert.Equal(41, domain.GetData("published COM services"));
                Assert.True((bool)domain.GetData("COM container set"), "the COM services' decorators find no container");
                // The message is the list itself: an empty string passes, and a failure names each
                // unregistered type.
                Assert.True((string)domain.GetData("host") == "", (string)domain.GetData("host"));
                Assert.True((string)domain.GetData("COM") == "", (string)domain.GetData("COM"));
            }
            finally
            {
                // Unloading in finally also drops the domain and its assemblies when an assert
                // fails.
                AppDomain.Unload(domain);
            }
        }

        // What the host's and the COM services' containers do not hold (the answer goes back to the test's domain).
        private static void FollowTheStart()
        {
            var host = new MonoContainer();
            new HostBuilder(host).InitializeContainer();
            // The cast fails unless the call returns a MonoContainer.
            var com = (MonoContainer)BuildExtensibilityContainer(host);
            // Both static holders must point at this very container; either one pointing elsewhere
            // counts as not set.
            AppDomain.CurrentDomain.SetData("COM container set", DecoratorsInjectionContainer.ExtensibilityContainer == com
                && Client.Common.Contracts.Infrastructure.InjectionContainer.ExtensibilityContainer == com);

            // Only the interface-typed properties of the WCF services count as their adapters.
            var wcfAdapters = typeof(EchoingService).GetProperties().Concat(typeof(NotificationService).GetProperties())
                .Select(property => property.PropertyType).Where(type => type.IsInterface);
            AppDomain.CurrentDomain.SetData("host", Unregistered(host,
                new[] { typeof(IEchoingProcess), typeof(IDocumentImportService), typeof(IContextInitializer), typeof(INdClickLogger), typeof(NotificationAreaPresenter),
                    typeof(IResourceCultureManager) }.Concat(wcfAdapters)));
            var comServices = PublishedComServices().ToList();
            AppDomain.CurrentDomain.SetData("published COM services", comServices.Count);
            AppDomain.CurrentDomain.SetData("COM", Unregistered(com, comServices));
        }

        // The COM services' container as Main builds it over the host's (Program.BuildExtensibilityContainer), in a container that
        // counts the WPF classes as registered.
        internal static IInjectionContainer BuildExtensibilityContainer(IInjectionContainer host) =>
            (IInjectionContainer)Assembly.Load("renviDex").GetType("ZentaNor.Client.Program").GetMethod("BuildExtensibilityContainer", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { new MonoContainer(), host, Dispatcher.CurrentDispatcher });

        // The classes that ComServerInitializer publishes: its calls of ExeCOMServer.RegisterServiceFactory<TService, TInterface>.
        private static IEnumerable<Type> PublishedComServices()
        {
            var initializer = Assembly.Load("renviDex").GetType("ZentaNor.Client.ComServerInitializer").GetMethod("InitializeComServer", BindingFlags.Static | BindingFlags.NonPublic);
            var code = initializer.GetMethodBody().GetILAsByteArray();
            var services = new List<Type>();
            for (var offset = 0; offset + 4 < code.Length; offset++)
            {
                // The first generic argument, TService, is the published class.
                if (code[offset] == 0x6F /* callvirt */ && TryResolve(initializer.Module, BitConverter.ToInt32(code, offset + 1)) is MethodInfo call && call.Name == "RegisterServiceFactory")
                {
                    services.Add(call.GetGenericArguments()[0]);
                }
            }

            return services;
        }

        /// <summary>
        /// A byte sequence that is no method token throws ArgumentException, and one naming an
        /// unloadable type throws TypeLoadException. Both give null, so the scans skip them.
        /// </summary>
        private static MethodBase TryResolve(Module module, int token)
        {
            try
            {
                return module.ResolveMethod(token);
            }
            catch (Exception e) when (e is ArgumentException || e is TypeLoadException)
            {
                return null;
            }
        }

        // What the services need, constructor by constructor, and no registration gives; a view model also needs what it asks the
        // container for.
        internal static string Unregistered(MonoContainer container, IEnumerable<Type> services)
        {
            // Breadth-first walk over constructor parameters; seen stops cycles and repeats.
            var unregistered = new List<string>();
            var seen = new HashSet<Type>();
            var pending = new Queue<Type>(services);
            while (pending.Count > 0)
            {
                var service = pending.Dequeue();
                // Null stands for a type Mono could not load. Arrays and IEnumerable<> are not
                // followed. A service recorded with a null class counts as registered. If
                // TryGetValue finds a class, unseen holds it for the next step.
                if (service == null || !seen.Add(service) || service.IsArray
                    || service.IsGenericType && service.GetGenericTypeDefinition() == typeof(IEnumerable<>)
                    || container.RegisteredUnseen.TryGetValue(service, out var unseen) && unseen == null)
                {
                    continue;
                }

                // The container makes a class nobody registered (the COM services that ExtensibilityModule does not name).
                var implementations = unseen != null
                    ? new List<Type> { unseen }
                    : Producers(container.Container, service).Select(producer => producer.Registration.ImplementationType).ToList();
                // A concrete class with no registration counts as made by the container. An
                // abstract type with none is reported.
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
                    // Only view models are also followed through their Resolve<T> calls.
                    foreach (var parameter in ConstructorParameters(implementation).Concat(implementation.Name.EndsWith("ViewModel") ? ResolvedFromContainer(implementation) : new Type[0]))
                    {
                        pending.Enqueue(parameter);
                    }
                }
            }

            return string.Join(", ", unregistered);
        }

        // The parameter types of a class's public constructor (an instance's class may have none); where Mono cannot load the
        // class (it names WPF types), they are read from the assembly's metadata (a WPF type stands as null).
        private static IEnumerable<Type> ConstructorParameters(Type type)
        {
            try
            {
                // Only the first public constructor is followed. ToList forces the load inside the
                // try, so a TypeLoadException is caught here and not in the caller.
                return type.GetConstructors().Take(1).SelectMany(constructor => constructor.GetParameters()).Select(parameter => parameter.ParameterType).ToList();
            }
            catch (TypeLoadException)
            {
            }

            var metadata = Metadata(type.Module).GetMetadataReader();
            // Fallback: the first public ".ctor" in metadata, whose parameters are decoded, with
            // unloadable types as null.
            return Methods(metadata, type).Where(method => metadata.GetString(method.Name) == ".ctor"
                    && (method.Attributes & System.Reflection.MethodAttributes.MemberAccessMask) == System.Reflection.MethodAttributes.Public)
                .Take(1).SelectMany(constructor => constructor.DecodeSignature(new SignatureTypes(type.Module), null).ParameterTypes).ToList();
        }

        // The types that a class's methods ask the container for: their calls of IInjectionContainer.Resolve<T>, read from the
        // assembly's metadata as Mono may not load the class.
        private static IEnumerable<Type> ResolvedFromContainer(Type type)
        {
            var assembly = Metadata(type.Module);
            var metadata = assembly.GetMetadataReader();
            var resolved = new List<Type>();
            // A method with RVA 0 has no body to scan.
            foreach (var method in Methods(metadata, type).Where(method => method.RelativeVirtualAddress != 0))
            {
                var code = assembly.GetMethodBody(method.RelativeVirtualAddress).GetILBytes();
                for (var offset = 0; offset + 4 < code.Length; offset++)
                {
                    // The low three bytes of the token are the row and the top byte is the table.
                    // Token 0x2B000005 is stored as 05 00 00 2B, so the row is 5 and code[offset +
                    // 4] is 0x2B.
                    var row = BitConverter.ToInt32(code, offset + 1) & 0xFFFFFF;
                    // The row is checked against the MethodSpec table because the matched bytes
                    // may be an operand and not a token.
                    if ((code[offset] == 0x6F /* callvirt */ || code[offset] == 0x28 /* call */) && code[offset + 4] == 0x2B /* MethodSpec */
                        && row > 0 && row <= metadata.GetTableRowCount(TableIndex.MethodSpec))
                    {
                        var call = metadata.GetMethodSpecification(MetadataTokens.MethodSpecificationHandle(row));
                        if (call.Method.Kind == HandleKind.MethodDefinition && metadata.GetMethodDefinition((MethodDefinitionHandle)call.Method) is var callee
                            && metadata.GetString(callee.Name) == "Resolve" && SignatureTypes.Resolve(type.Module, callee.GetDeclaringType()) == typeof(IInjectionContainer))
                        {
                            // The call's generic arguments are the types asked for.
                            resolved.AddRange(call.DecodeSignature(new SignatureTypes(type.Module), null));
                        }
                    }
                }
            }

            return resolved;
        }

        // A class's methods in the metadata, found by name: Mono gives no metadata token for a class that it cannot load.
        private static IEnumerable<MethodDefinition> Methods(MetadataReader metadata, Type type) =>
            metadata.TypeDefinitions.Select(metadata.GetTypeDefinition)
                .First(definition => metadata.GetString(definition.Name) == type.Name && metadata.GetString(definition.Namespace) == (type.IsNested ? "" : type.Namespace))
                .GetMethods().Select(metadata.GetMethodDefinition);

        /// <summary>
        /// One PEReader per module, so each assembly file is read once.
        /// </summary>
        private static readonly Dictionary<Module, PEReader> Assemblies = new Dictionary<Module, PEReader>();

        private static PEReader Metadata(Module module) =>
            Assemblies.TryGetValue(module, out var assembly) ? assembly : Assemblies[module] = new PEReader(File.OpenRead(module.FullyQualifiedName));

        // The types that a signature names, as the module that holds it resolves them; null where Mono cannot load one.
        private class SignatureTypes : ISignatureTypeProvider<Type, object>
        {
            private readonly Module module;

            public SignatureTypes(Module module) => this.module = module;

            public Type GetTypeFromDefinition(MetadataReader reader, TypeDefinitionHandle handle, byte rawTypeKind) => Resolve(module, handle);

            public Type GetTypeFromReference(MetadataReader reader, TypeReferenceHandle handle, byte rawTypeKind) => Resolve(module, handle);

            public Type GetTypeFromSpecification(MetadataReader reader, object genericContext, TypeSpecificationHandle handle, byte rawTypeKind) => Resolve(module, handle);

            /// <summary>
            /// If the generic type or any argument cannot load, the whole instantiation is null.
            /// </summary>
            public Type GetGenericInstantiation(Type genericType, ImmutableArray<Type> typeArguments) =>
                genericType == null || typeArguments.Contains(null) ? null : genericType.MakeGenericType(typeArguments.ToArray());

            /// <summary>
            /// The code's name gives the type: PrimitiveTypeCode.Int32 becomes "System.Int32" in
            /// the core library.
            /// </summary>
            public Type GetPrimitiveType(PrimitiveTypeCode typeCode) => typeof(object).Assembly.GetType("System." + typeCode);

            public Type GetSZArrayType(Type elementType) => elementType?.MakeArrayType();

            public Type GetArrayType(Type elementType, ArrayShape shape) => elementType?.MakeArrayType(shape.Rank);

            public Type GetByReferenceType(Type elementType) => elementType?.MakeByRefType();

            public Type GetPointerType(Type elementType) => elementType?.MakePointerType();

            /// <summary>
            /// Modifiers are dropped; only the underlying type matters here.
            /// </summary>
            public Type GetModifiedType(Type modifier, Type unmodifiedType, bool isRequired) => unmodifiedType;

            public Type GetPinnedType(Type elementType) => elementType;

            public Type GetFunctionPointerType(MethodSignature<Type> signature) => typeof(IntPtr);

            /// <summary>
            /// Generic parameters give null, so a parameter naming one is not followed.
            /// </summary>
            public Type GetGenericTypeParameter(object genericContext, int index) => null;

            public Type GetGenericMethodParameter(object genericContext, int index) => null;

            public static Type Resolve(Module module, EntityHandle handle)
            {
                try
                {
                    return module.ResolveType(MetadataTokens.GetToken(handle));
                }
                catch (Exception e) when (e is TypeLoadException || e is FileNotFoundException)
                {
                    return null;
                }
            }
        }

        // A conditional registration is chosen by its consumer, so it is looked up among all registrations.
        private static IEnumerable<InstanceProducer> Producers(Container container, Type service)
        {
            try
            {
                // GetRegistration may throw or return null for a service with only conditional
                // registrations; then all registrations are searched for it.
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
