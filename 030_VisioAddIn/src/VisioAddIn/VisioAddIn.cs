/*
 * Specializes the shared document add-in for Visio in two ways. OpenStandardSaveDialog marks a
 * document's file name before the base opens the standard dialog. A later Save call for a marked
 * name consumes the mark and returns CustomDialogOpen without running the base save flow. Save
 * view models also get a callback that, for formats with additional export settings, shows the
 * raster export dialog and cancels the save unless that dialog returns true.
 */
using ZentaNor.Client.AddIn;
using ZentaNor.Client.AddIn.IoC;
using ZentaNor.Client.Common.AfterSaveCommands;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Presentation;
using ZentaNor.Client.Presentation.ViewModels;
using ZentaNor.Client.Presentation.ViewModels.ImageConversion;
using ZentaNor.Client.Presentation.Views.ImageConversion;
using ZentaNor.Client.VisioAddIn.Extensions;
using ZentaNor.IoC.Interfaces;
using ZentaNor.IoC.SimpleInjector;
using System;
using System.Collections.Generic;

namespace ZentaNor.Client.VisioAddIn
{
    public class VisioAddIn : DocumentApplicationAddInBase
    {
        /// <summary>
        /// File names marked by OpenStandardSaveDialog and consumed by Save. Each access is inside
        /// a lock on this list, which serializes the add and remove steps across callers.
        /// </summary>
        private readonly List<string> openingStandardDialog;

        public VisioAddIn(IOfficeApplication officeApplication,
                         IEchoingServiceAdapter adapter,
                         IExceptionLogger exceptionLogger,
                         IMessageProvider messageProvider,
                         IDialogFactory dialogFactory,
                         INotificationAdapter notificationAdapter,
                         IOfflineModeManager offlineModeManager,
                         IEventStream globalEvents,
                         CommandExecutorHelper commandExecutorHelper,
                         INdFileExplorerAdapter ndAdapter,
                         IProcessesHelper processHelper,
                         IInternetConnectionAdapter internetConnectionAdapter,
                         IInjectionContainer injectionContainer,
                         IPredefinedSaveOptionsHelper predefinedAttributesHelper,
                         ITaskFactoryHelper taskFactoryHelper,
                         IEnvironmentHelper environmentHelperProxy,
                         IDlpRuleChecker dlpRuleChecker,
                         ISplunkEventsPublisher splunkEventsPublisher,
                         ViewModelFactory viewModelFactory,
                         IPromptIfEmptyHelper promptIfEmptyHelper,
                         IDocumentSaveProcessesManager documentSaveProcessesManager,
                         IFileNameValidator fileNameValidator,
                         IUnsavedChangesEventsHelper unsavedChangesEventsHelper,
                         IPlatformConnectionStateProvider platformConnectionStateProvider,
                         IAddInSettings addInSettings,
                         IOfficeAppSettings officeAppSettings,
                         ILocalFoldersAccessSettings localFoldersAccessSettings) :
            base(officeApplication, adapter, exceptionLogger, messageProvider, dialogFactory,
                notificationAdapter, offlineModeManager, globalEvents, commandExecutorHelper, ndAdapter, processHelper,
                internetConnectionAdapter, injectionContainer, predefinedAttributesHelper, taskFactoryHelper, environmentHelperProxy, splunkEventsPublisher,
                dlpRuleChecker, viewModelFactory, promptIfEmptyHelper, documentSaveProcessesManager,
                fileNameValidator, unsavedChangesEventsHelper, platformConnectionStateProvider, addInSettings, officeAppSettings, localFoldersAccessSettings)
        {
            openingStandardDialog = new List<string>();
        }
        /// <summary>
        /// Tells the base class which Office application this add-in serves.
        /// </summary>
        protected override AddInApplicationType AddInApplicationType => AddInApplicationType.Visio;

        public override SaveDialogResult Save(IOfficeDocument document, bool isSaveAs, DocumentTypeFilterItem saveFormat = null)
        {
            var fileName = document.FileName;

            lock (openingStandardDialog)
            {
                // Remove returns true only if the name was marked, so one mark answers exactly one
                // Save call. The next Save for the same file goes through the base.
                if (openingStandardDialog.Remove(fileName))
                {
                    return SaveDialogResult.CustomDialogOpen;
                }
            }

            return base.Save(document, isSaveAs, saveFormat);
        }

        protected override SaveDialogViewModel PrepareSaveViewModel(DocumentEchoInfo documentEchoInfo, IOfficeDocument document, SaveModelObserver saveModelObserver = null, DocumentTypeFilterItem saveFormat = null)
        {
            var vm = base.PrepareSaveViewModel(documentEchoInfo, document, saveModelObserver, saveFormat);
            // The view model receives this callback and passes it the chosen save format.
            vm.ShouldCancelSave = ShouldCancelSave;

            return vm;
        }

        /// <summary>
        /// Returns true to cancel the save. Formats without additional export settings never cancel
        /// here.
        /// </summary>
        private bool ShouldCancelSave(DocumentTypeFilterItem saveFormat)
        {
            var shouldCancelSave = false;

            if (saveFormat.HasAdditionalExportSetting())
            {
                var vm = this.ViewModelFactory.CreateRasterExportDialogViewModel();
                vm.Initialize(saveFormat.Extension);
                // ShowDialog returns a nullable bool. Both null and false count as cancel, so only
                // an explicit true lets the save continue.
                shouldCancelSave = !(DialogFactory.ShowDialog<RasterExportDialog>(vm) ?? false);
            }

            return shouldCancelSave;
        }

        protected override bool OpenStandardSaveDialog(IOfficeDocument document)
        {
            var fileName = document.FileName;
            lock (openingStandardDialog)
            {
                // A name that is already marked returns false without opening another dialog, so
                // each file name has at most one mark at a time.
                if (openingStandardDialog.Contains(fileName))
                    return false;
                openingStandardDialog.Add(fileName);
            }

            return base.OpenStandardSaveDialog(document);
        }
    }
}
