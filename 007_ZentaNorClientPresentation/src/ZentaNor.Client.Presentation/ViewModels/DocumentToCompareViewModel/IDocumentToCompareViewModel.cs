/*
 * Contract for one side of a document comparison. That side is either an Nd document downloaded
 * for comparison or a local file. Download and validation errors are exposed as strings.
 */
using System;
using System.Collections.Generic;
using ZentaNor.Client.Common.Contracts.Models;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public interface IDocumentToCompareViewModel
    {
        bool IsOriginalDocument { get; set; }
        string DocumentDisplayName { get; }
        string DownloadError { get; }
        string ValidationError { get; }
        string NdDocumentAdditionalInfo { get; }

        /// <summary>
        /// The optional localDocumentPath defaults to null. The callback receives the open dialog's
        /// view model as the dialog's close result.
        /// </summary>
        void InitializeViewModel(IEnumerable<string> supportedFileTypes,
                                 IEnumerable<string> extendedFileTypesForShowing,
                                 Action<OpenDialogViewModel> handlerDialogCloseResult,
                                 string defaultLocalNavigationPath,
                                 string localDocumentPath = null);
        void HandleWasDownloaded(DownloadDocumentForComparisonResult downloadResult);
        bool CloseDocumentIfNeeded();
        void SetDownloadError();
        void ResetErrors();
        bool IsNdDocument();
        bool IsLocalDocument();
        StorageItemVersionInfo GetNdDocInfo();
        string GetFilePathForLocalDocument();
    }
}
