/*
 * Retries calls that returned Unauthenticated after one login attempt, for calls outside the
 * Extensibility and Background areas. One ManualResetEventSlim, shared by every call on this
 * decorator, gates the work: callers wait on it, and the first to reset it runs TryToLogin.
 * Setting the event in a finally block releases the waiting callers even if login throws. A login
 * attempt that returns false pushes ForceCloseDialogsMessage and stops the retry.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.Remoting.Messaging;
using System.Threading;
using DecoratorAddin.Decorators;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Decorators.Contract;
using ZentaNor.Decorators.Extensions;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Models;

namespace ZentaNor.Decorators
{
	public class OperationUnauthenticatedDecorator : IOperationUnauthenticatedDecorator
	{
		private readonly IAuthenticationAdapter authenticationAdapter;
		private readonly ILoginProvider loginProvider;
		private readonly IEventStream eventStream;
		private readonly ManualResetEventSlim locker;

		public OperationUnauthenticatedDecorator(IAuthenticationAdapter authenticationAdapter, ILoginProvider loginProvider, IEventStream eventStream)
		{
			this.authenticationAdapter = authenticationAdapter;
			this.loginProvider = loginProvider;
			this.eventStream = eventStream;

			locker = new ManualResetEventSlim(true);
		}

		public bool ShouldRetry(CallInformation callInfo, RetryContext retryContext)
		{
			var area = (callInfo.Instance as IAreaAwareClass)?.DecoratorArea;
			if (area == DecoratorArea.Extensibility || area == DecoratorArea.Background)
			{
				return false;
			}

			// While another thread is inside TryToLogin the event is reset, so this blocks until
			// that attempt finishes.
			locker.Wait();

			var operation = retryContext.ExecutionResult as OperationResult;
			if (retryContext.Exception != null || operation == null || operation.Status != OperationStatus.Unauthenticated || !this.authenticationAdapter.IsAuthenticationEnabled())
			{
				return false;
			}

			if (this.ResetIfSet(locker))
			{
				bool result;

				try
				{
					result = this.TryToLogin();
				}
				finally
				{
					locker.Set();
				}

				if (!result)
				{
					this.eventStream.Push(new ForceCloseDialogsMessage());
					return false;
				}
			}

			return true;
		}

		public void Dispose()
		{
			locker?.Dispose();
			GC.SuppressFinalize(this);
		}

		private bool ResetIfSet(ManualResetEventSlim eventSlim)
		{
			lock (eventSlim) // because ManualResetEvent Reset() can not be done atomically, the event slim should be locked for this operation
			{
				var wasSet = eventSlim.IsSet;
				if (wasSet)
				{
					eventSlim.Reset();
				}

				return wasSet;
			}
		}

		/// <summary>
		/// Returns the authentication-enabled flag as it stands after the attempt, and that flag
		/// becomes the retry decision. If authentication is enabled and there is no user name,
		/// ShowLogin returning true disables authentication and yields false. ShowLogin returning
		/// false with still no user name re-reads the flag and pushes OfflineConfirmaitonMessage. A
		/// user name already present yields true without showing login.
		/// </summary>
		private bool TryToLogin()
		{
			var authenticationEnabled = authenticationAdapter.IsAuthenticationEnabled();
			var noUsernameConnected = string.IsNullOrEmpty(authenticationAdapter.GetAuthenticatedUserName());
			if (authenticationEnabled && noUsernameConnected)
			{
				if (loginProvider.ShowLogin(default(IntPtr?), true, false))
				{
					this.authenticationAdapter.DisableAuthentication();
					authenticationEnabled = false;
				}
				else
				{
					// work offline if no one logged in
					noUsernameConnected = string.IsNullOrEmpty(authenticationAdapter.GetAuthenticatedUserName());
					if (noUsernameConnected)
					{
						authenticationEnabled = authenticationAdapter.IsAuthenticationEnabled();
						eventStream.Push(new OfflineConfirmaitonMessage());
					}
				}
			}

			return authenticationEnabled;
		}
	}
}
