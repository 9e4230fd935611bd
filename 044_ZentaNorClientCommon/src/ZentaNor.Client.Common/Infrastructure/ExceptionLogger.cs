using System;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Contracts.Models.Splunk;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;

#pragma warning disable 618

namespace ZentaNor.Client.Common.Infrastructure
{
	/// <summary>
	/// Logs an exception through its exception handling policy and hands it on to Splunk; a handled exception is also shown to the user.
	/// </summary>
	public class ExceptionLogger : IExceptionLogger
	{
		/// <summary>
		/// Must name a policy in the Enterprise Library configuration, because every public Log
		/// overload passes it.
		/// </summary>
		private const string LogExceptionPolicy = "LogException";

		public ExceptionLogger(IMessageProvider messageProvider, IEventStream globalEvents, IEnvironmentHelper environmentHelper)
		{
			MessageProvider = messageProvider;
			GlobalEvents = globalEvents;
			EnvironmentHelper = environmentHelper;
		}

		protected IMessageProvider MessageProvider { get; }

		protected IEventStream GlobalEvents { get; }

		protected IEnvironmentHelper EnvironmentHelper { get; }

		public static bool IsNdExceptionWithSuppressedHttpStatus(Exception e)
		{
			return ExceptionExtensions.IsNdExceptionWithSuppressedHttpStatus(e);
		}

		public void Process(Action action)
		{
			Process(action, null);
		}

		public void Process(Action action, Action onException)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				Handle(e);
				// Runs only after Handle has returned; a null onException just means there is no
				// follow-up.
				onException?.Invoke();
			}
		}

		public T Process<T>(Func<T> func)
		{
			// On failure the caller gets default(T), for example null for a reference type or 0
			// for int.
			return Process(func, () => default(T));
		}

		public T Process<T>(Func<T> func, Func<T> onException)
		{
			try
			{
				return func();
			}
			catch (Exception e)
			{
				Handle(e);
				return onException();
			}
		}

		public virtual void Handle(Exception e)
		{
			Log(e);
			MessageProvider.ShowError(e);
		}

		public virtual void Log(Exception exception)
		{
			Log(exception, true, false);
		}

		public virtual void Log(Exception e, bool tryPublishToSplunk = true, bool forcePublishToSplunkIgnoreSettings = false)
		{
			Log(e, LogExceptionPolicy, tryPublishToSplunk, forcePublishToSplunkIgnoreSettings);
		}

		protected void Log(Exception e, string policyName, bool tryPublishToSplunk, bool forcePublishToSplunkIgnoreSettings)
		{
			ExceptionPolicy.HandleException(e, policyName);

			// Force wins over both checks; otherwise the caller's flag and the environment setting
			// must both be true.
			if (forcePublishToSplunkIgnoreSettings || (tryPublishToSplunk && EnvironmentHelper.IsSplunkTracingEnabled))
			{
				GlobalEvents.Push(new LogExceptionToSplunkMessage(TargetProcessInfo.GetSnapshot(), new ExceptionInfo(e)));
			}
		}
	}
}
