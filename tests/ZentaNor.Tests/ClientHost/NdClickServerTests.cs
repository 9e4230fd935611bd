/*
 * Runs the ndClick HTTPS server in-process with real ndClick services and fake outside parties,
 * then checks its routes and its refusals, plus several rules of DocumentManager, FileManager,
 * DocumentFunctions, DocumentService and HelperFunctions called directly. xUnit builds a new
 * instance for each test. The constructor fills a container from NdClickRegistrations, starts the
 * server, reads the chosen port from the logged information messages, and opens an HttpClient to
 * that port. Dispose stops the server and deletes the temp folder. Most fakes are Fake<T> objects
 * whose delegate answers each call by method name, and the offline field is read live by the
 * client-side offline manager fake.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using SimpleInjector;
using Xunit;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Decorators.Caching;
using ZentaNor.IoC.Interfaces;
using ZentaNor.IoC.SimpleInjector;
using ZentaNor.NdClick.Contracts.Interfaces;
using ZentaNor.NdClick.Contracts.Interfaces.Api;
using ZentaNor.NdClick.Contracts.Interfaces.ModuleServices;
using ZentaNor.NdClick.Contracts.Models;
using ZentaNor.NdClickClient.Api;
using ZentaNor.NdClickClient.BusinessLogic.Infrastructure.ConcreteClasses;
using ZentaNor.NdClickClient.BusinessLogic.Infrastructure.Interfaces;
using ZentaNor.NdClickClient.Helpers;
using ZentaNor.NdClickClient.Services;
using ZentaNor.NdClickServer;
using ZentaNor.NdClickServer.Infrastructure.Helpers;
using ZentaNor.NdClickServer.Infrastructure.Implementations;
using ZentaNor.NdClickServer.Modules;
using ZentaNor.Rest.Contracts.Controllers;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V2;
using ZentaNor.Tests.ClientCommon;
using IHostSettings = ZentaNor.NdClick.Contracts.Interfaces.IHostSettings;
using IOfflineModeManager = ZentaNor.NdClick.Contracts.Interfaces.IOfflineModeManager;
using IUser = ZentaNor.NdClick.Contracts.Interfaces.Api.IUser;
using IDocument = ZentaNor.NdClick.Contracts.Interfaces.Api.IDocument;
using ClientOfflineModeManager = ZentaNor.Client.Common.Contracts.Interfaces.IOfflineModeManager;

namespace ZentaNor.Tests.ClientHost
{
    // Job A13: the ndClick server started as NdClickServerController starts it (HTTPS on the first free port of 60500-60550 of
    // this machine's loopback, the shipped localhost certificate), with the ndClick registrations of NdClickModule. NdClickModule
    // itself waits for the COM types (053) behind the Chrome extension and FileManager, and NdClickFunctionality for
    // IRequestLoginProvider: those three, the client's adapters and the REST facade are the test's outside parties.
    public sealed class NdClickServerTests : IDisposable
    {
        /// <summary>
        /// This id is sent in the User header by default and returned by the fake IUserAdapter, so
        /// the tests expect requests carrying it to pass the user check and requests carrying any
        /// other id to be refused.
        /// </summary>
        private const string UserId = "ndclick-user";
        /// <summary>
        /// Each instance gets a fresh folder, and so does each test. It is the storage location for
        /// echo copies and is deleted together with its contents in Dispose.
        /// </summary>
        private readonly string echoFolder = Path.Combine(Path.GetTempPath(), "ndclick-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Collects every message passed to the fake logger's Information method; the constructor
        /// parses the server's port from it.
        /// </summary>
        private readonly List<string> information = new List<string>();
        private readonly Server server;
        private readonly HttpClient client;
        /// <summary>
        /// The client offline manager fake returns this field on every call, so setting it in the
        /// middle of a test puts the server into offline mode from then on.
        /// </summary>
        private bool offline;

        public NdClickServerTests()
        {
            // The folder must exist before the server or any test writes into it.
            Directory.CreateDirectory(echoFolder);
            var container = ContainerFactory.CreateContainer();
            var factory = new SimpleInjectorRegistrationFactory();
            foreach (var registration in new NdClickRegistrations(factory, this).GetRegistrations())
            {
                container.AddRegistration(registration);
            }

            container.RegisterItself();
            server = new Server(container);
            // The certificate file is expected next to the test assembly. The next line relies on
            // the port message having been logged by the time StartServer returns.
            server.StartServer(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ndClickKey.pfx"));
            // Splitting on colons separates the message label from the port. For example, "ndClick
            // is running on port: 60512" gives the label and " 60512", which trims to 60512.
            // Single throws unless exactly one such message was logged.
            var port = information.Select(message => message.Split(':')).Where(parts => parts[0] == "ndClick is running on port").Select(parts => parts[1].Trim()).Single();
            // The callback accepts any certificate, so the localhost certificate passes whatever
            // its chain looks like.
            client = new HttpClient(new HttpClientHandler { ServerCertificateCustomValidationCallback = (request, certificate, chain, errors) => true })
            {
                BaseAddress = new Uri("https://127.0.0.1:" + port)
            };
        }

        public void Dispose()
        {
            client.Dispose();
            // The server is stopped before its storage folder is deleted, and the recursive delete
            // removes every file the test wrote.
            server.StopServer();
            Directory.Delete(echoFolder, true);
        }

        [Fact]
        public void DocumentRouteAnswersTheBrowserAfterItsUserWasChecked()
        {
            // This DocumentManager is a separate instance from the container's singleton. The test
            // relies on Save making the entry visible to the server's own instance.
            var documents = new DocumentManager(Functionality.Object, Settings, Logger);
            var list = documents.GetCurrentDocumentList();
            // The key is built from environment id, document number and version, "Q1:2:3", 1 and
            // 4, which are the same three values the route below joins with pipes.
            list.Documents[list.CreateDocumentKey("Q1:2:3", 1, 4)] = new LocalDocument
            {
                EnvId = "Q1:2:3",
                DocNum = 1,
                Version = 4,
                Location = Path.Combine(echoFolder, "report.docx"),
                Info = new DocumentModel { Attributes = new StandardAttributes { Name = "report" } }
            };
            documents.Save();

            // The /running call checks the user first; the next test shows that /document is
            // refused until this has happened.
            Assert.Equal(HttpStatusCode.OK, Send(HttpMethod.Get, "/running").StatusCode);
            var response = Send(HttpMethod.Get, "/document/Q1:2:3|1|4");

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Contains("report.docx", response.Content.ReadAsStringAsync().Result);
            // The HSTS max-age of 31536000 seconds is 365 days.
            Assert.Equal("max-age=31536000", response.Headers.GetValues("Strict-Transport-Security").Single());
        }

        [Fact]
        public void RequestsFromAnUncheckedOrOtherUserOrWhileOfflineAreRefused()
        {
            // No /running call has been made yet in this instance, so even the default user is
            // refused.
            Assert.Equal(HttpStatusCode.Forbidden, Send(HttpMethod.Get, "/document").StatusCode);
            // Leaving out the User, Api-Host and Access-Token headers gives BadRequest rather than
            // Forbidden.
            Assert.Equal(HttpStatusCode.BadRequest, Send(HttpMethod.Get, "/running", headers: false).StatusCode);

            // /running succeeds for another user, but that user's /document request is still
            // refused, and the reason phrase names the exception.
            Assert.Equal(HttpStatusCode.OK, Send(HttpMethod.Get, "/running", "someone-else").StatusCode);
            var otherUser = Send(HttpMethod.Get, "/document", "someone-else");
            Assert.Equal(HttpStatusCode.Forbidden, otherUser.StatusCode);
            Assert.Equal("AccessViolationException", otherUser.ReasonPhrase);

            // The default user is checked again so that the download below can be refused for
            // being offline and for nothing else.
            Send(HttpMethod.Get, "/running");
            offline = true;
            var download = Send(HttpMethod.Post, "/document", form: new Dictionary<string, string> { ["action"] = "download", ["doc"] = "Q1:2:3", ["num"] = "1" });
            // While offline, the POST answers 503 and the reason phrase names the offline
            // exception.
            Assert.Equal(HttpStatusCode.ServiceUnavailable, download.StatusCode);
            Assert.Equal("OfflineModeException", download.ReasonPhrase);
        }

        [Fact]
        public void NewFileKeepsTheUserFileOfTheSameName()
        {
            var storage = Path.Combine(echoFolder, "storage");
            var functionality = new Fake<INdClickFunctionality>(call =>
                call.Method.Name == nameof(INdClickFunctionality.GetFileStorageLocation) ? storage : null);
            // The registry fake reports one subkey, ShellNew, and one value name, Data, and
            // answers every other call with the string "new note".
            var registry = new Fake<IRegistryAdapter>(call =>
                call.Method.Name == nameof(IRegistryAdapter.GetSubKeyNames) ? new[] { "ShellNew" }
                : call.Method.Name == nameof(IRegistryAdapter.GetValueNames) ? new[] { "Data" }
                : (object)"new note");
            var fileManager = new ZentaNor.NdClickClient.FileManager(functionality.Object, registry.Object, null, Logger, null);
            // Both calls pass the same extension, name, user and host, and user content is written
            // into the first file before the second call.
            var first = fileManager.CreateFile(".txt", "notes", UserId, "api.example.test");
            File.WriteAllText(first, "draft");

            var second = fileManager.CreateFile(".txt", "notes", UserId, "api.example.test");

            // The second call must choose a different path and leave the first file's "draft" text
            // untouched.
            Assert.NotEqual(first, second);
            Assert.Equal("draft", File.ReadAllText(first));
        }

        [Fact]
        public void AnEchoCopyEditedTwelveHoursAfterItsDownloadNeedsUpload()
        {
            var location = Path.Combine(echoFolder, "memo.docx");
            File.WriteAllText(location, "edited in the afternoon");
            // Download at 09:15 UTC and last write at 21:15 UTC, twelve hours later.
            // GetCreatedTime and the server's Modified date both return the download time.
            var downloaded = new DateTime(2024, 5, 2, 9, 15, 0, DateTimeKind.Utc);
            File.SetLastWriteTimeUtc(location, downloaded.AddHours(12));
            var functionality = new Fake<INdClickFunctionality>(call =>
                call.Method.Name == nameof(INdClickFunctionality.GetCreatedTime) ? (object)downloaded : null);
            var functions = new DocumentFunctions(functionality.Object, null, null, Logger, null);

            Assert.True(functions.NeedsUpload(new LocalDocument
            {
                Location = location,
                Info = new DocumentModel { Attributes = new StandardAttributes { Modified = downloaded } }
            }));
        }

        [Fact]
        public void AnEchoCopyWhoseServerDatesAreMissingIsKeptForUpload()
        {
            var location = Path.Combine(echoFolder, "memo.docx");
            File.WriteAllText(location, "edited in the afternoon");
            var functions = new DocumentFunctions(Functionality.Object, null, null, Logger, null);

            // A DocumentModel with no attributes has no server dates, and the copy must still be
            // reported as needing upload.
            Assert.True(functions.NeedsUpload(new LocalDocument { Location = location, Info = new DocumentModel() }));
        }

        [Fact]
        public void ADownloadAnswersOnceTheDocumentIsWritten()
        {
            // Every adapter call sleeps 300 ms, then writes the bytes to its third argument as a
            // Stream. The late write makes the test fail if DownloadAsync completes before the
            // content is written.
            var adapter = new Fake<IZentaNorAdapter>(call =>
            {
                Thread.Sleep(300);
                var content = Encoding.UTF8.GetBytes("signed contract");
                ((Stream)call.Arguments[2]).Write(content, 0, content.Length);
                return OperationResult.Successful();
            });
            var document = new Document(null, adapter.Object, new RestApiWrapper(), null, null, null, null, null, null, null, null);
            var info = new DocumentModel { DocId = "Q1", Attributes = new StandardAttributes { Name = "contract", Ext = "docx" } };
            // GetDocumentInfo returns the prepared model, and every other call is forwarded to the
            // real Document through reflection.
            var api = new Fake<IDocument>(call => call.Method.Name == nameof(IDocument.GetDocumentInfo) ? Task.FromResult(info) : call.Method.Invoke(document, call.Arguments));
            var functionality = new Fake<INdClickFunctionality>(call => call.Method.Name == nameof(INdClickFunctionality.GetFileStorageLocation) ? echoFolder
                : call.Method.Name == nameof(INdClickFunctionality.GetCreatedTime) ? (object)DateTime.UtcNow : null);
            var documents = new DocumentManager(functionality.Object, Settings, Logger);
            var functions = new DocumentFunctions(functionality.Object, new HelperFunctions(Settings, functionality.Object, Logger), null, Logger, documents);
            var service = new DocumentService(functionality.Object, null, documents, functions, new ApiClient(api.Object, null, null, null), null, Logger, null, null);

            // Version 0 is downloaded. Wait blocks until the returned task completes, so the file
            // is read only after DownloadAsync has finished.
            service.DownloadAsync("Q1:2:3", 1, 0, null).Wait();

            // The file is read from the location that DocumentManager recorded for the downloaded
            // document.
            Assert.Equal("signed contract", File.ReadAllText(documents.GetDocumentFromCurrentDocumentList("Q1:2:3", 1, 0).Location));
        }

        [Fact]
        public void AnExecutableNamedInCapitalsHasAProhibitedExtension()
        {
            // An upper-case name checks that the extension test does not depend on case.
            Assert.True(new HelperFunctions(Settings, Functionality.Object, Logger).EndsInProhibitedExtension(Path.Combine(echoFolder, "SETUP.EXE")));
        }

        /// <summary>
        /// Requests carry the three headers by default; headers false sends none of them. The
        /// result is read synchronously with Result.
        /// </summary>
        private HttpResponseMessage Send(HttpMethod method, string path, string user = UserId, bool headers = true, Dictionary<string, string> form = null)
        {
            var request = new HttpRequestMessage(method, path) { Content = form == null ? null : new FormUrlEncodedContent(form) };
            if (headers)
            {
                request.Headers.Add("User", user);
                request.Headers.Add("Api-Host", "https://api.example.test");
                request.Headers.Add("Access-Token", "token");
            }

            // Blocks on the send so that each test step sees the response before continuing.
            return client.SendAsync(request).Result;
        }

        /// <summary>
        /// Each read builds a new fake. GetFileStorageLocation returns this instance's folder, and
        /// every other call returns null.
        /// </summary>
        private Fake<INdClickFunctionality> Functionality => new Fake<INdClickFunctionality>(call =>
            call.Method.Name == nameof(INdClickFunctionality.GetFileStorageLocation) ? echoFolder : null);

        /// <summary>
        /// GetHost returns the host name, and every other call returns UserId.
        /// </summary>
        private IHostSettings Settings => new Fake<IHostSettings>(call => call.Method.Name == nameof(IHostSettings.GetHost) ? "api.example.test" : UserId).Object;

        /// <summary>
        /// Each read builds a new logger fake, but all of them append to the same information list,
        /// including the one registered in the server's container.
        /// </summary>
        private INdClickLogger Logger => new Fake<INdClickLogger>(call =>
        {
            if (call.Method.Name == nameof(INdClickLogger.Information))
            {
                information.Add((string)call.Arguments[0]);
            }

            return null;
        }).Object;

        // NdClickModule's registrations that build now; the rest of the client answers as its outside parties.
        private class NdClickRegistrations : BaseSimpleInjectorModule
        {
            private readonly NdClickServerTests test;

            public NdClickRegistrations(ISimpleInjectorRegistrationFactory registrationsFactory, NdClickServerTests test)
                : base(registrationsFactory)
            {
                this.test = test;
            }

            /// <summary>
            /// The fakes are built while the list is assembled; test.Logger and test.Functionality
            /// tie the server's services to this instance's message list and folder. The last six
            /// entries are the client-side outside parties, and the offline manager fake reads
            /// test.offline.
            /// </summary>
            public override ICollection<IRegistration> GetRegistrations() => new List<IRegistration>
            {
                RegistrationsFactory.InstanceRegistration(test.Logger),
                RegistrationsFactory.InstanceRegistration(test.Functionality.Object),
                RegistrationsFactory.TypeRegistration<IDocumentManager, DocumentManager>(Lifestyle.Singleton),
                RegistrationsFactory.InstanceRegistration(new Fake<IFileManager>().Object),
                RegistrationsFactory.TypeRegistration<IHostSettings, HostSettings>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IHelperFunctions, HelperFunctions>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IDocumentFunctions, DocumentFunctions>(Lifestyle.Singleton),
                RegistrationsFactory.InstanceRegistration(new Fake<IChromeExtensionFunctionality>().Object),
                RegistrationsFactory.TypeRegistration<IUser, User>(Lifestyle.Singleton),
                RegistrationsFactory.InstanceRegistration(new Fake<IDocument>().Object),
                RegistrationsFactory.TypeRegistration<ICabinet, Cabinet>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IApiClient, ApiClient>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IDlp, Dlp>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IEnhancedSecurity, EnhancedSecurity>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IRestApiWrapper, RestApiWrapper>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IDLPManager, DLPManager>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IDocumentService, DocumentService>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IOfflineModeManager, OfflineModeManager>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<IDownloadRequestsProcessor, DownloadRequestsProcessor>(Lifestyle.Singleton),
                RegistrationsFactory.TypeRegistration<DocumentModule>(),
                RegistrationsFactory.TypeRegistration<RenviDexExtensionsModule>(),
                RegistrationsFactory.TypeRegistration<renviDexModule>(),
                RegistrationsFactory.TypeRegistration<StatusModule>(),
                // The client's side.
                RegistrationsFactory.InstanceRegistration(new Fake<ClientOfflineModeManager>(call => test.offline).Object),
                RegistrationsFactory.InstanceRegistration(new Fake<IHostSettingsProvider>(call =>
                    call.Method.Name == nameof(IHostSettingsProvider.GetCurrentSettings) ? new HostInfo { Name = "api.example.test" } : null).Object),
                RegistrationsFactory.InstanceRegistration(new Fake<IUserAdapter>(call =>
                    call.Method.Name == nameof(IUserAdapter.GetCurrentUserId) ? OperationResult.Successful(UserId) : null).Object),
                RegistrationsFactory.InstanceRegistration(new Fake<IRestApiFacade>().Object),
                RegistrationsFactory.InstanceRegistration(new Fake<ICacheManager>().Object),
                RegistrationsFactory.InstanceRegistration(new Fake<IFileCacheManager>().Object),
            };
        }
    }
}
