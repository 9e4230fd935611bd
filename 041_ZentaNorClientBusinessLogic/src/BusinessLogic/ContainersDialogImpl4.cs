/*
 * Adds a fourth layer of container-dialog operations by extending ContainersDialogImpl3 and
 * sending every new call to an IContainersDialogProxy4. Each member follows the same tracing
 * wrapper. It builds a CallInformation record, calls OnEntry, then calls the proxy. If anything
 * fails, OnException decides whether the exception is rethrown or swallowed. OnExit is called only
 * after a successful or swallowed call. There are two kinds of dialog methods: the Show methods
 * start a dialog, and the Check methods read its result back. The two events let callers subscribe
 * to results through the proxy instead of polling.
 */
using System;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.BusinessLogic
{
    /// <summary>
    /// The ContainersDialogImpl implementation
    /// </summary>
    public class ContainersDialogImpl4 : ContainersDialogImpl3, IContainersDialogImpl4
    {
        /// <summary>
        /// Fixed at construction and never reassigned. It is not checked for null, so a null proxy
        /// fails inside each member's try block and is handled like any other proxy failure.
        /// </summary>
        private readonly IContainersDialogProxy4 containersDialogProxy4;

        /// <summary>
        /// The first three proxies go unchanged to the base class, which keeps them. This class
        /// keeps only the fourth.
        /// </summary>
        public ContainersDialogImpl4(IContainersDialogProxy containersDialogProxy, IContainersDialogProxy2 containersDialogProxy2, IContainersDialogProxy3 containersDialogProxy3, IContainersDialogProxy4 containersDialogProxy4)
            : base(containersDialogProxy, containersDialogProxy2, containersDialogProxy3)
        {
            this.containersDialogProxy4 = containersDialogProxy4;
        }

        /// <summary>
        /// Pushes one authorization context down the whole inheritance chain. The base override
        /// runs first and sets the context on the earlier proxies, then this proxy receives it. The
        /// base call is itself traced, so one call produces nested entry and exit records.
        /// </summary>
        public override void SetAuthorizationContext(IAuthorizationContext context)
        {
            // GetCurrentMethod resolves to this override, so the trace names the derived method.
            // MethodArguments boxes the arguments in declaration order for the decorator to
            // inspect.
            var callInfo = new DecoratorAddin.Decorators.CallInformation()
            {
                Instance = this,
                Method = System.Reflection.MethodInfo.GetCurrentMethod(),
                MethodArguments = new object[] { context }
            };
            try
            {
                // OnEntry sits inside the try block, so an exception thrown by the decorator
                // itself also goes through OnException.
                IExtensibilityTraceLogCallDecorator.Value.OnEntry(callInfo);
                // If the base call throws and OnException returns true, the proxy call on the next
                // line is skipped. The method still finishes normally, and this proxy keeps its
                // previous context.
                base.SetAuthorizationContext(context);
                containersDialogProxy4.SetAuthorizationContext(context);
            }
            catch (Exception ex)
            {
                // The decorator's boolean is the only thing that decides the outcome: false
                // rethrows, true swallows the exception and falls through to OnExit.
                var retVal = IExtensibilityTraceLogCallDecorator.Value.OnException(callInfo, ex);
                if (!retVal)
                {
                    // A bare throw rethrows the original exception with its stack trace intact.
                    // When this happens, OnExit is not called for this invocation.
                    throw;
                }
            }

            // Null is passed as the result because the method returns void.
            IExtensibilityTraceLogCallDecorator.Value.OnExit(callInfo, null);
        }

        /// <summary>
        /// The defaults, such as "Select locations" and "Ok", are applied at the call site by the
        /// static type used. A caller going through an interface gets that interface's defaults,
        /// not these. All values, raiseEvent included, are forwarded untouched; this class does not
        /// interpret any of them.
        /// </summary>
        public void ShowMultipleSelectionDialog2(string cabinetToNavigateId, IIntegerCollection notSelectableContainers, IStringCollection filterByCabinets, bool getCabinetProfileAttributes = false, string title = "Select locations", string mainButtonCaption = "Ok", object parentWindowHandle = null, bool hideCollabSpaces = false, bool raiseEvent = true)
        {
            var callInfo = new DecoratorAddin.Decorators.CallInformation()
            {
                Instance = this,
                Method = System.Reflection.MethodInfo.GetCurrentMethod(),
                MethodArguments = new object[] { cabinetToNavigateId, notSelectableContainers, filterByCabinets, getCabinetProfileAttributes, title, mainButtonCaption, parentWindowHandle, hideCollabSpaces, raiseEvent }
            };
            try
            {
                IExtensibilityTraceLogCallDecorator.Value.OnEntry(callInfo);
                // Argument order must match the proxy signature exactly. Several adjacent
                // parameters share a type (strings and bools), so a swapped pair would still
                // compile.
                containersDialogProxy4.ShowMultipleSelectionDialog2(cabinetToNavigateId, notSelectableContainers, filterByCabinets, getCabinetProfileAttributes, title, mainButtonCaption, parentWindowHandle, hideCollabSpaces, raiseEvent);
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

        public IMultipleSelectionDialogResult CheckMultipleSelectionDialogResult2()
        {
            // The result starts as null. If the proxy throws and OnException returns true, null is
            // what gets traced and returned, so callers must handle a null result.
            IMultipleSelectionDialogResult retVal = default;

            var callInfo = new DecoratorAddin.Decorators.CallInformation()
            {
                Instance = this,
                Method = System.Reflection.MethodInfo.GetCurrentMethod(),
                MethodArguments = new object[] { }
            };
            try
            {
                IExtensibilityTraceLogCallDecorator.Value.OnEntry(callInfo);
                // Only this assignment can change retVal. An exception thrown before it completes
                // leaves the null default in place.
                retVal = containersDialogProxy4.CheckMultipleSelectionDialogResult2();
            }
            catch (Exception ex)
            {
                var retVal2 = IExtensibilityTraceLogCallDecorator.Value.OnException(callInfo, ex);
                if (!retVal2)
                {
                    throw;
                }
            }

            // The result is handed to OnExit before it is returned, so the decorator sees exactly
            // what the caller gets.
            IExtensibilityTraceLogCallDecorator.Value.OnExit(callInfo, retVal);
            return retVal;
        }

        /// <summary>
        /// Like the multiple-selection variant, this forwards all twelve arguments unchanged.
        /// Optional values not supplied are null or the bool defaults shown.
        /// </summary>
        public void ShowExtendedContainerSelectionDialog2(string dialogTitle, string selectButtonCaption, string cabinetId = null, IProfileAttributesCollection attributes = null, bool allowCabinetSelection = true, bool showFileNameEditor = false, string initialFileName = null, string initialNavigationPath = null, bool showProfileAttributes = true, object parentWindowHandle = null, bool hideCollabSpaces = false, bool raiseEvent = true)
        {
            var callInfo = new DecoratorAddin.Decorators.CallInformation()
            {
                Instance = this,
                Method = System.Reflection.MethodInfo.GetCurrentMethod(),
                MethodArguments = new object[] { dialogTitle, selectButtonCaption, cabinetId, attributes, allowCabinetSelection, showFileNameEditor, initialFileName, initialNavigationPath, showProfileAttributes, parentWindowHandle, hideCollabSpaces, raiseEvent }
            };
            try
            {
                IExtensibilityTraceLogCallDecorator.Value.OnEntry(callInfo);
                containersDialogProxy4.ShowExtendedContainerSelectionDialog2(dialogTitle, selectButtonCaption, cabinetId, attributes, allowCabinetSelection, showFileNameEditor, initialFileName, initialNavigationPath, showProfileAttributes, parentWindowHandle, hideCollabSpaces, raiseEvent);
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
        /// Works like CheckMultipleSelectionDialogResult2 but reads the extended-selection result
        /// from the same proxy. Its null fallback is the same when an exception is swallowed.
        /// </summary>
        public IExtendedContainerSelectionResult CheckExtendedContainerSelectionDialogResult2()
        {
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
                retVal = containersDialogProxy4.CheckExtendedContainerSelectionDialogResult2();
            }
            catch (Exception ex)
            {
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
        /// The event has no storage of its own. Add and remove go straight to the proxy's event, so
        /// handlers are invoked by the proxy, not by this class.
        /// </summary>
        public event MultipleSelectionDialogEventHandler MultipleSelectionDialog2ResultEvent
        {
            add
            {
                // Inside an event accessor, GetCurrentMethod returns the compiler-generated add
                // accessor method, so the trace records a subscription rather than a normal call.
                var callInfo = new DecoratorAddin.Decorators.CallInformation()
                {
                    Instance = this,
                    Method = System.Reflection.MethodInfo.GetCurrentMethod(),
                    MethodArguments = new object[] { value }
                };
                try
                {
                    IExtensibilityTraceLogCallDecorator.Value.OnEntry(callInfo);
                    // If subscribing throws and OnException returns true, the handler is silently
                    // left unregistered.
                    containersDialogProxy4.MultipleSelectionDialog2ResultEvent += value;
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
                    // Unsubscribing goes to the same proxy event, so removal only works for a
                    // handler that was added through it.
                    containersDialogProxy4.MultipleSelectionDialog2ResultEvent -= value;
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
        /// The same forwarding pattern as the multiple-selection event, bound to the proxy's
        /// extended-selection result event.
        /// </summary>
        public event ExtendedContainerSelectionResultEventHandler ExtendedContainerSelection2ResultEvent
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
                    // A swallowed failure here leaves the handler unregistered, with no signal to
                    // the caller except through the decorator.
                    containersDialogProxy4.ExtendedContainerSelection2ResultEvent += value;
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
                    // A swallowed failure here leaves the handler still subscribed on the proxy.
                    containersDialogProxy4.ExtendedContainerSelection2ResultEvent -= value;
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
        /// Shared by all instances of this class and created only on the first Value access, inside
        /// the first traced member. Lazy built from a factory delegate uses thread-safe
        /// execution-and-publication mode by default, so the factory runs once. If the factory
        /// throws, that exception is cached and rethrown on every later access.
        /// </summary>
        private static Lazy<ZentaNor.Decorators.Contract.IExtensibilityTraceLogCallDecorator> IExtensibilityTraceLogCallDecorator = 
            new Lazy<ZentaNor.Decorators.Contract.IExtensibilityTraceLogCallDecorator>
                (ZentaNor.Decorators.Contract.DecoratorFactories.ExtensibilityFactory
                    .GetDecorator<ZentaNor.Decorators.Contract.IExtensibilityTraceLogCallDecorator>);
    }
}
