using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Moq;
using Xunit;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models.Splunk;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.IoC.Interfaces;
using ZentaNor.Rest.Contracts.Models;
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
                // HandOnExceptionsToSplunk is private and static in Program, so it is reached by
                // reflection. Given the container, it sets the hand-on going as Main does.
                Assembly.Load("renviDex").GetType("ZentaNor.Client.Program").GetMethod("HandOnExceptionsToSplunk", BindingFlags.Static | BindingFlags.NonPublic)
                    .Invoke(null, new object[] { host.Container });
                var logger = new ExtensibilityExceptionLogger(null, host.Container.Resolve<IEventStream>(), host.Container.Resolve<IEnvironmentHelper>());

                logger.Log(new InvalidOperationException("The echo folder is gone"), true, true);

                // ProcessId must be filled in. The exception type is compared by its full name,
                // which Type.ToString gives.
                Mock.Get(host.Container.Resolve<ISplunkEventsPublisher>()).Verify(publisher => publisher.LogException(
                    It.Is<TargetProcessInfo>(process => process.ProcessId != null),
                    It.Is<ExceptionInfo>(info => info.ExceptionType == typeof(InvalidOperationException).ToString())), Times.Once);
            }
        }

        // Job A7: with Splunk tracing on, the uploader's failed write to the local database is logged while it holds its queue;
        // the host's logger hands that failure on too, and the hand-on, already handing on on that thread, lets it go instead of
        // queueing it to the uploader, which would wait for itself.
        [Fact]
        public void AFailedSplunkWriteIsNotHandedOnAgain()
        {
            var eventStream = new System.Reactive.EventStream();
            // With tracing on, the logger hands failures on, including the uploader's own.
            var logger = new ExceptionLogger(null, eventStream, Mock.Of<IEnvironmentHelper>(helper => helper.IsSplunkTracingEnabled == true));
            var splunkDataAdapter = new Mock<ISplunkDataAdapter>();
            // Every write to the local database throws, so the uploader's first write fails while
            // it holds its queue.
            splunkDataAdapter.Setup(adapter => adapter.AddSplunkLog(It.IsAny<string>(), It.IsAny<string>())).Throws(new IOException("The local database is locked"));
            var userAdapter = Mock.Of<IUserAdapter>(adapter => adapter.GetCurrentUserId() == OperationResult.Successful("user-1"));
            using (var uploader = new SplunkEventsUploader(null, Mock.Of<ITaskFactoryHelper>(), splunkDataAdapter.Object, userAdapter, eventStream, logger))
            {
                var publisher = new Mock<ISplunkEventsPublisher>();
                // Handing on enqueues into the uploader. Handing on the uploader's own failure
                // would therefore queue into the queue it already holds.
                publisher.Setup(splunk => splunk.LogException(It.IsAny<TargetProcessInfo>(), It.IsAny<ExceptionInfo>())).Callback(() => uploader.Enqueue("{}"));
                var container = Mock.Of<IInjectionContainer>(c => c.Resolve<ISplunkEventsPublisher>(null) == publisher.Object && c.Resolve<IEventStream>(null) == eventStream);
                Assembly.Load("renviDex").GetType("ZentaNor.Client.Program").GetMethod("HandOnExceptionsToSplunk", BindingFlags.Static | BindingFlags.NonPublic)
                    .Invoke(null, new object[] { container });

                // This runs on another thread, so an uploader waiting for itself shows as a
                // timeout instead of hanging the test run.
                var logging = Task.Run(() => logger.Log(new InvalidOperationException("The echo folder is gone")));

                Assert.True(logging.Wait(TimeSpan.FromSeconds(10)), "the uploader waits for itself");
                // Once: the first exception is handed on, and the failed write it causes is not.
                publisher.Verify(splunk => splunk.LogException(It.IsAny<TargetProcessInfo>(), It.IsAny<ExceptionInfo>()), Times.Once);
            }
        }
    }
}
