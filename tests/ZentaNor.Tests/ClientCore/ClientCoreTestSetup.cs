using System;
using System.Collections.Generic;
using System.IO;
using LiteDB;
using SimpleInjector;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Dal;
using ZentaNor.Client.Dal.ConnectionManagement;
using ZentaNor.Client.Dal.ConnectionManagement.Interfaces;
using ZentaNor.Client.Dal.Entities;
using ZentaNor.Client.Dal.Repositories;
using ZentaNor.Client.Dal.Repositories.Interfaces;
using ZentaNor.Client.Dal.Security;
using ZentaNor.IoC.Interfaces;
using ZentaNor.IoC.SimpleInjector;
using Settings = ZentaNor.Client.Common.Properties.Settings;

namespace ZentaNor.Tests.ClientCore
{
    // The client's local database as DalModule registers it (the lines of DalModule that the tested adapters need: DalModule
    // itself waits for NavigationSettingsAdapter), on a password-protected LiteDB file in a folder of its own.
    public sealed class LocalDatabase : IDisposable
    {
        // The database folder is a setting of the whole client: the tests that use it run one after the other.
        public const string Collection = "Local database";

        private class PasswordSettings : IDataBasePasswordSettings
        {
            public string DataBaseProtectionPassword => "local-db-password";
        }

        private class Registrations : BaseSimpleInjectorModule
        {
            private readonly IConnectionSettings connectionSettings;

            public Registrations(ISimpleInjectorRegistrationFactory factory, IConnectionSettings connectionSettings) : base(factory)
            {
                this.connectionSettings = connectionSettings;
            }

            public override ICollection<IRegistration> GetRegistrations() => new List<IRegistration>
            {
                RegistrationsFactory.TypeRegistration<IUnitOfWork, UnitOfWork>(Lifestyle.Transient),
                RegistrationsFactory.TypeRegistration<IDataBaseRepository<SettingInfoEntity>, SettingsRepository>(),
                RegistrationsFactory.TypeRegistration<IDataBaseRepository<AuthenticationDataEntity>, AuthenticationDataRepository>(),
                RegistrationsFactory.TypeRegistration<IDataBaseRepository<CheckedOutDocInfoEntity>, CheckedOutDocInfoRepository>(),
                RegistrationsFactory.TypeRegistration<IDataBaseRepository<LocalCachedDocumentEntity>, LocalCachedDocumentsRepository>(),
                RegistrationsFactory.TypeRegistration<IDataBaseRepository<MipPolicyInfoEntity>, MipPolicyInfoRepository>(),
                RegistrationsFactory.TypeRegistration<IDataBaseRepository<DocumentEchoInfoEntity>, DocumentEchoInfoRepository>(),
                RegistrationsFactory.TypeRegistration<IConnectionStringBuilder, LiteDbConnectionStringBuilder>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IDataBaseConnector<ILiteDatabase>, DirectLiteDbConnector>(Lifestyle.Singleton),
                RegistrationsFactory.InstanceRegistration(connectionSettings, Lifestyle.Singleton),
            };
        }

        private class Builder : InjectionContainerBuilderBase
        {
            public Builder(IInjectionContainer container, ISimpleInjectorRegistrationFactory factory, IConnectionSettings connectionSettings)
                : base(container, new RegistrationsComparer())
            {
                Modules.Add(new Registrations(factory, connectionSettings));
            }
        }

        public LocalDatabase()
        {
            Folder = Path.Combine(Path.GetTempPath(), "ZentaNor.ClientCore." + Guid.NewGuid().ToString("N"));
            var settings = Settings.Default;
            settings.DataBaseFolderPath = Folder;
            ConnectionSettings = new ConnectionSettings(new PasswordSettings(), settings, settings);
            Container = new Builder(ContainerFactory.CreateContainer(), new SimpleInjectorRegistrationFactory(), ConnectionSettings).InitializeContainer();
        }

        public string Folder { get; }

        public IConnectionSettings ConnectionSettings { get; }

        public IInjectionContainer Container { get; }

        public static RefreshTokenCryptographer CreateCryptographer()
        {
            var cryptographer = new RefreshTokenCryptographer();
            cryptographer.InitializeEntropyData("1.0.0.0", "S-1-5-21-test");
            return cryptographer;
        }

        public void Dispose()
        {
            Container.Resolve<IDataBaseConnector<ILiteDatabase>>().GetConnection().Dispose();
            Container.Dispose();
            try
            {
                Directory.Delete(Folder, true);
            }
            catch (IOException)
            {
            }
        }
    }

    // Collects what the client would log, so that a test sees an exception that the code under test swallowed.
    public class RecordingExceptionLogger : IExceptionLogger
    {
        public List<Exception> Logged { get; } = new List<Exception>();

        public void Process(Action action) => action();
        public void Process(Action action, Action onException) => action();
        public T Process<T>(Func<T> func) => func();
        public T Process<T>(Func<T> func, Func<T> onException) => func();
        public void Handle(Exception e) => Logged.Add(e);
        public void Log(Exception e, bool tryPublishToSplunk = true, bool forcePublishToSplunkIgnoreSettings = false) => Logged.Add(e);
    }
}
