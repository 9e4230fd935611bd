using System.Collections.Generic;
using SimpleInjector;
using Xunit;
using ZentaNor.IoC.Interfaces;
using ZentaNor.IoC.SimpleInjector;

namespace ZentaNor.Tests.IoC
{
    // Job F6: a container built from modules, as the client's container builders do it.
    public class ContainerBuilderTests
    {
        public interface IGreeter { string Greet(); }
        public class Plain : IGreeter { public string Greet() => "plain"; }
        public class Custom : IGreeter { public string Greet() => "custom"; }

        class GreeterModule : BaseSimpleInjectorModule
        {
            public GreeterModule(ISimpleInjectorRegistrationFactory factory) : base(factory) { }

            public override ICollection<IRegistration> GetRegistrations() =>
                new List<IRegistration> { RegistrationsFactory.TypeRegistration<IGreeter, Plain>(Lifestyle.Singleton) };

            public override ICollection<IRegistration> GetOverrideRegistrations() =>
                new List<IRegistration> { RegistrationsFactory.TypeRegistration<IGreeter, Custom>(Lifestyle.Singleton) };
        }

        class Builder : InjectionContainerBuilderBase
        {
            public Builder(IInjectionContainer container, ISimpleInjectorRegistrationFactory factory)
                : base(container, new RegistrationsComparer()) => Modules.Add(new GreeterModule(factory));
        }

        [Fact]
        public void ModuleOverrideWinsAndSingletonIsShared()
        {
            var container = new Builder(ContainerFactory.CreateContainer(), new SimpleInjectorRegistrationFactory()).InitializeContainer();

            Assert.True(container.IsInitialized);
            Assert.Equal("custom", container.Resolve<IGreeter>().Greet());
            Assert.Same(container.Resolve<IGreeter>(), container.Resolve<IGreeter>());
        }
    }
}
