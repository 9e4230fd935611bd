using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Threading;
using Xunit;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Tests.Rest;

namespace ZentaNor.Tests.ClientCommon
{
    // Job A7: the Splunk events the client queues are kept for the user and sent to the service's Splunk endpoint.
    public class SplunkEventsUploaderTests
    {
        // The local database's Splunk tables, as the DAL's SplunkDataAdapter keeps them.
        private class SplunkLogs : ISplunkDataAdapter
        {
            /// <summary>
            /// Every access locks the list, because the threshold test shows the uploader reading
            /// these tables off the test's thread.
            /// </summary>
            public readonly List<SplunkLog> Queued = new List<SplunkLog>();
            public readonly List<SplunkLog> Failed = new List<SplunkLog>();

            public IEnumerable<SplunkLog> ReadAllSplunkLogsAndDeleteFromDatabase(string userId) => Take(Queued, userId);

            public IEnumerable<SplunkLog> ReadAllFailedSplunkLogsAndDeleteFromDatabase(string userId) => Take(Failed, userId);

            public void AddSplunkLog(string serializedLog, string userId)
            {
                lock (Queued) Queued.Add(new SplunkLog { SerializedLog = serializedLog, UserId = userId });
            }

            public void AddFailedSplunkLog(SplunkLog splunkLog)
            {
                lock (Failed) Failed.Add(splunkLog);
            }

            /// <summary>
            /// Removes and returns only the given user's logs. Reading and removing happen under
            /// one lock, so an add from another thread cannot fall between them.
            /// </summary>
            private static List<SplunkLog> Take(List<SplunkLog> logs, string userId)
            {
                lock (logs)
                {
                    var taken = logs.Where(log => log.UserId == userId).ToList();
                    logs.RemoveAll(taken.Contains);
                    return taken;
                }
            }
        }

        private static SplunkEventsUploader CreateUploader(FakeApiServer server, ISplunkDataAdapter logs) =>
            new SplunkEventsUploader(
                new RestApi(new TestClientData(server.BaseUrl)).Facade,
                new TaskFactoryHelper(),
                logs,
                new Fake<IUserAdapter>(call => OperationResult.Successful("user-7")).Object,
                new EventStream(),
                new Fake<IExceptionLogger>().Object);

        [Fact]
        public void QueuedEventsAreSentWhenTheThresholdIsReached()
        {
            using (var server = new FakeApiServer(request => FakeApiServer.Response.Json("{}")))
            {
                var logs = new SplunkLogs();
                var uploader = CreateUploader(server, logs);

                // The test calls no Upload here; the 30 enqueues alone are expected to set off the
                // send.
                for (var i = 0; i < 30; i++)
                {
                    uploader.Enqueue("{\"Event\":" + i + "}");
                }

                // Polls every 50 ms for up to 600 rounds, about 30 seconds, until a request
                // arrives. Single then fails if none came or if more than one did, so all 30
                // events must travel in one POST.
                for (var wait = 0; wait < 600 && server.Requests.Count == 0; wait++)
                {
                    Thread.Sleep(50);
                }

                var sent = server.Requests.Single();
                Assert.Equal("POST", sent.Method);
                // Within the body the event is JSON-escaped, so its quotes appear as \" and the
                // last event, number 29, must be present.
                Assert.Contains("{\\\"Event\\\":29}", sent.Body);
                Assert.Empty(logs.Queued);
                Assert.Empty(logs.Failed);
            }
        }

        [Fact]
        public void EventsTheServiceRefusesAreKeptAsFailed()
        {
            using (var server = new FakeApiServer(request => FakeApiServer.Response.Json("{}", 500)))
            {
                var logs = new SplunkLogs();
                var uploader = CreateUploader(server, logs);
                uploader.Enqueue("{\"Event\":1}");

                // Upload is called directly and awaited, so no threshold or polling is involved.
                // Its single request gets the 500 reply.
                uploader.Upload().Wait();

                Assert.Single(server.Requests);
                Assert.Equal("{\"Event\":1}", logs.Failed.Single().SerializedLog);
                Assert.Empty(logs.Queued);
            }
        }
    }
}
