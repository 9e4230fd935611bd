/*
 * Connects Office ribbon callbacks to the document add-in. Office's own open, save and save-as
 * commands are repurposed: each callback runs the add-in action through RibbonCallWrapperFunc and
 * writes its boolean into cancelDefault. True replaces Office's command, while false or an
 * exception lets it go on. Initialize must run before labels or enablement are requested, because
 * it fills the caption maps and the offline-sensitive control list. It also subscribes to offline
 * changes, which invalidate those controls so Office asks GetEnabled again. The ribbon XML can
 * hide Office's native open and save-as tabs when open and save are forced to ZentaNor.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.IoC.Interfaces;
using ZentaNor.IoC.SimpleInjector;

namespace ZentaNor.Client.AddIn
{
    /// <summary>
    /// The ribbon of a document add-in (Word, Excel, Visio, PowerPoint): it hands Office's own open and save commands and the
    /// ZentaNor buttons to the add-in and gives the labels of its controls.
    /// </summary>
    [ComVisible(true)]
    public abstract class DocumentApplicationRibbonBase : AddInRibbonBase
    {
        /// <summary>
        /// Placeholder in the ribbon XML that ReplaceNativeTabsVisibilityLabels replaces with true
        /// or false.
        /// </summary>
        private const string NativeTabsVisibleLabel = "NATIVE_TABS_VISIBLE";
        private const string NdCategoriesGroupId = "NdCategories";
        private const string NdOpenButtonId = "NdOpen";
        private const string NdSaveButtonId = "NdSave";
        /// <summary>
        /// Office command id run by TryShowLocalOfficeFileSaveAsDialog to show Office's own save-as
        /// dialog.
        /// </summary>
        private const string FileSaveAsCommand = "FileSaveAs";

        protected DocumentApplicationRibbonBase(
            IOfficeApplication officeApplication,
            IInjectionContainer container,
            IRegistrationsComparer registrationsComparer,
            ISimpleInjectorRegistrationFactory simpleInjectorRegistrationsFactory)
            : base(container)
        {
            OfficeApplication = officeApplication;
        }

        protected abstract AddInApplicationType AddInApplicationType { get; }

        public IOfficeApplication OfficeApplication { get; }

        /// <summary>
        /// Set when the ThisAddIn builds up the container; GetEnabled reads it for the
        /// offline-sensitive buttons.
        /// </summary>
        public IOfflineModeManager OfflineModeManager { get; set; }

        protected List<string> OfflineModeControlIds { get; private set; }

        protected Dictionary<string, string> RibbonLabelsMap { get; private set; }

        protected Dictionary<string, string> RibbonScreentipsMap { get; private set; }

        protected Dictionary<string, string> RibbonSupertipsMap { get; private set; }

        public virtual void Initialize()
        {
            // Only the ZentaNor open and save buttons depend on offline mode.
            OfflineModeControlIds = new List<string> { NdOpenButtonId, NdSaveButtonId };
            InitializeRibbonCaptionsMaps();
            GlobalEvents.Of<OfflineModeChangedMessage>().SubscribeSafe(_ => OfflineModeControlIds.ForEach(InvalidateControl), ExceptionLogger);
        }

        #region Ribbon callbacks

        /// <summary>
        /// A control id missing from its map answers null; the same holds for screentips and
        /// supertips.
        /// </summary>
        public string GetLabel(IRibbonControl control)
            => RibbonLabelsMap.TryGetValue(control.Id, out var label) ? label : null;

        public string GetScreentip(IRibbonControl control)
            => RibbonScreentipsMap.TryGetValue(control.Id, out var screentip) ? screentip : null;

        public string GetSupertip(IRibbonControl control)
            => RibbonSupertipsMap.TryGetValue(control.Id, out var supertip) ? supertip : null;

        /// <summary>
        /// Controls outside the offline list are always enabled; listed ones are enabled only while
        /// online.
        /// </summary>
        public bool GetEnabled(IRibbonControl control)
            => !OfflineModeControlIds.Contains(control.Id) || !OfflineModeManager.IsOfflineMode();

        /// <summary>
        /// A true answer from ShowOpenDialog cancels Office's open; false, from disabled
        /// integration or a local browse, lets Office show its own dialog.
        /// </summary>
        public void FileOpen(IRibbonControl control, ref bool cancelDefault)
            => cancelDefault = RibbonCallWrapperFunc(() => GetAddIn().ShowOpenDialog());

        public void FileSave(IRibbonControl control, ref bool cancelDefault)
            => cancelDefault = RibbonCallWrapperFunc(() => Save(false));

        public void FileSaveAs(IRibbonControl control, ref bool cancelDefault)
            => cancelDefault = RibbonCallWrapperFunc(() => Save(true));

        public virtual void SendFileAsAttachmentCommand(IRibbonControl control, ref bool cancelDefault)
            => cancelDefault = RibbonCallWrapperFunc(() => GetAddIn().SendCurrentDocumentAsAttachment());

        public void OnNdOpenButtonAction(IRibbonControl control)
            => RibbonCallWrapperFunc(() => GetAddIn().ShowOpenDialog());

        /// <summary>
        /// With canBeNative false, a document the add-in leaves to Office gets Office's save-as
        /// dialog instead; the answer is ignored because a custom button has no default command to
        /// cancel.
        /// </summary>
        public void OnNdSaveButtonAction(IRibbonControl control)
            => RibbonCallWrapperFunc(() => Save(true, canBeNative: false));

        #endregion Ribbon callbacks

        protected abstract DocumentApplicationAddInBase GetAddIn();

        protected abstract CommandBars GetAddInCommandBars();

        protected virtual void InitializeRibbonCaptionsMaps()
        {
            RibbonLabelsMap = new Dictionary<string, string>
            {
                { NdCategoriesGroupId, Properties.Resources.NdCategoriesLabel },
                { NdOpenButtonId, Properties.Resources.NdOpenLabel },
                { NdSaveButtonId, Properties.Resources.NdSaveLabel }
            };
            RibbonScreentipsMap = new Dictionary<string, string>();
            RibbonSupertipsMap = new Dictionary<string, string>();
        }

        /// <summary>Reads the ribbon XML of the add-in's Office application from the assembly's resources.</summary>
        protected string GetCustomRibbonResourceText(string resourceNameFormat)
            => GetRibbonResourceText(string.Format(resourceNameFormat, OfficeApplication.OfficeApplication));

        /// <summary>Shows Office's own open and save-as tabs of the backstage unless open and save are forced to ZentaNor for this application.</summary>
        protected string ReplaceNativeTabsVisibilityLabels(string ribbonXml)
        {
            var forcedToZentaNor = injectionContainerWrapper.Resolve<IAddInSettings>().GetForceOpenSaveToZentaNor().HasFlag(AddInApplicationType);
            // Every placeholder occurrence is replaced; forcing hides the native tabs with false.
            return ribbonXml.Replace(NativeTabsVisibleLabel, forcedToZentaNor ? "false" : "true");
        }

        /// <summary>Runs a ribbon action; an exception is logged and Office goes on with its own command.</summary>
        protected bool RibbonCallWrapperFunc(Func<bool> action)
            => ExceptionLogger.Process(action, () => false);

        /// <summary>
        /// Saves the active document through the add-in. Answers whether Office's own command is cancelled: it is not when the
        /// add-in leaves the document to Office, unless the command cannot be Office's own, when Office's save-as dialog is shown.
        /// </summary>
        protected bool Save(bool showDialog, bool saveCopy = false, DocumentTypeFilterItem itemPreSelectedDocumentType = null, bool canBeNative = true)
        {
            var document = OfficeApplication.GetActiveDocument();
            if (document == null)
            {
                return false;
            }

            // Both showDialog and saveCopy ask the add-in for a save-as.
            switch (GetAddIn().Save(document, showDialog || saveCopy, itemPreSelectedDocumentType))
            {
                // From FileSave (canBeNative true), UseStandardBehavior answers false so Office
                // saves. From the ZentaNor save button (canBeNative false), the same result falls
                // to the next case, opens Office's save-as and answers true. CustomDialogOpen also
                // answers false, while Saved and Canceled cancel Office's command.
                case SaveDialogResult.UseStandardBehavior when canBeNative:
                case SaveDialogResult.CustomDialogOpen:
                    return false;
                case SaveDialogResult.UseStandardBehavior:
                    TryShowLocalOfficeFileSaveAsDialog();
                    return true;
                default:
                    return true;
            }
        }

        protected virtual void TryShowLocalOfficeFileSaveAsDialog()
            => GetAddInCommandBars().RunCommand(FileSaveAsCommand, true);

    }
}
