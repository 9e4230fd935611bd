/*
 * Builds ThisAddIn as Outlook's VSTO loader would, in steps. It is created by reflection with a
 * proxied Outlook factory and HostServices. Then reflection sets its Application, the internal
 * Globals.ThisAddIn and CustomTaskPanes, and JoinThisAddIn sets its services. An OutlookAddIn is
 * built over the same mocks, with Scheduler.Immediate and a task helper that runs work inline, so
 * each assert right after a call sees its effect. The logger mock turns exceptions passed to
 * Process or Log into entries of loggedErrors, and the tests assert that list empty, since an
 * exception inside Process would otherwise be swallowed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Threading;
using System.Threading.Tasks;
using Castle.DynamicProxy;
using IInvocation = Castle.DynamicProxy.IInvocation;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools;
using Microsoft.VisualStudio.Tools.Applications.Runtime;
using Moq;
using Xunit;
using ZentaNor.Client.AddIn;
using ZentaNor.Client.AddIn.Interfaces;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.OutlookAddIn;
using ZentaNor.Client.OutlookAddIn.Helpers;
using ZentaNor.Client.OutlookAddIn.Interfaces;
using ZentaNor.Client.OutlookAddIn.Messages;
using ZentaNor.EmailManagement.OutlookUtilities;
using ZentaNor.IoC.Interfaces;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Tests.Import;
using ZentaNor.Tests.OfficeAddIns;
using FilingNotificationMetadata = ZentaNor.EmailManagement.Communication.FilingNotification.EmailMetadata;
using FilingNotificationProfileAttribute = ZentaNor.EmailManagement.Communication.FilingNotification.ProfileAttribute;
using OutlookApplication = Microsoft.Office.Interop.Outlook.ApplicationClass;
using ObtainEmailLocationsState = ZentaNor.Client.Common.Contracts.Infrastructure.ObtainEmailLocationsState;

namespace ZentaNor.Tests.Outlook
{
    // The Outlook add-in as Outlook's VSTO loader starts it: ThisAddIn made by reflection with the factory and the host's services,
    // joined with the Outlook add-in and its helpers (what the ribbon's container hands them; the ribbon itself is WPF, which Mono
    // does not have). Job B1: Outlook's start starts the add-in, which reads the client's Outlook settings and refreshes its
    // ribbon; its shutdown stops it. Job B2: an e-mail sent with "Send and File" is saved through the add-in's save path to the
    // location chosen for it. Job B3: the attachments chosen in the zip dialog of an e-mail written are replaced on it by their
    // archive, and a recent document chosen in its ribbon is obtained for it. Job B5: an outside caller takes the add-in's
    // automation object as Office hands it out and hears of an e-mail being filed.
    [Collection(RunAlone.Name)]
    public class OutlookAddInTests
    {
        /// <summary>
        /// The e-mail's ZentaNor id, passed to SaveEmail as a user property and used to look up and
        /// delete the e-mail's location metadata.
        /// </summary>
        private const string EmailId = "6f1c0e9a42b34c6f9d8e5a7b3c2d1e0f";

        private readonly Mock<IEchoingServiceAdapter> adapter = new Mock<IEchoingServiceAdapter>();
        private readonly Mock<INdFileExplorerAdapter> ndFileExplorerAdapter = new Mock<INdFileExplorerAdapter>();
        private readonly Mock<INotificationAdapter> notificationAdapter = new Mock<INotificationAdapter>();
        /// <summary>
        /// Lets the start test verify that the main ribbon and the Send and File group were
        /// invalidated.
        /// </summary>
        private readonly Mock<IOutlookRibbonControlsInvalidationHelper> ribbonControls = new Mock<IOutlookRibbonControlsInvalidationHelper>();
        private readonly Mock<IFilingPropertiesSetter> filingPropertiesSetter = new Mock<IFilingPropertiesSetter>();
        private readonly Mock<IDocumentLinkingHelper> documentLinkingHelper = new Mock<IDocumentLinkingHelper>();
        private readonly Mock<IEmailHelper> emailHelper = new Mock<IEmailHelper>();
        private readonly Mock<IOutlookUtilities> outlookUtilities = new Mock<IOutlookUtilities>();
        /// <summary>
        /// Resolves the IOutlookUtilitiesFactory for every test; the recent document test adds the
        /// IDlpRuleChecker it resolves.
        /// </summary>
        private readonly Mock<IInjectionContainer> container = new Mock<IInjectionContainer>();
        /// <summary>
        /// Every exception the add-in hands the logger, so a failure swallowed inside Process still
        /// shows up.
        /// </summary>
        private readonly List<System.Exception> loggedErrors = new List<System.Exception>();
        /// <summary>
        /// One event stream shared by ThisAddIn, AddinUtilities2 and OutlookAddIn, so a message
        /// pushed by one reaches the others.
        /// </summary>
        private readonly EventStream globalEvents = new EventStream();
        private readonly IExceptionLogger exceptionLogger;
        private readonly ITaskFactoryHelper taskFactoryHelper;
        private readonly ThisAddIn thisAddIn;
        private readonly OutlookAddIn addIn;
        /// <summary>
        /// Enumerable over its requests, which lets the recent document test find the request the
        /// add-in queued.
        /// </summary>
        private readonly DownloadWorker<DownloadDocumentToAttachRequest, DownloadDocumentToAttachResult> attachWorker;

        /// <summary>
        /// Runs before each test: sets up the logger and task helper, creates ThisAddIn through
        /// reflection, joins its services, then builds OutlookAddIn over the same mocks.
        /// </summary>
        public OutlookAddInTests()
        {
            AddInTestHost.Start();

            var logger = new Mock<IExceptionLogger>();
            // Runs the action at once and records its exception instead of rethrowing it, so the
            // test can assert loggedErrors and still reach its checks.
            logger.Setup(l => l.Process(It.IsAny<Action>())).Callback<Action>(action =>
            {
                try
                {
                    action();
                }
                catch (System.Exception e)
                {
                    loggedErrors.Add(e);
                }
            });
            // Exceptions logged directly are recorded too, whatever the two flags.
            logger.Setup(l => l.Log(It.IsAny<System.Exception>(), It.IsAny<bool>(), It.IsAny<bool>())).Callback<System.Exception, bool, bool>((e, _, __) => loggedErrors.Add(e));
            exceptionLogger = logger.Object;

            var tasks = new Mock<ITaskFactoryHelper>();
            // Runs the action on the calling thread and returns a completed task, so work the
            // add-in starts through the helper is done before the call returns.
            tasks.Setup(t => t.StartNew(It.IsAny<Action>())).Returns<Action>(action =>
            {
                action();
                return Task.CompletedTask;
            });
            // The Func<bool> overload likewise runs at once and wraps its result in a completed
            // task.
            tasks.Setup(t => t.StartNew(It.IsAny<Func<bool>>())).Returns<Func<bool>>(function => Task.FromResult(function()));
            taskFactoryHelper = tasks.Object;

            // Outlook utilities reach the add-in only through this factory, which the container
            // resolves; the automation test sets up GetMessageId on the utilities it hands out.
            var utilitiesFactory = new Mock<IOutlookUtilitiesFactory>();
            utilitiesFactory.Setup(f => f.OutlookUtilitiesInstance).Returns(outlookUtilities.Object);
            container.Setup(c => c.Resolve<IOutlookUtilitiesFactory>()).Returns(utilitiesFactory.Object);

            // The VSTO loader creates the add-in's ThisAddIn by reflection, with Outlook's factory and its services, and initializes
            // it: the designer's Initialize takes Outlook from the services, makes the task panes through the factory and turns on
            // Windows Forms' visual styles, which Mono cannot do without an X display; so the first two are done here as it does them.
            object factory = CreateOutlookFactory(out object taskPanes);
            // The factory comes first, matching the constructor the loader calls; HostServices
            // returns a new Outlook application as the host item.
            thisAddIn = (ThisAddIn)Activator.CreateInstance(typeof(ThisAddIn), factory, new WordSaveTests.HostServices(new OutlookApplication()));
            // Application is assigned directly, in place of the designer's Initialize, and gets
            // its own OutlookApplication instance.
            typeof(ThisAddIn).GetProperty(nameof(ThisAddIn.Application)).SetValue(thisAddIn, new OutlookApplication());
            // Code that reaches the add-in through the internal static Globals.ThisAddIn gets this
            // instance; the second argument of GetType makes a missing type throw at once.
            typeof(ThisAddIn).Assembly.GetType("ZentaNor.Client.OutlookAddIn.Globals", true)
                .GetProperty("ThisAddIn", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, thisAddIn);
            // The proxied task pane collection from CreateOutlookFactory, in place of the one
            // Initialize would make.
            typeof(ThisAddIn).GetProperty("CustomTaskPanes")
                .SetValue(thisAddIn, taskPanes);

            // No setups on either mock: panel checks and settings reads answer with defaults.
            var panels = new Mock<IOutlookPanelsStateChecker>();
            var settings = new Mock<IOutlookSettingsAdapter>();
            // AddinUtilities2 is built over the same events, logger, task helper and utilities
            // factory; the automation test expects this object back from
            // RequestComAddInAutomationService.
            JoinThisAddIn(new Dictionary<string, object>
            {
                { nameof(ThisAddIn.ExceptionLogger), exceptionLogger },
                { nameof(ThisAddIn.MarshalWrapper), Mock.Of<IMarshalWrapper>() },
                { nameof(ThisAddIn.EmailHelper), emailHelper.Object },
                { nameof(ThisAddIn.GlobalEvents), globalEvents },
                { nameof(ThisAddIn.OutlookDataHelper), Mock.Of<IOutlookDataHelper>() },
                { nameof(ThisAddIn.OfflineModeManager), Mock.Of<IOfflineModeManager>() },
                { nameof(ThisAddIn.Container), container.Object },
                { nameof(ThisAddIn.OutlookPanelsStateChecker), panels.Object },
                { nameof(ThisAddIn.NdFileExplorerAdapter), ndFileExplorerAdapter.Object },
                { nameof(ThisAddIn.AddinUtilities), new AddinUtilities2(globalEvents, exceptionLogger, taskFactoryHelper, utilitiesFactory.Object) },
                { nameof(ThisAddIn.OutlookSettingsAdapter), settings.Object },
                { nameof(ThisAddIn.EmailAddressValidationHelper), Mock.Of<IEmailAddressValidationHelper>() },
                { nameof(ThisAddIn.WebBrowserHelper), Mock.Of<IWebBrowserHelper>() },
                { nameof(ThisAddIn.RegistryAdapter), Mock.Of<IRegistryAdapter>() },
            });

            // Its obtain adapter is a mock without setups; the recent document test only checks
            // which requests the worker holds.
            attachWorker = new DownloadWorker<DownloadDocumentToAttachRequest, DownloadDocumentToAttachResult>(
                Mock.Of<IObtainDocumentAdapter<DownloadDocumentToAttachRequest, DownloadDocumentToAttachResult>>(), exceptionLogger);
            // Shares the adapter, file explorer adapter, notification adapter, ribbon helper,
            // filing properties setter, container and events with ThisAddIn. Scheduler.Immediate
            // runs scheduled work at once, and the attach worker goes last.
            addIn = new OutlookAddIn(thisAddIn, adapter.Object, exceptionLogger, null, null, notificationAdapter.Object, Mock.Of<IOfflineModeManager>(),
                globalEvents, Mock.Of<IProcessesHelper>(), Mock.Of<IInternetConnectionAdapter>(), taskFactoryHelper, Mock.Of<IEnvironmentHelper>(),
                Mock.Of<ISplunkEventsPublisher>(), Mock.Of<IPlatformConnectionStateProvider>(), container.Object, ndFileExplorerAdapter.Object,
                Mock.Of<IMarshalWrapper>(), emailHelper.Object, Mock.Of<IOutlookDataHelper>(),
                Mock.Of<IEmailAddressValidationHelper>(), ribbonControls.Object, Mock.Of<IEmailAttachmentsRegistrationHelper>(),
                Mock.Of<IEmailAttachmentHelper>(), Mock.Of<IEmailLinksPlacer>(), filingPropertiesSetter.Object, documentLinkingHelper.Object,
                Mock.Of<IFileNameValidator>(), Scheduler.Immediate, attachWorker);
        }

        [Fact]
        public void Outlook_starting_starts_the_add_in_which_reads_the_Outlook_settings_and_refreshes_its_ribbon_and_its_shutdown_stops_it()
        {
            // The client's Outlook setting read at start; the verification below fails if it is
            // not read.
            adapter.Setup(a => a.GetShowExtOutlookFeatures()).Returns(true);
            var selectionChanges = 0;
            // Counts the selection change messages raised during start.
            globalEvents.Of<SelectedItemChangeMessage>().Subscribe(_ => selectionChanges++);

            ((IEntryPoint)thisAddIn).FinishInitialization();

            // Start must finish without an exception reaching the logger.
            Assert.Empty(loggedErrors);
            Assert.True(thisAddIn.IsAddInInitialized());
            adapter.Verify(a => a.GetShowExtOutlookFeatures());
            notificationAdapter.Verify(n => n.Subscribe());
            ribbonControls.Verify(r => r.InvalidateMainRibbon());
            ribbonControls.Verify(r => r.InvalidateSendAndFileGroup());
            // Exactly one selection change during start.
            Assert.Equal(1, selectionChanges);

            ((IEntryPoint)thisAddIn).OnShutdown();

            // Shutdown must unsubscribe the notifications that start subscribed.
            notificationAdapter.Verify(n => n.Unsubscribe());
        }

        [Fact]
        public void An_email_sent_with_Send_and_File_is_saved_to_the_location_chosen_for_it_through_the_add_in()
        {
            // A unique temporary path for each run, so repeated or parallel runs do not share the
            // saved file.
            string echoFile = Path.Combine(Path.GetTempPath(), "OutlookAddInTests-" + Guid.NewGuid().ToString("N") + ".msg");
            // The one location chosen for the e-mail; the filing properties check below compares
            // with this instance by reference.
            var location = new LocationModel(new StorageItemInfo { Id = "ws-7731", Name = "Matter 7731" })
            {
                FilingContainerId = "ws-7731", CurrentCabinetId = "cab-1", ProfileAttributes = new List<ProfileAttribute>()
            };
            // The saved location metadata for the e-mail's ZentaNor id lists only this location.
            ndFileExplorerAdapter.Setup(a => a.GetEmailLocationsMetadata(EmailId))
                .Returns(new ObtainEmailLocationsResult(ObtainEmailLocationsState.Successful, new List<LocationModel> { location }, true));
            // The message is created in container "ws-7731" with the mail's subject as its name,
            // and answers with echo info whose local file is the temporary path.
            adapter.Setup(a => a.CreateMessage(false, "ws-7731", It.Is<DocumentInfo>(d => d.Name == "Quarterly report"), It.IsAny<EmailMetadata>(),
                    It.IsAny<DateTime?>(), It.IsAny<bool?>(), It.IsAny<string>()))
                .Returns(OperationResult.Successful(new DocumentEchoInfo { Id = "4821-7733-0042", LocalFileName = echoFile }));
            emailHelper.Setup(h => h.GetEntryId(It.IsAny<object>())).Returns("00000000A1B2");

            var mail = new Mock<MailItem>();
            mail.Setup(m => m.Subject).Returns("Quarterly report");
            // The mail counts as sent, has no recipients, and has a fixed sent time.
            mail.Setup(m => m.Sent).Returns(true);
            mail.Setup(m => m.Recipients).Returns(Mock.Of<Recipients>(r => r.GetEnumerator() == new object[0].GetEnumerator()));
            mail.Setup(m => m.SentOn).Returns(new DateTime(2024, 3, 5, 10, 30, 0));
            // Saving as Unicode MSG to the echo path writes the file, so File.Exists below shows
            // the mail was saved there in that format.
            mail.Setup(m => m.SaveAs(echoFile, OlSaveAsType.olMSGUnicode)).Callback(() => File.WriteAllText(echoFile, "msg"));
            var firstStages = new List<string>();
            // Collects the file name of each first-stage completion, expected to be the subject
            // plus ".msg".
            globalEvents.Of<FirstStageCompletedMessage>().Subscribe(message => firstStages.Add(message.Document.FileName));
            // Set by the callback given to SaveEmail when the save path ends.
            var saved = new ManualResetEventSlim();

            // ThisAddIn's call once the e-mail is in the sent items, with the e-mail's ZentaNor id and "should be saved" mark.
            typeof(OutlookAddIn).GetMethod(nameof(OutlookAddIn.SaveEmail)).Invoke(addIn, new object[] { mail.Object, Property(EmailId), Property(true), (Action)saved.Set });

            // Waits at most 30 seconds, so a save that never completes fails the test instead of
            // hanging it.
            Assert.True(saved.Wait(TimeSpan.FromSeconds(30)));
            Assert.Empty(loggedErrors);
            Assert.True(File.Exists(echoFile));
            Assert.Equal(new[] { "Quarterly report.msg" }, firstStages);
            // The upload names the temporary file and "Quarterly report.msg" as the document's
            // original name.
            adapter.Verify(a => a.SaveDocument(It.Is<SaveDocumentParameters>(p => p.LocalFileName == echoFile && p.OriginalDocumentName == "Quarterly report.msg")));
            // Filing properties are set for the chosen location and for the entry id from the
            // e-mail helper.
            filingPropertiesSetter.Verify(f => f.SetFilingProperties(It.Is<ZentaNor.Client.OutlookAddIn.DTO.FilingPropertiesData>(d =>
                d.Location == location && d.OutlookDocument.DocumentIdentifier == "00000000A1B2")));
            // The location metadata is deleted once the e-mail is filed.
            ndFileExplorerAdapter.Verify(a => a.DeleteEmailLocationsMetadata(EmailId));
            // Reached only when every assertion passed; after a failure the temporary file stays.
            File.Delete(echoFile);
        }

        [Fact]
        public void The_attachments_chosen_in_the_zip_dialog_are_replaced_on_the_email_written_by_their_archive()
        {
            // Returned as the unique folder, so the attachment copies and the archive all land in
            // it.
            string folder = Path.Combine(Path.GetTempPath(), "ZipAttachments");
            adapter.Setup(a => a.CreateUniqueFolderInAttachmentsFolder()).Returns(folder);
            // The archive for the name "Attachments" is placed in the same folder.
            adapter.Setup(a => a.CreateZipArchive(It.IsAny<List<string>>(), "Attachments")).Returns(Path.Combine(folder, "Attachments.zip"));
            var attachments = new Mock<Attachments>();
            // Two attachments on the mail, matching the indices 1 and 2 of the chosen attachments.
            attachments.Setup(a => a.Count).Returns(2);
            var mail = new Mock<MailItem>();
            mail.Setup(m => m.Attachments).Returns(attachments.Object);
            // Each chosen attachment names the Outlook attachment at its index, with display name
            // as name plus extension.
            var chosen = new List<AttachmentModel> { ChosenAttachment("Report", "docx", 1), ChosenAttachment("Budget", "xlsx", 2) };
            // The e-mail as the zip dialog's command works on it: Outlook's mail wrapped with a
            // mocked logger helper and registration helper.
            var email = new AttachmentsContainer(exceptionLogger, Mock.Of<IMarshalWrapper>(), Mock.Of<IEmailAttachmentsRegistrationHelper>(), null, mail.Object, () => null);

            // The zip dialog's command as ShowZipAttachmentsDialog hands it to the dialog, run with the attachments chosen and the archive's name.
            var zipped = (Task<bool>)typeof(OutlookAddIn).GetMethod("CreateAttachmentArchive", BindingFlags.NonPublic | BindingFlags.Instance, null,
                new[] { typeof(object), typeof(IAttachmentsContainer) }, null).Invoke(addIn, new object[] { Tuple.Create(chosen, "Attachments"), email });

            // The command's task must report success.
            Assert.True(zipped.Result);
            Assert.Empty(loggedErrors);
            // The archive is built from copies named by name and extension in the folder, in the
            // order chosen.
            adapter.Verify(a => a.CreateZipArchive(It.Is<List<string>>(files => files.SequenceEqual(new[] { Path.Combine(folder, "Report.docx"), Path.Combine(folder, "Budget.xlsx") })), "Attachments"));
            // Both chosen attachments are removed, by index; the verification does not check the
            // order of the two removals.
            attachments.Verify(a => a.Remove(2));
            attachments.Verify(a => a.Remove(1));
            // The archive is added by value under the display name "Attachments".
            attachments.Verify(a => a.Add(Path.Combine(folder, "Attachments.zip"), OlAttachmentType.olByValue, Type.Missing, "Attachments"));
        }

        [Fact]
        public void A_recent_document_chosen_in_the_compose_ribbon_is_obtained_for_the_email_written_once_the_DLP_rules_allow_attaching_it()
        {
            // Passes only for envelope "42" at version 3 under the attach rule; the add-in gets
            // the checker from the container.
            var dlp = new Mock<IDlpRuleChecker>();
            dlp.Setup(d => d.CheckRule(It.Is<EnvelopeIdDescription>(e => e.StringRepresentation == "42" && e.VersionNumber == 3), DlpRules.AttachDocument, null))
                .Returns(OperationResult.Successful(new DlpRuleCheckResult { PassedDlpRuleCheck = true, PassedMipCheck = true }));
            container.Setup(c => c.Resolve<IDlpRuleChecker>()).Returns(dlp.Object);
            // The e-mail written, which must become the request's only owner.
            var email = Mock.Of<IAttachmentsContainer>();

            // What the recent documents menu's button hands the add-in: the version the client read for it, and the e-mail written.
            addIn.AttachRecentDocument(new DocumentVersionShortInfo { DocumentId = "42", DocumentIdentifier = "4821-7733-0042", DocumentName = "Report",
                Extension = "docx", VersionNumber = 3, VersionLabel = "3" }, email);

            Assert.Empty(loggedErrors);
            // The worker holds a request for document 42, version 3, whose owners are exactly this
            // e-mail.
            Assert.True(attachWorker.Any(request => request.Document.StorageItem.Id == "42" && request.Document.VersionNumber == 3
                && request.Owners.SequenceEqual(new[] { email })));
        }

        [Fact]
        public void An_outside_caller_with_the_add_in_s_automation_object_hears_of_an_email_being_filed()
        {
            var mail = new Mock<MailItem>();
            mail.Setup(m => m.Subject).Returns("Quarterly report");
            // The utilities answer the message id for this mail; the test compares it with what
            // the listener receives.
            outlookUtilities.Setup(u => u.GetMessageId(mail.Object, 100)).Returns("<7731@example.com>");
            var email = new Mock<IOutlookDocumentForSaving>();
            // A saving document that stands for this message item.
            email.Setup(d => d.RepresentMessageItem).Returns(true);
            email.Setup(d => d.OutlookItem).Returns(mail.Object);
            // The only location, with one profile attribute named "Matter" and value "7731".
            var location = new LocationModel(new StorageItemInfo { Id = "ws-7731" })
            {
                ProfileAttributes = new List<ProfileAttribute>
                {
                    new ProfileAttribute { Id = 3, RepositoryId = "repo", Value = "7731", Definition = new ProfileAttributeDefinition { Name = "Matter" } }
                }
            };
            // Set by the handler, left null if the event never fires.
            FilingNotificationMetadata heardEmail = null;
            FilingNotificationProfileAttribute[] heardProfile = null;

            // Office's COMAddIn.Object: what the add-in hands out as its automation service.
            var automation = (AddinUtilities2)((IEntryPoint)thisAddIn).RequestComAddInAutomationService();
            // Subscribes as an outside caller would, on the object Office hands out.
            automation.FilingNotification += (metadata, profile) =>
            {
                heardEmail = metadata;
                heardProfile = profile;
            };
            // The asserts follow the push directly, so the add-in is expected to raise
            // FilingNotification before Push returns.
            globalEvents.Push(new SavingProcessInitializedMessage(new List<IOutlookDocumentForSaving> { email.Object }, new List<LocationModel> { location }));

            Assert.Equal("<7731@example.com>", heardEmail.MessageId);
            Assert.Equal("Quarterly report", heardEmail.Subject);
            // Exactly one profile attribute, carrying its definition's name and its value as a
            // one-element array.
            Assert.Equal("Matter", Assert.Single(heardProfile).Name);
            Assert.Equal(new[] { "7731" }, heardProfile[0].Value);
        }

        // An attachment of the e-mail as the zip dialog has it: its name, extension and Outlook's attachment at its place.
        private static AttachmentModel ChosenAttachment(string name, string extension, int index)
            => new AttachmentModel
            {
                AttachmentNameWithoutExtension = name,
                AttachmentExtension = extension,
                OriginalMailAttachmentObject = Mock.Of<Attachment>(a => a.Index == index && a.DisplayName == name + "." + extension)
            };

        // An Outlook user property (an interface the add-in's assembly declares as an embedded interop type).
        private static object Property(object value)
            => new ProxyGenerator().CreateInterfaceProxyWithoutTarget(
                typeof(ThisAddIn).Assembly.GetType("Microsoft.Office.Interop.Outlook.UserProperty", true), new Answer(value));

        // What the ribbon's container sets on ThisAddIn (CreateRibbonExtensibilityObject's BuildUp).
        private void JoinThisAddIn(Dictionary<string, object> services)
        {
            // Each key must be a public property name of ThisAddIn; GetProperty returns null for
            // any other, and SetValue then throws.
            foreach (KeyValuePair<string, object> service in services)
            {
                typeof(ThisAddIn).GetProperty(service.Key).SetValue(thisAddIn, service.Value);
            }
        }

        // Outlook's VSTO factory, which the add-in also reaches through Microsoft.Office.Tools.Factory (an interface its assembly declares).
        private static object CreateOutlookFactory(out object taskPanes)
        {
            // The interface types come from the add-in's own assembly, whose declared types are
            // the ones it checks against.
            var assembly = typeof(ThisAddIn).Assembly;
            var generator = new ProxyGenerator();
            // Its interceptor returns null for every member.
            taskPanes = generator.CreateInterfaceProxyWithoutTarget(assembly.GetType("Microsoft.Office.Tools.CustomTaskPaneCollection", true), new Answer(null));
            // The factory implements both Outlook's Factory and the assembly's Factory interface,
            // and answers taskPanes when asked to create the task pane collection.
            return generator.CreateInterfaceProxyWithoutTarget(typeof(Microsoft.Office.Tools.Outlook.Factory),
                new[] { assembly.GetType("Microsoft.Office.Tools.Factory", true) }, new Answer(taskPanes));
        }

        /// <summary>
        /// Returns one fixed object for CreateCustomTaskPaneCollection and for property value
        /// reads, and null for any other member.
        /// </summary>
        private class Answer : IInterceptor
        {
            /// <summary>
            /// The object returned for the two recognized members, which may be null.
            /// </summary>
            private readonly object answer;

            public Answer(object answer) => this.answer = answer;

            // The task panes from the factory, a property's value; nothing else.
            public void Intercept(IInvocation invocation)
                => invocation.ReturnValue = invocation.Method.Name == "CreateCustomTaskPaneCollection" || invocation.Method.Name == "get_Value" ? answer : null;
        }
    }
}
