using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using Microsoft.Office.Core;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Interfaces.Infrastructure;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Extensibility;
using ZentaNor.IoC.Interfaces;
using ZentaNor.IoC.SimpleInjector;
using IWin32Window = System.Windows.Forms.IWin32Window;

namespace ZentaNor.Client.AddIn
{
    /// <summary>
    /// The ribbon of a document add-in (Word, Excel, Visio, PowerPoint): the derived ribbon builds the add-in's container in the
    /// container it is given; the ribbon hands Office's own open and save commands and the ZentaNor buttons to the add-in, gives
    /// the labels of its controls, and is the add-in's dialog factory, which shows its windows over the Office window.
    /// </summary>
    [ComVisible(true)]
    public abstract class DocumentApplicationRibbonBase : IRibbonExtensibility, IWindowHandleProvider, IDialogFactory
    {
        private const string NativeTabsVisibleLabel = "NATIVE_TABS_VISIBLE";
        private const string NdCategoriesGroupId = "NdCategories";
        private const string NdOpenButtonId = "NdOpen";
        private const string NdSaveButtonId = "NdSave";
        private const string FileSaveAsCommand = "FileSaveAs";

        protected readonly IInjectionContainer injectionContainerWrapper;

        private readonly Stack<Window> activeDialogs = new Stack<Window>();
        private readonly Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
        private IRibbonUI ribbonUI;

        protected DocumentApplicationRibbonBase(
            IOfficeApplication officeApplication,
            IInjectionContainer container,
            IRegistrationsComparer registrationsComparer,
            ISimpleInjectorRegistrationFactory simpleInjectorRegistrationsFactory)
        {
            OfficeApplication = officeApplication;
            injectionContainerWrapper = container;
        }

        protected abstract AddInApplicationType AddInApplicationType { get; }

        public IOfficeApplication OfficeApplication { get; }

        public IExceptionLogger ExceptionLogger { get; set; }

        public IOfflineModeManager OfflineModeManager { get; set; }

        public IEventStream GlobalEvents { get; set; }

        protected List<string> OfflineModeControlIds { get; private set; }

        protected Dictionary<string, string> RibbonLabelsMap { get; private set; }

        protected Dictionary<string, string> RibbonScreentipsMap { get; private set; }

        protected Dictionary<string, string> RibbonSupertipsMap { get; private set; }

        public void SetCultureFromSettings()
            => injectionContainerWrapper.Resolve<IResourceCultureManager>().SetCultureFromSettings();

        public virtual void Initialize()
        {
            OfflineModeControlIds = new List<string> { NdOpenButtonId, NdSaveButtonId };
            InitializeRibbonCaptionsMaps();
            GlobalEvents.Of<OfflineModeChangedMessage>().SubscribeSafe(_ => OfflineModeControlIds.ForEach(InvalidateControl), ExceptionLogger);
        }

        public abstract string GetCustomUI(string RibbonID);

        #region Ribbon callbacks

        public void OnLoad(IRibbonUI ribbonUI)
        {
            this.ribbonUI = ribbonUI;
            Load(ribbonUI);
        }

        public string GetLabel(IRibbonControl control)
            => RibbonLabelsMap.TryGetValue(control.Id, out var label) ? label : null;

        public string GetScreentip(IRibbonControl control)
            => RibbonScreentipsMap.TryGetValue(control.Id, out var screentip) ? screentip : null;

        public string GetSupertip(IRibbonControl control)
            => RibbonSupertipsMap.TryGetValue(control.Id, out var supertip) ? supertip : null;

        public bool GetEnabled(IRibbonControl control)
            => !OfflineModeControlIds.Contains(control.Id) || !OfflineModeManager.IsOfflineMode();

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

        public void OnNdSaveButtonAction(IRibbonControl control)
            => RibbonCallWrapperFunc(() => Save(true, canBeNative: false));

        #endregion Ribbon callbacks

        protected virtual void Load(IRibbonUI ribbonUI)
        {
        }

        protected abstract DocumentApplicationAddInBase GetAddIn();

        protected abstract CommandBars GetAddInCommandBars();

        protected virtual void InvalidateControl(string id)
            => ribbonUI?.InvalidateControl(id);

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
        {
            var resourceName = string.Format(resourceNameFormat, OfficeApplication.OfficeApplication);
            using (var reader = new StreamReader(GetType().Assembly.GetManifestResourceStream(resourceName)))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>Shows Office's own open and save-as tabs of the backstage unless open and save are forced to ZentaNor for this application.</summary>
        protected string ReplaceNativeTabsVisibilityLabels(string ribbonXml)
        {
            var forcedToZentaNor = injectionContainerWrapper.Resolve<IAddInSettings>().GetForceOpenSaveToZentaNor().HasFlag(AddInApplicationType);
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

            switch (GetAddIn().Save(document, showDialog || saveCopy, itemPreSelectedDocumentType))
            {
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

        #region IWindowHandleProvider, IDialogFactory

        public IntPtr GetMainWindowHandle()
            => Process.GetCurrentProcess().MainWindowHandle;

        public bool? ShowDialog<T>(object viewModel, bool isSingleton = false) where T : Window
            => ShowDialog<T>(GetMainWindowHandle(), viewModel, isSingleton);

        public bool? ShowDialog<T>(IntPtr? parentWindowHandle, object viewModel, bool isSingleton = false) where T : Window
            => dispatcher.Invoke(() =>
            {
                var existingWindow = isSingleton ? activeDialogs.OfType<T>().FirstOrDefault() : null;
                if (existingWindow != null)
                {
                    existingWindow.Activate();
                    return null;
                }

                var window = injectionContainerWrapper.Resolve<T>();
                if (activeDialogs.Any())
                {
                    window.Owner = activeDialogs.Peek();
                }
                else if (parentWindowHandle.HasValue)
                {
                    new WindowInteropHelper(window).Owner = parentWindowHandle.Value;
                }

                activeDialogs.Push(window);
                try
                {
                    using (var dialogWrapper = new DialogWrapper<T>(window, injectionContainerWrapper))
                    {
                        return dialogWrapper.ShowDialog(viewModel);
                    }
                }
                finally
                {
                    activeDialogs.Pop();
                }
            });

        public MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defautResult = MessageBoxResult.None, bool isTopMost = false)
            => dispatcher.Invoke(() => activeDialogs.Any()
                ? MessageBoxHelper.Show(activeDialogs.Peek(), messageBoxText, caption, button, icon, defautResult, isTopMost)
                : MessageBoxHelper.Show(GetMainWindowHandle(), messageBoxText, caption, button, icon, defautResult, isTopMost));

        public MessageBoxResult ShowMessageBoxWithOwner(IWin32Window owner, string message, string caption, MessageBoxButton button, MessageBoxImage messageBoxImage, MessageBoxResult defautResult = MessageBoxResult.None)
            => dispatcher.Invoke(() => MessageBoxHelper.Show(owner, message, caption, button, messageBoxImage, defautResult));

        public bool HasActiveDialog()
            => activeDialogs.Any();

        private IMessageBoxHelper MessageBoxHelper => injectionContainerWrapper.Resolve<IMessageBoxHelper>();

        #endregion IWindowHandleProvider, IDialogFactory
    }
}
