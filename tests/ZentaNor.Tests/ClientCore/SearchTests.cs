/*
 * Drives NdFileExplorerAdapter.Search against a mocked server adapter that records the cabinet and
 * the field queries it is sent. The mock returns two checked-out items, one held by the current
 * user and one by another user. The test then checks the translated criteria and the
 * SelfCheckedout flag that is set on each item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Moq;
using Xunit;
using ZentaNor.Client.BusinessLogic;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V2;
using ZentaNor.Rest.Infrastructure.Helpers;
using SearchRequest = ZentaNor.Client.Common.Contracts.Models.SearchRequest;

namespace ZentaNor.Tests.ClientCore
{
    public class SearchTests
    {
        // The search form of the open dialog, as EchoingService hands it to NdFileExplorerAdapter.Search: its fields become
        // the field queries of the server search in the chosen cabinet, and a document checked out by the current user
        // comes back marked as self checked out.
        [Fact]
        public void SearchFormIsSentAsFieldQueriesAndOwnCheckoutsAreMarked()
        {
            // Both of these are filled by the callback when Search reaches the mock.
            IList<FieldQuery> sentCriteria = null;
            string sentCabinet = null;
            // Both items are checked out, one by "user-1", the current user, and one by "user-2".
            // The result should keep this order.
            var found = new List<StorageItemInfo>
            {
                new StorageItemInfo { Id = "4821-1180-2236", IsCheckedOut = true, CheckedOutBy = "user-1" },
                new StorageItemInfo { Id = "4821-1180-2237", IsCheckedOut = true, CheckedOutBy = "user-2" },
            };
            var zentaNorAdapter = new Mock<IZentaNorAdapter>();
            // Matches any arguments of the seventeen-parameter Search. InvocationAction reads the
            // cabinet and the field queries by position, 0 and 1.
            zentaNorAdapter
                .Setup(adapter => adapter.Search(It.IsAny<string>(), It.IsAny<IList<FieldQuery>>(), It.IsAny<IEnumerable<string>>(), It.IsAny<FilterType>(),
                    It.IsAny<bool>(), It.IsAny<string>(), It.IsAny<int>(), It.IsAny<List<string>>(), It.IsAny<bool>(), It.IsAny<string>(), It.IsAny<string>(),
                    It.IsAny<List<string>>(), It.IsAny<bool>(), It.IsAny<bool>(), It.IsAny<bool>(), It.IsAny<bool>(), It.IsAny<SortingInfo>()))
                .Callback(new InvocationAction(invocation =>
                {
                    sentCabinet = (string)invocation.Arguments[0];
                    sentCriteria = (IList<FieldQuery>)invocation.Arguments[1];
                }))
                .Returns(OperationResult.Successful(new Tuple<string, List<StorageItemInfo>>(null, found)));
            var userAdapter = new Mock<IUserAdapter>();
            userAdapter.Setup(adapter => adapter.GetCurrentUserId()).Returns(OperationResult.Successful("user-1"));

            // The same server mock also backs the SearchResultProvider. The user adapter and these
            // two are the only dependencies given; the rest are null.
            var explorer = new NdFileExplorerAdapter(null, null, null, userAdapter.Object, zentaNorAdapter.Object,
                new SearchResultProvider(zentaNorAdapter.Object, new FilterExtensionsHelper()),
                null, null, null, null, null, null, null, null, null, null, null, null);

            // The form fills in a cabinet, a name and a creator, and each of them is checked
            // below.
            var result = explorer.Search(
                new SearchRequest { CabinetId = "NG-CAB1", Name = "lease", CreatedBy = "jdoe" },
                true, null, false, null, null, "search-1");

            Assert.Equal("NG-CAB1", sentCabinet);
            Assert.Contains(sentCriteria, query => query.Field == QueryField.DocumentName && query.Query == "lease");
            Assert.Contains(sentCriteria, query => query.Field == QueryField.Creator && query.Query == "jdoe");
            // The flags follow the found list: true for the item held by "user-1", false for the
            // one held by "user-2".
            Assert.Equal(new[] { true, false }, result.Result.Item2.Select(item => item.SelfCheckedout));
        }
    }
}
