/*
 * Each test runs the multipart document uploader against the fake API and a LiteDB file in its own
 * temp folder, so upload and part records outlive a single uploader. Answer plays the server: it
 * returns the test's upload id on initiation, echoes the client's checksum on completion, and
 * answers every part PUT except the chosen part number, which gets a 500. The first test checks a
 * full upload and cleanup by key. The second fails one part, then checks that a new uploader sends
 * only the missing part and the completion.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks;
using LiteDB;
using Xunit;
using ZentaNor.Checksum;
using ZentaNor.Checksum.Enumerations;
using ZentaNor.Client.Common.DocumentUploaderIntegration;
using ZentaNor.DocumentUploader;
using ZentaNor.DocumentUploader.Contracts.Interfaces;
using ZentaNor.DocumentUploader.DAL.LiteDB;
using ZentaNor.DocumentUploader.DAL.Models.Enumerations;
using ZentaNor.DocumentUploader.Helpers;
using ZentaNor.DocumentUploader.ParallelExecutor;
using ZentaNor.Logger.NLogImplementation;
using ZentaNor.Rest.Contracts.Models.V2;
using ZentaNor.Tests.Import;
using ZentaNor.Tests.Rest;

namespace ZentaNor.Tests.Upload
{
    // Job A15: a content uploaded in parts through the REST facade, its upload and parts kept in LiteDB and cleaned by key.
    [Collection(RunAlone.Name)]
    public class MultipartUploadTests : IDisposable
    {
        /// <summary>
        /// Ten bytes with a part size of 4 split into three parts: 0123, 4567 and 89.
        /// </summary>
        private static readonly byte[] Content = Encoding.ASCII.GetBytes("0123456789");

        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own folder and database
        /// file.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "zn-upload-" + Guid.NewGuid().ToString("N"));
        private readonly LiteDatabase database;
        private readonly DocumentUploaderStorageService storage;
        private readonly UploadSettings settings = new UploadSettings();

        public MultipartUploadTests()
        {
            Directory.CreateDirectory(folder);
            database = new LiteDatabase(Path.Combine(folder, "uploads.db"), LiteDbMappings.Global);
            storage = new DocumentUploaderStorageService(new DocumentUploaderDataContextFactory(new LocalConnector(database)));
        }

        public void Dispose()
        {
            // The database is closed first so that its file is released before the folder is
            // deleted.
            database.Dispose();
            Directory.Delete(folder, true);
        }

        [Fact]
        public async Task ContentIsUploadedInPartsAndCleanedByItsKey()
        {
            var uploadId = Guid.NewGuid();
            using (var server = new FakeApiServer(request => Answer(request, uploadId, failPart: 0)))
            using (var uploader = CreateUploader(server, "key-1"))
            {
                var progress = new List<decimal>();
                // The lock guards the list because progress events may be raised from more than
                // one upload thread.
                uploader.UploadProgressChanged += (sender, args) => { lock (progress) progress.Add(args.ProgressPercentage); };

                var result = await uploader.Upload(CancellationToken.None);

                Assert.True(result.IsSuccessful, result.ToString());
                // The fake server echoes the checksum the client sends on completion, so this
                // compares the client's value with a Base64 SHA-256 of the whole content.
                Assert.Equal(WholeChecksum(), result.Result.Checksum);
                // Parts may arrive in any order, so they are sorted by path before being compared.
                var parts = server.Requests.Where(request => request.Method == "PUT").OrderBy(request => request.PathAndQuery).ToList();
                Assert.Equal(new[] { $"/v2/Document/upload/{uploadId}/1?isLast=false", $"/v2/Document/upload/{uploadId}/2?isLast=false", $"/v2/Document/upload/{uploadId}/3?isLast=true" },
                    parts.Select(request => request.PathAndQuery));
                Assert.Contains("0123", parts[0].Body);
                Assert.Contains("89", parts[2].Body);
                Assert.Equal(100m, progress.Max());
                var upload = storage.GetUploadEntity(entity => entity.CleanupKey == "key-1").Single();
                Assert.Equal(UploadStatus.Successful, upload.Status);
                Assert.Equal(3, storage.GetUploadParts(upload.Id).Count(part => part.Status == PartStatus.Successful));
            }

            // Cleanup runs after the uploader is disposed and has to remove both the upload record
            // and its parts.
            new DocumentUploaderCleanupService(storage, new LoggerProxy<DocumentUploaderCleanupService>()).Cleanup("key-1");

            Assert.Empty(storage.GetUploadEntity(entity => true));
            Assert.Empty(storage.GetUploadParts(uploadId));
        }

        [Fact]
        public async Task FailedUploadGoesOnWithThePartsNotSent()
        {
            var uploadId = Guid.NewGuid();
            // failPart 2 makes the PUT for part 2 answer 500, while parts 1 and 3 still go
            // through.
            using (var server = new FakeApiServer(request => Answer(request, uploadId, failPart: 2)))
            using (var uploader = CreateUploader(server, "key-2"))
            {
                var result = await uploader.Upload(CancellationToken.None);

                Assert.False(result.IsSuccessful);
                // The stored upload takes the id that the server returned at initiation.
                Assert.Equal(UploadStatus.Failed, storage.GetUploadEntity(entity => entity.Id == uploadId).Single().Status);
            }

            // This server would hand out a new id, but no initiate request is expected: the
            // uploader picks up the failed upload already in storage, together with its old id.
            using (var server = new FakeApiServer(request => Answer(request, Guid.NewGuid(), failPart: 0)))
            using (var uploader = CreateUploader(server, "key-2"))
            {
                var result = await uploader.Upload(CancellationToken.None);

                Assert.True(result.IsSuccessful, result.ToString());
                Assert.Equal(new[] { $"PUT /v2/Document/upload/{uploadId}/2?isLast=false", $"POST /v2/Document/upload/{uploadId}/complete" },
                    server.Requests.Select(request => request.Method + " " + request.PathAndQuery));
                // The completion still lists part 3, which was sent in the first run, so the part
                // list is read from storage and not only from what this run sent.
                Assert.Contains("\"PartNum\":3", server.Requests.Last().Body);
            }
        }

        private IMultipartDocumentUploader CreateUploader(FakeApiServer server, string cleanupKey)
        {
            var factory = new MultipartDocumentUploaderFactory(storage, settings, new ParallelExecutorFactory(settings, settings), new PartitionHelper(),
                new UploadLockManager(), new ChecksumProvider(), new LoggerProxy<MultipartDocumentUploader>());

            // 4811-1 and 1 form the initiate path /v2/Document/4811-1/1/upload that Answer
            // matches; both uploaders in a test share storage and settings.
            return factory.CreateUploader(new DocumentUploaderRestApiService(new RestApi(new TestClientData(server.BaseUrl)).Facade), new UploadContent(),
                "4811-1", 1, null, "user-1", new InitiateMultipartUploadArguments { TotalSize = Content.Length, Extension = "txt" }, cleanupKey);
        }

        private static FakeApiServer.Response Answer(FakeApiServer.Request request, Guid uploadId, int failPart)
        {
            if (request.PathAndQuery == "/v2/Document/4811-1/1/upload")
            {
                return FakeApiServer.Response.Json("\"" + uploadId + "\"");
            }

            if (request.PathAndQuery.EndsWith("/complete"))
            {
                var checksum = Newtonsoft.Json.Linq.JObject.Parse(request.Body)["checksum"];
                return FakeApiServer.Response.Json("{\"DocId\":\"4811-1\",\"Version\":1,\"Checksum\":\"" + checksum + "\"}");
            }

            // Part numbers start at 1, so failPart 0 never matches; for failPart 2 the text /2? is
            // found in /upload/{id}/2?isLast=false. Every other request gets an empty JSON body.
            return request.PathAndQuery.Contains($"/{failPart}?") ? new FakeApiServer.Response { Status = 500 } : FakeApiServer.Response.Json("");
        }

        private static string WholeChecksum()
        {
            using (var sha = SHA256.Create())
            {
                return Convert.ToBase64String(sha.ComputeHash(Content));
            }
        }

        private class UploadSettings : IDocumentUploaderConfiguration, IParallelExecutorConfiguration, IParallelExecutorFactoryConfiguration
        {
            public long PartSize => 4;
            public ChecksumAlgorithm ChecksumAlgorithm => ChecksumAlgorithm.SHA256;
            public OutputStringFormat ChecksumOutputFormat => OutputStringFormat.Base64;
            /// <summary>
            /// A minimum size of 0 lets the 10-byte content take the multipart path.
            /// </summary>
            public long MultipartUploadMinDocSize => 0;
            public int MaxThreads => 2;
            public bool UseSingleExecutor => true;
        }

        private class UploadContent : IDocumentUploaderContentProvider
        {
            public string SourceId => "local-1";
            public string ContentId => "content-1";
            public long Length => Content.Length;
            /// <summary>
            /// A new stream on each call starts at position 0 and can be disposed by the uploader
            /// without affecting the next read.
            /// </summary>
            public Stream GetContentStream() => new MemoryStream(Content);
        }
    }
}
