/*
 * Checks how recent locations from a fake REST server become client storage items with display
 * paths, and how LocationsTreeConverter treats a folder that lies under one the user cannot see.
 * The first two tests start a FakeApiServer that answers by path prefix: the membership request
 * gets one repository holding one cabinet, the recent-locations request gets canned results, and
 * any other request gets an empty JSON object. The IZentaNorAdapter is then resolved from a
 * ClientHost built on that server. The third test deserializes a DocumentModel and hands it
 * straight to the converter, with no server involved.
 */
using System.Linq;
using Newtonsoft.Json;
using Xunit;
using ZentaNor.Client.BusinessLogic.Converters;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V2;
using ZentaNor.Tests.Rest;

namespace ZentaNor.Tests.ClientCore
{
    /// <summary>
    /// Putting the class in the LocalDatabase collection keeps xUnit from running these tests in
    /// parallel with the other tests of that collection.
    /// </summary>
    [Collection(LocalDatabase.Collection)]
    public class RecentLocationsTests
    {
        // Job A6: the recent locations come from the server in its order, a folder and a Word document filed in two
        // folders; each keeps its own type, and the document's path goes through the first of its folders.
        [Fact]
        public void RecentLocationsKeepTheServersOrderAndADocumentInTwoFoldersTakesTheFirst()
        {
            // The membership answer names the same repository and cabinet GUIDs that each result's
            // Locations point to, CA-R1 and NG-C1.
            using (var server = new FakeApiServer(request =>
                request.PathAndQuery.StartsWith("/v2/User/membership")
                    ? FakeApiServer.Response.Json("{\"UserInfo\":{\"Guid\":\"user-1\"},\"Repositories\":[{\"Guid\":\"CA-R1\",\"Name\":\"Firm\"," +
                                                  "\"Cabinets\":[{\"Guid\":\"NG-C1\",\"Name\":\"Matters\"}]}]}")
                    : request.PathAndQuery.StartsWith("/v2/User/recent/locations")
                        ? FakeApiServer.Response.Json("{\"Results\":[" +
                            "{\"EnvId\":\"4821-0001\",\"DocId\":\"F-1\",\"Attributes\":{\"Name\":\"Leases\",\"Ext\":\"ndfld\"}," +
                            "\"Locations\":{\"Repositories\":[{\"Guid\":\"CA-R1\",\"Name\":\"Firm\"}],\"Cabinets\":[{\"Guid\":\"NG-C1\",\"Name\":\"Matters\"}]}}," +
                            "{\"EnvId\":\"4821-0002\",\"DocId\":\"D-2\",\"Attributes\":{\"Name\":\"Lease\",\"Ext\":\"docx\"}," +
                            "\"Locations\":{\"Repositories\":[{\"Guid\":\"CA-R1\",\"Name\":\"Firm\"}],\"Cabinets\":[{\"Guid\":\"NG-C1\",\"Name\":\"Matters\"}]," +
                            "\"Containers\":[{\"Id\":\"F-A\",\"Name\":\"Alpha\",\"Type\":2},{\"Id\":\"F-B\",\"Name\":\"Beta\",\"Type\":2}]}}]}")
                        : FakeApiServer.Response.Json("{}")))
            using (var host = new ClientHost(server))
            {
                var locations = host.Container.Resolve<IZentaNorAdapter>().GetRecentLocations();

                Assert.True(locations.IsSuccessful, locations.ToString());
                // The expected order is the order of the server's Results array, the folder first
                // and then the document, and the names are taken from each result's
                // Attributes.Name.
                Assert.Equal(new[] { "Leases", "Lease" }, locations.Result.Select(location => location.StorageItemInfo.Name));
                // The first result carries Ext ndfld and the second docx, and the test expects
                // Folder and File for them.
                Assert.Equal(new[] { StorageItemType.Folder, StorageItemType.File }, locations.Result.Select(location => location.StorageItemInfo.ItemType).ToArray());
                // The document lists Alpha (F-A) before Beta (F-B), so the expected path joins
                // repository, cabinet and Alpha with backslashes, and Beta does not appear in it.
                Assert.Equal(@"Firm\Matters\Alpha", locations.Result[1].Path);
                Assert.False(locations.Result[1].ShowRepositoryInPath);
            }
        }

        // Job A6: a recent document filed in a folder that lies under a folder the user cannot see is listed, its path
        // going through the cabinet.
        [Fact]
        public void ARecentDocumentUnderAnUnavailableFolderIsListed()
        {
            // Here the only container, Alpha, has one ancestor, F-X, which is given Type 9 and no
            // name.
            using (var server = new FakeApiServer(request =>
                request.PathAndQuery.StartsWith("/v2/User/membership")
                    ? FakeApiServer.Response.Json("{\"UserInfo\":{\"Guid\":\"user-1\"},\"Repositories\":[{\"Guid\":\"CA-R1\",\"Name\":\"Firm\"," +
                                                  "\"Cabinets\":[{\"Guid\":\"NG-C1\",\"Name\":\"Matters\"}]}]}")
                    : request.PathAndQuery.StartsWith("/v2/User/recent/locations")
                        ? FakeApiServer.Response.Json("{\"Results\":[{\"EnvId\":\"4821-0002\",\"DocId\":\"D-2\",\"Attributes\":{\"Name\":\"Lease\",\"Ext\":\"docx\"}," +
                            "\"Locations\":{\"Repositories\":[{\"Guid\":\"CA-R1\",\"Name\":\"Firm\"}],\"Cabinets\":[{\"Guid\":\"NG-C1\",\"Name\":\"Matters\"}]," +
                            "\"Containers\":[{\"Id\":\"F-A\",\"Name\":\"Alpha\",\"Type\":2,\"Ancestors\":[{\"Id\":\"F-X\",\"Type\":9}]}]}}]}")
                        : FakeApiServer.Response.Json("{}")))
            using (var host = new ClientHost(server))
            {
                var locations = host.Container.Resolve<IZentaNorAdapter>().GetRecentLocations();

                Assert.True(locations.IsSuccessful, locations.ToString());
                // Only the start of the path is asserted, so the test does not depend on what
                // comes after the cabinet for the nameless ancestor and for Alpha.
                Assert.StartsWith(@"Firm\Matters\", locations.Result.Single().Path);
            }
        }

        // Job A6: a folder under an unavailable folder, then a folder straight in the cabinet: the unavailable folder is not
        // taken for a step of a valid path.
        [Fact]
        public void AnUnavailableFolderIsNotMarkedAsAValidPathByTheNextLocation()
        {
            // Alpha has the ancestor F-X, while Beta, listed after it, has no ancestors and so
            // hangs straight off the cabinet.
            var document = JsonConvert.DeserializeObject<DocumentModel>("{\"Locations\":{\"Repositories\":[{\"Guid\":\"CA-R1\",\"Name\":\"Firm\"}]," +
                "\"Cabinets\":[{\"Guid\":\"NG-C1\",\"Name\":\"Matters\"}],\"Containers\":[{\"Id\":\"F-A\",\"Name\":\"Alpha\",\"Type\":2," +
                "\"Ancestors\":[{\"Id\":\"F-X\",\"Type\":9}]},{\"Id\":\"F-B\",\"Name\":\"Beta\",\"Type\":2}]}}");

            // The converted root is expected to have exactly one child, the cabinet; Single throws
            // if there are none or more than one.
            var cabinet = new LocationsTreeConverter().Convert(document).ChildItems.Single();

            // Exactly one of the cabinet's children must be of type Unavailable, and its
            // HasValidPath must be false even though Beta, converted after it, has a valid path.
            Assert.False(cabinet.ChildItems.Single(item => item.Type == StorageItemType.Unavailable).HasValidPath);
        }
    }
}
