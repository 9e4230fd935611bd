/*
 * Backs a confirmation dialog shown before opening a document version that is not the official
 * one, not the latest one, or neither. InitializeData must run first to fill the document fields,
 * icon, option flags and message. ConfirmOpeningCommand then stores the user's chosen response and
 * closes the dialog with a true result.
 */
using ReactiveUI;
using System.Windows.Media.Imaging;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.Tools;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public class OpenNotOfficialVersionConfirmationViewModel : DialogReactiveObject
    {
        public OpenNotOfficialVersionConfirmationViewModel(IExceptionLogger exceptionLogger)
        {
            ConfirmOpeningCommand = ReactiveCommand.Create();
            // The command parameter must be a boxed
            // OpenNotOfficialVersionConfirmationMessageResponse. It is stored before the dialog
            // closes, so the caller can read ConfimationResponse once the dialog returns true.
            ConfirmOpeningCommand.SubscribeUISafe(response =>
            {
                ConfimationResponse = (OpenNotOfficialVersionConfirmationMessageResponse) response;
                CloseDialogCommand.Execute(true);
            }, exceptionLogger);
        }

        public void InitializeData(string documentId, string documentVersion, string documentName, string documentExtension, bool isOfficialVersion, bool isLatestVersion)
        {
            DocumentId = documentId;
            DocumentVersion = documentVersion;
            DocumentName = documentName;
            DocumentExtension = documentExtension;
            DocumentIcon = ExtensionImageProvider.GetImage(documentExtension, true);
            ShowOpenOfficialOption = !isOfficialVersion;
            ShowOpenLatestOption = !isLatestVersion;
            // For example, isOfficialVersion false and isLatestVersion true selects the
            // not-official message. If both flags are true, neither option is shown, but the
            // not-latest message is still chosen.
            Message = !isOfficialVersion && !isLatestVersion
                ? Resources.ConfirmNotOpeningLatestAndOfficialVersionMessage
                : !isOfficialVersion
                    ? Resources.ConfirmNotOpeningOfficialVersionMessage
                    : Resources.ConfirmNotOpeningLatestVersionMessage;
        }

        public BitmapSource DocumentIcon { get; private set; }

        public string Message { get; private set; }

        public bool ShowOpenOfficialOption { get; private set; }

        public bool ShowOpenLatestOption { get; private set; }

        public string DocumentName { get; private set; }
        public string DocumentExtension { get; set; }
        public string DocumentVersion { get; private set; }

        public string DocumentId { get; private set; }

        public OpenNotOfficialVersionConfirmationMessageResponse? ConfimationResponse { get; set; }

        public IReactiveCommand<object> ConfirmOpeningCommand { get; private set; }
    }
}
