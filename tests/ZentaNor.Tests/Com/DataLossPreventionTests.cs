using System.Collections.Generic;
using Moq;
using Xunit;
using ZentaNor.Client.BusinessLogic.ComImplementations;
using ZentaNor.Client.COM.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Extensibility;
using ZentaNor.Tests.ClientCore;
using ZentaNor.Tests.ClientHost;
using ZentaNor.Tests.Rest;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models;

namespace ZentaNor.Tests.Com
{
    [Collection(LocalDatabase.Collection)]
    public class DataLossPreventionTests
    {
        // Job A11 (DLP): an outside application asks the COM class DataLossPrevention for a document's rules; the 016 proxy
        // (its journal decorator from the COM services' container that the start builds over the host's) reads the document
        // with its DLP rules from the server and turns each rule into the matching COM flag.
        [Fact]
        public void ComRulesAreTheDocumentsDlpRulesFromTheServer()
        {
            using (var server = new FakeApiServer(request => FakeApiServer.Response.Json("{}")))
            using (var host = new ClientCore.ClientHost(server))
            {
                ClientStartTests.BuildExtensibilityContainer(host.Container);
                var explorer = new Mock<INdFileExplorerAdapter>();
                List<OptionalAttributes> requested = null;
                // Version null and the two flags must match the proxy's call exactly or the mock
                // returns nothing; the callback keeps the attribute list so the request itself can
                // be checked.
                explorer.Setup(adapter => adapter.GetDocumentInfo("4812", null, It.IsAny<List<OptionalAttributes>>(), true, false, null))
                    .Callback((string id, int? version, List<OptionalAttributes> attributes, bool specific, bool deleted, string operation) => requested = attributes)
                    .Returns(OperationResult.Successful(new DocumentInfo { DLPRules = new List<DlpRules> { DlpRules.Link, DlpRules.Print, DlpRules.NdSync } }));
                var dataLossPrevention = new DataLossPrevention(new DataLossPreventionImpl(new DataLossPreventionProxy(explorer.Object)));

                var rules = dataLossPrevention.GetRules("4812");

                // Proves the proxy asked for the DLP rules and did not just map whatever the mock
                // returned.
                Assert.Contains(OptionalAttributes.dlpRules, requested);
                Assert.True(rules.DeliverSecureLink && rules.PrintDocument && rules.NdSync);
                // A rule absent from the document's list must map to false.
                Assert.False(rules.DownloadDocument || rules.CopyDocument || rules.MoveDocument || rules.AttachDocument);
            }
        }

        // Job A12 (DLP): the add-ins check several documents at once (attach from ZentaNor); the server's check fails for one of
        // them, which then counts as not permitted, and the others keep their own result.
        [Fact]
        public void BulkCheckListsADocumentWhoseCheckFailedAsNotPermitted()
        {
            // Requests to the DLP check ("/dp/") fail with 500 when the body names 4821-0002 and
            // are permitted otherwise; all other requests get empty JSON.
            using (var server = new FakeApiServer(request =>
                request.PathAndQuery.Contains("/dp/")
                    ? request.Body.Contains("4821-0002")
                        ? FakeApiServer.Response.Json("{}", 500)
                        : FakeApiServer.Response.Json("{\"RulePermitted\":true,\"MIPRulePermitted\":true}")
                    : FakeApiServer.Response.Json("{}")))
            using (var host = new ClientCore.ClientHost(server))
            {
                var ids = new[] { new EnvelopeIdDescription { StringRepresentation = "4821-0001" }, new EnvelopeIdDescription { StringRepresentation = "4821-0002" } };

                // Resolved straight from the host's container; no COM container is needed for this
                // path.
                var result = host.Container.Resolve<Client.BusinessLogic.DlpRuleChecker>().CheckRule(ids, DlpRules.AttachDocument, "CA-R1");

                // One failed check does not fail the whole call; ToString shows the error if it
                // does.
                Assert.True(result.IsSuccessful, result.ToString());
                // Each document lands in exactly one of the two lists.
                Assert.Equal("4821-0001", Assert.Single(result.Result.PassedDocuments).DocumentId);
                Assert.Equal("4821-0002", Assert.Single(result.Result.FailedDocuments).DocumentId);
            }
        }
    }
}
