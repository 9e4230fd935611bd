/*
 * Shows a container selection dialog on a background task and reports the selected cabinet,
 * container, file name and profile attributes through an event and a pollable result. It differs
 * from the earlier proxy in three ways: profile attributes are always shown, IsNewDocument follows
 * loadEmailProfileAttributes, and a caller-supplied cabinet collection is parsed into
 * CabinetDisplaySettings, which limits and configures the cabinets offered.
 * ShowExtendedContainerSelectionDialog4 resets the shared result field first. Every outcome of the
 * task, whether success, cancellation, the authentication result or an exception, flows into
 * PopulateContainerSelectionWithFileNameResult. That method raises
 * ExtendedContainerSelection4ResultEvent when requested and fills the object that
 * CheckExtendedContainerSelectionDialogResult4 returns.
 */
using System;
using System.Collections.Generic;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.COM;
using ZentaNor.Client.COM.Enums;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.COM.Models;
using ZentaNor.Client.Extensibility.Helpers;
using ZentaNor.Client.Presentation.ViewModels;
using ZentaNor.Client.Presentation.Views;
using ZentaNor.IoC.Interfaces;
using ZentaNor.Client.COM.Helpers;

namespace ZentaNor.Client.Extensibility
{
    /// <summary>
    /// Gets TryAuthenticate and its offline-mode behaviour from AutorizationContextBase through the
    /// offline mode manager passed to the constructor.
    /// </summary>
    public class ContainersDialogProxy6 : Common.Contracts.AutorizationContextBase, IContainersDialogProxy6
    {

        private readonly AsyncEventHelper asyncEventHelper;
        private readonly IExtensibilityDialogFactory dialogFactory;
        private readonly IInjectionContainer container;
        private readonly IExceptionLogger exceptionLogger;
        private readonly ITaskFactoryHelper taskFactoryHelper;
        private readonly IZentaNorAdapter documentsAdapter;

        /// <summary>
        /// Shared between the dialog task, which fills it, and callers, who poll it. A new instance
        /// replaces it at the start of each dialog call.
        /// </summary>
        private IExtendedContainerSelectionResult extendedContainerSelectionResult;

        public ContainersDialogProxy6(IExtensibilityDialogFactory dialogFactory, IInjectionContainer container, IExceptionLogger exceptionLogger, ITaskFactoryHelper taskFactoryHelper, AsyncEventHelper asyncEventHelper, IZentaNorAdapter documentsAdapter, IOfflineModeManager offlineModeManager) : base(offlineModeManager)
        {
            this.asyncEventHelper = asyncEventHelper;
            this.container = container;
            this.documentsAdapter = documentsAdapter;
            this.dialogFactory = dialogFactory;
            this.exceptionLogger = exceptionLogger;
            this.taskFactoryHelper = taskFactoryHelper;
        }

        public event ExtendedContainerSelectionResultEventHandler ExtendedContainerSelection4ResultEvent;

        public void ShowExtendedContainerSelectionDialog4(
            string dialogTitle,
            string selectButtonCaption,
            [JournalParameter(Name = "cabinet")]string cabinetId = null,
            IProfileAttributesCollection attributes = null,
            [JournalParameter(Name = "allow cabinet selection")]bool allowCabinetSelection = true,
            [JournalParameter(Name = "show file name editor")]bool showFileNameEditor = false,
            [JournalParameter(Name = "document name")]string initialFileName = null,
            [JournalParameter(Name = "navigation path")]string initialNavigationPath = null,
            IBrowseCabinetsCollection cabinetsToShow = null,
            [JournalParameter(Name = "parent window")]object parentWindowHandle = null,
            [JournalParameter]bool hideCollabSpaces = false,
            [JournalParameter]bool loadEmailProfileAttributes = false,
            bool raiseEvent = true)
        {
            // Resolved on the calling thread before the task starts, so that the same handle
            // parents both authentication and the dialog.
            var parentHandle = ComDataHelper.CheckParentWindowHandle(parentWindowHandle);

            // A poll made before the task reports anything returns this new, uninitialized result.
            extendedContainerSelectionResult = new ExtendedContainerSelectionResult();
            taskFactoryHelper.StartNew(() =>
            {
                // If authentication fails, the task returns early. The callback forwards whatever
                // result authentication reports, honouring raiseEvent.
                if (!TryAuthenticate(operationResult => PopulateContainerSelectionWithFileNameResult(operationResult, raiseEvent: raiseEvent), true, parentHandle))
                {
                    return;
                }

                var viewModel = container.Resolve<ContainerSelectionDialogViewModel>();

                var onClickCabinetMetaData = ProfileAttributeDataHelper.RetrieveCabinetMetaData(documentsAdapter,
                    cabinetId,
                    attributes);

                // The fifth argument is fixed to true, so the profile attributes are always shown
                // in this variant. The sixth is true only for a non-blank navigation path. Cabinet
                // selection passes null when it is allowed and otherwise the cabinet storage item
                // types. The file name is trimmed only when the editor is shown and is empty
                // otherwise.
                viewModel.Initialize(
                    dialogTitle,
                    selectButtonCaption,
                    onClickCabinetMetaData,
                    initialNavigationPath,
                    true,
                    !string.IsNullOrWhiteSpace(initialNavigationPath),
                    allowCabinetSelection ? null : StorageItemTypeHelper.CabinetStorageItemTypes,
                    showFileNameEditor,
                    showFileNameEditor ? initialFileName?.Trim() : string.Empty,
                    loadEmailProfileAttributes);

                viewModel.AutomationIdPrefix = "Extensibility_";
                // Reuses the loadEmailProfileAttributes flag, so loading e-mail profile attributes
                // also marks the dialog as being for a new document.
                viewModel.IsNewDocument = loadEmailProfileAttributes;

                // Null when the caller gave no collection, and an empty list when the collection
                // has no entries.
                var cabinetsToShowParsed = ParseCabinetsToShow(cabinetsToShow);
                // The same list instance is assigned to both the dialog and its navigation tree,
                // so both see identical cabinet settings.
                viewModel.CabinetsToShow = cabinetsToShowParsed;
                viewModel.NavigationTreeViewModel.CabinetsToShow = cabinetsToShowParsed;
                // Setting hideCollabSpaces ignores both the collaboration spaces root and single
                // collaboration spaces; null means no item types are ignored.
                viewModel.NavigationTreeViewModel.ItemTypesToIgnore = hideCollabSpaces ? new List<StorageItemType>
                {
                    StorageItemType.CollaborationSpaces,
                    StorageItemType.CollaborationSpace
                } : null;

                // A null dialog result is treated as false and reported as UserCancelled.
                if (dialogFactory.ShowDialog<ContainerSelectionDialog>(parentHandle, viewModel).NullCheck(i => i.Value, false))
                {
                    // Arguments are positional: path, cabinet id, container id (null without a
                    // populated directory), trimmed file name, then attributes. The attributes are
                    // null if the view model has no AttributesData.
                    PopulateContainerSelectionWithFileNameResult(
                        ExtensibilityResult.Success,
                        viewModel.GetContainerFullPath(),
                        viewModel.GetSelectedCabinetId(),
                        viewModel.NavigationTreeViewModel.PopulatedDirectory.NullCheck(i => i.Id, null),
                        viewModel.FileName?.Trim(),
                        viewModel.AttributesData?.ToExtensibilityProfileAttributes(),
                        raiseEvent);
                }
                else
                {
                    PopulateContainerSelectionWithFileNameResult(ExtensibilityResult.UserCancelled, raiseEvent: raiseEvent);
                }
            }, e =>
            {
                // Any exception thrown by the task body is logged, and the caller then receives a
                // Failure result.
                exceptionLogger.Log(e, true, false);

                PopulateContainerSelectionWithFileNameResult(ExtensibilityResult.Failure, raiseEvent: raiseEvent);
            });
        }

        public IExtendedContainerSelectionResult CheckExtendedContainerSelectionDialogResult4()
        {
            return extendedContainerSelectionResult;
        }

        /// <summary>
        /// Central place that turns an outcome into an event and a polled result. Only result is
        /// required; cancel, failure and authentication paths leave the other values null.
        /// </summary>
        private void PopulateContainerSelectionWithFileNameResult(ExtensibilityResult result,
                                                                  string containerPath = null,
                                                                  string cabinetId = null,
                                                                  string containerId = null,
                                                                  string fileName = null,
                                                                  IProfileAttributesCollection profileAttributes = null,
                                                                  bool raiseEvent = true)
        {
            // When raiseEvent is false, subscribers are not notified or traced, and only the
            // polled result changes.
            if (raiseEvent)
            {
                var extendedContainerSelectionResultEventArg =
                    new ExtendedContainerSelectionResultEventArg(result,
                        containerPath,
                        cabinetId,
                        containerId,
                        fileName,
                        profileAttributes);
                // Traces the same argument instance that the handlers receive.
                TraceHelper.TraceEvent(ExtendedContainerSelection4ResultEvent,
                    typeof(ExtendedContainerSelectionResultEventArg),
                    extendedContainerSelectionResultEventArg);

                // Whether anyone is subscribed is checked through the delegate when the helper
                // raises the event, not at this point.
                asyncEventHelper.RaiseAsyncEvent(
                    () => ExtendedContainerSelection4ResultEvent != null,
                    () =>
                    {
                        ExtendedContainerSelection4ResultEvent(this, extendedContainerSelectionResultEventArg);
                    });
            }


            // Filled whether or not an event was raised, so pollers and subscribers see the same
            // values.
            extendedContainerSelectionResult.NullCheck(i =>
            {
                i.InitializeResult(
                    result,
                    containerPath,
                    cabinetId,
                    containerId,
                    fileName,
                    profileAttributes);
            });
        }

        /// <summary>
        /// Converts the caller's cabinet collection into display settings. It keeps the difference
        /// between a null collection, which gives a null result, and an empty one, which gives an
        /// empty list.
        /// </summary>
        private List<CabinetDisplaySettings> ParseCabinetsToShow(IBrowseCabinetsCollection cabinetsCollection)
        {
            List<CabinetDisplaySettings> result = null;

            if (cabinetsCollection != null)
            {
                result = new List<CabinetDisplaySettings>();
                foreach (IBrowseCabinetInfo cabinet in cabinetsCollection)
                {
                    // The identifying strings are trimmed, with nulls kept as null.
                    // ProfileAttributesPresence is cast by its underlying numeric value.
                    // ForbiddenContainerTypes starts empty, so it is never null even when the
                    // caller supplied none.
                    var resultSingleCabinet = new CabinetDisplaySettings()
                    {
                        Id = cabinet.Id?.Trim(),
                        Name = cabinet.Name?.Trim(),
                        RepositoryId = cabinet.RepositoryId?.Trim(),
                        RepositoryName = cabinet.RepositoryName?.Trim(),
                        ForbiddenContainerTypes = new List<StorageItemType>(),
                        ProfileAttributesPresence = (ProfileAttributesPresence)cabinet.ProfileAttributesPresence
                    };

                    if (cabinet.ForbiddenContainerTypes != null)
                    {
                        foreach (string forbiddenContainerType in cabinet.ForbiddenContainerTypes)
                        {
                            // Parsing ignores case and surrounding spaces, so " collaborationspace
                            // " gives StorageItemType.CollaborationSpace. Null entries and entries
                            // that fail to parse are skipped silently, and Enum.TryParse also
                            // accepts numeric strings.
                            if (Enum.TryParse(forbiddenContainerType?.Trim(), true, out StorageItemType storageItemType))
                            {
                                resultSingleCabinet.ForbiddenContainerTypes.Add(storageItemType);
                            }
                        }
                    }

                    result.Add(resultSingleCabinet);
                }
            }

            return result;
        }

        /// <summary>
        /// Explicit interface implementation that exposes the base authorization context setter
        /// through IContainersDialogProxy6 only.
        /// </summary>
        void IContainersDialogProxy6.SetAuthorizationContext(IAuthorizationContext context)
        {
            base.SetAuthorizationContext(context);
        }
    }
}
