using System;
using System.Reflection;
using Moq;
using Xunit;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models.Splunk;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Tests.ClientCore;
using ZentaNor.Tests.Rest;

namespace ZentaNor.Tests.ClientHost
{
    [Collection(LocalDatabase.Collection)]
    public class HostExceptionsToSplunkTests
    {
        // Job A7 (Splunk upload): an exception that the host logs (here as its COM services' ExtensibilityExceptionLogger logs it)
        // reaches the host's Splunk publisher, the one that takes the add-ins' exceptions from EchoingService.LogExceptionToSplunk,
        // through the hand-on that Main sets going (as the add-ins' OfficeAddInBase does).
        [Fact]
        public void AnExceptionTheHostLogsReachesItsSplunkPublisher()
        {
            using (var server = new FakeApiServer(request => FakeApiServer.Response.Json("{}")))
            using (var host = new ClientCore.ClientHost(server))
            {
                Assembly.Load("renviDex").GetType("ZentaNor.Client.Program").GetMethod("HandOnExceptionsToSplunk", BindingFlags.Static | BindingFlags.NonPublic)
                    .Invoke(null, new object[] { host.Container });
                var logger = new ExtensibilityExceptionLogger(null, host.Container.Resolve<IEventStream>(), host.Container.Resolve<IEnvironmentHelper>());

                logger.Log(new InvalidOperationException("The echo folder is gone"), true, true);

                Mock.Get(host.Container.Resolve<ISplunkEventsPublisher>()).Verify(publisher => publisher.LogException(
                    It.Is<TargetProcessInfo>(process => process.ProcessId != null),
                    It.Is<ExceptionInfo>(info => info.ExceptionType == typeof(InvalidOperationException).ToString())), Times.Once);
            }
        }
    }
}
