/*
 * Wraps a document open dialog proxy so that opening, read-only opening, selecting, result checks,
 * authorization setup and event subscriptions each pass through a shared trace-log decorator.
 * Every method and accessor records itself and its arguments in a new CallInformation and calls
 * OnEntry before forwarding to the proxy. OnException then decides whether a failure is rethrown,
 * and OnExit is called after success or a handled failure. The three dialog-showing methods also
 * pass the parent window handle through ComDataHelper before forwarding. Results come from the
 * proxy's CheckResult and CheckSelectResult, and are null when a traced failure was handled.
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
    /// Excluded from coverage; each member does no work beyond tracing and forwarding to the proxy.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class DocumentOpenDialogImpl : IDocumentOpenDialogImpl
    {
        #region Events

        /// <summary>
        /// Subscriptions go to the proxy's OpenResultEvent. Because the accessor itself is traced,
        /// each add and remove produces an entry record carrying the handler as its single
        /// argument.
        /// </summary>
        public event ProcessDocumentEventHandler OpenResultEvent
        {
            add
            {
                var cInfo = Activator.CreateInstance<CallInformation>();
                cInfo.Instance = this;
                // Here GetCurrentMethod returns the add accessor, so add and remove show up as
                // different methods in the trace.
                cInfo.Method = MethodBase.GetCurrentMethod();
                cInfo.MethodArguments = new object[] { value };

                try
                {
                    IExtensibilityTraceLogCallDecorator.Value.OnEntry(cInfo);
                    documentOpenDialogProxy.OpenResultEvent += value;
                }
                catch (Exception callException)
                {
                    // If the decorator reports the exception handled, the caller sees no error
                    // even though the forwarding step did not complete; otherwise the original
                    // exception is rethrown.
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
                    documentOpenDialogProxy.OpenResultEvent -= value;
                }
                catch (Exception callException)
                {
                    var isHandled = IExtensibilityTraceLogCallDecorator.Value.OnException(cInfo, callException);
                    if (!isHandled)
                        throw;
                }

                // OnExit is reached on success or after a handled failure, always with null since
                // an accessor has no result.
                IExtensibilityTraceLogCallDecorator.Value.OnExit(cInfo, null);
            }
        }

        /// <summary>
        /// SelectResultEvent follows the same forwarding and tracing as OpenResultEvent, targeting
        /// the proxy's SelectResultEvent.
        /// </summary>
        public event SelectResultEventHandler SelectResultEvent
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
                    documentOpenDialogProxy.SelectResultEvent += value;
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
                    documentOpenDialogProxy.SelectResultEvent -= value;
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
        /// Virtual, unlike the other methods here, so a subclass can change how the context is
        /// passed on; the context is traced as the only argument.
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

                documentOpenDialogProxy.SetAuthorizationContext(context);
            }
            catch (Exception callException)
            {
                var isHandled = IExtensibilityTraceLogCallDecorator.Value.OnException(cInfo, callException);
                if (!isHandled)
                    throw;
            }

            IExtensibilityTraceLogCallDecorator.Value.OnExit(cInfo, null);
        }

        public IOpenResultsCollection CheckResult()
        {
            // Null until the proxy answers; if the proxy throws and OnException handles it, null
            // is what OnExit records and what the caller receives.
            IOpenResultsCollection result = null;
            var cInfo = Activator.CreateInstance<CallInformation>();
            
            cInfo.Instance = this;
            cInfo.Method = MethodBase.GetCurrentMethod();
            // An empty array, not null, is recorded because CheckResult takes no parameters.
            cInfo.MethodArguments = new object[] { };
            
            try
            {
                IExtensibilityTraceLogCallDecorator.Value.OnEntry(cInfo);
                result = documentOpenDialogProxy.CheckResult();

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

        /// <summary>
        /// Fetches the proxy's select result under the same trace steps; like CheckResult, it
        /// returns null after a handled failure.
        /// </summary>
        public ISelectResult CheckSelectResult()
        {
            ISelectResult result = null;
            
            var cInfo = Activator.CreateInstance<CallInformation>();
            cInfo.Instance = this;
            cInfo.Method = MethodBase.GetCurrentMethod();
            cInfo.MethodArguments = new object[] { };
            
            try
            {
                IExtensibilityTraceLogCallDecorator.Value.OnEntry(cInfo);
                result = documentOpenDialogProxy.CheckSelectResult();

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

        /// <summary>
        /// Every parameter is optional. A bare Open() forwards null navigationPath and fileTypes,
        /// with showBrowseLocal false, allowMultiSelection false, raiseEvent true and
        /// doNotShowActivity false.
        /// </summary>
        public void Open(string navigationPath = null, string fileTypes = null, bool showBrowseLocal = false, bool allowMultiSelection = false,
                        object parentWindowHandle = null, bool raiseEvent = true, bool doNotShowActivity = false)
        {
            var cInfo = Activator.CreateInstance<CallInformation>();
            cInfo.Instance = this;
            cInfo.Method = MethodBase.GetCurrentMethod();
            // The recorded arguments follow the parameter order and keep the raw
            // parentWindowHandle, so the trace may differ from what the proxy receives.
            cInfo.MethodArguments = new object[]
                { navigationPath, fileTypes, showBrowseLocal, allowMultiSelection, parentWindowHandle, raiseEvent, doNotShowActivity };

            try
            {
                IExtensibilityTraceLogCallDecorator.Value.OnEntry(cInfo);

                // Done inside the try, so a failure while checking the handle is traced and, if
                // handled, the proxy's Open is never called.
                var parentWindowHandleLocal = ComDataHelper.CheckParentWindowHandle(parentWindowHandle);

                documentOpenDialogProxy.Open(navigationPath, fileTypes, showBrowseLocal, allowMultiSelection, parentWindowHandleLocal, raiseEvent, doNotShowActivity);
            }
            catch (Exception callException)
            {
                var isHandled = IExtensibilityTraceLogCallDecorator.Value.OnException(cInfo, callException);
                if (!isHandled)
                    throw;
            }

            IExtensibilityTraceLogCallDecorator.Value.OnExit(cInfo, null);
        }

        /// <summary>
        /// Same flow as Open with an extra dialogTitle placed second. The recorded array and the
        /// proxy call both list dialogTitle before fileTypes, matching this signature.
        /// </summary>
        public void OpenAsReadonly(string navigationPath = null, string dialogTitle = null, string fileTypes = null, bool showBrowseLocal = false, bool allowMultiSelection = false,
            object parentWindowHandle = null, bool raiseEvent = true, bool doNotShowActivity = false)
        {
            var cInfo = Activator.CreateInstance<CallInformation>();
            cInfo.Instance = this;
            cInfo.Method = MethodBase.GetCurrentMethod();
            cInfo.MethodArguments = new object[]
                { navigationPath, dialogTitle, fileTypes, showBrowseLocal, allowMultiSelection, parentWindowHandle, raiseEvent, doNotShowActivity };

            try
            {
                IExtensibilityTraceLogCallDecorator.Value.OnEntry(cInfo);

                var parentWindowHandleLocal = ComDataHelper.CheckParentWindowHandle(parentWindowHandle);

                // The proxy receives the checked handle in place of the caller's, with all other
                // arguments unchanged.
                documentOpenDialogProxy.OpenAsReadonly(navigationPath, dialogTitle, fileTypes, showBrowseLocal, allowMultiSelection, parentWindowHandleLocal, raiseEvent,
                    doNotShowActivity
                    );

            }
            catch (Exception callException)
            {
                var isHandled = IExtensibilityTraceLogCallDecorator.Value.OnException(cInfo, callException);
                if (!isHandled)
                    throw;
            }

            IExtensibilityTraceLogCallDecorator.Value.OnExit(cInfo, null);
        }

        /// <summary>
        /// Unlike Open, dialogTitle, selectButtonCaption and fileTypes are required; the remaining
        /// flags default the same way as in Open.
        /// </summary>
        public void Select(string dialogTitle, string selectButtonCaption, string fileTypes, bool allowMultiSelection = false, object parentWindowHandle = null,
            bool raiseEvent = true, bool doNotShowActivity = false)
        {
            var cInfo = Activator.CreateInstance<CallInformation>();
            cInfo.Instance = this;
            cInfo.Method = MethodBase.GetCurrentMethod();
            cInfo.MethodArguments = new object[]
                { dialogTitle, selectButtonCaption, fileTypes, allowMultiSelection, parentWindowHandle, raiseEvent, doNotShowActivity };

            try
            {
                IExtensibilityTraceLogCallDecorator.Value.OnEntry(cInfo);

                var parentWindowHandleLocal = ComDataHelper.CheckParentWindowHandle(parentWindowHandle);

                documentOpenDialogProxy.Select(dialogTitle, selectButtonCaption, fileTypes, allowMultiSelection, parentWindowHandleLocal, raiseEvent, doNotShowActivity);

            }
            catch (Exception callException)
            {
                var isHandled = IExtensibilityTraceLogCallDecorator.Value.OnException(cInfo, callException);
                if (!isHandled)
                    throw;
            }

            // OnExit gets null because Select returns nothing; an exception rethrown above skips
            // this call.
            IExtensibilityTraceLogCallDecorator.Value.OnExit(cInfo, null);
        }

        #region Fields

        readonly IDocumentOpenDialogProxy documentOpenDialogProxy;
        /// <summary>
        /// Static and lazy: the decorator is fetched from ExtensibilityFactory on the first traced
        /// call and then shared by all instances. This Lazy is separate from
        /// ContainersDialogImpl's, so each class triggers its own factory call.
        /// </summary>
        static Lazy<IExtensibilityTraceLogCallDecorator> IExtensibilityTraceLogCallDecorator = new Lazy<IExtensibilityTraceLogCallDecorator>(ExtensibilityFactory.GetDecorator<IExtensibilityTraceLogCallDecorator>);

        #endregion

        #region Ctor

        /// <summary>
        /// The proxy is kept for the object's lifetime and used by every member. No null check is
        /// made, so a null proxy surfaces as an exception inside each member's try block.
        /// </summary>
        public DocumentOpenDialogImpl(IDocumentOpenDialogProxy documentOpenDialogProxy)
        {
            this.documentOpenDialogProxy = documentOpenDialogProxy;
        }
        #endregion
    }
}
