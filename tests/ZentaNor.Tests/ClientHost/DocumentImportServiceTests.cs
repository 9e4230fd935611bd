/*
 * Checks DocumentImportService's start and stop against mocked collaborators. When the import is
 * enabled, Start starts the session manager, maintenance service and Splunk service for the user
 * and publishes a started message. Upload progress and completion events from the shared
 * DocumentImportEventManager then become status messages on the event stream, and Stop stops the
 * user's session and ends that forwarding. When the setting is off, Start publishes nothing and
 * starts no session.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using Moq;
using Xunit;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Contracts.Models.Messages.DocumentImport;
using ZentaNor.Client.DocumentImport;
using ZentaNor.DocumentImport;
using ZentaNor.DocumentImport.Contracts.EventArgs;
using ZentaNor.DocumentImport.Contracts.Interfaces;
using ZentaNor.DocumentImport.Interfaces;

namespace ZentaNor.Tests.ClientHost
{
    // Job A14 as the host joins it: the echoing's start calls DocumentImportService.Start for the signed-in user, which
    // starts the import and passes its events on to the Activity Center's import tab until the service stops.
    public class DocumentImportServiceTests
    {
        private readonly Mock<IImportSessionManager> sessionManager = new Mock<IImportSessionManager>();
        private readonly Mock<IDocumentImportMaintenanceService> maintenance = new Mock<IDocumentImportMaintenanceService>();
        private readonly Mock<ISplunkService> splunk = new Mock<ISplunkService>();
        private readonly Mock<IDocumentImportSettings> settings = new Mock<IDocumentImportSettings>();
        private readonly DocumentImportEventManager importEvents = new DocumentImportEventManager();
        private readonly EventStream eventStream = new EventStream();
        private readonly List<object> messages = new List<object>();
        private readonly DocumentImportService service;

        /// <summary>
        /// xUnit builds a new instance for each test, so the mocks, event manager and message list
        /// never carry over between the two tests.
        /// </summary>
        public DocumentImportServiceTests()
        {
            // Both message types go into one list, so its order is the order of publication, which
            // the indexed assertions rely on.
            eventStream.Of<DocumentImportServiceStarted>().Subscribe(messages.Add);
            eventStream.Of<DocumentImportStatusMessage>().Subscribe(messages.Add);
            service = new DocumentImportService(sessionManager.Object, eventStream, importEvents, maintenance.Object, splunk.Object, settings.Object);
        }

        [Fact]
        public void StartedImportReportsItsProgressUntilStopped()
        {
            // Without this setup the mock returns false for DocumentImportEnabled, which is the
            // case the second test relies on.
            settings.Setup(s => s.DocumentImportEnabled).Returns(true);
            var item = Guid.NewGuid();

            service.Start("user-1");
            // Upload progress of 40 percent is expected to become an Uploading message with
            // Progress 40.
            importEvents.RaiseDocumentUploadProgressChanged(new DocumentUploadProgressChangedEventArgs { ItemId = item, ItemSize = 10, ProgressPercentage = 40 });
            // Completion is expected to become SuccessfullyFinished with Progress 100, whatever
            // the earlier percentage was.
            importEvents.RaiseDocumentProcessingCompleted(new DocumentProcessingCompletedEventArgs { ItemId = item, ItemSize = 10 });
            service.Stop();
            // Raised after Stop; the final count of 3 shows that it produced no message.
            importEvents.RaiseDocumentProcessingCompleted(new DocumentProcessingCompletedEventArgs { ItemId = item, ItemSize = 10 });

            sessionManager.Verify(m => m.Start("user-1"));
            maintenance.Verify(m => m.Start("user-1"));
            splunk.Verify(s => s.Start());
            sessionManager.Verify(m => m.Stop("user-1"));
            Assert.Equal("user-1", Assert.IsType<DocumentImportServiceStarted>(messages[0]).UserId);
            var progress = Assert.IsType<DocumentImportStatusMessage>(messages[1]);
            // Comparing tuples checks the id, status and decimal progress in one assertion.
            Assert.Equal((item, DocumentImportProgressStatus.Uploading, 40m), (progress.Id, progress.Status, progress.Progress));
            var completed = Assert.IsType<DocumentImportStatusMessage>(messages[2]);
            Assert.Equal((DocumentImportProgressStatus.SuccessfullyFinished, 100m), (completed.Status, completed.Progress));
            Assert.Equal(3, messages.Count);
        }

        [Fact]
        public void DisabledImportIsNotStarted()
        {
            // No settings setup here, so DocumentImportEnabled reads false.
            service.Start("user-1");

            sessionManager.Verify(m => m.Start(It.IsAny<string>()), Times.Never);
            // Not even the started message is published.
            Assert.Empty(messages);
        }
    }
}
