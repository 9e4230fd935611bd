/*
 * Checks that the milaRix update manager compares only its own package, found by id in the
 * server's package list, with the running assembly version. The manager publishes exactly one
 * status message on the event stream with the outcome. A subclass hands the manager a mocked
 * package adapter, so no server is contacted.
 */
using System;
using System.Collections.Generic;
using Moq;
using Xunit;
using ZentaNor.Client.BusinessLogic;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Rest.Contracts;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Infrastructure;
using ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity;
using IEnvironmentHelper = ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity.IEnvironmentHelper;

namespace ZentaNor.Tests.NdSync
{
    // Job D5: ndSync asks the update server for its own package (milaRix) and offers a newer version.
    public class AutoUpdateTests
    {
        private class MilaRixOnServer : MilaRixAutoUpdateManager
        {
            private readonly IInstallerPackageAdapter server;

            public MilaRixOnServer(IInstallerPackageAdapter server, IAutoUpdateSettings settings, System.Reactive.EventStream events)
                : base(Mock.Of<IExceptionLogger>(), events, Mock.Of<IAssemblyVersionProvider>(provider => provider.GetAssemblyVersion() == "2.0.0.0"),
                    Mock.Of<IProxySettings>(), Mock.Of<IThreadingTimer>(), Mock.Of<ITaskFactoryHelper>(), Mock.Of<IInstallerAdapter>(),
                    settings, Mock.Of<IEnvironmentHelper>(), null)
            {
                this.server = server;
            }

            public override IInstallerPackageAdapter GetNewInstallerPackageAdapter() => server;
        }

        [Theory]
        [InlineData("2.1.0.0", "1.0.0.0", true)]
        [InlineData("2.0.0.0", "9.0.0.0", false)]
        public void OnlyANewerMilaRixPackageIsOfferedAndAnnounced(string milaRixVersion, string otherAppVersion, bool offered)
        {
            // The other application's entry comes first and, in the second case, has the higher
            // version, so that case passes only if the milaRix entry is the one compared.
            var server = Mock.Of<IInstallerPackageAdapter>(adapter => adapter.GetVersions() == new[]
            {
                new InstallerPackageInfo { Id = "renviDex-Windows", Version = otherAppVersion },
                new InstallerPackageInfo { Id = "milaRix-Windows", Version = milaRixVersion }
            });
            var settings = Mock.Of<IAutoUpdateSettings>(s => s.AutoUpdateEnabled == true && s.PromptForAutomaticUpdates == true);
            var events = new System.Reactive.EventStream();
            var announced = new List<AutoUpdateState>();
            // Subscribing before the check captures every status message it publishes, so the
            // single-element assertion below pins that exactly one is sent.
            events.Of<AutoUpdateStatusMessage>().Subscribe(message => announced.Add(message.State));
            var manager = new MilaRixOnServer(server, settings, events);

            Assert.Equal(offered, manager.HasNewVersion());
            Assert.Equal(offered ? AutoUpdateState.NewVersionAvailable : AutoUpdateState.NoNewVersion, manager.State);
            Assert.Equal(manager.State, Assert.Single(announced));
            // With prompting enabled in the settings, the notification flag is expected to be true
            // whether or not a newer version was found.
            Assert.True(manager.ShowNewVersionAvailableNotification);
        }
    }
}
