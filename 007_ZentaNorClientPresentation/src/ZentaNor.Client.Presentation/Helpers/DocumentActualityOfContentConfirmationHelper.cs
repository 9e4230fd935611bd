/*
 * Chooses which version of a document an attach or open action uses, asking the user when needed.
 * Each public method first runs ConfirmVersion, which can stop on a deleted document, stops on a
 * versions-list error, and may show the not-official-version dialog. The attach methods then run
 * ConfirmAttaching for the checked-out prompt and the DLP attach rule. A null result at any step
 * means the action should not go on.
 */
using System.Linq;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Presentation.Infrastructure;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.ViewModels;
using ZentaNor.Client.Presentation.Views;
using ZentaNor.IoC.Interfaces;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using Version = ZentaNor.Rest.Contracts.Models.V2.Version;

namespace ZentaNor.Client.Presentation.Helpers
{
    /// <summary>
    /// Asks the user to confirm the document version an action takes: when it is not the official (or the latest) version,
    /// when the document is checked out, and when the DLP rules forbid attaching it.
    /// </summary>
    public class DocumentActualityOfContentConfirmationHelper : IDocumentActualityOfContentConfirmationHelper
    {
        private readonly INdFileExplorerAdapter ndFileExplorerAdapter;
        private readonly IDialogFactory dialogFactory;
        private readonly IMessageProvider messageProvider;
        private readonly IDlpRuleChecker dlpRuleChecker;
        private readonly IEventStream eventStream;
        private readonly IInjectionContainer container;

        public DocumentActualityOfContentConfirmationHelper(INdFileExplorerAdapter ndFileExplorerAdapter, IDialogFactory dialogFactory,
            IMessageProvider messageProvider, IDlpRuleChecker dlpRuleChecker, IEventStream eventStream, IInjectionContainer container)
        {
            this.ndFileExplorerAdapter = ndFileExplorerAdapter;
            this.dialogFactory = dialogFactory;
            this.messageProvider = messageProvider;
            this.dlpRuleChecker = dlpRuleChecker;
            this.eventStream = eventStream;
            this.container = container;
        }

        /// <summary>
        /// Returns the chosen version only when both the version step and the attaching step pass;
        /// otherwise it returns null.
        /// </summary>
        public VersionData ConfirmDocumentAttachmentContent(string documentId, string documentName, int? versionNumber, string versionLabel,
            string versionExtension, bool warnIfNotOfficialVersion, bool warnIfDocumentIsCheckedOut, bool warnDLPAttachDocumentRule,
            bool checkDocumentOrVersionIsDeleted = false, bool localCopyExists = true)
        {
            var versionData = ConfirmVersion(documentId, documentName, versionNumber, versionExtension, warnIfNotOfficialVersion, checkDocumentOrVersionIsDeleted);

            return versionData != null && ConfirmAttaching(documentId, versionData, warnIfDocumentIsCheckedOut, warnDLPAttachDocumentRule)
                ? versionData
                : null;
        }

        public VersionData ConfirmOfficialVersionAttachmentContent(string documentId, string documentName, bool warnIfDocumentIsCheckedOut,
            bool warnDLPAttachDocumentRule, bool checkDocumentOrVersionIsDeleted = false, bool localCopyExists = true)
        {
            // With no version number and no warning, the official version (or the highest-numbered
            // one if none is official) is taken without a dialog, and only the attaching checks
            // can stop it.
            var versionData = ConfirmVersion(documentId, documentName, null, null, false, checkDocumentOrVersionIsDeleted);

            return versionData != null && ConfirmAttaching(documentId, versionData, warnIfDocumentIsCheckedOut, warnDLPAttachDocumentRule)
                ? versionData
                : null;
        }

        public int? ConfirmDocumentVersionForOpening(string documentId, string documentName, int? versionNumber, string versionLabel,
            string versionExtension, bool warnIfNotOfficialVersion, bool checkDocumentOrVersionIsDeleted = false)
        {
            // The null-conditional gives null when the user cancelled or the lookup failed;
            // otherwise it gives just the chosen number.
            return ConfirmVersion(documentId, documentName, versionNumber, versionExtension, warnIfNotOfficialVersion, checkDocumentOrVersionIsDeleted)
                ?.VersionInfo.Number;
        }

        /// <summary>
        /// Finds the requested version (the official one when none is given) and, when it is not the official or the latest
        /// one and the settings want it, lets the user take the official or the latest version instead; null when cancelled.
        /// </summary>
        private VersionData ConfirmVersion(string documentId, string documentName, int? versionNumber, string versionExtension,
            bool warnIfNotOfficialVersion, bool checkDocumentOrVersionIsDeleted)
        {
            // The document is looked up with its deleted check only when asked; when that check
            // says the document or version is deleted, nothing is returned.
            if (checkDocumentOrVersionIsDeleted
                && ndFileExplorerAdapter.GetDocumentInfo(documentId, versionNumber, checkDocumentOrVersionIsDeleted: true)
                    .CheckDocumentOrVersionIsDeleted(documentId, versionNumber, eventStream))
            {
                return null;
            }

            var versionsOperation = ndFileExplorerAdapter.GetVersionsList(documentId);
            if (!versionsOperation.IsSuccessful)
            {
                // A failed list is shown to the user as an error and ends the action.
                messageProvider.ShowError(versionsOperation.StatusMessage);
                return null;
            }

            var versions = versionsOperation.Result.Items;
            // With versions 1, 2, 3 and 2 official: official is 2 and latest is 3. Asking for 1
            // gives requested 1, while asking for 9 or for none gives 2. With no official version,
            // official falls back to the highest number, so it equals latest.
            var official = versions.FirstOrDefault(version => version.IsOfficial) ?? versions.OrderByDescending(version => version.Number).First();
            var latest = versions.OrderByDescending(version => version.Number).First();
            var requested = versionNumber.HasValue ? versions.FirstOrDefault(version => version.Number == versionNumber.Value) ?? official : official;

            // No dialog is shown when warnings are off or when the requested version is both
            // official and latest. A latest version that is not flagged official still brings up
            // the dialog when warnings are on.
            if (!warnIfNotOfficialVersion || (requested.IsOfficial && requested == latest))
            {
                return ToVersionData(requested);
            }

            var confirmationViewModel = container.Resolve<OpenNotOfficialVersionConfirmationViewModel>();
            // The label is shown when present, else the number; the given extension takes
            // precedence over the version's own.
            confirmationViewModel.InitializeData(documentId, requested.VersionLabel ?? requested.Number.ToString(), documentName,
                versionExtension ?? requested.Extension, requested.IsOfficial, requested == latest);

            // Anything but an explicit true from the dialog, such as closing or cancelling it,
            // cancels the action.
            if (dialogFactory.ShowDialog<OpenNotOfficialVersionConfirmationWindow>(confirmationViewModel) != true)
            {
                return null;
            }

            // The user's answer picks among the three versions found above; any other answer
            // returns null.
            switch (confirmationViewModel.ConfimationResponse)
            {
                case OpenNotOfficialVersionConfirmationMessageResponse.OpenOfficial:
                    return ToVersionData(official);
                case OpenNotOfficialVersionConfirmationMessageResponse.OpenLatest:
                    return ToVersionData(latest);
                case OpenNotOfficialVersionConfirmationMessageResponse.OpenNotOfficial:
                    return ToVersionData(requested);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Runs the checked-out prompt before the DLP check, each only when its flag is set; either
        /// one can stop the attach.
        /// </summary>
        private bool ConfirmAttaching(string documentId, VersionData versionData, bool warnIfDocumentIsCheckedOut, bool warnDLPAttachDocumentRule)
        {
            if (warnIfDocumentIsCheckedOut)
            {
                var documentInfo = ndFileExplorerAdapter.GetDocumentInfo(documentId, versionData.VersionInfo.Number);
                // The prompt appears only when the lookup succeeded and someone has the document
                // checked out; a failed lookup lets attaching go on.
                if (documentInfo.IsSuccessful && !string.IsNullOrEmpty(documentInfo.Result.CheckedoutByUserId)
                    && !messageProvider.ShowDocumentCheckedOutConfirmationMessage(Resources.DocumentCheckedOutConfirmation))
                {
                    return false;
                }
            }

            if (warnDLPAttachDocumentRule)
            {
                var checkResult = dlpRuleChecker.CheckRule(
                    new EnvelopeIdDescription { StringRepresentation = documentId, VersionNumber = versionData.VersionInfo.Number },
                    DlpRules.AttachDocument);
                // A failed check is treated like a broken rule: the violation message is shown and
                // attaching stops.
                if (!checkResult.IsSuccessful || !checkResult.Result.HasPassed)
                {
                    DlpHelper.ShowViolationMessage(checkResult.Result, dialogFactory);
                    return false;
                }
            }

            return true;
        }

        private static VersionData ToVersionData(NdVersion version)
        {
            // Copies the list entry's fields into the version shape the callers return.
            return new VersionData
            {
                VersionInfo = new Version
                {
                    Number = version.Number,
                    Label = version.VersionLabel,
                    Ext = version.Extension,
                    Official = version.IsOfficial,
                    Name = version.VersionName,
                    Description = version.Description
                }
            };
        }
    }
}
