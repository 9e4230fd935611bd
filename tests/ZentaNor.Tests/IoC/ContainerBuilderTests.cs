/*
 * Builds a SimpleInjector-backed container from two modules and checks two things: that a module's
 * override registration replaces its normal one and keeps its singleton lifestyle, and that the
 * logging module hands each resolved class a logger named after that class. The second test
 * replaces NLog's process-wide configuration with an in-memory target, which is why the class sits
 * in the RunAlone collection.
 */
using System.Collections.Generic;
using System.Linq;
using NLog.Config;
using NLog.Targets;
using SimpleInjector;
using Xunit;
using ZentaNor.IoC.Interfaces;
using ZentaNor.IoC.SimpleInjector;
using ZentaNor.Logger.NLogImplementation;
using ZentaNor.Logger.NLogImplementation.SimpleInjector;

namespace ZentaNor.Tests.IoC
{
    // Job F6: a container built from modules, as the client's container builders do it.
    [Collection(Import.RunAlone.Name)]
    public class ContainerBuilderTests
    {
        public interface IGreeter { string Greet(); }
        public class Plain : IGreeter { public string Greet() => "plain"; }
        public class Custom : IGreeter { public string Greet() => "custom"; }

        /// <summary>
        /// Registers IGreeter twice, Plain as the normal registration and Custom as the override,
        /// so the greeting text shows which of the two the built container kept.
        /// </summary>
        class GreeterModule : BaseSimpleInjectorModule
        {
            public GreeterModule(ISimpleInjectorRegistrationFactory factory) : base(factory) { }

            public override ICollection<IRegistration> GetRegistrations() =>
                new List<IRegistration> { RegistrationsFactory.TypeRegistration<IGreeter, Plain>(Lifestyle.Singleton) };

            public override ICollection<IRegistration> GetOverrideRegistrations() =>
                new List<IRegistration> { RegistrationsFactory.TypeRegistration<IGreeter, Custom>(Lifestyle.Singleton) };
        }

        /// <summary>
        /// Importer takes NLog's ILogger and Cleaner takes the project's own ILogger, so one
        /// resolve each covers both logger interfaces the logging module serves.
        /// </summary>
        public class Importer
        {
            public Importer(NLog.ILogger logger) => Logger = logger;
            public NLog.ILogger Logger { get; }
        }

        public class Cleaner
        {
            public Cleaner(ZentaNor.Logger.ILogger logger) => Logger = logger;
            public ZentaNor.Logger.ILogger Logger { get; }
        }

        /// <summary>
        /// Both modules are added in the constructor, before InitializeContainer reads them; the
        /// base gets a RegistrationsComparer to compare the modules' registrations.
        /// </summary>
        class Builder : InjectionContainerBuilderBase
        {
            public Builder(IInjectionContainer container, ISimpleInjectorRegistrationFactory factory)
                : base(container, new RegistrationsComparer())
            {
                Modules.Add(new GreeterModule(factory));
                Modules.Add(new LoggingModule(factory));
            }
        }

        [Fact]
        public void ModuleOverrideWinsAndSingletonIsShared()
        {
            var container = new Builder(ContainerFactory.CreateContainer(), new SimpleInjectorRegistrationFactory()).InitializeContainer();

            Assert.True(container.IsInitialized);
            Assert.Equal("custom", container.Resolve<IGreeter>().Greet());
            // Getting the same instance from two resolves shows the override kept its Singleton
            // lifestyle.
            Assert.Same(container.Resolve<IGreeter>(), container.Resolve<IGreeter>());
        }

        [Fact]
        public void LoggingModuleGivesEachConsumerItsOwnLogger()
        {
            // The layout joins logger name, level and message with |, so each logged line can be
            // compared as one string.
            var memory = new MemoryTarget { Layout = "${logger}|${level}|${message}" };
            var configuration = new LoggingConfiguration();
            configuration.AddRuleForAllLevels(memory);
            // Assigning LogManager.Configuration replaces NLog's global configuration, so the
            // memory target receives every line logged from here on.
            NLog.LogManager.Configuration = configuration;
            var container = new Builder(ContainerFactory.CreateContainer(), new SimpleInjectorRegistrationFactory()).InitializeContainer();

            var importer = container.Resolve<Importer>();
            var cleaner = container.Resolve<Cleaner>();
            importer.Logger.Debug("imported {0}", 3);
            cleaner.Logger.Info("cleaned");

            // Each logger is a LoggerProxy of its consuming class, and the expected logger names
            // are those classes' full names; the Debug call's {0} is formatted with 3 into
            // "imported 3".
            Assert.IsType<LoggerProxy<Importer>>(importer.Logger);
            Assert.IsType<LoggerProxy<Cleaner>>(cleaner.Logger);
            Assert.Equal(new[] { typeof(Importer).FullName + "|Debug|imported 3", typeof(Cleaner).FullName + "|Info|cleaned" }, memory.Logs.ToArray());
        }
    }
}
