using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Web;
using DecoratorAddin.Decorators;
using Moq;
using SimpleInjector;
using Xunit;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.COM.States;
using ZentaNor.Client.Dal;
using ZentaNor.Client.IoCModules;
using ZentaNor.Contexts;
using ZentaNor.Decorators;
using ZentaNor.Decorators.Caching;
using ZentaNor.Decorators.Caching.CacheDataManagers;
using ZentaNor.Decorators.Caching.Decorators;
using ZentaNor.Decorators.Contract;
using ZentaNor.Decorators.Contract.DecoratorFactories;
using ZentaNor.IoC.Interfaces;
using ZentaNor.IoC.SimpleInjector;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V2;
using ZentaNor.Rest.Infrastructure;
using ZentaNor.Rest.Infrastructure.Helpers;
using ZentaNor.Rest.Infrastructure.Interfaces;
using ZentaNor.Tests.Rest;
using NdThread = ZentaNor.Rest.NdThread.Controllers;
using Settings = ZentaNor.Client.Common.Properties.Settings;

namespace ZentaNor.Tests.ClientCore
{
    [Collection(LocalDatabase.Collection)]
    public class DecoratorTests
    {
        // The ndThread host is reached without its host prefix here: the fake API answers on 127.0.0.1.
        private class PrefixlessClientData : TestClientData, IClientData
        {
            public PrefixlessClientData(string baseUrl) : base(baseUrl) { }

            string IClientData.HostName => null;
        }

        private class DecoratorRegistrations : BaseSimpleInjectorModule
        {
            private readonly IHostSettingsProvider hostSettingsProvider;

            public DecoratorRegistrations(ISimpleInjectorRegistrationFactory factory, IHostSettingsProvider hostSettingsProvider) : base(factory)
            {
                this.hostSettingsProvider = hostSettingsProvider;
            }

            // As DecoratorsModule registers the retry decorator, with what it is built from.
            public override ICollection<IRegistration> GetRegistrations() => new List<IRegistration>
            {
                RegistrationsFactory.TypeRegistration<IOperationRetryDecorator, OperationRetryDecorator>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<ITaskFactoryHelper, TaskFactoryHelper>(Lifestyle.Singleton),
                RegistrationsFactory.InstanceRegistration(hostSettingsProvider, Lifestyle.Singleton),
            };
        }

        // What the host's other modules give the trace decorator, with tracing switched on; the log it writes to is recorded.
        private class TraceLines : BaseSimpleInjectorModule
        {
            public TraceLines(ISimpleInjectorRegistrationFactory factory) : base(factory)
            {
            }

            public override ICollection<IRegistration> GetRegistrations() => new List<IRegistration>
            {
                RegistrationsFactory.InstanceRegistration(Mock.Of<IEnvironmentHelper>(helper => helper.IsTracingEnabled)),
                RegistrationsFactory.TypeRegistration<IExceptionLogger, RecordingExceptionLogger>(Lifestyle.Singleton),
            };

            public override ICollection<IRegistration> GetOverrideRegistrations() => new List<IRegistration>
            {
                RegistrationsFactory.TypeRegistration<INdLogger, WrittenLog>(Lifestyle.Singleton),
            };
        }

        private class WrittenLog : INdLogger
        {
            public List<string> Lines { get; } = new List<string>();

            public void Write(string message, string logCategory) => Lines.Add(logCategory + ": " + message);
        }

        // Job F5: a woven call that the server could not serve (503) is retried by the retry decorator that the call
        // takes from the decorators' container, and returns the answer of the second attempt.
        [Fact]
        public void WovenCallIsRetriedAfterServiceUnavailable()
        {
            var attempts = 0;
            using (var server = new FakeApiServer(request => ++attempts == 1
                ? FakeApiServer.Response.Json("{}", 503)
                : FakeApiServer.Response.Json("{\"previewUrl\":\"https://preview/1\"}")))
            {
                var settings = Settings.Default;
                var hosts = new HostInfoCollection { new HostInfo { Name = "zentanor.test", IsInternal = "false" } };
                DecoratorsInjectionContainer.Current = new ModulesBuilder(
                    new DecoratorRegistrations(new SimpleInjectorRegistrationFactory(), new HostSettingsProvider(settings, settings, hosts))).InitializeContainer();
                var clientData = new PrefixlessClientData(server.BaseUrl);
                var requestBuilderFactory = new RequestBuilderFactory(clientData);
                var oAuth = new RestApi(clientData).OAuth;
                var document = new NdThread.Document(requestBuilderFactory,
                    new ClientProvider(clientData, oAuth, new OAuthLocker(), new ContextManager<IRestApiContext>()), clientData, new NdThreadUrlFormatHelper());

                var result = document.Preview(new DocumentPreviewRequest { DocumentId = "4812-0001", DocumentVersion = "1" });

                Assert.True(result.IsSuccessful, result.ToString());
                Assert.Equal(2, server.Requests.Count);
                Assert.All(server.Requests, request => Assert.EndsWith("/documents/4812-0001/versions/1/preview", request.PathAndQuery));
            }
        }

        // Job F5: a woven call traced by the trace decorator as the host's DecoratorsModule registers it (its argument converter
        // has a conversion chain of its own beside CacheDataFactory's): the call's arguments are written to the log, an object
        // property by property.
        [Fact]
        public void TracedCallWritesItsArguments()
        {
            var factory = new SimpleInjectorRegistrationFactory();
            var container = new ModulesBuilder(new DecoratorsModule(factory), new TraceLines(factory)).InitializeContainer();
            var call = new CallInformation
            {
                Method = typeof(IEchoingDataAdapter).GetMethod(nameof(IEchoingDataAdapter.Save)),
                MethodArguments = new object[] { "user-1", "report.docx", new DocumentInfo { Id = "4812-0001", Name = "report" }, EchoingFileState.Checkout, null, false },
            };

            container.Resolve<ITraceLogCallDecorator>().OnEntry(call);

            var line = Assert.Single(((WrittenLog)container.Resolve<INdLogger>()).Lines);
            Assert.StartsWith("Trace: ", line);
            Assert.Contains("userId: user-1, fileName: report.docx, info: [", line);
            Assert.Contains("Id: 4812-0001", line);
            Assert.Contains($"state: {EchoingFileState.Checkout}, writeTicks: Null, isLockedByIndependentProcess: False", line);
            Assert.Empty(((RecordingExceptionLogger)container.Resolve<IExceptionLogger>()).Logged);
        }

        // Job F5: the first membership query that names no attribute lists finds the settings cache empty, so the call is
        // made and not skipped with nothing in its place.
        [Fact]
        public void FirstMembershipCallWithoutAttributeListsIsNotSkipped()
        {
            var factory = new SimpleInjectorRegistrationFactory();
            var container = new ModulesBuilder(new DecoratorsModule(factory), new TraceLines(factory)).InitializeContainer();
            var decorator = new SettingsCacheDecorator(container.Resolve<ICacheManager>(), Settings.Default);
            var call = new CallInformation
            {
                Method = typeof(ZentaNor.Rest.Contracts.Controllers.V2.IUser).GetMethod(nameof(ZentaNor.Rest.Contracts.Controllers.V2.IUser.GetMembership)),
                MethodArguments = new object[] { null, null, CancellationToken.None },
            };

            Assert.False(decorator.ShouldSkip(call, out OperationResult<MembershipModel> cached));
        }

        // Job F5: a membership answer that names a repository the cached model has not yet adds it to the cache beside the
        // repositories already cached.
        [Fact]
        public void MembershipAnswerWithANewRepositoryAddsItToTheCachedModel()
        {
            var manager = new MembershipModelCacheDataManager();
            var call = new CallInformation { MethodArguments = new object[] { null, new List<Membership> { Membership.Repositories }, CancellationToken.None } };
            manager.UpdateCachedResult(call, OperationResult.Successful(new MembershipModel { Repositories = new[] { new RepositoryInformation { Guid = "CA-R1" } } }), 60);
            manager.UpdateCachedResult(call, OperationResult.Successful(new MembershipModel
                { Repositories = new[] { new RepositoryInformation { Guid = "CA-R1" }, new RepositoryInformation { Guid = "CA-R2" } } }), 60);

            Assert.Equal(new[] { "CA-R1", "CA-R2" }, ((OperationResult<MembershipModel>)manager.CachedMethodResult).Result.Repositories.Select(repository => repository.Guid));
        }

        // The refresh token decorator asks for a retry once when the call was unauthorized, after it renewed the tokens
        // with the stored refresh token; it asks for no second retry, and none without a stored refresh token.
        [Fact]
        public void RefreshTokenDecoratorRenewsTokensOnceOnUnauthorized()
        {
            using (var database = new LocalDatabase())
            using (var server = new FakeApiServer(request => FakeApiServer.Response.Json("{\"access_token\":\"access-2\",\"refresh_token\":\"refresh-2\",\"expires_in\":3600}")))
            {
                var settings = Settings.Default;
                settings.StoreRefreshToken = true;
                var clientData = new TestClientData(server.BaseUrl);
                var storage = new AuthenticationStorageAdapter(database.Container, LocalDatabase.CreateCryptographer(), settings);
                var logger = new RecordingExceptionLogger();
                var decorator = new RefreshTokenDecorator(storage, clientData, logger, new RestApi(clientData).OAuth, new OAuthLocker());
                var unauthorized = new OperationResult { Status = OperationStatus.Unauthorized };

                Assert.False(decorator.ShouldRetry(new CallInformation(), new RetryContext { ExecutionResult = unauthorized }));
                Assert.Empty(server.Requests);

                storage.SaveTokens(new ZentaNor.Rest.Client.DTO.NdRefreshTokenResponse { AccessToken = "access-1", RefreshToken = "refresh-1", ExpiresIn = 3600 }, "client-id");
                var retryContext = new RetryContext { ExecutionResult = unauthorized };

                Assert.True(decorator.ShouldRetry(new CallInformation(), retryContext));
                var refresh = server.Requests.Select(request => HttpUtility.ParseQueryString(request.Body)).Single(form => form["grant_type"] == "refresh_token");
                Assert.Equal("refresh-1", refresh["refresh_token"]);
                Assert.Equal("access-2", storage.GetAccessToken("client-id"));
                Assert.Equal("refresh-2", storage.GetRefreshToken("client-id"));

                Assert.False(decorator.ShouldRetry(new CallInformation(), retryContext));
                Assert.Empty(logger.Logged);
            }
        }
    }
}
