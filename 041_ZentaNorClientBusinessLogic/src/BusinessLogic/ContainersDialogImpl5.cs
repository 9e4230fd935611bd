/*
 * Extends ContainersDialogImpl4 with a fifth layer whose new calls go to an
 * IContainersDialogProxy5. The tracing wrapper is the same: OnEntry, the proxy call, and
 * OnException choosing between rethrowing and swallowing, then OnExit on success. The class adds a
 * third version of the extended container selection dialog, its result check and its result event.
 * Setting the authorization context walks the whole chain, so every earlier proxy is updated
 * before this one.
 */
using System;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.BusinessLogic
{
    /// <summary>
    /// The ContainersDialogImpl implementation
    /// </summary>
    public class ContainersDialogImpl5 : ContainersDialogImpl4, IContainersDialogImpl5
    {
        /// <summary>
        /// Set once in the constructor; no null check is made before use.
        /// </summary>
        private readonly IContainersDialogProxy5 containersDialogProxy5;

        /// <summary>
        /// Proxies one to four are passed to ContainersDialogImpl4 unchanged, which keeps the
        /// fourth and passes the rest further down.
        /// </summary>
        public ContainersDialogImpl5(IContainersDialogProxy containersDialogProxy, IContainersDialogProxy2 containersDialogProxy2, IContainersDialogProxy3 containersDialogProxy3, IContainersDialogProxy4 containersDialogProxy4, IContainersDialogProxy5 containersDialogProxy5)
            : base(containersDialogProxy, containersDialogProxy2, containersDialogProxy3, containersDialogProxy4)
        {
            this.containersDialogProxy5 = containersDialogProxy5;
        }

        /// <summary>
        /// Base-first order means context reaches proxies one through five in that order. Each
        /// level adds its own nested entry and exit trace.
        /// </summary>
        public override void SetAuthorizationContext(IAuthorizationContext context)
        {
            var callInfo = new DecoratorAddin.Decorators.CallInformation()
            {
                Instance = this,
                Method = System.Reflection.MethodInfo.GetCurrentMethod(),
                MethodArguments = new object[] { context }
            };
            try
            {
                IExtensibilityTraceLogCallDecorator.Value.OnEntry(callInfo);
                // If any lower level fails and the decorator swallows the failure, the fifth proxy
                // does not receive the context on this call.
                base.SetAuthorizationContext(context);
                containersDialogProxy5.SetAuthorizationContext(context);
            }
            catch (Exception ex)
            {
                var retVal = IExtensibilityTraceLogCallDecorator.Value.OnException(callInfo, ex);
                if (!retVal)
                {
                    throw;
                }
            }

            IExtensibilityTraceLogCallDecorator.Value.OnExit(callInfo, null);
        }

        /// <summary>
        /// Takes the previous version's parameters plus loadEmailProfileAttributes, inserted just
        /// before raiseEvent. Positional callers moving from the older method must account for the
        /// shifted position.
        /// </summary>
        public void ShowExtendedContainerSelectionDialog3(string dialogTitle, string selectButtonCaption, string cabinetId = null, IProfileAttributesCollection attributes = null, bool allowCabinetSelection = true, bool showFileNameEditor = false, string initialFileName = null, string initialNavigationPath = null, bool showProfileAttributes = true, object parentWindowHandle = null, bool hideCollabSpaces = false, bool loadEmailProfileAttributes = false, bool raiseEvent = true)
        {
            var callInfo = new DecoratorAddin.Decorators.CallInformation()
            {
                Instance = this,
                Method = System.Reflection.MethodInfo.GetCurrentMethod(),
                MethodArguments = new object[] { dialogTitle, selectButtonCaption, cabinetId, attributes, allowCabinetSelection, showFileNameEditor, initialFileName, initialNavigationPath, showProfileAttributes, parentWindowHandle, hideCollabSpaces, loadEmailProfileAttributes, raiseEvent }
            };
            try
            {
                IExtensibilityTraceLogCallDecorator.Value.OnEntry(callInfo);
                // Thirteen arguments are forwarded unchanged to the fifth proxy, in declaration
                // order.
                containersDialogProxy5.ShowExtendedContainerSelectionDialog3(dialogTitle, selectButtonCaption, cabinetId, attributes, allowCabinetSelection, showFileNameEditor, initialFileName, initialNavigationPath, showProfileAttributes, parentWindowHandle, hideCollabSpaces, loadEmailProfileAttributes, raiseEvent);
            }
            catch (Exception ex)
            {
                var retVal = IExtensibilityTraceLogCallDecorator.Value.OnException(callInfo, ex);
                if (!retVal)
                {
                    throw;
                }
            }

            IExtensibilityTraceLogCallDecorator.Value.OnExit(callInfo, null);
        }

        public IExtendedContainerSelectionResult CheckExtendedContainerSelectionDialogResult3()
        {
            // Stays null if the proxy throws and the exception is swallowed, so the traced and
            // returned value are both null in that case.
            IExtendedContainerSelectionResult retVal = default;

            var callInfo = new DecoratorAddin.Decorators.CallInformation()
            {
                Instance = this,
                Method = System.Reflection.MethodInfo.GetCurrentMethod(),
                MethodArguments = new object[] { }
            };
            try
            {
                IExtensibilityTraceLogCallDecorator.Value.OnEntry(callInfo);
                retVal = containersDialogProxy5.CheckExtendedContainerSelectionDialogResult3();
            }
            catch (Exception ex)
            {
                // A false result rethrows the original exception, and OnExit below is then
                // skipped.
                var retVal2 = IExtensibilityTraceLogCallDecorator.Value.OnException(callInfo, ex);
                if (!retVal2)
                {
                    throw;
                }
            }

            IExtensibilityTraceLogCallDecorator.Value.OnExit(callInfo, retVal);
            return retVal;
        }

        /// <summary>
        /// Forwards subscription to the fifth proxy's event, which is separate from the version-two
        /// result event on the fourth proxy.
        /// </summary>
        public event ExtendedContainerSelectionResultEventHandler ExtendedContainerSelection3ResultEvent
        {
            add
            {
                var callInfo = new DecoratorAddin.Decorators.CallInformation()
                {
                    Instance = this,
                    Method = System.Reflection.MethodInfo.GetCurrentMethod(),
                    MethodArguments = new object[] { value }
                };
                try
                {
                    IExtensibilityTraceLogCallDecorator.Value.OnEntry(callInfo);
                    // Failures while subscribing follow the decorator's decision; a swallowed
                    // failure leaves the handler unregistered.
                    containersDialogProxy5.ExtendedContainerSelection3ResultEvent += value;
                }
                catch (Exception ex)
                {
                    var retVal = IExtensibilityTraceLogCallDecorator.Value.OnException(callInfo, ex);
                    if (!retVal)
                    {
                        throw;
                    }
                }

                IExtensibilityTraceLogCallDecorator.Value.OnExit(callInfo, null);
            }
            remove
            {
                var callInfo = new DecoratorAddin.Decorators.CallInformation()
                {
                    Instance = this,
                    Method = System.Reflection.MethodInfo.GetCurrentMethod(),
                    MethodArguments = new object[] { value }
                };
                try
                {
                    IExtensibilityTraceLogCallDecorator.Value.OnEntry(callInfo);
                    containersDialogProxy5.ExtendedContainerSelection3ResultEvent -= value;
                }
                catch (Exception ex)
                {
                    var retVal = IExtensibilityTraceLogCallDecorator.Value.OnException(callInfo, ex);
                    if (!retVal)
                    {
                        throw;
                    }
                }

                IExtensibilityTraceLogCallDecorator.Value.OnExit(callInfo, null);
            }
        }

        /// <summary>
        /// This private static field is separate from the one in ContainersDialogImpl4. Each class
        /// resolves its own decorator lazily from the same factory on first use.
        /// </summary>
        private static Lazy<ZentaNor.Decorators.Contract.IExtensibilityTraceLogCallDecorator> IExtensibilityTraceLogCallDecorator = 
            new Lazy<ZentaNor.Decorators.Contract.IExtensibilityTraceLogCallDecorator>
                (ZentaNor.Decorators.Contract.DecoratorFactories.ExtensibilityFactory
                    .GetDecorator<ZentaNor.Decorators.Contract.IExtensibilityTraceLogCallDecorator>);
    }
}
