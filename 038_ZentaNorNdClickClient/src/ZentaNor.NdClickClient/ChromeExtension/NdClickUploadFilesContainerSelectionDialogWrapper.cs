/*
 * Lets the user pick a container for files handed over by the browser extension and returns the
 * upload outcomes. A new dialog view model is filled with the files and the e-mail data read from
 * each one. It is shown modally over the given parent window, and its results are read after it
 * closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Presentation.ViewModels;
using ZentaNor.Client.Presentation.Views;
using ZentaNor.EmailData.Contracts;
using ZentaNor.IoC.Interfaces;
using ZentaNor.NdClick.Contracts.Interfaces;
using ZentaNor.NdClickClient.ChromeExtension.Interfaces;
using ZentaNor.Rest.Contracts.Models;

namespace ZentaNor.NdClickClient.ChromeExtension
{
    /// <summary>
    /// Shows the container selection dialog that uploads the files the browser extension hands over (court filing).
    /// </summary>
    public class NdClickUploadFilesContainerSelectionDialogWrapper : INdClickUploadFilesContainerSelectionDialogWrapper
    {
        private readonly IInjectionContainer container;
        private readonly IDialogFactory dialogFactory;
        private readonly IEmailDataReader emailDataReader;
        private readonly INdClickLogger logger;

        public NdClickUploadFilesContainerSelectionDialogWrapper(IInjectionContainer container,
            IDialogFactory dialogFactory,
            IEmailDataReader emailDataReader,
            INdClickLogger logger)
        {
            this.container = container;
            this.dialogFactory = dialogFactory;
            this.emailDataReader = emailDataReader;
            this.logger = logger;
        }

        public Dictionary<string, OperationResult<DocumentInfo>> ShowUploadFilesContainerSelectionDialog(IEnumerable<string> filePaths, IntPtr? parentWindowHandle, bool deleteFilesAfterUploading)
        {
            // A view model is resolved from the container on each call, so results from one dialog
            // are read only from that dialog.
            var dialog = container.Resolve<NdClickUploadFilesContainerSelectionDialogViewModel>();
            // Read errors for a file go to the logger through the callback. A file path listed
            // twice makes ToDictionary throw an ArgumentException before the dialog opens.
            dialog.Initialize(filePaths.ToDictionary(filePath => filePath, filePath => emailDataReader.ReadEmailDataSafe(filePath, logger.Error)),
                deleteFilesAfterUploading);

            // Only a true dialog result returns the view model's results; false or null, as when
            // the dialog is closed or cancelled, gives an empty dictionary.
            return dialogFactory.ShowDialog<ContainerSelectionDialog>(parentWindowHandle, dialog) == true
                ? dialog.UploadFileOperationResults
                : new Dictionary<string, OperationResult<DocumentInfo>>();
        }
    }
}
