/*
 * Checks QuarantineManager.QuarantineCircuitBreakerActivities on one created item, one updated
 * document and one deleted document. With every collaborator mocked, it verifies that the
 * quarantine folder is created for the user and which items move into it under which names. It
 * also verifies which items are set to come back on the next sync and that three activity removals
 * happen.
 */
using System.IO;
using Moq;
using Xunit;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity;

namespace ZentaNor.Tests.NdSync
{
    // Job D3: the user quarantines the activities that stopped synchronization.
    public class QuarantineTests
    {
        private const string QuarantineFolder = "Quarantined Items";

        [Fact]
        public void CreatedItemsAreMovedAwayChangedDocumentsAreKeptAsCopiesAndDeletedItemsComeBack()
        {
            var storage = Mock.Of<INdSyncStorage>();
            var folderManager = new Mock<IQuarantineFolderManager>();
            // The quarantine path is a bare relative name, and GetUniqueLocalName returns the name
            // unchanged, so the expected targets are predictable.
            folderManager.SetupGet(manager => manager.QuarantineFolderFullPath).Returns(QuarantineFolder);
            var fileSystem = new Mock<INdSyncFileSystemOperationHelper>();
            fileSystem.Setup(helper => helper.GetUniqueLocalName(QuarantineFolder, It.IsAny<string>(), It.IsAny<bool>()))
                .Returns((string folder, string name, bool isFile) => name);
            // Every item resolves to the same full path, so the moves are told apart only by their
            // targets.
            var pathHelper = Mock.Of<IPathHelper>(helper => helper.GetFileSystemFullPath(It.IsAny<string>()) == "full");
            var restorer = new Mock<ISyncItemRestorer>();
            var activities = new Mock<ICircuitBreakerActivitiesAdapter>();

            var quarantineManager = new QuarantineManager(folderManager.Object, restorer.Object, activities.Object, pathHelper,
                fileSystem.Object, Mock.Of<ICircuitBreakerActivityChangeNotifier<CircuitBreakerActivity>>(), Mock.Of<ICircuitBreakerLogger>());

            var changedDocument = new SyncItem { Identifier = "4812-3456" };
            var deletedDocument = new SyncItem { Identifier = "4812-9999" };
            var created = new CircuitBreakerActivity { UserId = "user", Type = CircuitBreakerActivityType.Create, Name = "new.docx", Path = "Matter", IsFile = true };
            var updated = new CircuitBreakerActivity { UserId = "user", Type = CircuitBreakerActivityType.Update, Name = "report.docx", Path = "Matter", IsFile = true, ActivitySyncItem = changedDocument };
            var deleted = new CircuitBreakerActivity { UserId = "user", Type = CircuitBreakerActivityType.Delete, Name = "old.docx", Path = "Matter", IsFile = true, ActivitySyncItem = deletedDocument };

            // Expected: new.docx moves under its own name. report.docx moves as
            // 4812-3456-report.docx, prefixed with its identifier and a hyphen, and its document
            // is restored. old.docx is not moved but is restored. All three activities are
            // removed.
            quarantineManager.QuarantineCircuitBreakerActivities(new[] { created, updated, deleted }, storage);

            folderManager.Verify(manager => manager.CreateQuarantineFolder("user", storage));
            fileSystem.Verify(helper => helper.MoveItem("full", Path.Combine(QuarantineFolder, "new.docx"), true, true));
            fileSystem.Verify(helper => helper.MoveItem("full", Path.Combine(QuarantineFolder, "4812-3456-report.docx"), true, true));
            fileSystem.Verify(helper => helper.MoveItem(It.IsAny<string>(), Path.Combine(QuarantineFolder, "old.docx"), It.IsAny<bool>(), It.IsAny<bool>()), Times.Never);
            restorer.Verify(r => r.CreateItemOnNextSync(changedDocument, storage));
            restorer.Verify(r => r.CreateItemOnNextSync(deletedDocument, storage));
            activities.Verify(adapter => adapter.RemoveCircuitBreakerActivity(It.IsAny<CircuitBreakerActivity>(), storage), Times.Exactly(3));
        }
    }
}
