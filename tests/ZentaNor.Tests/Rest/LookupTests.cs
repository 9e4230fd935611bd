/*
 * Checks the URLs the operational client builds for one page of a plain lookup and one page of a
 * parent-child lookup, and how it maps the JSON rows and the paging token back.
 */
using System.Linq;
using Xunit;
using ZentaNor.Rest.Client;
using ZentaNor.Rest.Client.Enums;

namespace ZentaNor.Tests.Rest
{
    public class LookupTests
    {
        // Job E3 (lookup synchronization): the REST client asks for a page of a lookup table and a page of a parent-child
        // lookup with the columns the jobs select, and reads their rows and the next page's token.
        [Fact]
        public void LookupAndParentChildLookupPagesAreAskedForAndRead()
        {
            // Parent-child requests have /all/ in their path and get a row plus a skipToken; any
            // other request gets a plain lookup row without a token.
            using (var server = new FakeApiServer(request => request.PathAndQuery.Contains("/all/")
                ? FakeApiServer.Response.Json("{\"rows\":[{\"pKey\":\"P1\",\"cKey\":\"C1\",\"cDescription\":\"Child one\",\"cHold\":true}],\"skipToken\":\"P1--C1\"}")
                : FakeApiServer.Response.Json("{\"rows\":[{\"key\":\"K1\",\"description\":\"Key one\",\"parent\":\"P1\"}]}")))
            {
                var client = new OperationalDradaZo("token-9", server.BaseUrl);

                // Here 5000 and 1000 become $skip and $top, and the All column becomes
                // $select=all, as the first expected URL shows.
                var lookup = client.GetLookup("CA-1", 3, null, null, NdLookupOrderByType.Default, new[] { NdLookupColumnName.All }, 5000, 1000);
                // Here 500 becomes $top and P0--C9 becomes $skiptoken, and the two columns are
                // joined with a comma sent encoded as %2C.
                var parentChild = client.GetParentChildLookup("CA-1", 4, 500, "P0--C9",
                    new[] { NdParentChildLookupColumnName.parentkey, NdParentChildLookupColumnName.childkey });

                var item = lookup.Result.Items.Single();
                Assert.Equal(new[] { "K1", "Key one", "P1" }, new[] { item.Key, item.Description, item.Parent });
                var pair = parentChild.Result.Items.Single();
                Assert.Equal(new[] { "P1", "C1", "Child one" }, new[] { pair.ParentKey, pair.ChildKey, pair.ChildDescription });
                Assert.True(pair.ChildHold);
                // Read from the response's skipToken field, ready to be passed back as the next
                // page's $skiptoken.
                Assert.Equal("P1--C1", parentChild.Result.SkipToken);
                Assert.Equal(new[]
                {
                    "/v1/attributes/CA-1/3?$select=all&$skip=5000&$top=1000",
                    "/v1/attributes/CA-1/all/4?$top=500&$skiptoken=P0--C9&$select=parentkey%2Cchildkey"
                }, server.Requests.Select(request => request.PathAndQuery));
                Assert.All(server.Requests, request => Assert.Equal("Bearer token-9", request.Authorization));
            }
        }
    }
}
