/*
 * Each test starts a fake API server whose handler builds the answers, wires the REST facade to it
 * through RestApi and TestClientData, makes a facade call and then checks both the parsed result
 * and the request the server recorded. The recorded path and query are split apart so each query
 * parameter can be checked by name. Every test builds its own server and RestApi, so no state is
 * shared between tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using Xunit;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Enums.V2;

namespace ZentaNor.Tests.Rest
{
    public class RestFacadeTests
    {
        // Job F1 (and A6): a V1 call of the facade lists a folder: method, path, query and token go out, the standard list comes back as items.
        [Fact]
        public void V1FolderContentIsRequestedAndConvertedToItems()
        {
            // The handler ignores the request and gives every call the same JSON, so all checks on
            // what was sent go through server.Requests.
            using (var server = new FakeApiServer(request => FakeApiServer.Response.Json(
                "{\"standardList\":[{\"id\":\"4811-1\",\"name\":\"Memo\",\"extension\":\"docx\"}],\"next\":\"page-2\"}")))
            {
                var api = new RestApi(new TestClientData(server.BaseUrl));

                var result = api.Facade.V1.Folder.GetFolderContent("fld-1", false, "docx", null);

                Assert.True(result.IsSuccessful, result.ToString());
                Assert.Equal("Memo", result.Result.NdContentItemWithAttributes.Single().StandardAttributes.Name);
                Assert.Equal("page-2", result.Result.Next);
                var sent = server.Requests.Single();
                // PathAndQuery is relative, so a dummy scheme and host are put in front to let Uri
                // parse it; the leading '?' that Uri.Query keeps is skipped by ParseQueryString.
                var query = HttpUtility.ParseQueryString(new Uri("http://x" + sent.PathAndQuery).Query);
                Assert.Equal("GET", sent.Method);
                Assert.Equal("/v1/Folder/fld-1", sent.PathAndQuery.Split('?')[0]);
                Assert.Equal("standardAttributes,checkedOutBy", query["$select"]);
                // The call passes no page size, yet $top is 20, so that value comes from the
                // facade itself.
                Assert.Equal("20", query["$top"]);
                // Only the start is checked: the requested docx is joined by 'or' to ndfld, and
                // anything after that is left out of the test.
                Assert.StartsWith("extension eq docx or extension eq ndfld", query["$filter"]);
                // access-1 is the default AccessToken of TestClientData, sent unchanged because
                // its expired flag stays false.
                Assert.Equal("Bearer access-1", sent.Authorization);
            }
        }

        // Job F1: a V2 call of the facade reads the favourites of a cabinet into the list view model.
        [Fact]
        public void V2FavoritesAreRequestedAndConvertedToDocuments()
        {
            using (var server = new FakeApiServer(request => FakeApiServer.Response.Json(
                "{\"Results\":[{\"DocId\":\"4811-1\",\"Version\":3,\"Attributes\":{\"Name\":\"Memo\",\"Ext\":\"docx\"}}],\"SkipToken\":\"n2\"}")))
            {
                var api = new RestApi(new TestClientData(server.BaseUrl));

                var result = api.Facade.V2.User.GetFavorites(new List<OptionalAttributes> { OptionalAttributes.Author }, new[] { "docx", "pdf" },
                    FilterType.IncludeOnly, "cab-1", 10);

                Assert.True(result.IsSuccessful, result.ToString());
                var document = result.Result.Results.Single();
                Assert.Equal("Memo", document.Attributes.Name);
                Assert.Equal(3, document.Version);
                Assert.Equal("n2", result.Result.SkipToken);
                var sent = server.Requests.Single();
                var query = HttpUtility.ParseQueryString(new Uri("http://x" + sent.PathAndQuery).Query);
                Assert.Equal("GET", sent.Method);
                Assert.Equal("/v2/User/favorites/cab-1", sent.PathAndQuery.Split('?')[0]);
                // V2 query names carry no '$' prefix, unlike the V1 call above, and the optional
                // attribute is sent by its enum name.
                Assert.Equal("Author", query["select"]);
                // The two extensions are joined with a space, a comma and a space, giving 'docx ,
                // pdf'.
                Assert.Equal("docx , pdf", query["filter"]);
                Assert.Equal("IncludeOnly", query["filtertype"]);
                Assert.Equal("10", query["top"]);
                Assert.Equal("Bearer access-1", sent.Authorization);
            }
        }

        // The statuses the decorators and adapters check: 401 (re-login, token refresh), 429 and 5xx (retry, connection issue), 409 (conflict type).
        [Fact]
        public void ErrorAnswersGiveTheStatusesTheCallersCheck()
        {
            using (var server = new FakeApiServer(request =>
            {
                // Splitting on '/' gives an empty first entry, so index 3 is the third path
                // segment, after the version and controller names; the cabinet id passed below is
                // expected there.
                switch (request.PathAndQuery.Split('/')[3])
                {
                    case "c401": return new FakeApiServer.Response { Status = 401 };
                    case "c429": return new FakeApiServer.Response { Status = 429 };
                    case "c503": return new FakeApiServer.Response { Status = 503 };
                    case "c500": return new FakeApiServer.Response { Status = 500, Body = "failure" };
                    // c409 and any other id land here: a 409 whose JSON carries both the message
                    // and the conflict type.
                    default: return FakeApiServer.Response.Json("{\"error\":\"checked out by Bob\",\"conflictType\":\"CheckedOut\"}", 409);
                }
            }))
            {
                var cabinet = new RestApi(new TestClientData(server.BaseUrl)).Facade.V1.Cabinet;

                var unauthorized = cabinet.GetCabinetInfo("c401");
                Assert.Equal(OperationStatus.Unauthorized, unauthorized.Status);
                // Both checks can pass on one value only if the two enum names share the same
                // underlying number.
                Assert.Equal(OperationStatus.Unauthenticated, unauthorized.Status);
                Assert.Equal(401, unauthorized.HttpStatusCode);
                Assert.Equal(OperationStatus.ServerUnavailable, cabinet.GetCabinetInfo("c429").Status);
                Assert.Equal(429, cabinet.GetCabinetInfo("c429").HttpStatusCode);
                Assert.Equal(OperationStatus.ServerUnavailable, cabinet.GetCabinetInfo("c503").Status);
                var serverError = cabinet.GetCabinetInfo("c500");
                Assert.Equal(OperationStatus.ServerError, serverError.Status);
                // The body of a failed answer becomes StatusMessage.
                Assert.Equal("failure", serverError.StatusMessage);
                var conflict = cabinet.GetCabinetInfo("c409");
                Assert.Equal(OperationStatus.ConflictCheckedOut, conflict.Status);
                Assert.Equal("checked out by Bob", conflict.StatusMessage);
                // For a conflict the error text is kept, conflictType selects ConflictCheckedOut,
                // and no result is parsed.
                Assert.Null(conflict.Result);
            }
        }
    }
}
