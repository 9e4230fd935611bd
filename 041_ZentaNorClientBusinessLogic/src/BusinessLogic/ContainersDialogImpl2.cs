/*
 * Adds the extended container-selection dialog on top of the existing containers dialog. Each
 * public member forwards to a second dialog proxy and wraps the call in a trace decorator. The
 * decorator sees an entry record, then any exception, then an exit record with the result.
 * SetAuthorizationContext passes the context to the base class and to the second proxy. The dialog
 * result can be read with CheckExtendedContainerSelectionDialogResult or received through the
 * forwarded selection event.
 */
using ZentaNor.Client.COM.Interfaces;
using System;
using System.Reflection;
using ZentaNor.Decorators.Contract;
using DecoratorAddin.Decorators;
using ZentaNor.Decorators.Contract.DecoratorFactories;
using ZentaNor.Client.COM.Helpers;

namespace ZentaNor.Client.BusinessLogic
{
    /// <summary>
    /// Keeps the base class's behaviour for the first proxy and adds members that act only on the
    /// second proxy.
    /// </summary>
    public class ContainersDialogImpl2 : ContainersDialogImpl, IContainersDialogImpl2 
    {
        /// <summary>
        /// Receives every extended call and holds the subscribers of the extended selection event.
        /// </summary>
        private readonly IContainersDialogProxy2 containersDialogProxy2;

        /// <summary>
        /// Both proxies are stored as given. A null second proxy shows up only when a member that
        /// uses it is called.
        /// </summary>
        public ContainersDialogImpl2(
            IContainersDialogProxy containersDialogProxy,
            IContainersDialogProxy2 containersDialogProxy2
        ) : base(containersDialogProxy)
        {
            this.containersDialogProxy2 = containersDialogProxy2;
        }

        /// <summary>
        /// Static, so every instance of this class shares one decorator. Lazy resolves it through
        /// ExtensibilityFactory on first use, and by default only one thread runs that lookup.
        /// </summary>
        private static readonly Lazy<IExtensibilityTraceLogCallDecorator> IExtensibilityTraceLogCallDecorator = new Lazy<IExtensibilityTraceLogCallDecorator>(ExtensibilityFactory.GetDecorator<IExtensibilityTraceLogCallDecorator>);

        /// <summary>
        /// The base class is called first. If it throws, the second proxy is never given the
        /// context. If OnException then absorbs the error, neither proxy may hold the new context.
        /// </summary>
        public override void SetAuthorizationContext(IAuthorizationContext context)
        {
            CallInformation callInformation = new CallInformation();
            callInformation.Instance = this;
            callInformation.Method = System.Reflection.MethodBase.GetCurrentMethod();
            callInformation.MethodArguments = new object[] { context };
            try
            {
                // OnEntry sits inside the try, so a failure in the decorator itself also goes
                // through OnException.
                IExtensibilityTraceLogCallDecorator.Value.OnEntry(callInformation);
                base.SetAuthorizationContext(context);
                containersDialogProxy2.SetAuthorizationContext(context);
            }
            catch (Exception ex)
            {
                // When OnException returns false, the original exception is rethrown and OnExit is
                // skipped. When it returns true, the error is absorbed and the method goes on to
                // OnExit as if it had succeeded.
                if (!IExtensibilityTraceLogCallDecorator.Value.OnException(callInformation, ex))
                    throw;
            }
            // OnExit is reached after success or after an absorbed exception, never after a
            // rethrow.
            IExtensibilityTraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        /// <summary>
        /// The handler is stored on the second proxy, not here. Removing a handler that was never
        /// added is handled by the proxy's own event.
        /// </summary>
        public event ExtendedContainerSelectionResultEventHandler ExtendedContainerSelectionResultEvent
        {
            add
            {
                CallInformation callInformation = new CallInformation();
                callInformation.Instance = this;
                // Inside an accessor this returns the add accessor method, so the trace names that
                // method rather than the event.
                callInformation.Method = System.Reflection.MethodBase.GetCurrentMethod();
                callInformation.MethodArguments = new object[] { value };
                try
                {
                    IExtensibilityTraceLogCallDecorator.Value.OnEntry(callInformation);
                    containersDialogProxy2.ExtendedContainerSelectionResultEvent += value;
                }
                catch (Exception ex)
                {
                    if (!IExtensibilityTraceLogCallDecorator.Value.OnException(callInformation, ex))
                        throw;
                }
                IExtensibilityTraceLogCallDecorator.Value.OnExit(callInformation, null);
            }
            remove
            {
                CallInformation callInformation = new CallInformation();
                callInformation.Instance = this;
                callInformation.Method = System.Reflection.MethodBase.GetCurrentMethod();
                callInformation.MethodArguments = new object[] { value };
                try
                {
                    IExtensibilityTraceLogCallDecorator.Value.OnEntry(callInformation);
                    containersDialogProxy2.ExtendedContainerSelectionResultEvent -= value;
                }
                catch (Exception ex)
                {
                    if (!IExtensibilityTraceLogCallDecorator.Value.OnException(callInformation, ex))
                        throw;
                }
                IExtensibilityTraceLogCallDecorator.Value.OnExit(callInformation, null);
            }
        }

        public IExtendedContainerSelectionResult CheckExtendedContainerSelectionDialogResult()
        {
            // Stays null if the proxy call throws and OnException absorbs it. Callers then get
            // null instead of an exception.
            IExtendedContainerSelectionResult result = default;
            CallInformation callInformation = new CallInformation();
            callInformation.Instance = this;
            callInformation.Method = System.Reflection.MethodBase.GetCurrentMethod();
            callInformation.MethodArguments = new object[] { };
            try
            {
                IExtensibilityTraceLogCallDecorator.Value.OnEntry(callInformation);
                result = containersDialogProxy2.CheckExtendedContainerSelectionDialogResult();
            }
            catch (Exception ex)
            {
                if (!IExtensibilityTraceLogCallDecorator.Value.OnException(callInformation, ex))
                    throw;
            }
            // The result, possibly null, is handed to the decorator before it is returned.
            IExtensibilityTraceLogCallDecorator.Value.OnExit(callInformation, result);
            return result;
        }

        public void ShowExtendedContainerSelectionDialog(
          string dialogTitle,
          string selectButtonCaption,
          string cabinetId = null,
          IProfileAttributesCollection attributes = null,
          bool allowCabinetSelection = true,
          bool showFileNameEditor = false,
          string initialFileName = null,
          string initialNavigationPath = null,
          bool showProfileAttributes = true,
          object parentWindowHandle = null,
          bool raiseEvent = true
        )
        {
            CallInformation callInformation = new CallInformation();
            callInformation.Instance = this;
            callInformation.Method = System.Reflection.MethodBase.GetCurrentMethod();
            // The trace records the raw parentWindowHandle as the caller passed it, not the value
            // that ComDataHelper produces for the proxy.
            callInformation.MethodArguments = new object[] { 
                dialogTitle,
                selectButtonCaption,
                cabinetId,
                attributes,
                allowCabinetSelection,
                showFileNameEditor,
                initialFileName,
                initialNavigationPath,
                showProfileAttributes,
                parentWindowHandle,
                raiseEvent 
            };
            try
            {
                IExtensibilityTraceLogCallDecorator.Value.OnEntry(callInformation);
                // Runs inside the try, so a failure in the handle check is reported through
                // OnException like a proxy failure. Only the checked value goes to the proxy.
                var _window = ComDataHelper.CheckParentWindowHandle(parentWindowHandle);
                containersDialogProxy2.ShowExtendedContainerSelectionDialog(
                    dialogTitle,
                    selectButtonCaption,
                    cabinetId,
                    attributes,
                    allowCabinetSelection,
                    showFileNameEditor,
                    initialFileName,
                    initialNavigationPath,
                    showProfileAttributes,
                    _window,
                    raiseEvent
                );
            }
            catch (Exception ex)
            {
                if (!IExtensibilityTraceLogCallDecorator.Value.OnException(callInformation, ex))
                    throw;
            }
            IExtensibilityTraceLogCallDecorator.Value.OnExit(callInformation, null);
        }
    }
}
