/*
 * Decides whether an extensibility call that came back Unauthenticated should be retried,
 * coordinating login per extensibility instance. An id taken from logical call-context data keys a
 * ManualResetEventSlim in a concurrent dictionary. The first thread to reset that event pushes an
 * ExtensibilityLoginRequireMessage and waits, while other threads of the same id wait on the
 * event. The login answer then decides between retrying, giving up, or relabelling the result
 * ServerUnavailable.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.Remoting.Messaging;
using System.Threading;
using DecoratorAddin.Decorators;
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
    public class ExtensibilityOperationUnauthenticatedDecorator : IExtensibilityOperationUnauthenticatedDecorator
	{
		private readonly IAuthenticationAdapter authenticationAdapter;
		/// <summary>
		/// Entries are added on first use of an id and are never removed here, so each event lives
		/// until Dispose disposes it.
		/// </summary>
		private readonly ConcurrentDictionary<string, ManualResetEventSlim> extensibilityInstancesLocks;
		private IEventStream extensibilityEvents;

		public ExtensibilityOperationUnauthenticatedDecorator(IAuthenticationAdapter authenticationAdapter, IEventStream extensibilityEvents)
		{
			this.authenticationAdapter = authenticationAdapter;
			this.extensibilityEvents = extensibilityEvents;
			this.extensibilityInstancesLocks = new ConcurrentDictionary<string, ManualResetEventSlim>();
		}

		public int Order { get; set; }

		public IEventStream ExtensibilityEventsStream
		{
			get => extensibilityEvents;
			set => extensibilityEvents = value;
		}

		public void Dispose()
		{
			foreach (var handle in extensibilityInstancesLocks)
			{
				handle.Value.Dispose();
			}

			GC.SuppressFinalize(this);
		}

		public bool ShouldRetry(CallInformation callInfo, RetryContext retryContext)
		{
			var area = (callInfo.Instance as IAreaAwareClass)?.DecoratorArea;
			if (area != DecoratorArea.Extensibility)
			{
				return false;
			}

			// each extensibility instance have a unique instance id, that in turn is used as a key for retrieving
			// a ManualResetEvent specific to that instance.

			var instance3rdPartyId = (string)CallContext.LogicalGetData("3dPartyInstanceId");
			if (string.IsNullOrEmpty(instance3rdPartyId))
			{
				// Only extensibility-area calls reach this check, and they must run with the id in
				// the logical call context; otherwise the retry decision throws.
				throw new InvalidOperationException("Extensibility id is empty");
			}

			// New events start set, so the first caller for an id passes Wait without blocking.
			var instanceLocker = extensibilityInstancesLocks.GetOrAdd(instance3rdPartyId, x => new ManualResetEventSlim(true));

			// wait for other threads from the same 3rd party instance to complete login
			instanceLocker.Wait();

			var operation = retryContext.ExecutionResult as OperationResult;
			if (retryContext.Exception != null || operation == null || operation.Status != OperationStatus.Unauthenticated || !this.authenticationAdapter.IsAuthenticationEnabled())
			{
				return false;
			}

			if (instanceLocker.ResetIfSet())
			{
				// this instance is the first instance failed with unauthenticated - notify the extensibility login
				using (ManualResetEventSlim notifierLocker = new ManualResetEventSlim(false))
				{
					var msg = new ExtensibilityLoginRequireMessage(notifierLocker, instance3rdPartyId);
					this.ExtensibilityEventsStream.Push(msg);
					// This blocks until the handler of msg sets notifierLocker. Only after that is
					// instanceLocker set again, which releases the other threads of this instance.
					notifierLocker.Wait();
					var authenticationEnabled = msg.GetAuthenticationEnabled();
					instanceLocker.Set();

					if (!authenticationEnabled.HasValue)
					{
						// The status is changed on the returned result object itself, so the
						// caller sees ServerUnavailable instead of Unauthenticated.
						operation.Status = OperationStatus.ServerUnavailable;
						return false;
					}
					if (!authenticationEnabled.Value)
					{
						return false;
					}
				}
			}

			// Threads that waited while another thread handled login also reach here, and they
			// retry without requesting login themselves.
			return true;
		}
	}
}
