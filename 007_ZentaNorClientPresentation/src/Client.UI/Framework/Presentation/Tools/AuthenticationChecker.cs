using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.Client.Presentation.Tools
{
    public static class AuthenticationChecker
    {
        /// <summary>
        /// Ensures that user is authenticated in ZentaNor and his authentication data is available.
        /// If authentication data is not available – login form is displayed.
        /// If authenticmation process ends with error or this error is discovered during auth process – execution of the actionToExecute is canceled.
        /// </summary>        
        public static IObservable<bool> CheckAuthenticationState(IAuthenticationAdapter authenticationAdapter, ILoginProvider loginProvider, IScheduler asyncSchedulerInstance, IExceptionLogger exceptionLogger, Action actionToExecute = null)
        {
            // The check and actionToExecute both run on the given scheduler, and actionToExecute
            // runs only when authentication succeeded.
            return Observable.Start(() =>
            {
                var reauthenticationCompleted = CheckAuthenticationState(authenticationAdapter, loginProvider);
                if (reauthenticationCompleted)
                {
                    actionToExecute?.Invoke();
                    return true;
                }
                return false;
            }, asyncSchedulerInstance).Catch((Exception exception) =>
            {
                exceptionLogger.Log(exception, true, false);
                return Observable.Return(false);
            });
        }

        public static bool CheckAuthenticationState(IAuthenticationAdapter authenticationAdapter, ILoginProvider loginProvider)
        {
            // If user info already exists, the login form is never shown.
            var userHaveBeenAuthenticated = authenticationAdapter.GetAuthenticatedUserInfo() != null;
            if (userHaveBeenAuthenticated)
                return true;
            // After the login form, success also requires user info to be present, so ShowLogin's
            // result alone never yields true.
            var reAuthenticationWasntEnded = !loginProvider.ShowLogin();
            return reAuthenticationWasntEnded && authenticationAdapter.GetAuthenticatedUserInfo() != null;
        }
    }
}
