/*
 * Checks PathHelper.CheckIfItemPathIsTooLong and LongPathExceptionHelper.CheckIfLongPathException,
 * with long path support mocked on or off. The paths are built to exact lengths on each side of
 * the file and folder limits.
 */
using System.IO;
using Moq;
using Xunit;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity;

namespace ZentaNor.Tests.NdSync
{
    // Job D3: items whose path Windows cannot handle (260 characters for a file, 248 for a folder) are not synchronized.
    public class PathLengthTests
    {
        private static IEnvironmentHelper Environment(bool longPathsSupported) =>
            Mock.Of<IEnvironmentHelper>(helper => helper.CheckIfLongPathsAreSupported() == longPathsSupported);

        /// <summary>
        /// Produces exactly the given length: the three characters "C:\" plus length minus 3
        /// letters, so 259 gives 256 letters.
        /// </summary>
        private static string PathOfLength(int length) => "C:\\" + new string('a', length - 3);

        [Fact]
        public void FilesAndFoldersHaveTheirOwnLimitUnlessLongPathsAreEnabled()
        {
            var pathHelper = new PathHelper(Mock.Of<IPathNormalizer>(), Mock.Of<INdSyncRootFolderLocationProvider>(), Environment(false));

            // The second argument marks a file: 259 passes and 260 fails for a file, 247 passes
            // and 248 fails for a folder, and with long paths on, 400 passes.
            Assert.False(pathHelper.CheckIfItemPathIsTooLong(PathOfLength(259), true));
            Assert.True(pathHelper.CheckIfItemPathIsTooLong(PathOfLength(260), true));
            Assert.False(pathHelper.CheckIfItemPathIsTooLong(PathOfLength(247), false));
            Assert.True(pathHelper.CheckIfItemPathIsTooLong(PathOfLength(248), false));

            var longPathsHelper = new PathHelper(Mock.Of<IPathNormalizer>(), Mock.Of<INdSyncRootFolderLocationProvider>(), Environment(true));
            Assert.False(longPathsHelper.CheckIfItemPathIsTooLong(PathOfLength(400), true));
        }

        [Fact]
        public void AMissingFolderErrorIsALongPathErrorOnlyWhenThePathIsTooLong()
        {
            var helper = new LongPathExceptionHelper(Environment(false));

            // A missing-folder error counts as a long path only past the folder limit: 250 counts
            // and 100 does not. For a file, 250 is under the file limit, so it does not count. A
            // PathTooLongException counts at any length.
            Assert.True(helper.CheckIfLongPathException(new DirectoryNotFoundException(), PathOfLength(250)));
            Assert.False(helper.CheckIfLongPathException(new DirectoryNotFoundException(), PathOfLength(100)));
            Assert.False(helper.CheckIfLongPathException(new DirectoryNotFoundException(), PathOfLength(250), isItemFile: true));
            Assert.True(helper.CheckIfLongPathException(new PathTooLongException(), PathOfLength(10)));

            Assert.False(new LongPathExceptionHelper(Environment(true)).CheckIfLongPathException(new DirectoryNotFoundException(), PathOfLength(250)));
        }
    }
}
