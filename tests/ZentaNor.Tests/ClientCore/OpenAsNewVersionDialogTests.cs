using System;
using ReactiveUI;
using Xunit;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Presentation.ViewModels;

namespace ZentaNor.Tests.ClientCore
{
    public class OpenAsNewVersionDialogTests
    {
        // The dialog that ObtainDocumentResultConsumer shows before a document is opened as a new version: its OK keeps the
        // dialog open on a version name the validator refuses (and puts the focus back on it), and closes it with true,
        // which the consumer reads as the go-ahead, once the name is valid.
        [Fact]
        public void OkClosesWithTrueOnlyForAValidVersionName()
        {
            object closedWith = null;
            var viewModel = new OpenAsNewVersionConfigurationDialogViewModel(new OpenNewVersionConfigurationViewModel(new FileNameValidator()));
            var closeDialogCommand = ReactiveCommand.Create();
            closeDialogCommand.Subscribe(result => closedWith = result);
            viewModel.CloseDialogCommand = closeDialogCommand;
            viewModel.Initialize(true, "3", false, new[] { 3, 0 });

            // The slash makes FileNameValidator refuse the name.
            viewModel.OpenNewVersionConfigurationViewModel.VersionName = "Draft/for review";
            viewModel.OpenDocumentCommand.Execute(null);
            // Null means the close command never fired, so the dialog stayed open.
            Assert.Null(closedWith);
            Assert.True(viewModel.OpenNewVersionConfigurationViewModel.IsVersionNameFocused);

            // The same name without the slash is valid, so OK now closes the dialog.
            viewModel.OpenNewVersionConfigurationViewModel.VersionName = "Draft for review";
            viewModel.OpenDocumentCommand.Execute(null);
            Assert.Equal(true, closedWith);
        }
    }
}
