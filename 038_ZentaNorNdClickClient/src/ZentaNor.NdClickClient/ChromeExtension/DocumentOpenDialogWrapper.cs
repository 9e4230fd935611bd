/*
 * Shows the document open dialog on a background task and turns the user's choice into read-only
 * document results. The two checkbox defaults come from the registry, and the checkboxes are
 * locked when a machine-wide value exists. After the dialog closes, changed checkbox choices are
 * saved, and the selection is handed to OpenDialogHelper for processing. Results go to
 * OpenReadOnlyPdfResultEvent when raiseEvent is set. Callers can also poll them through
 * CheckOpenReadOnlyPdfResult.
 */
using System;
using ZentaNor.Client.COM;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.COM.Models;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.ObtainDocument;
using ZentaNor.Client.Common.Contracts.Models.Splunk;
using ZentaNor.NdClick.Contracts.Interfaces;
using ZentaNor.NdClickClient.ChromeExtension.Interfaces;

namespace ZentaNor.NdClickClient.ChromeExtension
{
    public class DocumentOpenDialogWrapper : IDocumentOpenDialogWrapper
    {
        private readonly INdClickLogger logger;
        private readonly ITaskFactoryHelper taskFactoryHelper;
        private readonly OpenDialogHelper openDialogHelper;
        /// <summary>
        /// Replaced on every OpenReadOnlyPdf call and filled later by the background task. A poll
        /// that runs before the task finishes sees the new, still-empty collection.
        /// </summary>
        private IOpenResultsCollection openReadOnlyPdfResults;
        private readonly IDialogFactory dialogFactory;

        public DocumentOpenDialogWrapper(INdClickLogger logger,
            IDialogFactory dialogFactory,
            ITaskFactoryHelper taskFactoryHelper,
            OpenDialogHelper openDialogHelper)
        {
            this.logger = logger;
            this.dialogFactory = dialogFactory;
            this.taskFactoryHelper = taskFactoryHelper;
            this.openDialogHelper = openDialogHelper;
        }

        public event ProcessDocumentEventHandler OpenReadOnlyPdfResultEvent;

        public void OpenReadOnlyPdf(string navigationPath = null, string dialogTitle = null, string fileTypes = null,
            bool showBrowseLocal = false, bool allowMultiSelection = false, bool raiseEvent = true, bool doNotShowActivity=false,
            IntPtr? parentWindowHandle = null)
        {
            // Created before the task starts, so CheckOpenReadOnlyPdfResult never returns the
            // previous call's results once this call has begun.
            openReadOnlyPdfResults = new OpenResultsCollection();

            taskFactoryHelper.StartNew(() =>
            {
                openDialogHelper.RetrieveOpenDialogRegistrySettings(OpenDialogHelper.ConvertToPdf,
                    out var hasRegistryValueHklmConvertToPdf,
                    out var registryValueConvertToPdf);
                openDialogHelper.RetrieveOpenDialogRegistrySettings(OpenDialogHelper.OpenAsNewVersion,
                    out var hasRegistryValueHklmOpenAsNewVersion,
                    out var registryValueOpenAsNewVersion);
                // This enables selection mode, shows both checkboxes and asks for confirmation on
                // checked-out documents. Each checkbox is enabled only when no machine-wide
                // registry value exists, and is pre-checked from the effective registry value.
                using (var dialog = openDialogHelper.CreateOpenDialogViewModel(showBrowseLocal, navigationPath, fileTypes,
                    allowMultiSelection, false, dialogTitle, null,true, true, true,
                    !hasRegistryValueHklmConvertToPdf, !hasRegistryValueHklmOpenAsNewVersion,
                    registryValueConvertToPdf, registryValueOpenAsNewVersion, true))
                {
                    var dialogResult = dialogFactory.ShowDialog<ZentaNor.Client.Presentation.Views.OpenDialogWindow>(
                        parentWindowHandle, dialog);
                    // Runs before processing, so the preferences are stored even if processing
                    // later fails.
                    openDialogHelper.SaveOpenDialogRegistrySettings(dialogResult, dialog, registryValueConvertToPdf,
                        registryValueOpenAsNewVersion);
                    // A checked Convert to PDF box obtains documents with OpenForReadOnly,
                    // otherwise NavigateReadOnly. Attachments always use NavigateWithActivity.
                    var processingResult = openDialogHelper.ProcessOpenDialogResult(dialogResult, dialog.Model,
                        dialog.ConvertToPdf
                            ? ObtainDocumentMode.OpenForReadOnly
                            : ObtainDocumentMode.NavigateReadOnly,
                        ObtainDocumentMode.NavigateWithActivity, OpenReadOnlyPdfResultEvent, openResultsCollection: openReadOnlyPdfResults,
                        addVersionNumberIfMultipleVersionsSelected: true, createVersionForAttachment: dialog.OpenAsNewVersion,
                        createSingleFolderForAttachments: true, raiseEvent: raiseEvent);
                    // On Ok the helper has already filled the collection. Cancel, Error and
                    // redirect results are reported here instead.
                    if (processingResult != ExtensibilityResult.Ok)
                    {
                        openDialogHelper.PopulateOpenResult(OpenReadOnlyPdfResultEvent,
                            openReadOnlyPdfResults, processingResult, raiseEvent);
                    }
                }
            }, ex =>
            {
                // Any exception thrown inside the task ends up here, including
                // NotSupportedException for an unhandled dialog result. It is reported as Error
                // through the same event and collection.
                logger.Error(ex);
                openDialogHelper.PopulateOpenResult(OpenReadOnlyPdfResultEvent, openReadOnlyPdfResults,
                    ExtensibilityResult.Error, raiseEvent);
            });
        }
        public IOpenResultsCollection CheckOpenReadOnlyPdfResult()
        {
            return openReadOnlyPdfResults;
        }
    }
}
