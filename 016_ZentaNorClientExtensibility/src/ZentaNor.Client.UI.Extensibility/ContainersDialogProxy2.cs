/*
 * Runs a container-selection dialog on a background task and reports the outcome in two ways: as
 * an asynchronously raised ExtendedContainerSelectionResultEvent, and as a result object that
 * callers can poll through CheckExtendedContainerSelectionDialogResult. The background task first
 * authenticates, then resolves and initializes the dialog view model, shows the dialog and maps
 * the outcome to Success, Cancelled or Error. Every outcome goes through
 * PopulateContainerSelectionWithFileNameResult, so the event and the polled object carry the same
 * values. The polled object is replaced on each show call and filled in later by the task.
 */
using DecoratorAddin.Decorators;
using Lazy;
using ZentaNor.Client.COM;
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.COM.Models;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Extensibility.Helpers;
using ZentaNor.Client.Presentation.ViewModels;
using ZentaNor.Client.Presentation.Views;
using ZentaNor.Decorators.Contract;
using ZentaNor.IoC.Interfaces;
using System;

namespace ZentaNor.Client.Extensibility
{
    [Lazy(typeof(IExtensibilityJournalDecorator), typeof(DecoratorFactories.ExtensibilityFactory), nameof(DecoratorFactories.ExtensibilityFactory.GetDecorator))]
    public partial class ContainersDialogProxy2 : Common.Contracts.AutorizationContextBase, IContainersDialogProxy2
    {
        private readonly AsyncEventHelper asyncEventHelper;
        private readonly IZentaNorAdapter documentsAdapter;
        private readonly IInjectionContainer container;
        private readonly IExtensibilityDialogFactory dialogFactory;
        private ITaskFactoryHelper taskFactoryHelper;
        /// <summary>
        /// Shared between the show call, which replaces it, the background task, which fills it in,
        /// and pollers, which read it.
        /// </summary>
        private IExtendedContainerSelectionResult extendedContainerSelectionResult;
        private readonly IExceptionLogger exceptionLogger;

        public ContainersDialogProxy2(IInjectionContainer container, AsyncEventHelper asyncEventHelper, IExtensibilityDialogFactory dialogFactory, ITaskFactoryHelper taskFactoryHelper, IZentaNorAdapter documentsAdapter, IExceptionLogger exceptionLogger, IOfflineModeManager offlineModeManager) : base(offlineModeManager)
        {
            this.exceptionLogger = exceptionLogger;
            this.container = container;
            this.dialogFactory = dialogFactory;
            this.taskFactoryHelper = taskFactoryHelper;
            this.documentsAdapter = documentsAdapter;
            this.asyncEventHelper = asyncEventHelper;
        }


        public event ExtendedContainerSelectionResultEventHandler? ExtendedContainerSelectionResultEvent;

        /// <summary>
        /// While the dialog is still open, this returns the freshly created result, which has not
        /// been initialized yet.
        /// </summary>
        public IExtendedContainerSelectionResult CheckExtendedContainerSelectionDialogResult()
        {
            return this.extendedContainerSelectionResult;
        }


        
        [JournalMethod]
        public void ShowExtendedContainerSelectionDialog(string dialogTitle, string selectButtonCaption, [JournalParameter(Name = "cabinet")] string? cabinetId = null, IProfileAttributesCollection? attributes = null, [JournalParameter(Name = "allow cabinet selection")] bool allowCabinetSelection = true, [JournalParameter(Name = "show file name editor")] bool showFileNameEditor = false, [JournalParameter(Name = "document name")] string? initialFileName = null, [JournalParameter(Name = "navigation path")] string? initialNavigationPath = null, bool showProfileAttributes = true, [JournalParameter(Name = "parent window")] nint? parentWindowHandle = default, bool raiseEvent = true)
        {
            // The object is created before the task starts, so a caller that polls right after
            // this call sees the new object and not the previous outcome.
            this.extendedContainerSelectionResult = new ExtendedContainerSelectionResult();
            this.taskFactoryHelper.StartNew(() =>
            {
                // Any outcome that TryAuthenticate reports through this callback goes down the
                // same reporting path as the dialog and keeps the caller's raiseEvent choice.
                var isAuthenticated = this.TryAuthenticate((operationResult) => this.PopulateContainerSelectionWithFileNameResult(operationResult, raiseEvent: raiseEvent), true, parentWindowHandle);

                // When authentication fails, no dialog is shown, and reporting is left to the
                // callback above.
                if (!isAuthenticated)
                {
                    return;
                }

                var dialogViewModel = this.container.Resolve<ContainerSelectionDialogViewModel>();
                var directory = ProfileAttributeDataHelper.RetrieveCabinetMetaData(this.documentsAdapter, cabinetId, attributes, false);

                // Cabinet item types are passed only when cabinet selection is disallowed, and
                // null otherwise. The navigation flag is true only for a non-blank path. The
                // initial name is trimmed only when the editor is shown, so "  a.doc " becomes
                // "a.doc"; otherwise the name is an empty string.
                dialogViewModel.Initialize(dialogTitle, selectButtonCaption, directory, initialNavigationPath, showProfileAttributes, !string.IsNullOrWhiteSpace(initialNavigationPath), allowCabinetSelection ? null : StorageItemTypeHelper.CabinetStorageItemTypes, showFileNameEditor,
                    showFileNameEditor ? initialFileName?.Trim() : string.Empty);
                // With both the editor and the attributes hidden, the value is !(false || false),
                // which is true, so a second Enter can trigger the default button.
                dialogViewModel.TriggerDefaultButtonOnSecondEnter = !(showFileNameEditor || showProfileAttributes);
                dialogViewModel.AutomationIdPrefix = "Extensibility_";

                // Only a true dialog result counts as a selection, and any other result takes the
                // Cancelled branch.
                if (this.dialogFactory.ShowDialog<ContainerSelectionDialog>(parentWindowHandle, dialogViewModel).NullCheck(i => i.Value, false))
                {
                    IProfileAttributesCollection? profileAttributes = null;

                    // When attributes are hidden, the result carries null attributes.
                    if (showProfileAttributes)
                    {
                        profileAttributes = dialogViewModel.AttributesData.ToExtensibilityProfileAttributes();
                    }

                    this.PopulateContainerSelectionWithFileNameResult(ExtensibilityResult.Success, dialogViewModel.GetContainerFullPath(), dialogViewModel.GetSelectedCabinetId(), dialogViewModel.NavigationTreeViewModel.PopulatedDirectory.NullCheck(i => i.Id), dialogViewModel.FileName?.Trim(), profileAttributes, raiseEvent);
                }
                else
                {
                    this.PopulateContainerSelectionWithFileNameResult(ExtensibilityResult.Cancelled, raiseEvent: raiseEvent);
                }
            }, e =>
            {
                // The exception is logged and an Error result is reported, so event subscribers
                // and pollers still get an outcome.
                this.exceptionLogger.Log(e, true, false);
                this.PopulateContainerSelectionWithFileNameResult(ExtensibilityResult.Error, raiseEvent: raiseEvent);
            });
        }

        /// <summary>
        /// When raiseEvent is false, only the polled result object is updated and no event is
        /// raised.
        /// </summary>
        private void PopulateContainerSelectionWithFileNameResult(ExtensibilityResult result, string? containerPath = null, string? cabinetId = null, string? containerId = null, string? fileName = null, IProfileAttributesCollection? profileAttributes = null, bool raiseEvent = true)
        {
            if (raiseEvent)
            {
                var eventArg = new ExtendedContainerSelectionResultEventArg(result, containerPath, cabinetId, containerId, fileName, profileAttributes);
                TraceHelper.TraceEvent(this.ExtendedContainerSelectionResultEvent, typeof(ExtendedContainerSelectionResultEventArg), eventArg);
                // The null check is repeated inside the helper's condition, and the handler runs
                // through the async helper rather than on this thread.
                this.asyncEventHelper.RaiseAsyncEvent(() => this.ExtendedContainerSelectionResultEvent is not null, () =>
                {
                    this.ExtendedContainerSelectionResultEvent.Invoke(this, eventArg);
                });
            }

            // This runs whether or not an event was raised, and it skips the update if the field
            // is null.
            this.extendedContainerSelectionResult?.NullCheck(i => i.InitializeResult(result, containerPath, cabinetId, containerId, fileName, profileAttributes));
        }
    }
}
