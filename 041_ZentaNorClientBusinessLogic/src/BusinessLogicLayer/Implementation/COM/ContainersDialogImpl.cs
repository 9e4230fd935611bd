/*
 * Wraps a containers dialog proxy so that every method call and event subscription goes through a
 * shared trace-log decorator before reaching the proxy. Each member builds a CallInformation
 * record of itself and its arguments, then calls OnEntry, then forwards to the proxy. Any
 * exception goes to OnException, and OnExit is called last with the result or null. The proxy is
 * injected once and reused for all calls, while the decorator is created lazily and shared by
 * every instance. The result checks return what the proxy returns, or null when a traced failure
 * is marked handled.
 */
namespace ZentaNor.Client.BusinessLogic
{
    using System;
    using DecoratorAddin.Decorators;
    using ZentaNor.Decorators.Contract;
    using ZentaNor.Decorators.Contract.DecoratorFactories;
    using Client.COM.Helpers;
    using Client.COM.Interfaces;
    using System.Diagnostics.CodeAnalysis;
    using System.Reflection;

    /// <summary>
    /// Coverage tools skip this class; each member does no work beyond tracing and forwarding to
    /// the injected proxy.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class ContainersDialogImpl : IContainersDialogImpl
    {
        #region Events

        /// <summary>
        /// Handlers are attached to and removed from the proxy's event, not stored here, so this
        /// class keeps no handler list of its own.
        /// </summary>
        public event ContainerSelectionResultEventHandler ContainerSelectionResultEvent
        {
            add
            {
                // A fresh CallInformation is created on every add or remove, so no two calls share
                // a record; Activator.CreateInstance<T> needs CallInformation to have a public
                // parameterless constructor.
                var cInfo = Activator.CreateInstance<CallInformation>();
                cInfo.Instance = this;
                // Inside an accessor this yields the accessor method itself, which lets the trace
                // tell a subscription apart from an unsubscription of the same event.
                cInfo.Method = MethodBase.GetCurrentMethod();
                cInfo.MethodArguments = new object[] { value };

                try
                {
                    // OnEntry sits inside the try, so an exception thrown by the decorator itself
                    // is also routed to OnException and, if handled, the proxy step is skipped.
                    IExtensibilityTraceLogCallDecorator.Value.OnEntry(cInfo);
                    containersDialogProxy.ContainerSelectionResultEvent += value;
                }
                catch (Exception callException)
                {
                    // When OnException returns true the exception is swallowed and execution falls
                    // through to OnExit; when it returns false, throw rethrows the original
                    // exception with its stack trace intact.
                    var isHandled = IExtensibilityTraceLogCallDecorator.Value.OnException(cInfo, callException);
                    if (!isHandled)
                        throw;
                }

                // OnExit is outside the try, so it runs after a normal return and after a handled
                // exception, but is skipped when the exception is rethrown.
                IExtensibilityTraceLogCallDecorator.Value.OnExit(cInfo, null);
            }
            remove
            {
                var cInfo = Activator.CreateInstance<CallInformation>();
                cInfo.Instance = this;
                cInfo.Method = MethodBase.GetCurrentMethod();
                cInfo.MethodArguments = new object[] { value };

                try
                {
                    IExtensibilityTraceLogCallDecorator.Value.OnEntry(cInfo);
                    containersDialogProxy.ContainerSelectionResultEvent -= value;
                }
                catch (Exception callException)
                {
                    var isHandled = IExtensibilityTraceLogCallDecorator.Value.OnException(cInfo, callException);
                    if (!isHandled)
                        throw;
                }

                IExtensibilityTraceLogCallDecorator.Value.OnExit(cInfo, null);
            }
        }

        /// <summary>
        /// Same forwarding and tracing scheme as ContainerSelectionResultEvent, applied to the
        /// proxy's AddFavoriteWorkspaceResultEvent.
        /// </summary>
        public event AddFavoriteWorkspaceResultEventHandler AddFavoriteWorkspaceResultEvent
        {
            add
            {
                var cInfo = Activator.CreateInstance<CallInformation>();
                cInfo.Instance = this;
                cInfo.Method = MethodBase.GetCurrentMethod();
                cInfo.MethodArguments = new object[] { value };

                try
                {
                    IExtensibilityTraceLogCallDecorator.Value.OnEntry(cInfo);
                    containersDialogProxy.AddFavoriteWorkspaceResultEvent += value;
                }
                catch (Exception callException)
                {
                    var isHandled = IExtensibilityTraceLogCallDecorator.Value.OnException(cInfo, callException);
                    if (!isHandled)
                        throw;
                }

                IExtensibilityTraceLogCallDecorator.Value.OnExit(cInfo, null);
            }
            remove
            {
                var cInfo = Activator.CreateInstance<CallInformation>();
                cInfo.Instance = this;
                cInfo.Method = MethodBase.GetCurrentMethod();
                cInfo.MethodArguments = new object[] { value };

                try
                {
                    IExtensibilityTraceLogCallDecorator.Value.OnEntry(cInfo);
                    containersDialogProxy.AddFavoriteWorkspaceResultEvent -= value;
                }
                catch (Exception callException)
                {
                    var isHandled = IExtensibilityTraceLogCallDecorator.Value.OnException(cInfo, callException);
                    if (!isHandled)
                        throw;
                }

                IExtensibilityTraceLogCallDecorator.Value.OnExit(cInfo, null);
            }
        }

        #endregion

        /// <summary>
        /// This is the only virtual method in the class, so a subclass can change how the
        /// authorization context reaches the proxy; the context is traced as the single argument.
        /// </summary>
        public virtual void SetAuthorizationContext(IAuthorizationContext context)
        {
            var cInfo = Activator.CreateInstance<CallInformation>();
            cInfo.Instance = this;
            cInfo.Method = MethodBase.GetCurrentMethod();
            cInfo.MethodArguments = new object[] { context };

            try
            {
                IExtensibilityTraceLogCallDecorator.Value.OnEntry(cInfo);

                containersDialogProxy.SetAuthorizationContext(context);
            }
            catch (Exception callException)
            {
                var isHandled = IExtensibilityTraceLogCallDecorator.Value.OnException(cInfo, callException);
                if (!isHandled)
                    throw;
            }

            IExtensibilityTraceLogCallDecorator.Value.OnExit(cInfo, null);
        }

        public void ShowContainerSelectionDialog(string dialogTitle, string selectButtonCaption, string cabinetId = null,
            IProfileAttributesCollection attributes = null, string initialNavigationPath = null,
            bool showProfileAttributes = true, object parentWindowHandle = null, bool raiseEvent = true)
        {
            var cInfo = Activator.CreateInstance<CallInformation>();
            cInfo.Instance = this;
            cInfo.Method = MethodBase.GetCurrentMethod();
            // Arguments are recorded in declaration order and as passed, including the raw
            // parentWindowHandle and defaulted values, so the trace shows what the caller sent
            // rather than what reaches the proxy.
            cInfo.MethodArguments = new object[]
                { dialogTitle, selectButtonCaption, cabinetId, attributes, initialNavigationPath, showProfileAttributes, parentWindowHandle, raiseEvent };

            try
            {
                IExtensibilityTraceLogCallDecorator.Value.OnEntry(cInfo);

                // The handle goes through ComDataHelper.CheckParentWindowHandle inside the try, so
                // a failure there is traced like a proxy failure and the proxy call is skipped.
                var parentWindowHandleLocal = ComDataHelper.CheckParentWindowHandle(parentWindowHandle);

                containersDialogProxy.ShowContainerSelectionDialog(dialogTitle, selectButtonCaption, cabinetId, attributes, initialNavigationPath, showProfileAttributes, parentWindowHandleLocal, raiseEvent);

            }
            catch (Exception callException)
            {
                var isHandled = IExtensibilityTraceLogCallDecorator.Value.OnException(cInfo, callException);
                if (!isHandled)
                    throw;
            }

            IExtensibilityTraceLogCallDecorator.Value.OnExit(cInfo, null);
        }

        public void ShowAddFavoriteWorkspaceDialog(string cabinetID, object parentWindowHandle = null, bool raiseEvent = true)
        {
            var cInfo = Activator.CreateInstance<CallInformation>();
            cInfo.Instance = this;
            cInfo.Method = MethodBase.GetCurrentMethod();
            cInfo.MethodArguments = new object[]
                { cabinetID, parentWindowHandle, raiseEvent };

            try
            {
                IExtensibilityTraceLogCallDecorator.Value.OnEntry(cInfo);

                var parentWindowHandleLocal = ComDataHelper.CheckParentWindowHandle(parentWindowHandle);

                containersDialogProxy.ShowAddFavoriteWorkspaceDialog(cabinetID, parentWindowHandleLocal, raiseEvent);

            }
            catch (Exception callException)
            {
                var isHandled = IExtensibilityTraceLogCallDecorator.Value.OnException(cInfo, callException);
                if (!isHandled)
                    throw;
            }

            IExtensibilityTraceLogCallDecorator.Value.OnExit(cInfo, null);
        }

        public IAddFavoriteWorkspaceResult CheckAddFavoriteWorkspaceResult()
        {
            // Starts as null so that, if the proxy throws and OnException marks it handled, the
            // method returns null instead of a result; callers must allow for that.
            IAddFavoriteWorkspaceResult result = null;
            var cInfo = Activator.CreateInstance<CallInformation>();
            cInfo.Instance = this;
            cInfo.Method = MethodBase.GetCurrentMethod();
            cInfo.MethodArguments = new object[]
                { };
            try
            {
                IExtensibilityTraceLogCallDecorator.Value.OnEntry(cInfo);
                result = containersDialogProxy.CheckAddFavoriteWorkspaceResult();

            }
            catch (Exception callException)
            {
                var isHandled = IExtensibilityTraceLogCallDecorator.Value.OnException(cInfo, callException);
                if (!isHandled)
                    throw;
            }

            // The result, possibly null, is handed to OnExit so the trace records what is
            // returned.
            IExtensibilityTraceLogCallDecorator.Value.OnExit(cInfo, result);

            return result;
        }

        /// <summary>
        /// Same traced pattern for the container selection result, with an empty argument array
        /// since the method takes no parameters.
        /// </summary>
        public IContainerSelectionResult CheckContainerSelectionResult()
        {
            IContainerSelectionResult result = null;
            var cInfo = Activator.CreateInstance<CallInformation>();
            cInfo.Instance = this;
            cInfo.Method = MethodBase.GetCurrentMethod();
            cInfo.MethodArguments = new object[]
                { };
            try
            {
                IExtensibilityTraceLogCallDecorator.Value.OnEntry(cInfo);
                result = containersDialogProxy.CheckContainerSelectionResult();

            }
            catch (Exception callException)
            {
                var isHandled = IExtensibilityTraceLogCallDecorator.Value.OnException(cInfo, callException);
                if (!isHandled)
                    throw;
            }

            IExtensibilityTraceLogCallDecorator.Value.OnExit(cInfo, result);

            return result;
        }

        #region Fields

        readonly IContainersDialogProxy containersDialogProxy;
        /// <summary>
        /// Lazy&lt;T&gt; defers calling ExtensibilityFactory.GetDecorator until the first traced
        /// call. Because the field is static, the one decorator obtained is shared by every
        /// instance of this class.
        /// </summary>
        static Lazy<IExtensibilityTraceLogCallDecorator> IExtensibilityTraceLogCallDecorator = new Lazy<IExtensibilityTraceLogCallDecorator>(ExtensibilityFactory.GetDecorator<IExtensibilityTraceLogCallDecorator>);

        #endregion

        #region  Ctor

        /// <summary>
        /// No null check is made here; with a null proxy each member fails inside its try block,
        /// where the failure goes to OnException like any other.
        /// </summary>
        public ContainersDialogImpl(IContainersDialogProxy containersDialogProxy)
        {
            this.containersDialogProxy = containersDialogProxy;
        }
        #endregion
    }
}
