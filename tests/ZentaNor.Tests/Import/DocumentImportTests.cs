/*
 * Runs the real import and uploader libraries against a LiteDB file in a per-test temporary
 * folder, with LOCALAPPDATA pointed at that folder. BuildContainer wires both libraries over that
 * one database. ImportApi serves the import library's REST calls directly and also answers,
 * through FakeApiServer, the facade's HTTP upload requests. Each test writes files with
 * CreateFiles, scans and saves them as a session through IImportSessionManager, queues it, and
 * then waits on SessionUploadFinished or polls progress counts. ImportApi's FailParts and
 * HoldParts flags change how part uploads are answered, for the retry and cancellation tests.
 * Dispose closes the database and deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using LiteDB;
using NLog;
using NLog.Config;
using SimpleInjector;
using Xunit;
using ZentaNor.Checksum;
using ZentaNor.Checksum.Enumerations;
using ZentaNor.Checksum.Interfaces;
using ZentaNor.Client.Common.DocumentUploaderIntegration;
using ZentaNor.DocumentImport.Contracts.Enumerations;
using ZentaNor.DocumentImport.Contracts.Interfaces;
using ZentaNor.DocumentImport.Contracts.Models;
using ZentaNor.DocumentImport.DAL.LiteDB;
using ZentaNor.DocumentImport.DAL.LiteDB.Interfaces;
using ZentaNor.DocumentImport.Interfaces;
using ZentaNor.DocumentImport.SimpleInjector;
using ZentaNor.DocumentUploader;
using ZentaNor.DocumentUploader.Contracts.Interfaces;
using ZentaNor.DocumentUploader.DAL.LiteDB;
using ZentaNor.DocumentUploader.DAL.LiteDB.Interfaces;
using ZentaNor.DocumentUploader.Helpers;
using ZentaNor.DocumentUploader.Interfaces;
using ZentaNor.DocumentUploader.ParallelExecutor;
using ZentaNor.EmailData;
using ZentaNor.EmailData.Contracts;
using ZentaNor.EmailData.Parsers;
using ZentaNor.Logger.NLogImplementation;
using ZentaNor.Tests.Rest;
using ILogger = NLog.ILogger;

namespace ZentaNor.Tests.Import
{
    // Job A14: a folder scanned into an import session, kept in LiteDB, imported through the REST facade, reported,
    // finished and purged, with the library joined into SimpleInjector as the client's DocumentImportModule does.
    [Collection(RunAlone.Name)]
    public class DocumentImportTests : IDisposable
    {
        /// <summary>
        /// The single user behind every session, progress query and IUserInfoProvider answer;
        /// UserInfo returns it as the current user.
        /// </summary>
        private const string UserId = "user-1";

        /// <summary>
        /// A new folder for each test instance, since xUnit creates the class anew per test; it
        /// holds the scanned files, client.db and whatever the libraries place under LOCALAPPDATA.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "zn-import-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// One database shared by the import data contexts and the uploader's LocalConnector, so
        /// both libraries read and write the same store.
        /// </summary>
        private readonly LiteDatabase database;
        /// <summary>
        /// Per-test fake server state: its flags and recorded lists start empty for each test
        /// because the class is constructed per test.
        /// </summary>
        private readonly ImportApi api = new ImportApi();

        public DocumentImportTests()
        {
            // The folder has to exist before LiteDB creates client.db inside it.
            Directory.CreateDirectory(folder);
            // Environment variables are process-wide, so any code reading LOCALAPPDATA while this
            // test runs sees the temporary folder.
            Environment.SetEnvironmentVariable("LOCALAPPDATA", folder);
            LogManager.Configuration = LogManager.Configuration ?? new LoggingConfiguration();
            // Opened with the shared LiteDbMappings.Global mapper rather than a new one.
            database = new LiteDatabase(Path.Combine(folder, "client.db"), LiteDbMappings.Global);
        }

        public void Dispose()
        {
            // The database is closed first so client.db is released before the recursive delete
            // removes the folder.
            database.Dispose();
            Directory.Delete(folder, true);
        }

        [Fact]
        public void ScannedFolderIsImportedReportedAndPurged()
        {
            // Four files: two with text, one empty, and one .eml holding the sample mail; the sub/
            // prefix makes a subfolder.
            var docs = CreateFiles("a.txt", "empty.txt", "sub/b.txt", "mail.eml");

            using (var server = new FakeApiServer(api.Answer))
            {
                var container = BuildContainer(server);
                var manager = container.GetInstance<IImportSessionManager>();
                var maintenance = container.GetInstance<IDocumentImportMaintenanceService>();
                var splunk = container.GetInstance<ISplunkService>();
                // Subscribed before the session is started so the finish signal cannot be raised
                // before anyone listens.
                var finished = OnSessionUploadFinished(container);

                // as the client's DocumentImportService.Start starts it
                manager.Start(UserId);
                maintenance.Start(UserId);
                splunk.Start();

                var session = StartSession(manager, docs);

                Assert.True(finished.Wait(TimeSpan.FromSeconds(60)), "the session upload did not finish");
                var progress = manager.GetImportSessionProgressInfo(UserId, session.SessionId, CancellationToken.None);
                // Four scanned files: the empty one fails (ZeroSizeFile below) and the other three
                // are uploaded.
                Assert.Equal(4, progress.TotalFilesCount);
                Assert.Equal(3, progress.UploadedFilesCount);
                Assert.Equal(1, progress.FailedFilesCount);
                // Each entry reads "name in parent". The scanned docs folder goes into dest-1,
                // which ImportApi never made, so its raw id shows; sub and the top-level files go
                // into docs, and b.txt into sub. Both sides are sorted because creation order is
                // not fixed.
                Assert.Equal(new[] { "docs in dest-1", "sub in docs", "a.txt in docs", "b.txt in sub", "mail.eml in docs" }.OrderBy(x => x), api.Created.OrderBy(x => x));
                // The .eml went through CreateEmailAsync, which recorded its metadata JSON in
                // Emails; the subject comes from the parsed sample mail.
                Assert.Equal("Quarterly report", (string)Newtonsoft.Json.Linq.JObject.Parse(api.Emails.Values.Single())["subject"]);
                // The session's one root item is the docs folder; empty.txt is one of its direct
                // children.
                var empty = manager.GetActiveSession(UserId, CancellationToken.None).RootItems.Single().ChildItems.Single(item => item.FullPath.EndsWith("empty.txt"));
                Assert.Equal(ErrorCode.ZeroSizeFile, empty.ErrorCode);

                // With true the reports carry the _Final suffix read below; the returned path is
                // the folder holding them.
                var reportsFolder = manager.GenerateImportSessionReports(UserId, true);
                Assert.Contains("b.txt", File.ReadAllText(Path.Combine(reportsFolder, "SuccessReport_Final.csv")));
                Assert.Contains("empty.txt", File.ReadAllText(Path.Combine(reportsFolder, "ErrorReport_Final.csv")));

                var closed = manager.FinishImportSession(UserId, true);
                Assert.Equal(ImportSessionState.Completed, closed.SessionState);
                // Adding NumberOfFiles over the successful report records gives the same three
                // uploaded files.
                Assert.Equal(3, closed.ImportSessionReport.Where(record => record.IsSuccessful).Sum(record => record.NumberOfFiles));

                // Splunk events reach ImportApi.LogToSplunk asynchronously, so the checks after
                // stopping the service poll for them.
                splunk.Stop(true);
                Assert.True(SpinWait.SpinUntil(() => api.SplunkEvents.Count(e => e.Contains("SessionFinished")) == 1, TimeSpan.FromSeconds(10)));
                // Exactly one start event, and it carries the full scanned count of 4.
                Assert.Single(api.SplunkEvents, e => e.Contains("\"EventName\":\"SessionStarted\"") && e.Contains("\"FilesCount\":4"));

                // The finished session is removed in the background; GetSession returning null
                // shows it is gone.
                Assert.True(SpinWait.SpinUntil(() => manager.GetSession(UserId, session.SessionId, CancellationToken.None) == null, TimeSpan.FromSeconds(30)),
                    "the finished session was not purged");

                // Stopped in the reverse order of starting.
                maintenance.Stop();
                manager.Stop(UserId);
            }
        }

        // A document whose upload keeps failing ends failed after the automatic attempts; the user's retry imports it
        // into the envelope made the first time.
        [Fact]
        public void FailedDocumentIsImportedOnRetry()
        {
            var docs = CreateFiles("a.txt");
            // Every part upload (PUT) is answered with status 500 until the flag is cleared.
            api.FailParts = true;

            using (var server = new FakeApiServer(api.Answer))
            {
                var container = BuildContainer(server);
                var manager = container.GetInstance<IImportSessionManager>();
                var finished = OnSessionUploadFinished(container);
                var errors = new List<ErrorCode>();
                // Collects the error code of each ImportError event so the single failure can be
                // checked.
                container.GetInstance<IDocumentImportEvents>().ImportError += (sender, args) => errors.Add(args.ErrorCode);

                var session = StartSession(manager, docs);

                Assert.True(finished.Wait(TimeSpan.FromSeconds(60)), "the session upload did not finish");
                Assert.Equal(1, manager.GetImportSessionProgressInfo(UserId, session.SessionId, CancellationToken.None).FailedFilesCount);
                // The repeated 500 answers end in exactly one ImportError, with code Unknown.
                Assert.Equal(ErrorCode.Unknown, Assert.Single(errors));
                var failed = manager.GetActiveSession(UserId, CancellationToken.None).RootItems.Single().ChildItems.Single();
                Assert.Equal(ImportSessionItemState.Failed, failed.State);
                // The failure must be retriable, or the Retry call below would have nothing to act
                // on.
                Assert.True(failed.ImportFailureDetails.IsRetriable);

                // Part uploads succeed from here on.
                api.FailParts = false;
                // The one failed item is retried by id; the scanned tree from the first run is
                // reused, not rescanned.
                manager.Retry(UserId, new[] { failed.Id }, true);

                // (the end of the upload is told again at each idle moment of the workers: the document's state is awaited)
                Assert.True(SpinWait.SpinUntil(() => manager.GetImportSessionProgressInfo(UserId, session.SessionId, CancellationToken.None).UploadedFilesCount == 1,
                    TimeSpan.FromSeconds(60)), "the retry did not import the document");
                // A single a.txt entry in Created means the retry made no new envelope and
                // uploaded into the first one.
                Assert.Single(api.Created, created => created.StartsWith("a.txt"));
                manager.Stop(UserId);
            }
        }

        // Cancelling the upload stops the document being sent and cancels the ones not imported yet.
        [Fact]
        public async System.Threading.Tasks.Task CanceledSessionCancelsTheDocumentsNotImported()
        {
            var docs = CreateFiles("a.txt", "b.txt");
            // Each PUT now blocks inside Answer until ReleaseParts is set or ten seconds pass,
            // keeping a part in flight.
            api.HoldParts = true;

            using (var server = new FakeApiServer(api.Answer))
            {
                var container = BuildContainer(server);
                var manager = container.GetInstance<IImportSessionManager>();
                var canceled = new List<Guid>();
                // Records the item id of every document whose processing is reported as cancelled.
                container.GetInstance<IDocumentImportEvents>().DocumentProcessingCancelled += (sender, args) => canceled.Add(args.ItemId);

                var session = StartSession(manager, docs);
                // Cancelling only after a part is in flight makes sure the cancel hits a document
                // mid-upload.
                Assert.True(api.PartStarted.Wait(TimeSpan.FromSeconds(60)), "no part upload started");

                // Runs while the part is still held, so at least one document is being sent when
                // the cancel arrives.
                var canceledUpload = await manager.CancelSessionUpload(UserId);
                // Releases the held request, and any behind it, only after cancellation has
                // returned.
                api.ReleaseParts.Set();

                Assert.True(canceledUpload);

                var progress = manager.GetImportSessionProgressInfo(UserId, session.SessionId, CancellationToken.None);
                // Both files count as canceled: the one being sent and the one not started.
                Assert.Equal(2, progress.CanceledFilesCount);
                Assert.NotEmpty(canceled);
                // A cancelled upload leaves the session Finalizing, not Completed.
                Assert.Equal(ImportSessionState.Finalizing, manager.GetSession(UserId, session.SessionId, CancellationToken.None).SessionState);
                manager.Stop(UserId);
            }
        }

        // A session saved while another is active waits with its entries in its data file until it is activated.
        [Fact]
        public void SessionSavedBehindTheActiveOneIsActivatedWithItsEntries()
        {
            var docs = CreateFiles("a.txt", "sub/b.txt");

            using (var server = new FakeApiServer(api.Answer))
            {
                var manager = BuildContainer(server).GetInstance<IImportSessionManager>();
                // Scanned once; both sessions below are saved from the same items.
                var items = manager.CreateNewItems(new List<TreeItem> { new TreeItem { Path = docs, IsFolder = true } }, CancellationToken.None);
                // The first session saved for the user becomes the active one.
                var first = manager.SaveNewSession(UserId, "dest-1", 0, "Matter 1", "cab-1", "repo-1", null, items, CancellationToken.None);
                // Saved while the first is active, so it waits inactive with its items stored.
                var second = manager.SaveNewSession(UserId, "dest-2", 0, "Matter 2", "cab-1", "repo-1", null, items, CancellationToken.None);

                Assert.True(first.IsActive);
                Assert.False(second.IsActive);
                // The second session's root item (docs) already reports its two files before
                // activation: a.txt and sub/b.txt.
                Assert.Equal(2, manager.GetSessionItems(UserId, second.SessionId, CancellationToken.None).Single().FilesCount);

                // Ends the active session so that another one can be activated.
                manager.FinishImportSession(UserId, false);
                // ActivateSession is asynchronous; the test blocks on it so the checks below see
                // the activated state.
                manager.ActivateSession(UserId, second.SessionId, CancellationToken.None).GetAwaiter().GetResult();

                var active = manager.GetActiveSession(UserId, CancellationToken.None);
                Assert.Equal(second.SessionId, active.SessionId);
                // docs lists a.txt and the sub folder as its direct children, while b.txt sits one
                // level further down, inside sub.
                Assert.Equal(new[] { "a.txt", "sub" }, active.RootItems.Single().ChildItems.Select(item => Path.GetFileName(item.FullPath)).OrderBy(name => name));
                Assert.Equal(2, manager.GetImportSessionProgressInfo(UserId, second.SessionId, CancellationToken.None).TotalFilesCount);
            }
        }

        /// <summary>
        /// Writes each relative name under the docs folder inside the test folder, creating
        /// subfolders as needed, and returns the docs path the tests scan. For example "sub/b.txt"
        /// becomes docs/sub/b.txt containing "content of sub/b.txt".
        /// </summary>
        private string CreateFiles(params string[] names)
        {
            var docs = Path.Combine(folder, "docs");
            foreach (var name in names)
            {
                var path = Path.Combine(docs, name);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                // Names starting with "empty" get zero bytes, which the import reports as
                // ZeroSizeFile; .eml names get the sample mail from EmailDataReaderTests.
                File.WriteAllText(path, name.StartsWith("empty") ? "" : name.EndsWith(".eml") ? EmailDataReaderTests.Eml : "content of " + name);
            }

            return docs;
        }

        /// <summary>
        /// Returns an event that is set when a SessionUploadFinished event is raised; callers
        /// create it before starting a session so the signal is not missed.
        /// </summary>
        private static ManualResetEventSlim OnSessionUploadFinished(Container container)
        {
            var finished = new ManualResetEventSlim();
            container.GetInstance<IDocumentImportEvents>().SessionUploadFinished += (sender, args) => finished.Set();
            return finished;
        }

        // The folder chosen in the Import tab, scanned, saved as the session and queued for upload.
        private static ImportSession StartSession(IImportSessionManager manager, string docs)
        {
            // A single tree item for the whole folder; the scan also picks up files in subfolders,
            // as sub/b.txt shows.
            var items = manager.CreateNewItems(new List<TreeItem> { new TreeItem { Path = docs, IsFolder = true } }, CancellationToken.None);
            // Saved to destination "dest-1" in cabinet "cab-1", the one cabinet that
            // GetUserMembershipAsync reports.
            var session = manager.SaveNewSession(UserId, "dest-1", 0, "Matter 1", "cab-1", "repo-1", null, items, CancellationToken.None);
            // The session is queued, then handed on as the user's active session, after which its
            // upload runs in the background.
            manager.QueueSession(UserId, session.SessionId);
            manager.EnqueueActiveImportSession(UserId);
            return session;
        }

        /// <summary>
        /// Registers the uploader library by hand, then lets RegisterDocumentImportServices add the
        /// import services on top. The uploader gets storage over the shared database, a facade
        /// REST client aimed at the fake server, and the parallel executor settings.
        /// </summary>
        private Container BuildContainer(FakeApiServer server)
        {
            var settings = new UploadSettings();
            var container = new Container();
            container.RegisterInstance<ILogger>(LogManager.GetLogger("DocumentImport"));
            container.RegisterInstance<ZentaNor.Logger.ILogger>(new LoggerProxy<MultipartDocumentUploader>());
            // The private UserInfo below, which always answers UserId.
            container.RegisterInstance<IUserInfoProvider>(new UserInfo());
            container.RegisterInstance<IDocumentImportDataContextFactory>(new DataContextFactory(database));
            container.RegisterSingleton<IDocumentImportStorageService, DocumentImportStorageService>();
            // The import library calls ImportApi in process, while the uploader reaches the same
            // ImportApi over HTTP: its facade client targets server.BaseUrl and the server answers
            // with api.Answer.
            container.RegisterInstance<IDocumentImportRestApiService>(api);
            container.RegisterInstance<IDocumentUploaderRestApiService>(new DocumentUploaderRestApiService(new RestApi(new TestClientData(server.BaseUrl)).Facade));
            // Wraps the same database the import contexts use.
            container.RegisterInstance<IDocumentUploaderDataContextFactory>(new DocumentUploaderDataContextFactory(new LocalConnector(database)));
            container.RegisterSingleton<IDocumentUploaderStorageService, DocumentUploaderStorageService>();
            // One UploadSettings object answers all three configuration interfaces.
            container.RegisterInstance<IDocumentUploaderConfiguration>(settings);
            container.RegisterInstance<IParallelExecutorConfiguration>(settings);
            container.RegisterInstance<IParallelExecutorFactoryConfiguration>(settings);
            container.RegisterSingleton<IMultipartDocumentUploaderFactory, MultipartDocumentUploaderFactory>();
            container.RegisterSingleton<IParallelExecutorFactory, ParallelExecutorFactory>();
            container.RegisterSingleton<IPartitionHelper, PartitionHelper>();
            container.RegisterSingleton<IUploadLockManager, UploadLockManager>();
            container.RegisterSingleton<IChecksumProvider, ChecksumProvider>();
            container.RegisterSingleton<IDocumentUploaderCleanupService, DocumentUploaderCleanupService>();
            container.RegisterInstance<IEmailDataReader>(new EmailDataReader(new EmlEmailParser(), new MsgEmailParser()));
            container.RegisterDocumentImportServices(new ImportSettings());
            return container;
        }

        // The server side of the import: envelopes made through IDocumentImportRestApiService, content sent through the facade.
        private class ImportApi : IDocumentImportRestApiService
        {
            /// <summary>
            /// Maps each id made by Create to its name, so parent ids and completed uploads can be
            /// turned back into names.
            /// </summary>
            private readonly Dictionary<string, string> names = new Dictionary<string, string>();
            /// <summary>
            /// Upload id to "document id|checksum algorithm header|initiate body", stored when an
            /// upload is initiated and read back when it completes.
            /// </summary>
            private readonly Dictionary<string, string> initiatedUploads = new Dictionary<string, string>();
            /// <summary>
            /// Raised under the lock on each Create, giving ids 4811-1, 4811-2 and so on.
            /// </summary>
            private int counter;

            /// <summary>
            /// One "name in parent" entry per Create call; the parent is shown by its id when
            /// ImportApi did not make it.
            /// </summary>
            public List<string> Created { get; } = new List<string>();

            public List<string> SplunkEvents { get; } = new List<string>();

            /// <summary>
            /// Document id to the email metadata JSON passed to CreateEmailAsync.
            /// </summary>
            public Dictionary<string, string> Emails { get; } = new Dictionary<string, string>();

            public bool FailParts { get; set; }

            public bool HoldParts { get; set; }

            /// <summary>
            /// Set by the first held PUT so a test can wait until a part is in flight.
            /// </summary>
            public ManualResetEventSlim PartStarted { get; } = new ManualResetEventSlim();

            public ManualResetEventSlim ReleaseParts { get; } = new ManualResetEventSlim();

            /// <summary>
            /// Answers every request that reaches the fake server. PUTs are held and/or failed
            /// according to the flags. The upload initiation and completion paths get real answers,
            /// and every other request, part uploads included, gets an empty JSON body.
            /// </summary>
            public FakeApiServer.Response Answer(FakeApiServer.Request request)
            {
                // The hold comes before the failure check, so a held part can still fail once it
                // is released.
                if (request.Method == "PUT" && HoldParts)
                {
                    // the part stays in flight until the test lets it go
                    PartStarted.Set();
                    // The wait is bounded, so a request still waits at most ten seconds when the
                    // test never sets ReleaseParts.
                    ReleaseParts.Wait(TimeSpan.FromSeconds(10));
                }

                if (request.Method == "PUT" && FailParts)
                {
                    return new FakeApiServer.Response { Status = 500 };
                }

                // Requests can arrive on several threads at once; this lock and the ones in Create
                // and LogToSplunk guard the shared dictionaries and lists.
                lock (this)
                {
                    // Matches for example /v2/Document/4811-3/1/upload, with group 1 holding the
                    // document id.
                    var initiate = Regex.Match(request.PathAndQuery, "^/v2/Document/([^/]+)/1/upload$");
                    if (initiate.Success)
                    {
                        var uploadId = Guid.NewGuid().ToString();
                        // The body is the third field, so splitting with a limit of 3 keeps any
                        // '|' inside it intact.
                        initiatedUploads[uploadId] = initiate.Groups[1].Value + "|" + request.Headers["x-checksum-algorithm"] + "|" + request.Body;
                        // The new upload id, returned as a JSON string.
                        return FakeApiServer.Response.Json("\"" + uploadId + "\"");
                    }

                    var complete = Regex.Match(request.PathAndQuery, "^/v2/Document/upload/([^/]+)/complete$");
                    if (!complete.Success)
                    {
                        return FakeApiServer.Response.Json("");
                    }

                    // the document as the server made it from the envelope and the upload
                    var upload = initiatedUploads[complete.Groups[1].Value].Split(new[] { '|' }, 3);
                    // The initiate body, where the extension and dates are read from.
                    var arguments = upload[2];
                    // The completed document: Name is the created name without its extension
                    // ("b.txt" becomes "b"). Ext, Created and Modified are copied from the
                    // initiate body, Checksum from the complete body and the algorithm from the
                    // initiate header. Email is added only when metadata was recorded for the id.
                    return FakeApiServer.Response.Json("{\"DocId\":\"" + upload[0] + "\",\"Version\":1" +
                        ",\"Attributes\":{\"Name\":\"" + Path.GetFileNameWithoutExtension(names[upload[0]]) + "\"" +
                        ",\"Ext\":" + Value(arguments, "Extension") + ",\"Created\":" + Value(arguments, "CreatedDate") + ",\"Modified\":" + Value(arguments, "ModifiedDate") + "}" +
                        ",\"Checksum\":" + Value(request.Body, "checksum") + ",\"ChecksumAlgorithm\":\"" + upload[1] + "\"" +
                        (Emails.TryGetValue(upload[0], out var email) ? ",\"Email\":" + email : "") + "}");
                }
            }

            /// <summary>
            /// Returns the quoted string value of "name" from a flat JSON text, quotes included, so
            /// it can be spliced in as JSON; {"Extension":"txt"} gives "txt" with its quotes. It
            /// only matches when the colon is followed directly by a quote, and yields an empty
            /// string when there is no match.
            /// </summary>
            private static string Value(string json, string name) => Regex.Match(json, "\"" + name + "\":(\"[^\"]*\")").Groups[1].Value;

            private System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.V1.NdDocumentInformation> Create(string name, string destinationId, string emailMetadataJson = null)
            {
                lock (this)
                {
                    // Prefix increment, so the first id made is 4811-1.
                    var id = "4811-" + ++counter;
                    names[id] = name;
                    if (emailMetadataJson != null)
                    {
                        Emails[id] = emailMetadataJson;
                    }

                    // The first folder, docs made in dest-1, gives "docs in dest-1"; a.txt made in
                    // that folder's id gives "a.txt in docs".
                    Created.Add(name + " in " + (names.TryGetValue(destinationId, out var destination) ? destination : destinationId));
                    return System.Threading.Tasks.Task.FromResult(new ZentaNor.Rest.Contracts.Models.V1.NdDocumentInformation
                    {
                        DocInfo = new ZentaNor.Rest.Contracts.Models.V1.NdDocumentStat { Name = name, Envelope = id, Id = id }
                    });
                }
            }

            public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.V1.NdDocumentInformation> CreateFolderAsync(string folderName, string destinationId, CancellationToken cancellationToken)
                => Create(folderName, destinationId);

            /// <summary>
            /// Always reports that no folder of that name exists, so the docs and sub folders both
            /// appear in Created.
            /// </summary>
            public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.V1.NdDocumentInformation> SearchExistingFolderByNameAsync(string folderName, string containerId, CancellationToken cancellationToken)
                => System.Threading.Tasks.Task.FromResult<ZentaNor.Rest.Contracts.Models.V1.NdDocumentInformation>(null);

            /// <summary>
            /// The profile attributes are ignored; only the name and parent are recorded.
            /// </summary>
            public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.V1.NdDocumentInformation> CreateDocumentAsync(string name, string destinationId,
                List<ZentaNor.DocumentImport.DAL.Models.ProfileAttribute> attributes, bool allowImportToClosedAttributes, CancellationToken cancellationToken)
                => Create(name, destinationId);

            /// <summary>
            /// Keeps the email metadata so Answer can return it with the completed document.
            /// </summary>
            public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.V1.NdDocumentInformation> CreateEmailAsync(string name, string destinationId,
                List<ZentaNor.DocumentImport.DAL.Models.ProfileAttribute> attributes, bool allowImportToClosedAttributes, string emailMetadataJson, CancellationToken cancellationToken)
                => Create(name, destinationId, emailMetadataJson);

            /// <summary>
            /// A single repository holding one cabinet, cab-1, the cabinet every session here is
            /// saved to.
            /// </summary>
            public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.V2.MembershipModel> GetUserMembershipAsync(CancellationToken cancellationToken)
                => System.Threading.Tasks.Task.FromResult(new ZentaNor.Rest.Contracts.Models.V2.MembershipModel
                {
                    Repositories = new[]
                    {
                        new ZentaNor.Rest.Contracts.Models.V2.RepositoryInformation
                        {
                            Cabinets = new[] { new ZentaNor.Rest.Contracts.Models.V2.CabinetInformation { Guid = "cab-1" } }
                        }
                    }
                });

            /// <summary>
            /// Records the events under the lock and always reports success.
            /// </summary>
            public System.Threading.Tasks.Task<bool> LogToSplunk(List<string> events, CancellationToken cancellationToken)
            {
                lock (this)
                {
                    SplunkEvents.AddRange(events);
                }

                return System.Threading.Tasks.Task.FromResult(true);
            }

            public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.V2.AclInheritanceResponse> GetContainerInheritanceAclAsync(string containerId, CancellationToken cancellationToken)
                => throw new NotSupportedException();

            public System.Threading.Tasks.Task<ZentaNor.Rest.Contracts.Models.V2.DocumentModel> GetDocumentInfoAsync(string documentId, CancellationToken cancellationToken)
                => throw new NotSupportedException();

            public System.Threading.Tasks.Task<string> UploadDocumentAsync(string envelopeId, string filePath, long fileSize, Guid entityId, string contentHash,
                string contentHashAlgorithm, bool persistEmailMetadata, bool persistLastModified, DateTime createdDate, DateTime modifiedDate, CancellationToken cancellationToken)
                => throw new NotSupportedException();

            public System.Threading.Tasks.Task PurgeDocumentAsync(string documentId, CancellationToken cancellationToken) => throw new NotSupportedException();

            public System.Threading.Tasks.Task DeleteDocumentAsync(string documentId, CancellationToken cancellationToken) => throw new NotSupportedException();

            public System.Threading.Tasks.Task PutCreModInfo(string documentId, ZentaNor.Rest.Contracts.Models.V1.NdDocumentInformation data, CancellationToken token = default)
                => throw new NotSupportedException();
        }

        private class ImportSettings : IDocumentImportConfiguration
        {
            public bool IsEnabled => true;
            public bool AllowEmptyFolders => false;
            public bool AllowImportToClosedAttributes => false;
        }

        /// <summary>
        /// Uploads use 1 MiB parts and SHA-256 checksums in Base64, with a multipart minimum of 0
        /// bytes and two threads on a single executor.
        /// </summary>
        private class UploadSettings : IDocumentUploaderConfiguration, IParallelExecutorConfiguration, IParallelExecutorFactoryConfiguration
        {
            public long PartSize => 1024 * 1024;
            public ChecksumAlgorithm ChecksumAlgorithm => ChecksumAlgorithm.SHA256;
            public OutputStringFormat ChecksumOutputFormat => OutputStringFormat.Base64;
            public long MultipartUploadMinDocSize => 0;
            public int MaxThreads => 2;
            public bool UseSingleExecutor => true;
        }

        private class UserInfo : IUserInfoProvider
        {
            public string GetCurrentUserId() => UserId;
        }

        /// <summary>
        /// Hands out a new data context over the shared database on each call; the database stays
        /// owned by the test and is disposed in Dispose.
        /// </summary>
        private class DataContextFactory : IDocumentImportDataContextFactory
        {
            private readonly ILiteDatabase database;

            public DataContextFactory(ILiteDatabase database)
            {
                this.database = database;
            }

            public IDocumentImportDataContext GetDataContext() => new DocumentImportDataContext(database, false);
        }
    }
}
