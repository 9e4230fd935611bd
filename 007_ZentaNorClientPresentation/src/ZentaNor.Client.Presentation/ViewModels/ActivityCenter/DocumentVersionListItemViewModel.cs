/*
 * Serves as the base list item for a document version and is extended by the cached-version item.
 * The constructor sets defaults: an opening filter built from the explorer adapter's extensions,
 * opening in online mode, enabled, and present in the echo folder. InitializeDocumentData adds a
 * subscription that keeps AutomationId built from identifier and version number.
 * GetDefaultVersionNumber returns the item's own version number, and DisabledToolTip is virtual so
 * a derived item can supply its own text.
 */
using System;
using System.Collections.Generic;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Presentation.Helpers;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.IoC.Interfaces;
using ZentaNor.Client.Common.Extensions;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels.ActivityCenter
{
    public class DocumentVersionListItemViewModel : DocumentWithContextMenuViewModelBase
    {
        private long localTicks;
        private string automationDocumentName;

        public DocumentVersionListItemViewModel(IEchoingServiceAdapter echoingServiceAdapter,
            IExceptionLogger exceptionLogger,
            IDialogFactory dialogFactory,
            ViewModelFactory viewModelFactory,
            IEventStream eventStream,
            INdFileExplorerAdapter ndFileExplorerAdapter,
            INotificationsSettingsAdapter notificationsSettingsAdapter,
            IInjectionContainer container,
            IKeyboardHelper keyboardHelper,
            IEnvironmentHelper environmentHelper,
            ISplunkEventsPublisher splunkEventsPublisher,
            IDlpRuleChecker dlpRuleChecker,
            IModifyAccessHelper modifyAccessHelper,
            IDocumentActualityOfContentConfirmationHelper documentActualityOfContentConfirmationHelper)
            : base(echoingServiceAdapter, exceptionLogger, dialogFactory, viewModelFactory, eventStream, ndFileExplorerAdapter, notificationsSettingsAdapter, container, keyboardHelper, environmentHelper, splunkEventsPublisher, dlpRuleChecker, modifyAccessHelper, documentActualityOfContentConfirmationHelper)
        {
            // Joins the extensions with commas, for example "docx" and "pdf" give "docx,pdf"; a
            // null adapter or null list gives an empty filter.
            documentTypeFilter = string.Join(",", ndFileExplorerAdapter?.GetAllAvailableForOpeningExtensions() ?? new List<string>());
            UseOnlineModeForOpening = true;
            IsEnabled = true;
            ExistsInEchoFolder = true;
        }

        protected override void InitializeDocumentData(string envelopeId, int? versionNumber, IObservable<bool> enableProcessingObserver)
        {
            base.InitializeDocumentData(envelopeId, versionNumber, enableProcessingObserver);

            // Builds "identifier_version", for example "ABC" and 3 give "ABC_3"; a null version
            // number is rendered as empty, giving "ABC_".
            this.WhenAnyValue(vm => vm.Identifier, vm => vm.VersionNumber, (documentIdentifier, documentVersionNumber) =>
                    $"{documentIdentifier}_{documentVersionNumber}")
                .SubscribeUISafe(value => AutomationId = value, ExceptionLogger)
                .DisposeWith(this);

        }

        /// <summary>
        /// Holds the raw tick count; the cached item converts it to a UTC date.
        /// </summary>
        public long LocalTicks
        {
            get => localTicks;
            set => this.RaiseAndSetIfChanged(ref localTicks, value);
        }

        public string AutomationDocumentName
        {
            get => automationDocumentName;
            set => this.RaiseAndSetIfChanged(ref automationDocumentName, value);
        }

        protected override int? GetDefaultVersionNumber()
        {
            // Makes the default version this item's own VersionNumber, which can be null before
            // InitializeDocumentData has run.
            return VersionNumber;
        }

        /// <summary>
        /// Virtual so a derived item, such as the cached one, can supply different text.
        /// </summary>
        public virtual string DisabledToolTip => Properties.Resources.DocumentIsNotAccessable;
    }
}
