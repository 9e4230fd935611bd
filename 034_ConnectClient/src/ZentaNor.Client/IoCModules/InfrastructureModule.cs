using System.Collections.Generic;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.IoC.Interfaces;
using ZentaNor.IoC.SimpleInjector;
using ContractsEventStream = ZentaNor.Client.Common.Contracts.netfx.System.Reactive.IEventStream;
using EventStream = System.Reactive.EventStream;
using IEventStream = System.Reactive.IEventStream;
using ITaskFactoryHelper = ZentaNor.Client.Common.Contracts.Interfaces.ITaskFactoryHelper;

namespace ZentaNor.Client.IoCModules
{
    using SimpleInjector = global::SimpleInjector;

    /// <summary>
    /// The client host's infrastructure: the environment, files, processes, registry, COM marshalling, tasks, the
    /// exception logger and the one event stream that the host's parts publish to and listen on.
    /// </summary>
    public class InfrastructureModule : BaseSimpleInjectorModule
    {
        public InfrastructureModule(ISimpleInjectorRegistrationFactory registrationsFactory)
            : base(registrationsFactory)
        {
        }

        public override ICollection<IRegistration> GetRegistrations() => new List<IRegistration>
        {
            RegistrationsFactory.TypeRegistration<IEnvironmentHelper, EnvironmentHelper>(SimpleInjector.Lifestyle.Singleton),
            RegistrationsFactory.TypeRegistration<IFileInfoHelper, FileInfoHelper>(SimpleInjector.Lifestyle.Singleton),
            RegistrationsFactory.TypeRegistration<IProcessesHelper, ProcessesHelper>(SimpleInjector.Lifestyle.Singleton),
            RegistrationsFactory.TypeRegistration<IRegistryAdapter, RegistryAdapter>(SimpleInjector.Lifestyle.Singleton),
            RegistrationsFactory.TypeRegistration<IRegistrySettingsReader, RegistrySettingsReader>(SimpleInjector.Lifestyle.Singleton),
            RegistrationsFactory.TypeRegistration<IMarshalWrapper, MarshalWrapper>(SimpleInjector.Lifestyle.Singleton),
            RegistrationsFactory.TypeRegistration<IExceptionLogger, ExceptionLogger>(SimpleInjector.Lifestyle.Singleton),
            RegistrationsFactory.TypeRegistration<AsyncEventHelper>(SimpleInjector.Lifestyle.Singleton),
            RegistrationsFactory.CustomRegistration(container =>
            {
                // The contracts' ITaskFactoryHelper is DocumentUploaderModule's (the host builds both modules into one container).
                var taskFactoryHelper = SimpleInjector.Lifestyle.Singleton.CreateRegistration<TaskFactoryHelper>(container);
                container.AddRegistration<Common.Interfaces.ITaskFactoryHelper>(taskFactoryHelper);

                var eventStream = SimpleInjector.Lifestyle.Singleton.CreateRegistration<EventStream>(container);
                container.AddRegistration<IEventStream>(eventStream);
                container.AddRegistration<ContractsEventStream>(eventStream);
            })
        };
    }
}
