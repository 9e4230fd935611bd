/*
 * Repeats intercepted calls that return Unauthenticated while authentication is enabled, after
 * walking the user through login. The ManualResetEventSlim starts set and serves as a gate. The
 * call that resets it runs TryToLogin, while other calls block in Wait and then repeat their call.
 * When TryToLogin reports that authentication is no longer required, the loop stops, a
 * ForceCloseDialogsMessage is pushed and the last result is returned.
 */
using System;
using System.Diagnostics;
using System.Reactive;
using System.Threading;
using System.Windows;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Unity.InterceptionExtension;
using ZentaNor.Client.Common.Interfaces;
using ZentaNor.Client.Common.Models.Messages;
using ZentaNor.Rest.Client;
using ZentaNor.Decorators.Extensions;

namespace ZentaNor.Client.Common.Infrastructure
{
    public class OperationUnauthenticatedHandler : ICallHandler, IDisposable
    {
        private readonly IDialogFactory dialogFactory;
        private readonly IAuthenticationAdapter authenticationAdapter;
        private readonly ILoginProvider loginProvider;
        private readonly ManualResetEventSlim locker;

        public OperationUnauthenticatedHandler(IDialogFactory dialogFactory, IAuthenticationAdapter authenticationAdapter, ILoginProvider loginProvider)
        {
            this.dialogFactory = dialogFactory;
            this.authenticationAdapter = authenticationAdapter;
            this.loginProvider = loginProvider;
            locker = new ManualResetEventSlim(true);
        }

        /// <summary>
        /// Repeats until a user name is present or authentication is off. Each pass shows the login
        /// UI, and a true result from ShowLogin disables authentication. Otherwise the state is
        /// re-read and, if still unauthenticated, the offline confirmation is shown: OK disables
        /// authentication, while Cancel leads to another login prompt. Re-reading after each dialog
        /// picks up changes made while it was open. Returns true only when authentication stays
        /// enabled, meaning a user is now logged on.
        /// </summary>
        private bool TryToLogin()
        {
            var isNeedLogon = authenticationAdapter.IsAuthenticationEnabled();
            var isNotLogonYet = string.IsNullOrEmpty(authenticationAdapter.GetAuthenticatedUserName());

            while (isNeedLogon && isNotLogonYet)
            {
                if (loginProvider.ShowLogin())
                {
                    authenticationAdapter.DisableAuthentication();
                    isNeedLogon = false;
                }
                else
                {
                    isNeedLogon = authenticationAdapter.IsAuthenticationEnabled();
                    isNotLogonYet = string.IsNullOrEmpty(authenticationAdapter.GetAuthenticatedUserName());

                    if (isNeedLogon && isNotLogonYet)
                    {
                        var result = dialogFactory.ShowMessageBox(OfflineConfirmation, DialogTitle, MessageBoxButton.OKCancel, MessageBoxImage.Question);
                        isNeedLogon = authenticationAdapter.IsAuthenticationEnabled();
                        isNotLogonYet = string.IsNullOrEmpty(authenticationAdapter.GetAuthenticatedUserName());

                        if (isNeedLogon && isNotLogonYet)
                        {
                            if (result == MessageBoxResult.OK)
                            {
                                authenticationAdapter.DisableAuthentication();
                                isNeedLogon = false;
                            }
                        }
                    }
                }
            }

            return isNeedLogon;
        }

        /// <summary>
        /// The Conditional attribute removes calls to this method outside DEBUG builds. A thread
        /// with a WPF Dispatcher is taken as the UI thread, triggering a debugger break if one is
        /// attached and a warning box naming the method.
        /// </summary>
        [Conditional("DEBUG")]
        private void DebugAssertDoNotBlockUiThread(IMethodInvocation input)
        {
            if (System.Windows.Threading.Dispatcher.FromThread(System.Threading.Thread.CurrentThread) != null)
            {
                if (Debugger.IsAttached)
                {
                    Debugger.Break();
                }

                MessageBox.Show($"WARNING!!! UI thread is going to be locked.\nThread Name: {System.Threading.Thread.CurrentThread.Name}. Thread Id: {System.Threading.Thread.CurrentThread.ManagedThreadId}\nMethod: {input.MethodBase}");
            }
        }

        public void Dispose()
        {
            locker?.Dispose();
            GC.SuppressFinalize(this);
        }

        public IMethodReturn Invoke(IMethodInvocation input, GetNextHandlerDelegate getNext)
        {
            var getNextInvoke = getNext();
            IMethodReturn message;

            // If authentication was not established, try to establish and repeat original call
            while (true)
            {
                // Blocks while another call is running the login flow.
                locker.Wait();
                message = getNextInvoke(input, getNext);

                if (message.Exception != null)
                {
                    return message;
                }

                var result = message.ReturnValue as OperationResult;

                // Only an OperationResult with status Unauthenticated, under enabled
                // authentication, leads to a login. Exceptions and any other outcome are returned
                // as they are.
                if (result == null || result.Status != OperationStatus.Unauthenticated || !authenticationAdapter.IsAuthenticationEnabled())
                {
                    return message;
                }

                // Only the call for which ResetIfSet returns true runs the login. The others loop
                // back to Wait and repeat their call after it finishes.
                if (locker.ResetIfSet())
                {
                    var isResolve = TryToLogin();
                    // Set again before acting on the outcome, so waiting calls are released in
                    // both cases.
                    locker.Set();
                    if (!isResolve)
                    {
                        break;
                    }
                }
            }

            InjectionContainer.Current.Resolve<IEventStream>().Push(new ForceCloseDialogsMessage());
            return message;
        }

        public int Order { get; set; }
        /// <summary>
        /// Caption and text of the offline confirmation box shown by TryToLogin.
        /// </summary>
        public string DialogTitle { get; set; }
        public string OfflineConfirmation { get; set; }
    }
}
