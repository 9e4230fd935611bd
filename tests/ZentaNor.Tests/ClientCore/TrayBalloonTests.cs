/*
 * Checks two tray-side behaviours. In the first, a document is fetched through the echoing client
 * while the server reports no edit right, and the resulting Loading status message must be forced
 * and carry the read-only download text. In the second, a notification toggle changed in the
 * settings view model must be written back to the underlying settings and saved. The first test
 * runs a signed-in client host against a local HTTP server and listens on the event stream; the
 * second works only on a mocked settings object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Moq;
using Xunit;
using ZentaNor.Client.BusinessLogic.Properties;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Contracts.Models.ObtainDocument;
using ZentaNor.Client.Common.Contracts.Models.Splunk;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Presentation.ViewModels;
using ZentaNor.Tests.Rest;

namespace ZentaNor.Tests.ClientCore
{
    /// <summary>
    /// Belongs to the LocalDatabase collection, so xUnit runs it one at a time with the other tests
    /// in that collection rather than in parallel.
    /// </summary>
    [Collection(LocalDatabase.Collection)]
    public class TrayBalloonTests
    {
        /// <summary>
        /// Serves as both the document id and the environment id in every route and JSON body, so
        /// the info, create and content requests below all match this one value.
        /// </summary>
        private const string DocumentId = "4821-1180-2238";

        // Job A9: the tray (NotifyViewModel, which Mono cannot load) balloons a document being opened from the echoing's Loading
        // message, when the check-out notifications are on or the message forces it; a document the user may not edit is opened
        // read-only, and its balloon is forced.
        [Fact]
        public void ADocumentOpenedWithoutEditRightsIsBalloonedAsReadOnly()
        {
            // Answers by route: the v2 info call reports Edit false and View true, a POST to the
            // v1 document route returns the document's fields, and the version 1 content download
            // returns a text body; any other request gets an empty JSON object.
            using (var server = new FakeApiServer(request =>
                request.PathAndQuery.StartsWith($"/v2/Document/{DocumentId}/info")
                    ? FakeApiServer.Response.Json($"{{\"EnvId\":\"{DocumentId}\",\"DocId\":\"{DocumentId}\",\"Attributes\":{{\"Name\":\"Lease\",\"Ext\":\"docx\"}}," +
                                                  "\"Versions\":{\"Official\":1,\"Count\":1,\"Versions\":[{\"Number\":1,\"Label\":\"1\",\"Official\":true}]}," +
                                                  "\"Status\":{\"Access\":{\"Edit\":false,\"View\":true}}}")
                    : request.Method == "POST" && request.PathAndQuery == $"/v1/Document/{DocumentId}"
                        ? FakeApiServer.Response.Json($"{{\"id\":\"{DocumentId}\",\"envId\":\"{DocumentId}\",\"name\":\"Lease\",\"extension\":\"docx\",\"versions\":1,\"officialVer\":1}}")
                        : request.PathAndQuery.StartsWith($"/v1/Document/{DocumentId}/1?")
                            ? new FakeApiServer.Response { Body = "The lease of the premises" }
                            : FakeApiServer.Response.Json("{}")))
            using (var host = new ClientHost(server))
            {
                var echoing = host.SignInAndStartEchoing();
                var messages = new List<NotifyStatusModel>();
                // Only the Model of each DocumentStatusMessage is kept; the add is locked because
                // a message may be published on another thread.
                host.Container.Resolve<IEventStream>().Of<DocumentStatusMessage>().Subscribe(message => { lock (messages) messages.Add(message.Model); });

                // The assertions read the list as soon as this returns, so they rely on the
                // Loading message having been published by then.
                echoing.ObtainDocument(DocumentId, null, ObtainDocumentMode.Obtain, ObtainProcessInitializedPlace.OpenDialog, null);

                // A copy of the list is taken and only its first message is checked, so later
                // status messages for the same download do not change the outcome.
                var balloon = messages.ToList().First();
                Assert.Equal(NotificationStatus.Loading, balloon.Status);
                Assert.True(balloon.ForceShowNotification);
                Assert.Equal(Resources.DownloadReadonly, balloon.Message);
                // "Lease" is the name that both server responses give the document.
                Assert.Equal("Lease", balloon.Name);
            }
        }

        // Job A9: the settings window's document notifications, not locked by the administrator, are stored when the user
        // turns one off and saves.
        [Fact]
        public void ChangedNotificationSettingsAreStoredOnSave()
        {
            // SetupAllProperties makes the mock's properties keep the values set on them, so the
            // true set next is what the view model starts from and the false is what can be read
            // back afterwards.
            var settings = new Mock<IDocumentNotificationsSettings>();
            settings.SetupAllProperties();
            settings.Object.UploadStartNotification = true;
            // The registry adapter is a bare mock returning default values.
            var notifications = new DocumentNotificationsSettingsViewModel(new DocumentNotificationsSettingsAdapter(settings.Object, Mock.Of<IRegistryAdapter>()));

            notifications.UploadStartNotification = false;
            // The test expects Save to copy the changed value into the settings object and to call
            // that object's own Save, which the Verify below checks.
            notifications.Save();

            Assert.False(settings.Object.UploadStartNotification);
            settings.Verify(s => s.Save());
        }
    }
}
