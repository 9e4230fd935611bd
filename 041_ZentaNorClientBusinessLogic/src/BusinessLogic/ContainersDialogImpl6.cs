/*
 * Extends ContainersDialogImpl5 with a sixth layer whose new calls go to an
 * IContainersDialogProxy6, using the same trace-on-entry, optional-swallow-on-error, trace-on-exit
 * wrapper. The new dialog version lets callers pass a collection of cabinets to show. It pairs
 * with a result check and a result event on the same proxy. Setting the authorization context runs
 * down the full chain first and then reaches the sixth proxy.
 */
using System;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.BusinessLogic
{
    /// <summary>
    /// The ContainersDialogImpl implementation
    /// </summary>
    public class ContainersDialogImpl6 : ContainersDialogImpl5, IContainersDialogImpl6
    {
        /// <summary>
        /// Assigned once in the constructor; a null proxy fails inside the try block on first use.
        /// </summary>
        private readonly IContainersDialogProxy6 containersDialogProxy6;

        /// <summary>
        /// The first five proxies go to ContainersDialogImpl5 unchanged, and each level of the
        /// chain keeps its own.
        /// </summary>
        public ContainersDialogImpl6(IContainersDialogProxy containersDialogProxy, IContainersDialogProxy2 containersDialogProxy2, IContainersDialogProxy3 containersDialogProxy3, IContainersDialogProxy4 containersDialogProxy4, IContainersDialogProxy5 containersDialogProxy5, IContainersDialogProxy6 containersDialogProxy6)
            : base(containersDialogProxy, containersDialogProxy2, containersDialogProxy3, containersDialogProxy4, containersDialogProxy5)
        {
            this.containersDialogProxy6 = containersDialogProxy6;
        }

        /// <summary>
        /// Runs each level's override from the lowest base up to this one. In total, six proxies
        /// receive the same context, and the trace shows nested entry and exit pairs.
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
                // A swallowed failure in any lower level skips the sixth proxy's update, yet this
                // method still returns normally.
                base.SetAuthorizationContext(context);
                containersDialogProxy6.SetAuthorizationContext(context);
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
        /// Keeps the same parameter count as version three, but cabinetsToShow replaces
        /// showProfileAttributes at the same position. A positional caller passing a bool there
        /// will not compile.
        /// </summary>
        public void ShowExtendedContainerSelectionDialog4(string dialogTitle, string selectButtonCaption, string cabinetId = null, IProfileAttributesCollection attributes = null, bool allowCabinetSelection = true, bool showFileNameEditor = false, string initialFileName = null, string initialNavigationPath = null, IBrowseCabinetsCollection cabinetsToShow = null, object parentWindowHandle = null, bool hideCollabSpaces = false, bool loadEmailProfileAttributes = false, bool raiseEvent = true)
        {
            var callInfo = new DecoratorAddin.Decorators.CallInformation()
            {
                Instance = this,
                Method = System.Reflection.MethodInfo.GetCurrentMethod(),
                MethodArguments = new object[] { dialogTitle, selectButtonCaption, cabinetId, attributes, allowCabinetSelection, showFileNameEditor, initialFileName, initialNavigationPath, cabinetsToShow, parentWindowHandle, hideCollabSpaces, loadEmailProfileAttributes, raiseEvent }
            };
            try
            {
                IExtensibilityTraceLogCallDecorator.Value.OnEntry(callInfo);
                // Forwards all thirteen arguments in order. A null cabinetsToShow is passed
                // through as null, and its meaning is left to the proxy.
                containersDialogProxy6.ShowExtendedContainerSelectionDialog4(dialogTitle, selectButtonCaption, cabinetId, attributes, allowCabinetSelection, showFileNameEditor, initialFileName, initialNavigationPath, cabinetsToShow, parentWindowHandle, hideCollabSpaces, loadEmailProfileAttributes, raiseEvent);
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

        public IExtendedContainerSelectionResult CheckExtendedContainerSelectionDialogResult4()
        {
            // Null unless the proxy call completes; a swallowed exception leaves it null.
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
                retVal = containersDialogProxy6.CheckExtendedContainerSelectionDialogResult4();
            }
            catch (Exception ex)
            {
                // True swallows the exception and continues to OnExit with a null result; false
                // rethrows it.
                var retVal2 = IExtensibilityTraceLogCallDecorator.Value.OnException(callInfo, ex);
                if (!retVal2)
                {
                    throw;
                }
            }

            // Traces the exact value returned, including null after a swallowed failure.
            IExtensibilityTraceLogCallDecorator.Value.OnExit(callInfo, retVal);
            return retVal;
        }

        /// <summary>
        /// Adds and removes handlers directly on the sixth proxy's version-four result event.
        /// </summary>
        public event ExtendedContainerSelectionResultEventHandler ExtendedContainerSelection4ResultEvent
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
                    // If subscribing throws and the decorator swallows it, the handler stays
                    // unregistered.
                    containersDialogProxy6.ExtendedContainerSelection4ResultEvent += value;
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
                    // A swallowed failure here leaves the handler subscribed.
                    containersDialogProxy6.ExtendedContainerSelection4ResultEvent -= value;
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
        /// This class's own decorator holder is resolved from the shared factory on first use, and
        /// thread-safe by Lazy's default mode.
        /// </summary>
        private static Lazy<ZentaNor.Decorators.Contract.IExtensibilityTraceLogCallDecorator> IExtensibilityTraceLogCallDecorator = 
            new Lazy<ZentaNor.Decorators.Contract.IExtensibilityTraceLogCallDecorator>
                (ZentaNor.Decorators.Contract.DecoratorFactories.ExtensibilityFactory
                    .GetDecorator<ZentaNor.Decorators.Contract.IExtensibilityTraceLogCallDecorator>);
    }
}
