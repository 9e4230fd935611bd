/*
 * Exercises the REST client's document transfers against an in-process FakeApiServer, and checks
 * both what the client returns and the exact requests the server recorded. The first test walks a
 * multipart upload of three calls (initiate, part and complete), where the id returned by the
 * first call keys the other two. The second follows a download that is redirected to the content
 * server, fails there and is fetched again through the API.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;
using ZentaNor.Rest.Contracts.Models.V2;

namespace ZentaNor.Tests.Rest
{
    public class DocumentTransferTests
    {
        // Jobs A4/A15: the multipart upload of a version: initiate (upload id), upload the part, complete with the parts' checksums.
        [Fact]
        public void MultipartUploadInitiatesUploadsThePartAndCompletes()
        {
            var uploadId = Guid.NewGuid();
            // Routes by path suffix. The initiate POST ends in /upload and gets the id as a quoted
            // JSON string, and the complete POST gets a model with Version 2. The part PUT ends in
            // ?isLast=true, so it falls through to an empty body.
            using (var server = new FakeApiServer(request =>
                request.PathAndQuery.EndsWith("/upload") ? FakeApiServer.Response.Json("\"" + uploadId + "\"")
                : request.PathAndQuery.EndsWith("/complete") ? FakeApiServer.Response.Json("{\"DocId\":\"4811-1\",\"Version\":2}")
                : FakeApiServer.Response.Json("")))
            {
                // The bearer token access-1, which every request is checked for at the end, comes
                // from this client data.
                var document = new RestApi(new TestClientData(server.BaseUrl)).Facade.V2.Document;

                var initiated = document.InitiateMultipartUpload("4811-1", null, null,
                    new InitiateMultipartUploadArguments { TotalSize = 5, Extension = "docx" }, "SHA256", default);
                // True here becomes isLast=true in the query, and c1 becomes the x-checksum
                // header, as the asserts on requests[1] show.
                var uploaded = document.UploadDocumentPart(initiated.Result, 1, () => new MemoryStream(Encoding.UTF8.GetBytes("hello")), true,
                    "c1", "SHA256", default);
                var completed = document.CompleteMultipartUpload(initiated.Result,
                    new[] { new FinalizeUploadPartChecksumModel { PartNum = 1, Checksum = "c1" } }, null, "c-all", default);

                Assert.Equal(uploadId, initiated.Result);
                Assert.True(uploaded.IsSuccessful, uploaded.ToString());
                Assert.Equal(2, completed.Result.Version);
                var requests = server.Requests;
                // Requests are recorded in arrival order, so indexes 0, 1 and 2 are the initiate,
                // part and complete calls.
                Assert.Equal("POST /v2/Document/4811-1/upload", requests[0].Method + " " + requests[0].PathAndQuery);
                Assert.Contains("\"TotalSize\":5", requests[0].Body);
                Assert.Equal("SHA256", requests[0].Headers["x-checksum-algorithm"]);
                Assert.Equal($"PUT /v2/Document/upload/{uploadId}/1?isLast=true", requests[1].Method + " " + requests[1].PathAndQuery);
                Assert.StartsWith("multipart/form-data", requests[1].ContentType);
                Assert.Contains("hello", requests[1].Body);
                Assert.Equal("c1", requests[1].Headers["x-checksum"]);
                Assert.Equal($"POST /v2/Document/upload/{uploadId}/complete", requests[2].Method + " " + requests[2].PathAndQuery);
                // Compared as an exact string, so key order and casing matter: the wrapper keys
                // are camelCase and the part's fields stay PascalCase.
                Assert.Equal("{\"parts\":[{\"PartNum\":1,\"Checksum\":\"c1\"}],\"checksum\":\"c-all\"}", requests[2].Body);
                Assert.All(requests, request => Assert.Equal("Bearer access-1", request.Authorization));
            }
        }

        // Job F4: a download handed over to the content server is sent again through the API when the content server fails.
        [Fact]
        public void ContentServerFailureRetriesTheDownloadThroughTheApi()
        {
            // Declared before it is assigned so the responder can build the redirect Location from
            // server.BaseUrl; the lambda only runs once requests arrive.
            FakeApiServer server = null;
            server = new FakeApiServer(request =>
            {
                if (request.PathAndQuery.StartsWith("/v2/Document/4811-1/info"))
                {
                    return FakeApiServer.Response.Json("{\"Status\":{\"ContentServerSupported\":true}}");
                }

                if (request.PathAndQuery.StartsWith("/cs/"))
                {
                    return new FakeApiServer.Response { Status = 500 };
                }

                // A read asking for content-server support gets a 307 to the /cs/ path, which then
                // answers 500; a read without that flag gets the content.
                return request.PathAndQuery.Contains("contentServerSupported=true")
                    ? new FakeApiServer.Response { Status = 307, Location = server.BaseUrl + "cs/4811-1" }
                    : new FakeApiServer.Response { Body = "content of 4811-1" };
            });
            using (server)
            {
                var clientData = new TestClientData(server.BaseUrl) { IsContentServerEnabled = true };
                var content = new MemoryStream();

                var result = new RestApi(clientData).Facade.V1.Document.ReadDocument("4811-1", content, false, false);

                Assert.True(result.IsSuccessful, result.ToString());
                Assert.Equal("content of 4811-1", Encoding.UTF8.GetString(content.ToArray()));
                var paths = server.Requests.Select(request => request.PathAndQuery).ToList();
                // Four requests: the info check, the redirected read, the failing content-server
                // call and the retry through the API.
                Assert.Equal(4, paths.Count);
                Assert.StartsWith("/v2/Document/4811-1/info", paths[0]);
                Assert.Contains("contentServerSupported=true", paths[1]);
                Assert.Equal("/cs/4811-1", paths[2]);
                // The content-server call carries no Authorization header, while the retry at
                // index 3 sends the bearer token again.
                Assert.Null(server.Requests[2].Authorization);
                // The retry goes to v1 with contentServerSupported=false, so the responder serves
                // the body instead of redirecting again.
                Assert.StartsWith("/v1/Document/4811-1?", paths[3]);
                Assert.Contains("contentServerSupported=false", paths[3]);
                Assert.Equal("Bearer access-1", server.Requests[3].Authorization);
            }
        }
    }
}
