/*
 * Builds the Word add-in as the VSTO loader would: ThisAddIn is made by reflection with
 * HostServices returning a FakeWordApplication, and then a WordAddIn is wired to a SimpleInjector
 * container, a DocumentSaveProcessesManager and a CommandExecutorHelper. Each test sets up the
 * mocked IEchoingServiceAdapter and IDlpRuleChecker, then calls Save or the COM utilities. The
 * calls list shows what the Word document was asked to do. xUnit makes a new instance for each
 * test, so the list and the mocks start empty every time. HostServices is also reused by the Visio
 * and Outlook tests to create their ThisAddIn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reactive;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using Microsoft.Office.Tools;
using Microsoft.VisualStudio.Tools.Applications.Runtime;
using Moq;
using SimpleInjector;
using Xunit;
using ZentaNor.Client.AddIn;
using ZentaNor.Client.COM.Infrastructure;
using ObtainDocumentWorkerRequest = ZentaNor.Client.Common.Contracts.Infrastructure.ObtainDocument.ObtainDocumentWorkerRequest;
using ZentaNor.Client.Common.Contracts.Models.Splunk;
using ZentaNor.Client.Common.AfterSaveCommands;
using ZentaNor.Client.Common.AfterSaveCommands.Executor;
using ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.WordAddIn;
using ZentaNor.IoC.SimpleInjector;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Tests.Import;
using WordApplication = Microsoft.Office.Interop.Word.Application;

namespace ZentaNor.Tests.OfficeAddIns
{
    // Job B6: Word's save of a ZentaNor document goes to the Word add-in, which checks the DLP rule for Office writes, asks the
    // client for the save's commands and runs them: Word saves the document in place (the client uploads it). A document that
    // is not ZentaNor's is left to Word. Job B10: an outside caller's request through the add-in's COM utilities reaches the add-in.
    [Collection(RunAlone.Name)]
    public class WordSaveTests
    {
        /// <summary>
        /// Both the FakeDocument's FullName and the key of the adapter's GetDocumentEchoInfo setup,
        /// so the lookup matches only when the add-in asks with the document's full name.
        /// </summary>
        private const string FileName = "/echo/Contract.docx";

        /// <summary>
        /// Filled by FakeDocument's Save, SaveAs2, Close and ExportAsFixedFormat; the tests compare
        /// it to the exact calls expected.
        /// </summary>
        private readonly List<string> calls = new List<string>();
        /// <summary>
        /// A loose mock: members without a setup return their default value, which is what the
        /// non-ZentaNor test depends on for GetDocumentEchoInfo.
        /// </summary>
        private readonly Mock<IEchoingServiceAdapter> adapter = new Mock<IEchoingServiceAdapter>();
        private readonly Mock<IDlpRuleChecker> dlpRuleChecker = new Mock<IDlpRuleChecker>();
        /// <summary>
        /// Shared by the add-in and the COM utilities, so a message one side pushes can reach the
        /// other.
        /// </summary>
        private readonly EventStream globalEvents = new EventStream();
        private readonly ThisAddIn thisAddIn;
        private readonly WordAddIn addIn;

        /// <summary>
        /// Runs before every test: creates and initializes ThisAddIn, fills the container the
        /// command executors resolve from, then builds WordAddIn over the same objects.
        /// </summary>
        public WordSaveTests()
        {
            AddInTestHost.Start();
            // The VSTO loader creates the add-in's ThisAddIn by reflection, with the factory and its services.
            thisAddIn = (ThisAddIn)Activator.CreateInstance(typeof(ThisAddIn), null, new HostServices(new FakeWordApplication(new FakeDocument(calls))));
            ((IEntryPoint)thisAddIn).Initialize();

            // The container given to CommandExecutorHelper and WordAddIn, so executors it resolves
            // can reach the instances registered below.
            var container = new SimpleInjectorWrapper(new Container());
            IExceptionLogger exceptionLogger = new ClientCore.RecordingExceptionLogger();
            // Gets the same adapter and DLP checker mocks that WordAddIn receives, so setups made
            // in a test apply on both paths.
            var saveProcesses = new DocumentSaveProcessesManager(adapter.Object, dlpRuleChecker.Object, exceptionLogger, null);
            // Maps only SaveDocumentCommand, the one command the adapter returns in these tests,
            // to SaveDocumentCommandExecutor.
            var executors = new CommandExecutorHelper(container)
            {
                CommandMapping = new Dictionary<Type, Type> { { typeof(SaveDocumentCommand), typeof(SaveDocumentCommandExecutor) } }
            };
            // Each registration hands out one existing instance, so the executor works with the
            // same ThisAddIn, save manager, executor helper and logger the test holds.
            var registrations = new SimpleInjectorRegistrationFactory();
            container.AddRegistration(registrations.InstanceRegistration<IMultiDocumentApplication>(thisAddIn));
            container.AddRegistration(registrations.InstanceRegistration<IDocumentSaveProcessesManager>(saveProcesses));
            container.AddRegistration(registrations.InstanceRegistration(executors));
            container.AddRegistration(registrations.InstanceRegistration(exceptionLogger));

            // WordAddIn takes the same adapter, logger, events, executors, container, DLP checker
            // and save manager. Its download worker is built over an ObtainDocumentAdapter on that
            // adapter. The other collaborators are mocks without setups.
            addIn = new WordAddIn(thisAddIn, adapter.Object, exceptionLogger, null, null, Mock.Of<INotificationAdapter>(), Mock.Of<IOfflineModeManager>(),
                globalEvents, executors, Mock.Of<INdFileExplorerAdapter>(), Mock.Of<IProcessesHelper>(), Mock.Of<IInternetConnectionAdapter>(),
                new DownloadWorker<DownloadDocumentRequest, DownloadDocumentResult>(new ObtainDocumentAdapter(adapter.Object, exceptionLogger), exceptionLogger),
                Mock.Of<IMarshalWrapper>(), Mock.Of<IRegistryAdapter>(), Mock.Of<IFileInfoHelper>(), Mock.Of<ITaskFactoryHelper>(), container,
                new PredefinedSaveOptionsHelper(), Mock.Of<IEnvironmentHelper>(), dlpRuleChecker.Object, Mock.Of<ISplunkEventsPublisher>(), null,
                Mock.Of<IPromptIfEmptyHelper>(), saveProcesses, Mock.Of<IFileNameValidator>(), Mock.Of<IUnsavedChangesEventsHelper>(),
                Mock.Of<IPlatformConnectionStateProvider>(), Mock.Of<IAddInSettings>(), Mock.Of<IOfficeAppSettings>(), Mock.Of<ILocalFoldersAccessSettings>());
        }

        [Fact]
        public void A_ZentaNor_document_is_saved_in_place_after_the_DLP_check_with_the_commands_the_client_gives()
        {
            // Marks the file as a ZentaNor document: id, version 2 and the same local path. The
            // stored name "Contract.docx" is the source of the save model's file name below.
            adapter.Setup(a => a.GetDocumentEchoInfo(FileName)).Returns(new DocumentEchoInfo
            {
                Id = "4821-7733-0007", Version = 2, LocalFileName = FileName, NdDocumentEchoInfo = new NdDocumentEchoInfo { FileName = "Contract.docx" }
            });
            // Matches only when the envelope carries the echo info's id and version and the rule
            // is the Office write authorization with a null third argument; both the DLP and MIP
            // checks pass.
            dlpRuleChecker.Setup(c => c.CheckRule(It.Is<EnvelopeIdDescription>(d => d.StringRepresentation == "4821-7733-0007" && d.VersionNumber == 2),
                    DlpRules.MicrosoftOfficeDocumentWriteAuthorization, null))
                .Returns(OperationResult.Successful(new DlpRuleCheckResult { PassedDlpRuleCheck = true, PassedMipCheck = true }));
            // The file name expected is "Contract", the echo info's "Contract.docx" without its
            // extension, with IsNewVersion set. The answer is a SaveDocumentCommand for the same
            // path, which the mapped executor carries out.
            adapter.Setup(a => a.SaveContent(It.Is<SaveModel>(m => m.IsNewVersion && m.FileName == "Contract" && m.DocumentEchoInfo.Id == "4821-7733-0007")))
                .Returns(OperationResult.Successful<BaseAfterSaveCommand>(new SaveDocumentCommand { FullFileName = FileName }));

            var result = addIn.Save(thisAddIn.GetActiveDocument(), false);

            // Saved, and not UseStandardBehavior, shows the add-in handled the save itself.
            Assert.Equal(SaveDialogResult.Saved, result);
            // Only Save(): the document is saved in place, with no SaveAs2, Close or export.
            Assert.Equal(new[] { "Save()" }, calls);
            // VerifyAll fails if the one DLP setup was never called with matching arguments, so
            // skipping the check would fail the test.
            dlpRuleChecker.VerifyAll();
        }

        /// <summary>
        /// No echo info is set up, so the adapter answers GetDocumentEchoInfo with its default
        /// value.
        /// </summary>
        [Fact]
        public void A_document_that_is_not_ZentaNor_is_left_to_Word()
        {
            var result = addIn.Save(thisAddIn.GetActiveDocument(), false);

            Assert.Equal(SaveDialogResult.UseStandardBehavior, result);
            // Word's document was not touched, so Word's own save behavior is left to act.
            Assert.Empty(calls);
            adapter.Verify(a => a.SaveContent(It.IsAny<SaveModel>()), Times.Never);
        }

        [Fact]
        public void A_document_an_outside_caller_opens_through_the_COM_utilities_is_opened_by_the_client_for_the_add_in()
        {
            // The COM-visible wrapper over its implementation, built over the same events and
            // adapter, as an outside caller would reach it.
            var utilities = new RenviDexAddInUtilities6(new RenviDexAddInUtilitiesImpl6(globalEvents, Mock.Of<IExceptionLogger>(), adapter.Object,
                Mock.Of<IFileInfoHelper>(), Mock.Of<IUnsavedChangesEventsHelper>()));

            // The version arrives as the string "3", and the verification below expects the number
            // 3 in the request, so it is parsed on the way.
            utilities.OpenDocument("4821-7733-0007", "3");

            // The request must name the id, version 3, and AddinExtensibility as the place the
            // obtain process started.
            adapter.Verify(a => a.OpenDocument(It.Is<ObtainDocumentWorkerRequest>(r => r.Id == "4821-7733-0007" && r.Version == 3
                && r.ObtainProcessInitializedPlace == ObtainProcessInitializedPlace.AddinExtensibility)));
        }

        /// <summary>What the VSTO loader hands the add-in: Word itself, as the host item.</summary>
        public class HostServices : IServiceProvider, IHostItemProvider
        {
            /// <summary>
            /// Returned for every GetHostObject call whatever the type or cookie; the Visio test
            /// passes null here.
            /// </summary>
            private readonly object application;

            public HostServices(object application) => this.application = application;

            /// <summary>
            /// Answers only IHostItemProvider, with this object, and null for any other service.
            /// </summary>
            public object GetService(Type serviceType) => serviceType == typeof(IHostItemProvider) ? this : null;

            public object GetHostObject(Type primaryType, string primaryCookie) => application;
        }

        /// <summary>
        /// Word with one open document: ActiveDocument and every Documents collection hand out the
        /// same FakeDocument; the other members return null or do nothing.
        /// </summary>
        public class FakeWordApplication : WordApplication
        {
            private readonly FakeDocument document;

            public FakeWordApplication(FakeDocument document) => this.document = document;

            public string Name => "Microsoft Word";
            public string Version => "16.0";
            public bool Visible { get; set; }
            public WdAlertLevel DisplayAlerts { get; set; }
            /// <summary>
            /// A new FakeDocuments on each read, all over the same document.
            /// </summary>
            public Documents Documents => new FakeDocuments(document);
            public Document ActiveDocument => document;
            public Microsoft.Office.Interop.Word.Options Options => null;
            public CommandBars CommandBars => null;
            public void Activate() { }
            public object Run(string MacroName) => null;
            public Document CompareDocuments(Document OriginalDocument, Document RevisedDocument, WdCompareDestination Destination, WdGranularity Granularity,
                bool CompareFormatting, bool CompareCaseChanges, bool CompareWhitespace, bool CompareTables, bool CompareHeaders, bool CompareFootnotes,
                bool CompareTextboxes, bool CompareFields, bool CompareComments, bool CompareMoves, string RevisedAuthor, bool IgnoreAllComparisonWarnings) => null;
            public void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument) { }
        }

        /// <summary>
        /// Count is 1, enumeration yields the one document, and Open and Add return it whatever
        /// their arguments are.
        /// </summary>
        public class FakeDocuments : Documents
        {
            private readonly Document document;

            public FakeDocuments(Document document) => this.document = document;

            public int Count => 1;
            public IEnumerator GetEnumerator() => new[] { document }.GetEnumerator();
            public Document Open(ref object FileName, ref object ConfirmConversions, ref object ReadOnly, ref object AddToRecentFiles, ref object PasswordDocument,
                ref object PasswordTemplate, ref object Revert, ref object WritePasswordDocument, ref object WritePasswordTemplate, ref object Format,
                ref object Encoding, ref object Visible, ref object OpenAndRepair, ref object DocumentDirection, ref object NoEncodingDialog,
                ref object XMLTransform) => document;
            public Document Add(ref object Template, ref object NewTemplate, ref object DocumentType, ref object Visible) => document;
        }

        /// <summary>
        /// Records the saving, closing and export calls into the test's list; Saved is a plain
        /// property, so the add-in can set and read it back.
        /// </summary>
        public class FakeDocument : Document
        {
            private readonly List<string> calls;

            public FakeDocument(List<string> calls) => this.calls = calls;

            public string Name => "Contract.docx";
            /// <summary>
            /// The same constant path the adapter's setup uses.
            /// </summary>
            public string FullName => FileName;
            public string Path => "/echo";
            public bool Saved { get; set; }
            public bool ReadOnly => false;
            public bool EmbedTrueTypeFonts { get; set; }
            public WordApplication Application => null;
            public Fields Fields => null;
            public Sections Sections => null;
            public Revisions Revisions => null;
            public dynamic ActiveWindow => null;
            public void Activate() { }
            public void Save() => calls.Add("Save()");
            public void SaveAs2(ref object FileName, ref object FileFormat) => calls.Add($"SaveAs2({FileName}, {FileFormat})");
            public void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument) => calls.Add("Close()");
            public void ExportAsFixedFormat(string OutputFileName, WdExportFormat ExportFormat, bool OpenAfterExport, WdExportOptimizeFor OptimizeFor,
                WdExportRange Range, int From, int To, WdExportItem Item, bool IncludeDocProperties, bool KeepIRM, WdExportCreateBookmarks CreateBookmarks,
                bool DocStructureTags, bool BitmapMissingFonts, bool UseISO19005_1, ref object FixedFormatExtClassPtr) => calls.Add($"Export({OutputFileName})");
        }
    }
}
