using Xunit;
using ZentaNor.Client.Dal;

namespace ZentaNor.Tests.ClientCore
{
    [Collection(LocalDatabase.Collection)]
    public class CheckoutListTests
    {
        // Job A5: the check-out list kept in the local database tells which version is opened for editing. A version is recorded
        // once, opening it again updates its record (a closed state is kept only while the version stays closed), a read-only copy
        // of another version does not count as an editing one, and a deleted record is gone.
        [Fact]
        public void CheckedOutVersionsAreRecordedOncePerVersionAndReadOnlyCopiesDoNotCount()
        {
            using (var database = new LocalDatabase())
            {
                var checkoutList = new CheckoutListAdapter(database.Container, null);

                // The first Add records the version and returns the record.
                Assert.NotNull(checkoutList.Add("4812-0001", 2, "user-1"));
                // A second Add of the same document, version and user records nothing and returns
                // null.
                Assert.Null(checkoutList.Add("4812-0001", 2, "user-1"));
                // AddOrUpdate on an existing version updates that record rather than adding
                // another, and it is still open.
                Assert.False(checkoutList.AddOrUpdate("4812-0001", 2, "user-1", setReadOnly: false, persistCloseState: true).IsClosed);
                checkoutList.SetClosed("4812-0001", 2, "user-1", true);
                // With persistCloseState the closed state set just before is kept.
                Assert.True(checkoutList.AddOrUpdate("4812-0001", 2, "user-1", setReadOnly: false, persistCloseState: true).IsClosed);
                // Version 3 is added as a read-only copy, giving a second record.
                checkoutList.AddOrUpdate("4812-0001", 3, "user-1", setReadOnly: true, persistCloseState: false);

                using (var unitOfWork = database.Container.Resolve<IUnitOfWork>())
                {
                    // Two records: version 2 and read-only version 3, despite the repeated calls
                    // for version 2.
                    Assert.Equal(2, unitOfWork.CheckedOutDocumentsRepository.Count());
                }

                Assert.True(checkoutList.Get("4812-0001", 2, "user-1").IsClosed);
                // Leaving out version 3 leaves version 2, which is an editing one.
                Assert.True(checkoutList.HasOtherNonReadOnlyVersions("4812-0001", "user-1", exceptVersion: 3));
                // Leaving out version 2 leaves only the read-only version 3, which does not count.
                Assert.False(checkoutList.HasOtherNonReadOnlyVersions("4812-0001", "user-1", exceptVersion: 2));
                Assert.Equal(2, checkoutList.GetFirstNonReadOnly("4812-0001", "user-1").Version);

                checkoutList.Delete("4812-0001", 2, "user-1");

                Assert.Null(checkoutList.Get("4812-0001", 2, "user-1"));
                // After the delete only the read-only version 3 is left, so there is no editing
                // version.
                Assert.Null(checkoutList.GetFirstNonReadOnly("4812-0001", "user-1"));
            }
        }
    }
}
