using System;
using System.IO;
using System.Linq;
using Xunit;
using ZentaNor.Rest.Client;
using ZentaNor.Rest.Client.DTO;
using ZentaNor.Rest.Client.Exceptions;
using ZentaNor.Rest.Client.Helpers;

namespace ZentaNor.Tests.Rest
{
    public class DradaZoTests
    {
        // Job F2: the legacy client reads a document's information with its bearer token, and throws the API's error.
        [Fact]
        public void DocumentInfoIsReadAndAMissingDocumentThrows()
        {
            // "4811-2" does not contain "/4811-1/", so it falls through to the 404 with the error
            // JSON.
            using (var server = new FakeApiServer(request => request.PathAndQuery.Contains("/4811-1/")
                ? FakeApiServer.Response.Json("{\"standardAttributes\":{\"id\":\"4811-1\",\"name\":\"Memo\",\"extension\":\"docx\",\"versions\":2}}")
                : FakeApiServer.Response.Json("{\"error\":\"Document not found\"}", 404)))
            {
                var client = new DradaZo("token-9", server.BaseUrl);

                var info = client.GetDocumentInfo("4811-1");

                Assert.Equal("Memo", info.DocInfo.Name);
                Assert.Equal(2, info.DocInfo.Versions);
                // Single() holds only because the failing call comes after this check.
                var sent = server.Requests.Single();
                Assert.Equal("GET", sent.Method);
                Assert.Equal("/v1/Document/4811-1/info", sent.PathAndQuery);
                Assert.Equal("Bearer token-9", sent.Authorization);
                // The exception carries the HTTP status, and its message is the API's "error"
                // text.
                var error = Assert.Throws<NdException>(() => client.GetDocumentInfo("4811-2"));
                Assert.Equal(System.Net.HttpStatusCode.NotFound, error.StatusCode);
                Assert.Equal("Document not found", error.Message);
            }
        }

        // Job F2: a change to an item at the root (empty relative path) resolves to a path under the root folder.
        [Fact]
        public void AChangeAtTheRootResolvesUnderTheRootFolder()
        {
            var root = Path.Combine(Path.GetTempPath(), "ndroot");

            // The relative path is an empty string, not null.
            var fullPath = PathHelper.GetFullPath(root, new NdChangeCommand { Path = string.Empty, Name = "Memo.docx" });

            Assert.Equal(Path.Combine(root, "Memo.docx"), fullPath);
        }

        // Job F2: a document read to a local file keeps the last change date it was read with.
        [Fact]
        public void ADocumentReadToALocalFileKeepsItsLastChangeDate()
        {
            var localFileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".txt");
            // No milliseconds, and the kind is Unspecified, so this compares as local time against
            // File.GetLastWriteTime.
            var lastModifiedDate = new DateTime(2024, 3, 5, 14, 30, 0);
            try
            {
                // Json only sets the body. The raw text is what ends up in the file.
                using (var server = new FakeApiServer(request => FakeApiServer.Response.Json("Quarterly figures")))
                {
                    new DradaZo("token-9", server.BaseUrl).ReadDocument("4811-1", lastModifiedDate, localFileName, false, false);
                }

                Assert.Equal("Quarterly figures", File.ReadAllText(localFileName));
                Assert.Equal(lastModifiedDate, File.GetLastWriteTime(localFileName));
            }
            finally
            {
                // File.Delete does not throw when the file was never created.
                File.Delete(localFileName);
            }
        }
    }
}
