using Moq;
using Xunit;
using ZentaNor.Client.BusinessLogic.ComImplementations;
using ZentaNor.Client.COM.Infrastructure;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.COM.States;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Extensibility;
using ZentaNor.Rest.Contracts.Models;

namespace ZentaNor.Tests.Com
{
    public class DocumentOperationsTests
    {
        // Job A11: an outside application drives a local copy through the COM class DocumentOperations2, which hands the call on
        // to its 041 implementation and the 016 proxy: the state number it passes becomes the echoing state of the current
        // user's copy, and locking/unlocking sets the copy's independent-process locker in the echoing service.
        [Fact]
        public void ComCallsReachTheEchoingServiceAsStateAndLockerOfTheLocalCopy()
        {
            const string localPath = @"C:\Echo\4812-0001.docx";
            var echoingService = new Mock<IEchoingServiceAdapter>();
            // The user id for the state update comes from the echoing service itself.
            echoingService.Setup(service => service.GetCurrentUserId()).Returns(OperationResult.Successful("user-1"));
            var offlineMode = new Mock<IOfflineModeManager>();
            var proxy = new DocumentOperationsProxy2(echoingService.Object, Mock.Of<IExceptionLogger>(), offlineMode.Object);
            var documentOperations = new DocumentOperations2(new DocumentOperationsImpl2(proxy));

            // A bare mock is enough: none of its members is set up.
            documentOperations.SetAuthorizationContext(Mock.Of<IAuthorizationContext>());
            // State number 3 is expected to arrive as EchoingFileState.Editing.
            documentOperations.SetDocumentState(localPath, 3);
            documentOperations.LockDocument(localPath);
            documentOperations.UnlockDocument(localPath);

            echoingService.Verify(service => service.UpdateDocumentState("user-1", localPath, EchoingFileState.Editing), Times.Once);
            // Lock sets the locker to true and unlock sets it to false, each exactly once.
            echoingService.Verify(service => service.UpdateIndependentProcessLocker(localPath, true), Times.Once);
            echoingService.Verify(service => service.UpdateIndependentProcessLocker(localPath, false), Times.Once);
        }
    }
}
