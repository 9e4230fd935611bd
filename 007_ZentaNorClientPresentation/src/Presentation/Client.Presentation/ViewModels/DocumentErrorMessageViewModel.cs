/*
 * View model for an error dialog, built either from a NotifyStatusModel describing a failed
 * document or from a bare message string. Both constructors create the commands first and then
 * fill bindable properties. LinkCommand starts as the command that opens the backup file's folder
 * in Explorer, and the model constructor may switch it to launching the document URL in
 * iexplore.exe. Retry and Ignore record a DocumentErrorDialogResult and then run the base class's
 * CloseDialogCommand, so a caller reads DialogResult after the dialog closes.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows.Media.Imaging;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation.Infrastructure;
using ZentaNor.Client.Presentation.Tools;
using ReactiveUI;
using FileNameInfo = ZentaNor.Client.Common.Contracts.Infrastructure.FileNameInfo;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public class DocumentErrorMessageViewModel : DialogReactiveObject
    {
        private const string NOTIFICATION_STATUS_ERROR_URI = "pack://application:,,,/ZentaNor;component/Images/Error48.png";
        /// <summary>
        /// Explorer arguments that open a window with the quoted file selected; the quotes keep
        /// paths containing spaces together as one argument.
        /// </summary>
        private const string SELECT_FILE_CMD_FORMAT = "/e, /select, \"{0}\"";
        private const string IE_PROCESS_NAME = "iexplore.exe";
        private const int PERMISSIBLE_FILE_NAME_LENGTH = 465;

        private readonly IProcessesHelper processesHelper;
        private readonly IExceptionLogger exceptionLogger;
        private readonly ILocalFoldersAccessSettings localFoldersAccessSettings;

        public DocumentErrorMessageViewModel(
            IProcessesHelper processesHelper,
            IExceptionLogger exceptionLogger,
            ILocalFoldersAccessSettings localFoldersAccessSettings,
            NotifyStatusModel model)
        {
            this.processesHelper = processesHelper;
            this.exceptionLogger = exceptionLogger;
            this.localFoldersAccessSettings = localFoldersAccessSettings;

            // Must run before the NullCheck block below. That block reads
            // GoingDirectlyToNDCommand, and InitializeCommands resets LinkCommand to the
            // backup-folder command, so calling it later would undo the URL link.
            InitializeCommands();

            // The link starts hidden when settings disable local folder links; the URL branch
            // below can enable it again.
            IsLinkMessageEnabled = !localFoldersAccessSettings.GetLocalFolderLinksDisabled();

            Message = model.Message;
            DocumentId = model.Id;
            DocumentName = ((FileNameInfo)model).Name;
            DocumentExtension = ((FileNameInfo)model).Extension;
            // A version of 0 leaves DocumentVersion null, so no label is shown; for example,
            // version 3 shows model.VersionLabel.
            DocumentVersion = model.Version == 0
                ? null
                : model.VersionLabel;
            IsVersionSpecific = model.IsVersionSpecific;
            BackupFileName = model.BackupFileName;
            IsTopMostWindow = model.IsTopMostWindow;

            IsDocumentSpecific = true;
            DocumentUrl = model.Url;

            // The extension icon is loaded only for version-specific errors; otherwise
            // DocumentIcon stays null.
            if (IsVersionSpecific)
            {
                DocumentIcon = ExtensionImageProvider.GetImage(((FileNameInfo)model).Extension, true);
            }

            // When the NullCheck callback runs, the link points to the document URL instead of the
            // backup folder and is shown even if local folder links are disabled.
            DocumentUrl
                .NullCheck(_ =>
                {
                    LinkCommand = GoingDirectlyToNDCommand;
                    IsLinkMessageEnabled = true;
                });
        }

        public DocumentErrorMessageViewModel(
            IProcessesHelper processesHelper,
            IExceptionLogger exceptionLogger,
            ILocalFoldersAccessSettings localFoldersAccessSettings,
            string message)
        {
            this.processesHelper = processesHelper;
            this.exceptionLogger = exceptionLogger;
            this.localFoldersAccessSettings = localFoldersAccessSettings;

            InitializeCommands();

            IsLinkMessageEnabled = !localFoldersAccessSettings.GetLocalFolderLinksDisabled();

            // No document data here, so LinkCommand keeps the backup-folder command with
            // BackupFileName null, and running it does nothing.
            IsDocumentSpecific = false;
            Message = message;
        }

        private void InitializeCommands()
        {
            GoToBackupFolderCommand = ReactiveCommand.Create();
            GoToBackupFolderCommand
                .SubscribeSafe(_ => GoToBackupLocation(processesHelper), exceptionLogger);

            GoingDirectlyToNDCommand = ReactiveCommand.Create();
            GoingDirectlyToNDCommand
                .SubscribeSafe(_ => GoDirectlyToND(processesHelper), exceptionLogger);

            // Default link target; the model constructor may replace it afterwards.
            LinkCommand = GoToBackupFolderCommand;

            RetryUploadCommand = ReactiveCommand.Create().OnExecuteCompletedSafe(
                _ => CloseDialog(DocumentErrorDialogResult.Retry),
                exceptionLogger);

            IgnoreErrorCommand = ReactiveCommand.Create().OnExecuteCompletedSafe(
                _ => CloseDialog(DocumentErrorDialogResult.Ignore),
                exceptionLogger);
        }

        private void CloseDialog(DocumentErrorDialogResult result)
        {
            // Set before closing so code that reads DialogResult once the dialog has closed sees
            // Retry or Ignore.
            DialogResult = result;
            CloseDialogCommand.Execute(null);
        }

        private void GoToBackupLocation(IProcessesHelper processHelper)
        {
            // A blank path does nothing. If an Explorer window for the backup folder can be
            // activated, no new one is started.
            if (!String.IsNullOrWhiteSpace(BackupFileName)
                && !ExplorerWindowHelper.TryActivateWindow(Path.GetDirectoryName(BackupFileName))
               )
            {
                // If the file still exists, Explorer opens with it selected; if it is gone, only
                // its folder is opened.
                if (File.Exists(BackupFileName))
                {
                    var argument = String.Format(SELECT_FILE_CMD_FORMAT, BackupFileName);
                    processHelper.StartProcess("explorer.exe", argument);
                    return;
                }

                processHelper.StartProcess("explorer.exe", Path.GetDirectoryName(BackupFileName));
            }
        }

        private void GoDirectlyToND(IProcessesHelper processHelper)
        {
            // The URL is passed to iexplore.exe as its command-line argument.
            processHelper.StartProcess(IE_PROCESS_NAME, DocumentUrl);
        }

        #region PROPERTIES
        /// <summary>
        /// Created on first use and shared by every instance; Freeze makes the bitmap read-only so
        /// WPF can use it from any thread.
        /// </summary>
        private static readonly Lazy<BitmapImage> statusIcon = new Lazy<BitmapImage>(() =>
        {
            var image = new BitmapImage(new Uri(NOTIFICATION_STATUS_ERROR_URI));
            image.Freeze();
            return image;
        });

        public BitmapSource StatusIcon => statusIcon.Value;

        public string Message { get; set; }

        public bool IsLinkMessageEnabled { get; set; }

        public BitmapSource DocumentIcon { get; private set; }

        public string DocumentName { get; private set; }

        public string DocumentExtension { get; set; }

        [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
        public string DocumentVersion { get; private set; }

        [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
        public string DocumentId { get; private set; }

        public bool IsVersionSpecific { get; set; }

        public IReactiveCommand<object> LinkCommand { get; private set; }

        public IReactiveCommand<object> GoToBackupFolderCommand { get; private set; }

        public IReactiveCommand<object> GoingDirectlyToNDCommand { get; private set; }

        public IReactiveCommand<object> RetryUploadCommand { get; private set; }

        public IReactiveCommand<object> IgnoreErrorCommand { get; private set; }

        public bool IsDocumentSpecific { get; set; }

        public string BackupFileName { get; set; }

        public bool IsTopMostWindow { get; set; }

        public string DocumentUrl { get; set; }

        public DocumentErrorDialogResult DialogResult { get; set; }

        public bool IsUploadErrorIncludesAdditionalActions { get; set; }

        /// <summary>
        /// Exposes the constant so views can bind to it.
        /// </summary>
        public int PermissibleFileNameLength => PERMISSIBLE_FILE_NAME_LENGTH;

        public bool IsRetryVisible { get; internal set; }
        #endregion
    }
}
