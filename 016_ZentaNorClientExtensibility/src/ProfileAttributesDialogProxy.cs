/*
 * Shows a profile-attribute selection dialog for a cabinet on a background task. The chosen
 * attributes are reported through ProfileSelectionResultEvent and through a result object that
 * CheckResult returns. Show resets that object and authenticates, then loads the cabinet info, its
 * metadata and, optionally, profile templates. It then builds SelectProfileDialogViewModel from
 * the container and opens SelectProfileWindow. Each outcome set in Show, including authentication
 * failure and exceptions, goes through PopulateProfileSelectionResult, which fills the stored
 * result and, when asked, raises the event.
 */
namespace ZentaNor.Client.Extensibility
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using ZentaNor.Client.COM;
    using ZentaNor.Client.COM.Helpers;
    using ZentaNor.Client.COM.Interfaces;
    using ZentaNor.Client.COM.Models;
    using ZentaNor.Client.Common.Contracts;
    using ZentaNor.Client.Common.Contracts.Interfaces;
    using ZentaNor.Client.Common.Contracts.Models;
    using ZentaNor.Client.Common.Helpers;
    using ZentaNor.Client.Extensibility.Helpers;
    using ZentaNor.Client.Presentation.Helpers;
    using ZentaNor.Client.Presentation.ViewModels.Profiling;
    using ZentaNor.Client.Presentation.Views;
    using ZentaNor.Decorators.Contract;
    using ZentaNor.Decorators.Contract.DecoratorFactories;
    using ZentaNor.IoC.Interfaces;
    using ZentaNor.Rest.Contracts.Models;
    using ZentaNor.Rest.Contracts.Models.V1;

    public class ProfileAttributesDialogProxy : Common.Contracts.AutorizationContextBase, IProfileAttributesDialogProxy
    {
        private readonly IExtensibilityDialogFactory dialogFactory;
        private readonly AsyncEventHelper asyncEventHelper;
        private readonly ITaskFactoryHelper taskFactoryHelper;
        private readonly IExceptionLogger exceptionLogger;
        private readonly IZentaNorAdapter documentsAdapter;
        private readonly IUserSettingsAdapter userSettingsAdapter;
        /// <summary>
        /// Used to resolve a fresh dialog view model on each Show call.
        /// </summary>
        private readonly IInjectionContainer injectionContainer;

        public ProfileAttributesDialogProxy(
            AsyncEventHelper asyncEventHelper,
            ITaskFactoryHelper taskFactoryHelper,
            IExceptionLogger exceptionLogger,
            IZentaNorAdapter documentsAdapter,
            IExtensibilityDialogFactory dialogFactory,
            IUserSettingsAdapter userSettingsAdapter,
            IInjectionContainer injectionContainer,
            IOfflineModeManager offlineModeManager)
            : base(offlineModeManager)
        {
            this.asyncEventHelper = asyncEventHelper;
            this.taskFactoryHelper = taskFactoryHelper;
            this.exceptionLogger = exceptionLogger;
            this.documentsAdapter = documentsAdapter;
            this.dialogFactory = dialogFactory;
            this.userSettingsAdapter = userSettingsAdapter;
            this.injectionContainer = injectionContainer;
        }

        public event ProfileSelectionResultEventHandler ProfileSelectionResultEvent;

        /// <summary>
        /// Static, so all instances share one lazily created decorator.
        /// </summary>
        private static Lazy<IExtensibilityJournalDecorator> IExtensibilityJournalDecorator =
           new Lazy<IExtensibilityJournalDecorator>(ExtensibilityFactory.GetDecorator<IExtensibilityJournalDecorator>);
        /// <summary>
        /// Replaced at each Show call; null until the first one.
        /// </summary>
        private IProfileSelectionResult profileSelectionResult;

        /// <summary>
        /// Not journaled. Returns null before Show was ever called; afterwards it returns the
        /// latest call's object, which is only initialized once that call finishes.
        /// </summary>
        public IProfileSelectionResult CheckResult()
        {
            return profileSelectionResult;
        }

        [JournalMethod]
        public void Show(
            [JournalParameter(Name = "cabinet")] string cabinetId,
            IProfileAttributesCollection attributes = null,
            bool showProfileTemplates = false,
            bool workspaceOrganizingAttributesOnly = true,
            [JournalParameter(Name = "parent window")] IntPtr? parentWindowHandle = null,
            bool raiseEvent = true)
        {
            IExtensibilityJournalDecorator.Value.OnEntry(new DecoratorAddin.Decorators.CallInformation()
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] {
                    cabinetId,
                    attributes,
                    showProfileTemplates,
                    workspaceOrganizingAttributesOnly,
                    parentWindowHandle,
                    raiseEvent }
            });
            // Created before the background task, so a poll right after Show sees this call's
            // object rather than the previous one.
            profileSelectionResult = new ProfileSelectionResult();
            this.taskFactoryHelper.StartNew(() =>
            {
                // On authentication failure the callback's result is reported with no attributes,
                // and no dialog is shown.
                if (!this.TryAuthenticate(operationResult => PopulateProfileSelectionResult(operationResult, cabinetId, null, raiseEvent)))
                {
                    return;
                }
                SaveExtensibilityHwnd(parentWindowHandle);
                CabinetInfo cabinetInfo = null;
                NdDirectoryMetadata cabinetMataData = null;
                ICollection<NdProfileTemplate> profileTemplates = null;
                NdProfileTemplate recentProfileTemplate = null;

                // The locals declared above are assigned inside this continuation and read after
                // it.
                documentsAdapter.GetCabinetInfo(cabinetId).ContinueWith(i =>
                {
                    cabinetInfo = i;
                    // A null attributes argument is replaced with an empty collection before the
                    // metadata lookup.
                    cabinetMataData = ProfileAttributeDataHelper.RetrieveCabinetMetaData(this.documentsAdapter, cabinetId, attributes ?? new ProfileAttributesCollection());
                    // Templates are loaded only when all attributes and templates are both
                    // requested. With the defaults (workspace-only true, templates false) they
                    // stay null. The same condition is passed to Initialize below.
                    if (!workspaceOrganizingAttributesOnly && showProfileTemplates)
                    {
                        recentProfileTemplate = ProfileAttributeDataHelper.RetrieveCabinetRecentProfileTemplates(this.userSettingsAdapter, cabinetId);
                        profileTemplates = ProfileAttributeDataHelper.RetrieveCabinetProfileTemplates(this.documentsAdapter, cabinetId);
                    }
                });

                // Metadata with no profile attributes ends the call with Failure before any dialog
                // is built.
                if (cabinetMataData.NullCheck(i => !i.ProfileAttributes.Any(), false))
                {
                    this.PopulateProfileSelectionResult(ExtensibilityResult.Failure, cabinetId, null, raiseEvent);
                    return;
                }

                var viewModel = this.injectionContainer.Resolve<SelectProfileDialogViewModel>();
                viewModel.Initialize(
                    workspaceOrganizingAttributesOnly ?
                        RecentLocationsHelper.GetWorkspaceAttributes(cabinetInfo, cabinetMataData.ProfileAttributes) :
                        cabinetMataData.ProfileAttributes,
                    cabinetMataData.CabinetId,
                    Presentation.Properties.Resources.SelectProfileWindowTitle,
                    Presentation.Properties.Resources.SelectButtonTitle,
                    recentProfileTemplate,
                    profileTemplates,
                    !workspaceOrganizingAttributesOnly && showProfileTemplates,
                    allowClosedAttributes: LocationMetadataLoadingHelper.CheckFilingToClosedAttributesAllowed(cabinetId, documentsAdapter));

                // Only a true dialog result counts as a selection; false or no result reports
                // Cancelled with no attributes.
                if (this.dialogFactory.ShowDialog<SelectProfileWindow>(parentWindowHandle, viewModel).NullCheck(i => i.Value, false))
                {
                    this.PopulateProfileSelectionResult(
                        ExtensibilityResult.Success,
                        cabinetId,
                        viewModel.AttributesData.ToExtensibilityProfileAttributes(),
                        raiseEvent);
                    return;
                }

                this.PopulateProfileSelectionResult(ExtensibilityResult.Cancelled, cabinetId, null, raiseEvent);
            }, exception =>
            {
                // The error callback logs the exception and reports Failure with no attributes.
                this.exceptionLogger.Log(exception);
                PopulateProfileSelectionResult(ExtensibilityResult.Failure, cabinetId, null, raiseEvent);
            });
        }

        /// <summary>
        /// Raises the event only when raiseEvent is set, but initializes the stored result in every
        /// case, so polling still works with events turned off.
        /// </summary>
        private void PopulateProfileSelectionResult(
            ExtensibilityResult result,
            string cabinetId = null,
            IProfileAttributesCollection attributes = null,
            bool raiseEvent = true)
        {
            if (raiseEvent)
            {
                var eventArg = new ProfileSelectionEventArg(result, cabinetId, attributes);

                TraceHelper.TraceEvent(
                    ProfileSelectionResultEvent,
                    typeof(ProfileSelectionEventArg),
                    eventArg);

                // Raised through asyncEventHelper, and only when a handler is attached.
                this.asyncEventHelper.RaiseAsyncEvent(
                    () => ProfileSelectionResultEvent != null,
                    () => ProfileSelectionResultEvent.Invoke(this, eventArg));
            }
            profileSelectionResult.NullCheck(i => i.InitializeResult(result, cabinetId, attributes));
        }

        /// <summary>
        /// Explicit interface member forwarding to the base class's SetAuthorizationContext.
        /// </summary>
        void IProfileAttributesDialogProxy.SetAuthorizationContext(IAuthorizationContext context)
        {
            this.SetAuthorizationContext(context);
        }
    }
}
