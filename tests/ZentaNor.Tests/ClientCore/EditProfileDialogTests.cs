using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using Moq;
using ReactiveUI;
using Xunit;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Presentation.ViewModels;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Tests.Rest;

namespace ZentaNor.Tests.ClientCore
{
    [Collection(LocalDatabase.Collection)]
    public class EditProfileDialogTests
    {
        // Job A10: the list's Profile action shows the extended version information dialog, edits the document's name and
        // profile there, and reads back the dialog's DocumentInfo and WereProfileAttributeChanged. Save renames the document
        // and stores the changed profile through the echoing adapter before it closes the dialog. The document is handed in
        // as the dialog's loading sets it, and its attribute changed as its editor (ProfileAttributeViewModel, which Mono
        // cannot load) changes it.
        [Fact]
        public void SaveRenamesTheDocumentAndStoresItsChangedProfile()
        {
            var attribute = new ProfileAttribute { Id = 1001, Value = "Acme", Definition = new ProfileAttributeDefinition { Id = 1001, Name = "Client" } };
            var document = new DocumentInfo { Id = "4821-1180-2238", Name = "Lease", ProfileAttributes = new List<ProfileAttribute> { attribute } };
            var echoing = new Mock<IEchoingServiceAdapter>();
            echoing.Setup(adapter => adapter.RenameDocument(document.Id, "Lease", "Lease renewal")).Returns(OperationResult.Successful(true));
            echoing.Setup(adapter => adapter.SetDocumentProfile(document.Id, It.IsAny<List<ProfileAttribute>>())).Returns(OperationResult.Successful());
            var dialog = new VersionInformationDialogViewModelExtended(new RecordingExceptionLogger(), null, new Mock<INdFileExplorerAdapter>().Object,
                ImmediateScheduler.Instance, null, null, echoing.Object, null, null);
            object closedWith = null;
            var closeDialogCommand = ReactiveCommand.Create();
            closeDialogCommand.Subscribe(result => closedWith = result);
            dialog.CloseDialogCommand = closeDialogCommand;
            dialog.DocumentInfo = document;

            dialog.Name = "Lease renewal";
            attribute.Value = "Acme Holdings";
            attribute.IsInitialValueChangedByUser = true;
            dialog.SaveNameAndProfile.Execute(null);

            echoing.Verify(adapter => adapter.SetDocumentProfile(document.Id, It.Is<List<ProfileAttribute>>(attributes => attributes[0].Value == "Acme Holdings")));
            Assert.Equal("Lease renewal", dialog.DocumentInfo.Name);
            Assert.True(dialog.WereProfileAttributeChanged);
            Assert.Equal(true, closedWith);
        }

        // Job A10: the secured link dialog's expiration date, which it may leave empty (no expiration): an empty date takes away
        // the error of a date out of range, so that the dialog's Attach is enabled again.
        [Fact]
        public void ClearingAnExpirationDateOutOfRangeClearsItsError()
        {
            var datePicker = new DatePickerViewModel(new RecordingExceptionLogger()) { DateTimeStart = new DateTime(2024, 3, 2), DateTimeEnd = new DateTime(2024, 3, 31) };
            datePicker.Date = new DateTime(2024, 5, 1);
            Assert.True(datePicker.HasError);

            datePicker.Date = null;
            Assert.False(datePicker.HasError);
        }

        // Job A10: the document model of an older version is asked of the server for that version, not for the document's
        // current version.
        [Fact]
        public void AVersionsDocumentModelIsAskedForThatVersion()
        {
            using (var server = new FakeApiServer(request => FakeApiServer.Response.Json("{\"EnvId\":\"4821-1180-2238\"}")))
            using (var host = new ClientHost(server))
            {
                var model = host.Container.Resolve<IZentaNorAdapter>().GetDocumentVersionDocumentModel("4821-1180-2238", 2);

                Assert.True(model.IsSuccessful, model.ToString());
                Assert.Contains("/Document/4821-1180-2238/2/info", server.Requests.Last().PathAndQuery);
            }
        }
    }
}
