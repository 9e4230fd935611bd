/*
 * Serves a browser extension's requests to pick files and to upload files, parenting native
 * dialogs to the browser window that made the request. CourtFile and SaveFiles each first resolve
 * an owner window through GetActiveBrowserWindowHandle, fall back to the handle of the first
 * renviDex process, and bring that handle to the foreground. CourtFile starts the read-only PDF
 * open dialog and polls through the waiter until its result is ready. If the user cancels, it
 * falls back to a standard OpenFileDialog run on its own STA thread. SaveFiles pre-checks each
 * path, sends the uploadable ones to the container selection dialog and maps each returned status
 * onto the per-file results.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Remoting.Channels;
using System.Threading;
using System.Windows.Forms;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.NdClick.Contracts.Interfaces;
using ZentaNor.NdClick.Contracts.Models;
using ZentaNor.NdClickClient.ChromeExtension.Interfaces;
using ZentaNor.NdClickClient.Helpers;
using ZentaNor.Client.Common.Properties;
using ZentaNor.NdClick.Contracts.Enums;
using OperationResult = ZentaNor.Client.COM.ExtensibilityResult;

namespace ZentaNor.NdClickClient.ChromeExtension
{
    public class ChromeExtensionFunctionality : IChromeExtensionFunctionality
    {
        #region Private constants
        private const string RenviDexProcessName = "renviDex";
        private const string ChromeProcessName = "chrome";
        private const string EdgeProcessName = "msedge";
        private const string EdgeBrowserAgent = "Edge";
        #endregion

        #region Private fields
        private readonly INdClickLogger logger;
        private readonly IWaiter waiter;
        private readonly IDocumentOpenDialogWrapper documentOpenDialog;
        private readonly INdClickUploadFilesContainerSelectionDialogWrapper ndClickUploadFilesContainerSelectionDialogWrapper;
        private readonly IFileInfoHelper fileInfoHelper;
        private readonly IChromeExtensionSettings chromeExtensionSettings;
        #endregion

        #region Constructors
        public ChromeExtensionFunctionality(
            INdClickLogger logger,
            IWaiter waiter,
            IDocumentOpenDialogWrapper documentOpenDialog,
            INdClickUploadFilesContainerSelectionDialogWrapper ndClickUploadFilesContainerSelectionDialogWrapper,
            IFileInfoHelper fileInfoHelper,
            IChromeExtensionSettings chromeExtensionSettings)
        {
            this.logger = logger;
            this.waiter = waiter;
            this.documentOpenDialog = documentOpenDialog;
            this.ndClickUploadFilesContainerSelectionDialogWrapper = ndClickUploadFilesContainerSelectionDialogWrapper;
            this.fileInfoHelper = fileInfoHelper;
            this.chromeExtensionSettings = chromeExtensionSettings;
        }
        #endregion

        #region Public methods
        public string[] CourtFile(string browserAgent, bool allowMultiSelection)
        {
            logger.Debug("Opening the IP Court Filing Dialog. BrowserAgent = " + browserAgent);
            try
            {
                 // The helper returns either a boxed IntPtr or null, so the null-coalescing
                 // fallback works on object and the cast unboxes whichever value wins. If no
                 // renviDex process is running, indexing [0] throws, and the catch below returns
                 // null.
                 IntPtr windowParentHandle = (IntPtr)(GetActiveBrowserWindowHandle(browserAgent)
                     ?? Process.GetProcessesByName(RenviDexProcessName)[0].Handle);
                logger.Debug($"Opening the IP Court Filing Dialog. WindowParentHandle = {windowParentHandle}");

                NativeMethods.SetForegroundWindow(windowParentHandle);

                // This call hands back no files; the outcome is read later through
                // CheckOpenReadOnlyPdfResult, once the wait below has succeeded.
                documentOpenDialog.OpenReadOnlyPdf(allowMultiSelection: allowMultiSelection,
                    parentWindowHandle: windowParentHandle);

                logger.Debug("Opening the IP Court Filing Dialog OpenReadOnlyPdf");

                // Blocks the calling thread for up to two 180-second polling phases. A
                // TimeoutException from the waiter lands in the catch below, and the method
                // returns null.
                WaitOpenReadOnlyPdfResult();
                logger.Debug("Opening the IP Court Filing Dialog WaitOpenReadOnlyPdfResult");
            }
            catch (Exception e)
            {
                logger.Error(e, "Court filing for multiple documents failed with exception.");
                // Null is returned on any failure before a result exists; empty arrays come only
                // from dialogs that finished.
                return null;
            }

            try
            {
                var openResultsCollection = documentOpenDialog.CheckOpenReadOnlyPdfResult();
                // OperationResult is an int, so the enum members are cast for comparison. Ok
                // returns each result's FilePath in collection order, UserCanceled reopens
                // selection with the standard Windows dialog, and any other code returns an empty
                // array.
                switch (openResultsCollection.OperationResult)
                {
                    case (int)OperationResult.Ok:
                        return openResultsCollection.Cast<IOpenResult>()
                            .Select<IOpenResult, string>(i => i.FilePath).ToArray();
                    case (int)OperationResult.UserCanceled:
                        return ShowStandardDialog(browserAgent, allowMultiSelection);
                    default:
                        return new string[0];
                }
            }
            catch
            {
                // Any exception here yields null, including one thrown by the standard-dialog
                // fallback or by its renviDex lookup.
                logger.Debug("The user cancelled the IP Court Filing dialog, or there was an error.");
                return null;
            }
            finally
            {
                logger.Debug("Finished IP Court Filing file selection");
            }
        }

        public IEnumerable<FileUploadingResult> SaveFiles(IEnumerable<string> filePaths, string browserAgent)
        {
            try
            {
                // Paths that fail the pre-check come back already marked Error and stay in the
                // returned list, but they are not sent to the dialog.
                List<FileUploadingResult> fileUploadingResults = CreateResultsForFiles(filePaths);

                List<string> filePathsToUpload = fileUploadingResults
                .Where(i => i.FileUploadingOperationResult != FileUploadingOperationResult.Error)
                    .Select<FileUploadingResult, string>(i => i.FilePath)
                    .ToList();

                // When the input is empty or every path failed the pre-check, no window is
                // resolved and no dialog is shown; the results are returned as created.
                if (filePathsToUpload.Any())
                {
                    IntPtr windowParentHandle = (IntPtr)(GetActiveBrowserWindowHandle(browserAgent)
                        ?? Process.GetProcessesByName(RenviDexProcessName)[0].Handle);
                    NativeMethods.SetForegroundWindow(windowParentHandle);

                    // The dialog gets the paths, the owner handle and the delete-on-success
                    // setting straight from settings. It returns entries keyed by file path, each
                    // value carrying a Status and a StatusMessage.
                    var dialogUploadingResults = ndClickUploadFilesContainerSelectionDialogWrapper
                        .ShowUploadFilesContainerSelectionDialog(filePathsToUpload, windowParentHandle, chromeExtensionSettings.BrowserExtensionDeleteOnSuccess);

                    foreach (var dialogUploadingResult in dialogUploadingResults)
                    {
                        // Keys are matched to paths ignoring case, so "C:\A.pdf" pairs with
                        // "c:\a.pdf". A key with no matching path makes First throw, which is
                        // logged and rethrown below. Paths the dialog does not report keep the
                        // result they were created with.
                        var uploadingInfoResult = fileUploadingResults
                            .First(i => string.Equals(dialogUploadingResult.Key, i.FilePath, StringComparison.OrdinalIgnoreCase));

                        // A null entry value makes the switched status null, which falls to the
                        // default branch: Unknown with the general upload error text. Only the two
                        // API-version statuses get the ApiVersionIssue text, and only UploadError
                        // carries the dialog's own message.
                        switch (dialogUploadingResult.Value?.Status)
                        {
                            case ZentaNor.Rest.Contracts.Enums.OperationStatus.Ok:
                                uploadingInfoResult.FileUploadingOperationResult = FileUploadingOperationResult.Uploaded;
                                break;
                            case ZentaNor.Rest.Contracts.Enums.OperationStatus.UserCanceled:
                                uploadingInfoResult.FileUploadingOperationResult = FileUploadingOperationResult.Skipped;
                                break;
                            case ZentaNor.Rest.Contracts.Enums.OperationStatus.UploadError:
                                uploadingInfoResult.FileUploadingOperationResult = FileUploadingOperationResult.Error;
                                uploadingInfoResult.ErrorMessage = dialogUploadingResult.Value?.StatusMessage;
                                break;
                            default:
                                uploadingInfoResult.FileUploadingOperationResult = FileUploadingOperationResult.Unknown;
                                uploadingInfoResult.ErrorMessage = dialogUploadingResult.Value?.Status == ZentaNor.Rest.Contracts.Enums.OperationStatus.ApiUpgradeRequired
                                    || dialogUploadingResult.Value?.Status == ZentaNor.Rest.Contracts.Enums.OperationStatus.NDPublicApiUpdateRequired
                                    ? ZentaNor.Client.Common.Properties.Resources.ApiVersionIssue
                                    : ZentaNor.Client.Common.Properties.Resources.FileUploadGeneralError;
                                break;
                        }
                    }
                }

                return fileUploadingResults;
            }
            catch (Exception ex)
            {
                // The original exception is rethrown after logging, so callers see failures such
                // as a missing renviDex process or an unmatched dialog key.
                logger.Error(ex);
                throw;
            }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Fallback used after the user cancels the read-only PDF dialog. It returns every selected
        /// name when multi-select is on, a one-element array otherwise, and an empty array for any
        /// dialog result other than OK. The using block disposes the dialog only after the helper
        /// thread has been joined.
        /// </summary>
        private string[] ShowStandardDialog(string browserAgent, bool allowMultiSelection)
        {
            IntPtr windowParentHandle = (IntPtr)(GetActiveBrowserWindowHandle(browserAgent)
                ?? Process.GetProcessesByName(RenviDexProcessName)[0].Handle);

            using (OpenFileDialog openFileDialog = new OpenFileDialog())
            {
                openFileDialog.Multiselect = allowMultiSelection;
                return this.ShowDialogThread(openFileDialog, windowParentHandle) == DialogResult.OK
                    ? allowMultiSelection ? openFileDialog.FileNames.ToArray() : new[] { openFileDialog.FileName }
                    : new string[0];
            }
        }

        /// <summary>
        /// WinForms common dialogs need a single-threaded apartment, so the dialog runs on a new
        /// STA thread and its result is captured in the closure. Join blocks the caller until the
        /// user closes the dialog, so dialogResult holds the dialog's value when it is returned.
        /// Wrapping the handle makes that window the dialog's owner.
        /// </summary>
        private DialogResult ShowDialogThread(OpenFileDialog openFileDialog, IntPtr proc)
        {
            DialogResult dialogResult = DialogResult.None;
            var thshowDialog = new Thread(() => { dialogResult = openFileDialog.ShowDialog(new WindowWrapper(proc)); });
            thshowDialog.SetApartmentState(ApartmentState.STA);
            thshowDialog.Start();
            thshowDialog.Join();
            return dialogResult;
        }

        /// <summary>
        /// Looks only at running browser processes that have a main window: Edge when browserAgent
        /// is exactly "Edge" (case-sensitive), otherwise Chrome. With exactly one such process, its
        /// main window is used. With several, the foreground window, captured before the scan, is
        /// used only if it is one of their main windows. Otherwise, or on any exception, the result
        /// is null and callers fall back to renviDex. Example: two Chrome windows open and a
        /// non-browser window focused gives null.
        /// </summary>
        private object GetActiveBrowserWindowHandle(string browserAgent)
        {
            IntPtr foregroundWindowHandle = NativeMethods.GetForegroundWindow();
            try
            {
                var chromeProcesses = Process.GetProcesses()
                    .Where(x => string.Equals(browserAgent == EdgeBrowserAgent ? EdgeProcessName : ChromeProcessName, x.ProcessName, StringComparison.OrdinalIgnoreCase) && x.MainWindowHandle != IntPtr.Zero).ToList();

                if (chromeProcesses.Count == 1)
                {
                    return chromeProcesses.First().MainWindowHandle;
                }

                if (chromeProcesses.Any(i => i.MainWindowHandle == foregroundWindowHandle))
                {
                    return foregroundWindowHandle;
                }

                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The two waits run in this order: first until a result object exists, then until it
        /// reports ResultsReady. The second lambda dereferences the result, so it needs the first
        /// wait to have succeeded. Each call gets its own 180000 ms limit, so the total wait can
        /// reach six minutes.
        /// </summary>
        private void WaitOpenReadOnlyPdfResult()
        {
            this.waiter.ForCheckOpenReadOnlyPdfResult(() => documentOpenDialog.CheckOpenReadOnlyPdfResult() != null);

            this.waiter.ForCheckOpenReadOnlyPdfResult(() => documentOpenDialog.CheckOpenReadOnlyPdfResult().ResultsReady);
        }

        /// <summary>
        /// Creates one result per input path, in input order, duplicates included. Only paths the
        /// file helper rejects get Error and its message; the rest keep the default operation
        /// result.
        /// </summary>
        private List<FileUploadingResult> CreateResultsForFiles(IEnumerable<string> filePaths)
        {
            var fileUploadingResults = filePaths.Select(i => new FileUploadingResult
            {
                FilePath = i
            })
            .ToList();

            foreach (FileUploadingResult fileInfo in fileUploadingResults)
            {
                string errorMessage = string.Empty;
                if (!fileInfoHelper.CheckFileCanBeUploaded(fileInfo.FilePath, out errorMessage))
                {
                    fileInfo.FileUploadingOperationResult = FileUploadingOperationResult.Error;
                    fileInfo.ErrorMessage = errorMessage;
                }
            }

            return fileUploadingResults;
        }

        /// <summary>
        /// Builds a new options object on every call from the two current settings values.
        /// </summary>
        public ChromeExtensionOptions GetChromeExtensionSettings()
        {
            return new ChromeExtensionOptions
            {
                DeleteOnSuccess = chromeExtensionSettings.BrowserExtensionDeleteOnSuccess,
                PopUpAfterDownload = chromeExtensionSettings.BrowserExtensionPopUpAfterDownload
            };
        }
        #endregion
    }
}
