/*
 * Represents one cached document version as a list item and keeps two display values in step with
 * its own properties. The first is an automation name built from name, extension and version
 * label; the second is a UTC last-modified date built from the raw tick count. Initialize first
 * sets up the base document data with an enable stream that emits true once. It then fills the
 * document fields through UpdateDocumentAndVersionData, which the cached-documents list also calls
 * later to refresh an item that already exists. Both derived-value subscriptions are tied to the
 * item's lifetime with DisposeWith.
 */
using System;
using System.Reactive.Linq;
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
    public class CachedDocumentVersionListItemViewModel : DocumentVersionListItemViewModel
    {
        /// <summary>
        /// Produces "name.extension v.label"; for example name "Report", extension "docx" and label
        /// "3" give "Report.docx v.3".
        /// </summary>
        private const string AUTOMATION_DOCUMENT_NAME_FORMAT = "{0}.{1} v.{2}";
        private DateTime lastModifiedDate;

        public CachedDocumentVersionListItemViewModel(IEchoingServiceAdapter echoingServiceAdapter,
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
            // WhenAnyValue emits the current values at once and again whenever any of the three
            // changes, so the automation name follows later updates; a property that is still null
            // is rendered by string.Format as an empty piece.
            this.WhenAnyValue(vm => vm.Name, vm => vm.Extension, vm => vm.VersionLabel, (name, extension, documentVersionLabel) => string.Format(AUTOMATION_DOCUMENT_NAME_FORMAT, name, extension, documentVersionLabel))
                .SubscribeUISafe(value => AutomationDocumentName = value, exceptionLogger)
                .DisposeWith(this);

            // The tick count is read as a UTC instant, so a value of 0 gives DateTime.MinValue
            // marked as UTC.
            this.WhenAnyValue(vm => vm.LocalTicks)
                .SubscribeUISafe(value => LastModifiedDate = new DateTime(value, DateTimeKind.Utc), exceptionLogger)
                .DisposeWith(this);
        }

        public void Initialize(string envelopeId, string documentIdentifier, string documentName, int version, string versionLabel, string versionExtension,
            long lastModifiedTicks)
        {
            // The base data is initialized before the document fields are assigned;
            // Observable.Return(true) supplies an enable stream that emits true once and
            // completes.
            InitializeDocumentData(envelopeId, version, Observable.Return(true));
            UpdateDocumentAndVersionData(documentName, documentIdentifier, versionLabel, versionExtension, lastModifiedTicks);
        }

        public void UpdateDocumentAndVersionData(string documentName, string documentIdentifier, string versionLabel, string versionExtension,
            long lastModifiedTicks)
        {
            Name = documentName;
            Identifier = documentIdentifier;
            VersionLabel = versionLabel;
            Extension = versionExtension;
            LocalTicks = lastModifiedTicks;
            // The email flag is recomputed from the extension assigned just above, so an update
            // that changes the extension also updates this flag.
            IsEmailItem = FileExtensionHelper.IsMessageExtension(Extension);
        }

        public DateTime LastModifiedDate
        {
            get => lastModifiedDate;
            set => this.RaiseAndSetIfChanged(ref lastModifiedDate, value);
        }

		/// <summary>
		/// Replaces the base tooltip with a cache-specific resource text.
		/// </summary>
		public override string DisabledToolTip => Properties.Resources.CacheDocumentIsNotAccessable;
    }
}
