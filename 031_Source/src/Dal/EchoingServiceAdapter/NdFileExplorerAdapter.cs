/*
 * Forwards each call to the echoing service method of the same name, through the base class's
 * CallService (no result) or CallServiceWithResult (returns an OperationResult), wrapping every
 * call in a hand-expanded chain of decorators. The void methods run a single retry loop driven by
 * the restart-host decorator, with trace logging around each attempt. The result-returning methods
 * nest three layers: an outer connection-issue handler, a middle retry loop driven by the
 * unauthenticated decorator, and an inner restart-host retry loop around the traced service call.
 * All instances share the decorator objects held in static lazy fields.
 */
using System;
using System.Collections.Generic;
using ZentaNor.Client.AddIn.Dal.EchoingService;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Rest.Contracts.Models;
using DecoratorAddin.Decorators;
using ZentaNor.Decorators.Contract;
using ZentaNor.IoC;

namespace ZentaNor.Client.AddIn.Dal
{
	public partial class NdFileExplorerAdapter : EchoingServiceAdapterBase, INdFileExplorerAdapter, IAreaAwareClass
	{
		/// <summary>
		/// The four decorator fields are static, so every adapter instance shares them; each is
		/// resolved from DecoratorFactories.DefaultFactory only on the first read of its Value, not
		/// when the class loads.
		/// </summary>
		private static Lazy<ITraceLogCallDecorator> ITraceLogCallDecorator = new Lazy<ITraceLogCallDecorator>(() => DecoratorFactories.DefaultFactory.GetDecorator<ITraceLogCallDecorator>());
		/// <summary>
		/// Decides whether the innermost attempt loop in every method runs again.
		/// </summary>
		private static Lazy<IRestartHostDecorator> IRestartHostDecorator = new Lazy<IRestartHostDecorator>(() => DecoratorFactories.DefaultFactory.GetDecorator<IRestartHostDecorator>());
		/// <summary>
		/// Read only by the three methods that return an OperationResult, where it drives the
		/// middle retry loop.
		/// </summary>
		private static Lazy<IOperationUnauthenticatedDecorator> IOperationUnauthenticatedDecorator = new Lazy<IOperationUnauthenticatedDecorator>(() => DecoratorFactories.DefaultFactory.GetDecorator<IOperationUnauthenticatedDecorator>());
		/// <summary>
		/// Has the final say on an exception that escapes both retry loops in the result-returning
		/// methods, and its OnExit also sees the result.
		/// </summary>
		private static Lazy<IOperationConnectionIssueDecorator> IOperationConnectionIssueDecorator = new Lazy<IOperationConnectionIssueDecorator>(() => DecoratorFactories.DefaultFactory.GetDecorator<IOperationConnectionIssueDecorator>());

		/// <summary>
		/// The environment helper goes to EchoingServiceAdapterBase; the event stream is kept in
		/// GlobalEvents.
		/// </summary>
		public NdFileExplorerAdapter(IEventStream globalEvents, IEnvironmentHelper environmentHelper) : base(environmentHelper)
		{
			GlobalEvents = globalEvents;
		}
		/// <summary>
		/// A single retry loop surrounds the traced service call; the restart-host decorator is
		/// consulted after every attempt, whether it succeeded, threw, or had its exception
		/// swallowed by the trace decorator.
		/// </summary>
		public void CopyDocumentIdToClipboard(string id)
		{
			// One CallInformation is built per call and the same instance is passed to every
			// decorator on every attempt.
			var callInformation = new CallInformation()
			{
				Instance = this,
				Method = System.Reflection.MethodBase.GetCurrentMethod(),
				MethodArguments = new object[] { id }
			};

			Exception exception;
			// Created once per call, so ShouldRetry sees the same context object across all
			// attempts and can keep state between them.
			var retryContext = new RetryContext();
			bool shouldRetry;
			do
			{
				try
				{
					// Reset on each attempt so that an attempt that succeeds reports a null
					// exception to ShouldRetry rather than the previous attempt's failure.
					exception = null;
					try
					{
						// OnEntry runs once per attempt, so a call retried twice records three
						// entries but at most one exit.
						ITraceLogCallDecorator.Value.OnEntry(callInformation);
						{
							// The argument is copied into a block-local variable that the lambda
							// captures.
							string id1 = id;
							CallService((EchoingService.IEchoingService client) =>
							{
								client.CopyDocumentIdToClipboard(id1);
							}, null);
						}
					}
					catch (Exception ex)
					{
						exception = ex;
						// When OnException returns true the exception is swallowed here, but it
						// stays in the exception variable and still reaches ShouldRetry through
						// the context below.
						if (!ITraceLogCallDecorator.Value.OnException(callInformation, exception))
						{
							throw;
						}
					}
				}
				catch (Exception ex)
				{
					exception = ex;
					retryContext.Exception = exception;
					retryContext.ExecutionResult = null;
					shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
					if (shouldRetry)
					{
						// In a do-while, continue jumps to the while test, which reads the
						// shouldRetry value just set to true, so a new attempt starts.
						continue;
					}
					// A bare throw rethrows the original exception with its stack trace and skips
					// OnExit.
					throw;
				}
				// Reached after a clean attempt (exception null) or one whose exception the trace
				// decorator swallowed (exception set); ShouldRetry decides between these cases.
				retryContext.Exception = exception;
				retryContext.ExecutionResult = null;
				shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
			} while (shouldRetry);
			// Reached only when the loop ends without an exception escaping, and it runs once
			// however many attempts there were.
			ITraceLogCallDecorator.Value.OnExit(callInformation, null);
		}

		/// <summary>
		/// Same single-loop pipeline as CopyDocumentIdToClipboard, forwarding to the service's
		/// CopyContainerIdToClipboard.
		/// </summary>
		public void CopyContainerIdToClipboard(string id)
		{
			var callInformation = new CallInformation()
			{
				Instance = this,
				Method = System.Reflection.MethodBase.GetCurrentMethod(),
				MethodArguments = new object[] { id }
			};

			Exception exception;
			var retryContext = new RetryContext();
			bool shouldRetry;
			do
			{
				try
				{
					exception = null;
					try
					{
						ITraceLogCallDecorator.Value.OnEntry(callInformation);
						{
							string id1 = id;
							CallService((EchoingService.IEchoingService client) =>
							{
								client.CopyContainerIdToClipboard(id1);
							}, null);
						}
					}
					catch (Exception ex)
					{
						exception = ex;
						if (!ITraceLogCallDecorator.Value.OnException(callInformation, exception))
						{
							throw;
						}
					}
				}
				catch (Exception ex)
				{
					exception = ex;
					retryContext.Exception = exception;
					retryContext.ExecutionResult = null;
					shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
					if (shouldRetry)
					{
						continue;
					}
					throw;
				}
				retryContext.Exception = exception;
				retryContext.ExecutionResult = null;
				shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
			} while (shouldRetry);
			ITraceLogCallDecorator.Value.OnExit(callInformation, null);
		}

		/// <summary>
		/// Same pipeline again; the ids string is passed to the service as one value, unchanged.
		/// </summary>
		public void CopyMultipleDocumentsIdsToClipboard(string ids)
		{
			var callInformation = new CallInformation()
			{
				Instance = this,
				Method = System.Reflection.MethodBase.GetCurrentMethod(),
				MethodArguments = new object[] { ids }
			};

			Exception exception;
			var retryContext = new RetryContext();
			bool shouldRetry;
			do
			{
				try
				{
					exception = null;
					try
					{
						ITraceLogCallDecorator.Value.OnEntry(callInformation);
						{
							string ids1 = ids;
							CallService((EchoingService.IEchoingService client) =>
							{
								client.CopyMultipleDocumentsIdsToClipboard(ids1);
							}, null);
						}
					}
					catch (Exception ex)
					{
						exception = ex;
						if (!ITraceLogCallDecorator.Value.OnException(callInformation, exception))
						{
							throw;
						}
					}
				}
				catch (Exception ex)
				{
					exception = ex;
					retryContext.Exception = exception;
					retryContext.ExecutionResult = null;
					shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
					if (shouldRetry)
					{
						continue;
					}
					throw;
				}
				retryContext.Exception = exception;
				retryContext.ExecutionResult = null;
				shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
			} while (shouldRetry);
			// Passes null as the result because the call has none.
			ITraceLogCallDecorator.Value.OnExit(callInformation, null);
		}

		/// <summary>
		/// Layers from the outside in: connection-issue handler, unauthenticated retry loop,
		/// restart-host retry loop, and then the traced service call. A failure climbs these layers
		/// in turn until one of them swallows it or asks for a retry.
		/// </summary>
		public OperationResult<List<Tuple<string, List<StorageItemInfo>>>> GetHomeContent(string documentTypeFilter)
		{
			// Stays at its default if no attempt ever assigns it, and that default is what gets
			// returned when the connection-issue decorator swallows an early failure.
			OperationResult<List<Tuple<string, List<StorageItemInfo>>>> result = default;
			var callInformation = new CallInformation()
			{
				Instance = this,
				Method = System.Reflection.MethodBase.GetCurrentMethod(),
				MethodArguments = new object[] { documentTypeFilter }
			};

			Exception exception;
			try
			{
				// Spans every iteration of the unauthenticated loop, so that decorator sees one
				// shared context across all its retries.
				RetryContext retryContext2 = new RetryContext();
				bool shouldRetryUnauthenticated;
				do
				{
					try
					{
						exception = null;
						// A fresh inner context is made for each outer iteration, so any
						// restart-host retry state starts over after an unauthenticated retry.
						RetryContext retryContext = new RetryContext();
						bool shouldRetry;
						do
						{
							try
							{
								exception = null;
								try
								{
									ITraceLogCallDecorator.Value.OnEntry(callInformation);
									{
										string documentTypeFilter1 = documentTypeFilter;
										// result is declared outside both loops; if a later
										// attempt throws before this assignment completes, result
										// still holds the earlier attempt's value.
										result = CallServiceWithResult((EchoingService.IEchoingService client) =>
										{
											// The filter is forwarded unchanged and the service's
											// OperationResult becomes the method's result.
											return client.GetHomeContent(documentTypeFilter1);
										}, null);
									}
								}
								catch (Exception ex)
								{
									exception = ex;
									if (!ITraceLogCallDecorator.Value.OnException(callInformation, exception))
									{
										throw;
									}
								}
							}
							catch (Exception ex)
							{
								exception = ex;
								retryContext.Exception = exception;
								// This can be the previous attempt's result or the default, not
								// something produced by the attempt that failed.
								retryContext.ExecutionResult = result;
								shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
								if (shouldRetry)
								{
									continue;
								}
								// The exception escapes to the unauthenticated layer, which may
								// retry the whole inner loop with a fresh restart-host context.
								throw;
							}
							retryContext.Exception = exception;
							retryContext.ExecutionResult = result;
							shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
						} while (shouldRetry);
					}
					catch (Exception ex)
					{
						exception = ex;
						retryContext2.Exception = exception;
						retryContext2.ExecutionResult = result;
						// Receives the exception rethrown by the inner loop, which means the
						// restart-host decorator declined to retry it.
						shouldRetryUnauthenticated = IOperationUnauthenticatedDecorator.Value.ShouldRetry(callInformation, retryContext2);
						if (shouldRetryUnauthenticated)
						{
							continue;
						}
						throw;
					}
					// After the inner loop ends normally, exception holds null or the last
					// exception the trace decorator swallowed, so the unauthenticated decorator
					// can still ask for a retry on a swallowed failure.
					retryContext2.Exception = exception;
					retryContext2.ExecutionResult = result;
					shouldRetryUnauthenticated = IOperationUnauthenticatedDecorator.Value.ShouldRetry(callInformation, retryContext2);
				} while (shouldRetryUnauthenticated);
			}
			catch (Exception ex)
			{
				exception = ex;
				// If this returns true, the exception is dropped and the method carries on to the
				// exit hooks, returning whatever result was last assigned.
				if (IOperationConnectionIssueDecorator.Value.OnException(callInformation, exception)) { }
				else { throw; }
			}
			// The connection-issue exit runs before the trace exit; both are skipped when an
			// exception propagates out of the method.
			IOperationConnectionIssueDecorator.Value.OnExit(callInformation, result);
			ITraceLogCallDecorator.Value.OnExit(callInformation, result);
			return result;
		}

		/// <summary>
		/// Same three-layer pipeline as GetHomeContent, with five arguments forwarded to the
		/// service.
		/// </summary>
		public OperationResult<Tuple<string, List<StorageItemInfo>>> GetRecentlyAccessedDocuments(string documentTypeFilter, bool loadEmailAttributes, SortingInfo sortingInfo, string skiptoken, string operationId)
		{
			OperationResult<Tuple<string, List<StorageItemInfo>>> result = default;
			var callInformation = new CallInformation()
			{
				Instance = this,
				Method = System.Reflection.MethodBase.GetCurrentMethod(),
				MethodArguments = new object[] { documentTypeFilter, loadEmailAttributes, sortingInfo, skiptoken, operationId }
			};

			Exception exception;
			try
			{
				RetryContext retryContext2 = new RetryContext();
				bool shouldRetryUnauthenticated;
				do
				{
					try
					{
						exception = null;
						RetryContext retryContext = new RetryContext();
						bool shouldRetry;
						do
						{
							try
							{
								exception = null;
								try
								{
									ITraceLogCallDecorator.Value.OnEntry(callInformation);
									{
										// All five arguments are copied into block locals that the
										// lambda captures, just as the single argument is in the
										// simpler methods.
										string documentTypeFilter1 = documentTypeFilter;
										bool loadEmailAttributes1 = loadEmailAttributes;
										SortingInfo sortingInfo1 = sortingInfo;
										string skiptoken1 = skiptoken;
										string operationId1 = operationId;
										result = CallServiceWithResult((EchoingService.IEchoingService client) =>
										{
											return client.GetRecentlyAccessedDocuments(documentTypeFilter1, loadEmailAttributes1, sortingInfo1, skiptoken1, operationId1);
										}, operationId1);
									}
								}
								catch (Exception ex)
								{
									exception = ex;
									if (!ITraceLogCallDecorator.Value.OnException(callInformation, exception))
									{
										throw;
									}
								}
							}
							catch (Exception ex)
							{
								exception = ex;
								retryContext.Exception = exception;
								// On a failed attempt the restart-host decorator sees the last
								// successfully assigned result, which may come from an earlier
								// attempt.
								retryContext.ExecutionResult = result;
								shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
								if (shouldRetry)
								{
									continue;
								}
								throw;
							}
							retryContext.Exception = exception;
							retryContext.ExecutionResult = result;
							shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
						} while (shouldRetry);
					}
					catch (Exception ex)
					{
						exception = ex;
						retryContext2.Exception = exception;
						retryContext2.ExecutionResult = result;
						shouldRetryUnauthenticated = IOperationUnauthenticatedDecorator.Value.ShouldRetry(callInformation, retryContext2);
						if (shouldRetryUnauthenticated)
						{
							continue;
						}
						throw;
					}
					retryContext2.Exception = exception;
					retryContext2.ExecutionResult = result;
					shouldRetryUnauthenticated = IOperationUnauthenticatedDecorator.Value.ShouldRetry(callInformation, retryContext2);
				} while (shouldRetryUnauthenticated);
			}
			catch (Exception ex)
			{
				exception = ex;
				// A swallowed failure here still lets the method return normally, possibly with a
				// default or stale result.
				if (IOperationConnectionIssueDecorator.Value.OnException(callInformation, exception)) { }
				else { throw; }
			}
			IOperationConnectionIssueDecorator.Value.OnExit(callInformation, result);
			ITraceLogCallDecorator.Value.OnExit(callInformation, result);
			return result;
		}

		/// <summary>
		/// Identical pipeline to GetRecentlyAccessedDocuments, calling the service's
		/// GetRecentlyOpenedDocuments with the same five arguments and the same operationId
		/// handling.
		/// </summary>
		public OperationResult<Tuple<string, List<StorageItemInfo>>> GetRecentlyOpenedDocuments(string documentTypeFilter, bool loadEmailAttributes, SortingInfo sortingInfo, string skiptoken, string operationId)
		{
			OperationResult<Tuple<string, List<StorageItemInfo>>> result = default;
			var callInformation = new CallInformation()
			{
				Instance = this,
				Method = System.Reflection.MethodBase.GetCurrentMethod(),
				MethodArguments = new object[] { documentTypeFilter, loadEmailAttributes, sortingInfo, skiptoken, operationId }
			};

			Exception exception;
			try
			{
				RetryContext retryContext2 = new RetryContext();
				bool shouldRetryUnauthenticated;
				do
				{
					try
					{
						exception = null;
						RetryContext retryContext = new RetryContext();
						bool shouldRetry;
						do
						{
							try
							{
								exception = null;
								try
								{
									ITraceLogCallDecorator.Value.OnEntry(callInformation);
									{
										string documentTypeFilter1 = documentTypeFilter;
										bool loadEmailAttributes1 = loadEmailAttributes;
										SortingInfo sortingInfo1 = sortingInfo;
										string skiptoken1 = skiptoken;
										string operationId1 = operationId;
										result = CallServiceWithResult((EchoingService.IEchoingService client) =>
										{
											return client.GetRecentlyOpenedDocuments(documentTypeFilter1, loadEmailAttributes1, sortingInfo1, skiptoken1, operationId1);
										}, operationId1);
									}
								}
								catch (Exception ex)
								{
									exception = ex;
									if (!ITraceLogCallDecorator.Value.OnException(callInformation, exception))
									{
										throw;
									}
								}
							}
							catch (Exception ex)
							{
								exception = ex;
								retryContext.Exception = exception;
								retryContext.ExecutionResult = result;
								shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
								if (shouldRetry)
								{
									continue;
								}
								throw;
							}
							retryContext.Exception = exception;
							retryContext.ExecutionResult = result;
							shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
						} while (shouldRetry);
					}
					catch (Exception ex)
					{
						exception = ex;
						retryContext2.Exception = exception;
						retryContext2.ExecutionResult = result;
						shouldRetryUnauthenticated = IOperationUnauthenticatedDecorator.Value.ShouldRetry(callInformation, retryContext2);
						if (shouldRetryUnauthenticated)
						{
							continue;
						}
						throw;
					}
					retryContext2.Exception = exception;
					retryContext2.ExecutionResult = result;
					// The unauthenticated decorator decides here even when the inner loop
					// succeeded; a true answer reruns the whole inner loop.
					shouldRetryUnauthenticated = IOperationUnauthenticatedDecorator.Value.ShouldRetry(callInformation, retryContext2);
				} while (shouldRetryUnauthenticated);
			}
			catch (Exception ex)
			{
				exception = ex;
				if (IOperationConnectionIssueDecorator.Value.OnException(callInformation, exception)) { }
				else { throw; }
			}
			IOperationConnectionIssueDecorator.Value.OnExit(callInformation, result);
			ITraceLogCallDecorator.Value.OnExit(callInformation, result);
			return result;
		}

		/// <summary>
		/// Identical pipeline to GetRecentlyOpenedDocuments, calling the service's
		/// GetRecentlyEditedDocuments.
		/// </summary>
		public OperationResult<Tuple<string, List<StorageItemInfo>>> GetRecentlyEditedDocuments(string documentTypeFilter, bool loadEmailAttributes, SortingInfo sortingInfo, string skiptoken, string operationId)
		{
			OperationResult<Tuple<string, List<StorageItemInfo>>> result = default;
			var callInformation = new CallInformation()
			{
				Instance = this,
				Method = System.Reflection.MethodBase.GetCurrentMethod(),
				MethodArguments = new object[] { documentTypeFilter, loadEmailAttributes, sortingInfo, skiptoken, operationId }
			};

			Exception exception;
			try
			{
				RetryContext retryContext2 = new RetryContext();
				bool shouldRetryUnauthenticated;
				do
				{
					try
					{
						exception = null;
						RetryContext retryContext = new RetryContext();
						bool shouldRetry;
						do
						{
							try
							{
								exception = null;
								try
								{
									ITraceLogCallDecorator.Value.OnEntry(callInformation);
									{
										string documentTypeFilter1 = documentTypeFilter;
										bool loadEmailAttributes1 = loadEmailAttributes;
										SortingInfo sortingInfo1 = sortingInfo;
										string skiptoken1 = skiptoken;
										string operationId1 = operationId;
										// As in the sibling methods, operationId is passed both
										// into the lambda and as CallServiceWithResult's second
										// argument.
										result = CallServiceWithResult((EchoingService.IEchoingService client) =>
										{
											return client.GetRecentlyEditedDocuments(documentTypeFilter1, loadEmailAttributes1, sortingInfo1, skiptoken1, operationId1);
										}, operationId1);
									}
								}
								catch (Exception ex)
								{
									exception = ex;
									if (!ITraceLogCallDecorator.Value.OnException(callInformation, exception))
									{
										throw;
									}
								}
							}
							catch (Exception ex)
							{
								exception = ex;
								retryContext.Exception = exception;
								retryContext.ExecutionResult = result;
								shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
								if (shouldRetry)
								{
									continue;
								}
								throw;
							}
							retryContext.Exception = exception;
							retryContext.ExecutionResult = result;
							shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
						} while (shouldRetry);
					}
					catch (Exception ex)
					{
						exception = ex;
						retryContext2.Exception = exception;
						retryContext2.ExecutionResult = result;
						shouldRetryUnauthenticated = IOperationUnauthenticatedDecorator.Value.ShouldRetry(callInformation, retryContext2);
						if (shouldRetryUnauthenticated)
						{
							continue;
						}
						throw;
					}
					retryContext2.Exception = exception;
					retryContext2.ExecutionResult = result;
					// This is the last retry decision; once both loops stop, control goes to the
					// exit hooks or the connection-issue handler.
					shouldRetryUnauthenticated = IOperationUnauthenticatedDecorator.Value.ShouldRetry(callInformation, retryContext2);
				} while (shouldRetryUnauthenticated);
			}
			catch (Exception ex)
			{
				exception = ex;
				// Returning true hides the failure from the caller, so callers cannot tell a
				// swallowed error from a normal return except through the result.
				if (IOperationConnectionIssueDecorator.Value.OnException(callInformation, exception)) { }
				else { throw; }
			}
			IOperationConnectionIssueDecorator.Value.OnExit(callInformation, result);
			ITraceLogCallDecorator.Value.OnExit(callInformation, result);
			// Returns the last assigned OperationResult, or its default if no attempt produced
			// one.
			return result;
		}
	}
}
