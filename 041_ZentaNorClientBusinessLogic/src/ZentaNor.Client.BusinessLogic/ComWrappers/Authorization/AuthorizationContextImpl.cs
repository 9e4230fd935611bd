/*
 * Wraps the authorization proxy so that login, result checks, proxy lookup and the subscriptions
 * to both events all pass through a trace decorator. The three read-only properties go straight to
 * the proxy. Every traced member follows one sequence: it records the instance, the current method
 * and the arguments in a CallInformation, then calls OnEntry, does the work, hands any exception
 * to OnException to decide whether it propagates, and calls OnExit with the result, or with null
 * for void members. OnExit is reached only when no exception escapes, so a swallowed failure is
 * recorded as an exit that carries the default result. The two derived classes in this chain add
 * more proxies and more finalizers.
 */
using System;
using System.Reflection;
using DecoratorAddin.Decorators;
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Decorators.Contract;

namespace ZentaNor.Client.BusinessLogic
{
    /// <inheritdoc cref="IAuthorizationContextImpl" />
    public class AuthorizationContextImpl : IAuthorizationContextImpl
    {
        /// <summary>
        /// Set once in the constructor and disposed by the finalizer. Any other holder of this
        /// proxy, including callers of GetAuthorizationContextProxy, therefore sees Dispose called
        /// on it once this wrapper is collected.
        /// </summary>
        private IAuthorizationContextProxy authorizationContextProxy;

        /// <summary>
        /// Initializes a new instance of the <see cref="AuthorizationContextImpl"/> class.
        /// </summary>
        /// <param name="authorizationContextProxy">The authorization context proxy.</param>
        public AuthorizationContextImpl(IAuthorizationContextProxy authorizationContextProxy)
        {
            this.authorizationContextProxy = authorizationContextProxy;
        }

        /// <inheritdoc />
        ~AuthorizationContextImpl()
        {
            // Runs on the finalizer thread. In AuthorizationContext2Impl and
            // AuthorizationContext3Impl it runs last, after those classes have disposed their own
            // proxies.
            this.authorizationContextProxy.Dispose();
        }

        /// <inheritdoc />
        public void Login(string title, string clientId, string clientSecret, object parentWindowHandle = null, bool raiseEvent = true)
        {
            // MethodArguments lists all five parameters in declaration order, including the raw
            // parentWindowHandle before it is checked.
            CallInformation callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { title, clientId, clientSecret, parentWindowHandle, raiseEvent }
            };

            try
            {
                IExtensibilityTraceLogCallDecorator.Value.OnEntry(callInformation);

                // The handle is checked inside the try, so a failure here also goes to OnException
                // instead of escaping without a trace.
                var parentHandle = ComDataHelper.CheckParentWindowHandle(parentWindowHandle);

                this.authorizationContextProxy.Login(title, clientId, clientSecret, parentHandle, raiseEvent);
            }
            catch (Exception ex)
            {
                // A true return swallows the exception. Login then returns normally, and OnExit
                // still records the call with a null result.
                if (!IExtensibilityTraceLogCallDecorator.Value.OnException(callInformation, ex))
                {
                    throw;
                }
            }

            IExtensibilityTraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        /// <inheritdoc />
        public ILoginResult CheckResult()
        {
            // The default of an interface type is null, and that null is what OnExit and the
            // caller get if the proxy call fails and the failure is swallowed.
            ILoginResult result = default(ILoginResult);

            CallInformation callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { }
            };

            try
            {
                IExtensibilityTraceLogCallDecorator.Value.OnEntry(callInformation);

                result = authorizationContextProxy.CheckResult();
            }
            catch (Exception ex)
            {
                if (!IExtensibilityTraceLogCallDecorator.Value.OnException(callInformation, ex))
                {
                    throw;
                }
            }

            IExtensibilityTraceLogCallDecorator.Value.OnExit(callInformation, result);

            return result;
        }


        /// <summary>
        /// Returns the wrapped proxy itself, the same object this wrapper disposes when finalized,
        /// and still traces the lookup.
        /// </summary>
        public IAuthorizationContextProxy GetAuthorizationContextProxy()
        {
            IAuthorizationContextProxy result = default(IAuthorizationContextProxy);

            CallInformation callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { }
            };

            try
            {
                IExtensibilityTraceLogCallDecorator.Value.OnEntry(callInformation);

                result = this.authorizationContextProxy;
            }
            catch (Exception ex)
            {
                if (!IExtensibilityTraceLogCallDecorator.Value.OnException(callInformation, ex))
                {
                    throw;
                }
            }

            IExtensibilityTraceLogCallDecorator.Value.OnExit(callInformation, result);

            return result;
        }

        public event LoginResultEventHandler LoginResultEvent
        {
            add
            {
                // In an event accessor, GetCurrentMethod reports the add accessor itself, so
                // traces keep subscribing apart from unsubscribing.
                CallInformation callInformation = new CallInformation
                {
                    Instance = this,
                    Method = MethodBase.GetCurrentMethod(),
                    MethodArguments = new object[] { value }
                };

                try
                {
                    IExtensibilityTraceLogCallDecorator.Value.OnEntry(callInformation);

                    // The handler is stored on the proxy, not on this wrapper, so it is invoked
                    // with whatever sender and arguments the proxy supplies.
                    authorizationContextProxy.LoginResultEvent += value;
                }
                catch (Exception ex)
                {
                    if (!IExtensibilityTraceLogCallDecorator.Value.OnException(callInformation, ex))
                    {
                        throw;
                    }
                }

                IExtensibilityTraceLogCallDecorator.Value.OnExit(callInformation, null);
            }
            remove
            {
                CallInformation callInformation = new CallInformation
                {
                    Instance = this,
                    Method = MethodBase.GetCurrentMethod(),
                    MethodArguments = new object[] { value }
                };

                try
                {
                    IExtensibilityTraceLogCallDecorator.Value.OnEntry(callInformation);

                    // Removal passes the same delegate to the proxy event, so it only undoes a
                    // subscription made with an equal delegate.
                    authorizationContextProxy.LoginResultEvent -= value;
                }
                catch (Exception ex)
                {
                    if (!IExtensibilityTraceLogCallDecorator.Value.OnException(callInformation, ex))
                    {
                        throw;
                    }
                }

                IExtensibilityTraceLogCallDecorator.Value.OnExit(callInformation, null);
            }
        }

        public event LogoutEventHandler LogoutEvent
        {
            add
            {
                CallInformation callInformation = new CallInformation
                {
                    Instance = this,
                    Method = MethodBase.GetCurrentMethod(),
                    MethodArguments = new object[] { value }
                };

                try
                {
                    IExtensibilityTraceLogCallDecorator.Value.OnEntry(callInformation);

                    // The same traced forwarding as LoginResultEvent, applied to the proxy's
                    // LogoutEvent.
                    authorizationContextProxy.LogoutEvent += value;
                }
                catch (Exception ex)
                {
                    if (!IExtensibilityTraceLogCallDecorator.Value.OnException(callInformation, ex))
                    {
                        throw;
                    }
                }

                IExtensibilityTraceLogCallDecorator.Value.OnExit(callInformation, null);
            }
            remove
            {
                CallInformation callInformation = new CallInformation
                {
                    Instance = this,
                    Method = MethodBase.GetCurrentMethod(),
                    MethodArguments = new object[] { value }
                };

                try
                {
                    IExtensibilityTraceLogCallDecorator.Value.OnEntry(callInformation);

                    authorizationContextProxy.LogoutEvent -= value;
                }
                catch (Exception ex)
                {
                    if (!IExtensibilityTraceLogCallDecorator.Value.OnException(callInformation, ex))
                    {
                        throw;
                    }
                }

                IExtensibilityTraceLogCallDecorator.Value.OnExit(callInformation, null);
            }
        }

        /// <summary>
        /// These three properties read the proxy on every access and are not traced, so any
        /// exception from the proxy reaches the caller directly.
        /// </summary>
        public string CurrentHostName => authorizationContextProxy.CurrentHostName;

        public string RenviDexUser => authorizationContextProxy.RenviDexUser;

        public bool IsAuthenticated => authorizationContextProxy.IsAuthenticated;

        /// <summary>
        /// Private to this class. Derived classes declare their own field with this name, and the
        /// factory is first called when a traced member of this class runs.
        /// </summary>
        static System.Lazy<IExtensibilityTraceLogCallDecorator> IExtensibilityTraceLogCallDecorator = new System.Lazy<IExtensibilityTraceLogCallDecorator>(DecoratorFactories.ExtensibilityFactory.GetDecorator<IExtensibilityTraceLogCallDecorator>);
    }
}
