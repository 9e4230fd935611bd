/*
 * Shows a profile-editing dialog for one document on a background task and reports the outcome
 * both through an event and through a stored result object. Show creates a fresh result object,
 * authenticates, loads document and cabinet info, chooses which attributes to display, opens the
 * dialog and, on confirmation, writes the edited profile back. Its failure, cancel and success
 * branches report through PopulateEditProfileResult, which raises EditProfileResultEvent
 * asynchronously when asked and fills the stored result that CheckResult returns. A caller that
 * polls CheckResult gets the object made by the latest Show call, and it stays unfilled until the
 * background work reaches one of those branches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZentaNor.Client.Common;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.COM;
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.COM.Models;
using ZentaNor.Client.Extensibility.Helpers;
using ZentaNor.Client.Presentation.Helpers;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.ViewModels.Profiling;
using ZentaNor.Client.Presentation.Views;
using ZentaNor.EmailData.Contracts;
using ZentaNor.IoC.Interfaces;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ProfileAttribute = ZentaNor.Client.Common.Contracts.Models.ProfileAttribute;
using DocumentInfo = ZentaNor.Client.Common.Contracts.Models.DocumentInfo;
using DlpRules = ZentaNor.Rest.Contracts.Enums.V2.DlpRules;

namespace ZentaNor.Client.Extensibility
{
    public class EditProfileDialogProxy : Common.Contracts.AutorizationContextBase, IEditProfileDialogProxy
    {
        private readonly IExtensibilityDialogFactory dialogFactory;

        private readonly AsyncEventHelper asyncEventHelper;

        private readonly ITaskFactoryHelper taskFactoryHelper;

        private readonly IExceptionLogger exceptionLogger;

        private readonly IZentaNorAdapter documentsAdapter;

        private readonly IUserSettingsAdapter userSettingsAdapter;

        private readonly IInjectionContainer container;

        private readonly IDlpRuleChecker dlpRuleChecker;

        /// <summary>
        /// Replaced at the start of each Show call and filled later by PopulateEditProfileResult on
        /// the background task, so CheckResult can return an object that has no outcome yet.
        /// </summary>
        private IEditProfileResult editProfileResult;

        public EditProfileDialogProxy(IInjectionContainer container, AsyncEventHelper asyncEventHelper, ITaskFactoryHelper taskFactoryHelper, IExceptionLogger exceptionLogger, IZentaNorAdapter documentsAdapter, IExtensibilityDialogFactory dialogFactory, IUserSettingsAdapter userSettingsAdapter, IDlpRuleChecker dlpRuleChecker, IOfflineModeManager offlineModeManager)
            : base(offlineModeManager)
        {
            this.asyncEventHelper = asyncEventHelper;

            this.taskFactoryHelper = taskFactoryHelper;

            this.exceptionLogger = exceptionLogger;

            this.documentsAdapter = documentsAdapter;
            this.dialogFactory = dialogFactory;

            this.userSettingsAdapter = userSettingsAdapter;

            this.container = container;

            this.dlpRuleChecker = dlpRuleChecker;
        }

        public event EditProfileEventHandler EditProfileResultEvent;

        [JournalMethod]
        public void Show([JournalParameter(Name = "doc id")] string docID, IProfileAttributesCollection attributes = null, [JournalParameter(Name = "parent window")] IntPtr? parentWindowHandle = null, bool raiseEvent = true)
        {
            // Created before the task starts so CheckResult never hands back the outcome of an
            // earlier Show call.
            editProfileResult = new EditProfileResult();

            taskFactoryHelper.StartNew(() =>
            {
                // The callback lets the authentication step report its own result code for this
                // document; on failure Show stops here without opening any dialog.
                if (!TryAuthenticate(operationResult => PopulateEditProfileResult(operationResult, docID, null, raiseEvent)))
                {
                    return;
                }
                SaveExtensibilityHwnd(parentWindowHandle);

                var getDocumentInfo = documentsAdapter.GetDocumentInfo(docID, null, false, null, false, true, OptionalAttributesHolder.ExtensibilityServiceGetDocumentInfo, true, false);
                // A document that cannot be loaded is reported as InvalidParameters, since the
                // given ID is the only input used to find it.
                if (!getDocumentInfo.HasResult)
                {
                    PopulateEditProfileResult(ExtensibilityResult.InvalidParameters, docID, null, raiseEvent);
                    return;
                }
                var documentInfo = getDocumentInfo.Result;
                var getCabinetInfo = documentsAdapter.GetCabinetInfo(documentInfo.CabinetId, null);
                // If the cabinet lookup has no result, the caller is treated as not being a
                // cabinet admin.
                var profileAttributes = RetrieveProfileData(documentInfo, attributes, getCabinetInfo.ToResult()?.IsUserCabinetAdmin ?? false);

                // A null or empty attribute list ends with a Service result and no dialog is
                // shown.
                if (profileAttributes?.Any() ?? false)
                {
                    var isFilingToClosedAttributesAllowed = LocationMetadataLoadingHelper.CheckFilingToClosedAttributesAllowed(getCabinetInfo.ToResult(), documentsAdapter);

                    var envelopeId = new EnvelopeIdDescription { StringRepresentation = documentInfo.Id };
                    // Reading .Result blocks the background thread until the DLP Move check
                    // finishes. The negated outcome goes to the view model and also gates the
                    // workspace override check below.
                    var shouldСabinetChange = dlpRuleChecker.CheckRule(envelopeId, DlpRules.Move, null).Result.HasPassed;

                    // View-only unless the caller passed at least one attribute; for example, null
                    // or an empty collection gives true.
                    var isProfileViewOnly = !(attributes?.Count > 0);

                    var dataModel = container.Resolve<SelectProfileDialogViewModel>(null);
                    dataModel.Initialize(profileAttributes, documentInfo.CabinetId, ZentaNor.Client.Presentation.Properties.Resources.EditProfileWindowTitle, ZentaNor.Client.Presentation.Properties.Resources.EditButtonCaption, ProfileAttributeDataHelper.RetrieveCabinetRecentProfileTemplates(userSettingsAdapter, documentInfo.CabinetId), ProfileAttributeDataHelper.RetrieveCabinetProfileTemplates(documentsAdapter, documentInfo.CabinetId), true, true, isProfileViewOnly, !shouldСabinetChange, documentInfo.HasAdminPermision, false, getCabinetInfo.ToResult()?.IsUserCabinetAdmin ?? false, isFilingToClosedAttributesAllowed);
                    // A null dialog result counts the same as a cancel.
                    if (dialogFactory.ShowDialog<SelectProfileWindow>(parentWindowHandle, dataModel, false) ?? false)
                    {
                        // Applies only when the Move rule did not pass and editing was allowed. If
                        // saving would override workspace attributes, the profile is not saved and
                        // the WorkspaceMetadataOverride code, adjusted for the supported features,
                        // is reported.
                        if (!shouldСabinetChange && !isProfileViewOnly && ProfileAttributesHelper.CheckThatWorkspaceAttributesWillBeOverriding(dataModel.AttributesData, documentInfo.ProfileAttributes))
                        {
                            PopulateEditProfileResult(ExtensibilityResultExtensionMethods.GetSupportedResult(ExtensibilityResult.WorkspaceMetadataOverride, SupportedFeaturesInfo), docID, null, raiseEvent);
                            return;
                        }
                        var updateDocumentProfileResult = documentsAdapter.SetDocumentProfile(documentInfo.Id, dataModel.AttributesData, isFilingToClosedAttributesAllowed);
                        // On success the reported attributes are re-read from the service rather
                        // than taken straight from the dialog; on failure Service is reported with
                        // no attributes.
                        PopulateEditProfileResult(updateDocumentProfileResult.IsSuccessful ? ExtensibilityResult.Success : ExtensibilityResult.Service, docID, updateDocumentProfileResult.IsSuccessful ? ProfileAttributeDataHelper.GetUpdatedDocumentProfile(documentsAdapter, docID, dataModel.AttributesData) : null, raiseEvent);
                    }
                    else
                    {
                        PopulateEditProfileResult(ExtensibilityResult.Cancel, docID, null, raiseEvent);
                    }
                }
                else
                {
                    PopulateEditProfileResult(ExtensibilityResult.Service, docID, null, raiseEvent);
                }
            },
            ex =>
            {
                // Any exception from the task is logged and still reported as Service, so event
                // listeners and CheckResult callers get an outcome.
                exceptionLogger.Log(ex, true, false);
                PopulateEditProfileResult(ExtensibilityResult.Service, docID, null, raiseEvent);
            });
        }

        public IEditProfileResult CheckResult()
        {
            return editProfileResult;
        }

        /// <summary>
        /// With raiseEvent false only the stored result is filled, for callers that poll
        /// CheckResult instead of listening. The subscriber check runs again at raise time, because
        /// the event is raised asynchronously and handlers may be removed in between.
        /// </summary>
        private void PopulateEditProfileResult(ExtensibilityResult result, string documentId = null, IProfileAttributesCollection attributes = null, bool raiseEvent = true)
        {
            if (raiseEvent)
            {
                var eventArg = new EditProfileEventArg(result, documentId, attributes);
                TraceHelper.TraceEvent(EditProfileResultEvent, typeof(EditProfileEventArg), eventArg);

                asyncEventHelper.RaiseAsyncEvent(() => EditProfileResultEvent != null, () => EditProfileResultEvent(this, eventArg));
            }

            editProfileResult?.InitializeResult(result, documentId, attributes);
        }

        /// <summary>
        /// Chooses the attributes shown in the dialog. When the caller passed attributes, their
        /// cabinet metadata is looked up; if the read-only check says those attributes cannot be
        /// changed, the document's current attributes are used instead. Without caller attributes
        /// the document's existing profile is returned as is.
        /// </summary>
        private List<ProfileAttribute> RetrieveProfileData(DocumentInfo docInfo, IProfileAttributesCollection attributes, bool isCabinetAdmin)
        {
            if (attributes?.Count > 0)
            {
                var profileMetadata = ProfileAttributeDataHelper.RetrieveCabinetMetaData(documentsAdapter, docInfo.CabinetId, attributes, false)?.ProfileAttributes;

                return !ProfileAttributesHelper.CheckReadOnlyAttributesCanBeChanged(profileMetadata, docInfo.ProfileAttributes, isCabinetAdmin) ? docInfo.ProfileAttributes : profileMetadata;
            }

            return docInfo.ProfileAttributes;
        }

        /// <summary>
        /// Explicit interface member that forwards to the base authorization context, so the setter
        /// is reachable through IEditProfileDialogProxy.
        /// </summary>
        void IEditProfileDialogProxy.SetAuthorizationContext(IAuthorizationContext context) => base.SetAuthorizationContext(context);
    }
}
