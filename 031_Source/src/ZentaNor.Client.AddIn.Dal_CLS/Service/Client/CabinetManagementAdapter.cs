/*
 * Exposes cabinet, workspace, profile and template operations of a remote service as calls that
 * return OperationResult values. Each public method captures its own MethodBase and argument
 * values, wraps the service client call made through the base class's CallServiceWithResult in a
 * lambda, and passes both to InvokeDecorated. InvokeDecorated runs that lambda inside four layers
 * of static decorators shared by every instance. Trace logging surrounds each attempt, a
 * restart-host retry loop repeats attempts, and an unauthenticated retry loop repeats that loop.
 * Outermost, a connection-issue handler may turn a final exception into a returned result.
 */
namespace ZentaNor.Client.AddIn.Dal
{
	using System;
	using System.Collections.Generic;
    using System.Reflection;

    using ZentaNor.Client.Common.Contracts.Enums;
    using ZentaNor.Client.Common.Contracts.Interfaces;
	using ZentaNor.Client.Common.Contracts.Models;


	using ZentaNor.Rest.Contracts.Models;
	using Rest.Contracts.Models.V1;
    using System.Collections.Concurrent;
    using ZentaNor.Decorators.Contract;
    using ZentaNor.Decorators.Contract.DecoratorFactories;

    using ZentaNor.Rest.Contracts.Models.V2;

    using DecoratorAddin.Decorators;
    using NdSecurityTemplate = ZentaNor.Rest.Client.DTO.NdSecurityTemplate;

    public class CabinetManagementAdapter : EchoingServiceAdapterBase, ICabinetManagementAdapter, IAreaAwareClass
	{
        /// <summary>
        /// Each decorator is resolved from DefaultFactory on first use and then shared by every
        /// instance; Lazy&lt;T&gt; in its default mode runs the factory at most once, even on
        /// concurrent first access. This one is the outermost layer and decides whether an
        /// exception escaping both retry loops is rethrown.
        /// </summary>
        private static readonly Lazy<IOperationConnectionIssueDecorator> OperationConnectionIssueDecorator =
            new Lazy<IOperationConnectionIssueDecorator>(DefaultFactory.GetDecorator<IOperationConnectionIssueDecorator>);

        /// <summary>
        /// Decides whether the whole restart-host loop runs again after it finishes or throws.
        /// </summary>
        private static readonly Lazy<IOperationUnauthenticatedDecorator> OperationUnauthenticatedDecorator =
            new Lazy<IOperationUnauthenticatedDecorator>(DefaultFactory.GetDecorator<IOperationUnauthenticatedDecorator>);

        /// <summary>
        /// Decides whether a single attempt is repeated, judging from the exception and result
        /// stored in its RetryContext.
        /// </summary>
        private static readonly Lazy<IRestartHostDecorator> RestartHostDecorator =
            new Lazy<IRestartHostDecorator>(DefaultFactory.GetDecorator<IRestartHostDecorator>);

        /// <summary>
        /// Innermost layer: OnEntry runs before every attempt, retries included, while OnExit runs
        /// once, after the final result.
        /// </summary>
        private static readonly Lazy<ITraceLogCallDecorator> TraceLogCallDecorator =
            new Lazy<ITraceLogCallDecorator>(DefaultFactory.GetDecorator<ITraceLogCallDecorator>);

		public OperationResult<NdDirectoryMetadata> GetProfileAttributes(StorageItemInfo model, bool loadDefaultings = false)
        {
            // GetCurrentMethod is evaluated here rather than inside the lambda, so decorators
            // receive GetProfileAttributes itself; the argument array follows parameter order. The
            // lambda runs only when InvokeDecorated calls it, possibly several times.
            return InvokeDecorated(MethodBase.GetCurrentMethod(), new object[] { model, loadDefaultings }, () =>
                CallServiceWithResult((client) =>
                {
                    return client.GetProfileAttributes(model, loadDefaultings);
                }));
        }

        public OperationResult<NdDirectoryMetadata> GetEmailProfileAttributes(StorageItemInfo model, bool loadDefaultings = false)
        {
            return InvokeDecorated(MethodBase.GetCurrentMethod(), new object[] { model, loadDefaultings }, () =>
                CallServiceWithResult((client) =>
                {
                    return client.GetEmailProfileAttributes(model, loadDefaultings);
                }));
        }

        public OperationResult<StorageItemInfo> AddWorkspaceToFavorites(string cabinetId, string parentAttributeValue, string childAttributeValue = null)
        {
            // Same wrapping; childAttributeValue is passed on as null when omitted, both to the
            // decorators and to the client.
            return InvokeDecorated(MethodBase.GetCurrentMethod(), new object[] { cabinetId, parentAttributeValue, childAttributeValue }, () =>
                CallServiceWithResult((client) =>
                {
                    return client.AddWorkspaceToFavorites(cabinetId, parentAttributeValue, childAttributeValue);
                }));
        }

        public OperationResult AddWorkspaceToRecent(string cabinetId, string workspaceId, string operationId = null)
        {
            // operationId defaults to null and reaches the decorators and the client unchanged.
            return InvokeDecorated(MethodBase.GetCurrentMethod(), new object[] { cabinetId, workspaceId, operationId }, () =>
                CallServiceWithResult((client) =>
                {
                    return client.AddWorkspaceToRecent(cabinetId, workspaceId, operationId);
                }));
        }

        public OperationResult<StorageItemInfo> AddWorkspaceToRecentByProfile(string cabinetId, string parentAttributeValue, string childAttributeValue = null, string operationId = null)
        {
            return InvokeDecorated(MethodBase.GetCurrentMethod(), new object[] { cabinetId, parentAttributeValue, childAttributeValue, operationId }, () =>
                CallServiceWithResult((client) =>
                {
                    return client.AddWorkspaceToRecentByProfile(cabinetId, parentAttributeValue, childAttributeValue, operationId);
                }));
        }

        public OperationResult<CabinetInfo> GetCabinetInfo(string id)
        {
            return InvokeDecorated(MethodBase.GetCurrentMethod(), new object[] { id }, () =>
                CallServiceWithResult((client) =>
                {
                    return client.GetCabinetInfo(id);
                }));
        }

        public OperationResult<CabinetMetadata> GetCabinetMetadata(string id)
        {
            return InvokeDecorated(MethodBase.GetCurrentMethod(), new object[] { id }, () =>
                CallServiceWithResult((client) =>
                {
                    return client.GetCabinetMetadata(id);
                }));
        }

        public OperationResult<NdCabinetSettings> GetCabinetSettings(string cabinetId)
        {
            return InvokeDecorated(MethodBase.GetCurrentMethod(), new object[] { cabinetId }, () =>
                CallServiceWithResult((client) =>
                {
                    return client.GetCabinetSettings(cabinetId);
                }));
        }

        public OperationResult<ShortCabinetMetadata> GetShortCabinetMetadata(string cabinetId)
        {
            return InvokeDecorated(MethodBase.GetCurrentMethod(), new object[] { cabinetId }, () =>
                CallServiceWithResult((client) =>
                {
                    return client.GetShortCabinetMetadata(cabinetId);
                }));
        }

        public OperationResult<List<NdSecurityTemplate>> GetSecurityTemplates(string cabinetId)
        {
            return InvokeDecorated(MethodBase.GetCurrentMethod(), new object[] { cabinetId }, () =>
                CallServiceWithResult((client) =>
                {
                    return client.GetSecurityTemplates(cabinetId);
                }));
        }

        public OperationResult<List<NdProfileTemplate>> GetProfileTemplates(string cabientId)
        {
            // The parameter name cabientId is used as it stands in both the argument array and the
            // client call.
            return InvokeDecorated(MethodBase.GetCurrentMethod(), new object[] { cabientId }, () =>
                CallServiceWithResult((client) =>
                {
                    return client.GetProfileTemplates(cabientId);
                }));
        }

        public OperationResult<NdDocumentInformation> GetItemInfo(string id, StorageItemType storageItemType)
        {
            return InvokeDecorated(MethodBase.GetCurrentMethod(), new object[] { id, storageItemType }, () =>
                CallServiceWithResult((client) =>
                {
                    return client.GetItemInfo(id, storageItemType);
                }));
        }

        public OperationResult<List<DefaultCabinetTemplate>> GetDefaultTemplate(string cabinetId, string operationId = null)
        {
            return InvokeDecorated(MethodBase.GetCurrentMethod(), new object[] { cabinetId, operationId }, () =>
                CallServiceWithResult((client) =>
                {
                    return client.GetDefaultTemplate(cabinetId, operationId);
                }));
        }

        public DecoratorArea DecoratorArea { get; set; }

        /// <summary>
        /// Only forwards the environment helper to the base class; the decorators are static and
        /// need no per-instance setup.
        /// </summary>
        public CabinetManagementAdapter(IEnvironmentHelper environmentHelper)
            : base(environmentHelper)
        {
        }

        private TResult InvokeDecorated<TResult>(MethodBase method, object[] arguments, Func<TResult> call)
        {
            // Starts as default(TResult) and is not reset between attempts, so if the first
            // attempt throws and the exception is swallowed, a method such as GetCabinetInfo
            // returns null.
            TResult result = default(TResult);
            // One instance per call, passed to every decorator hook so all layers see the same
            // target, method and arguments.
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = method,
                MethodArguments = arguments
            };

            Exception exception = null;
            try
            {
                // Created once per call, so the unauthenticated decorator sees the same context
                // across every rerun of the inner loop.
                var unauthenticatedContext = new RetryContext();
                bool retryUnauthenticated;
                do
                {
                    try
                    {
                        // Cleared so an exception from an earlier round is not reported to the
                        // decorators after a later round succeeds.
                        exception = null;
                        // A fresh context for each unauthenticated round, so restart-host retry
                        // state starts over every time that outer loop repeats.
                        var restartHostContext = new RetryContext();
                        bool retryRestartHost;
                        do
                        {
                            try
                            {
                                exception = null;
                                try
                                {
                                    TraceLogCallDecorator.Value.OnEntry(callInformation);
                                    result = call();
                                }
                                catch (Exception ex)
                                {
                                    exception = ex;
                                    // When OnException returns true the exception stays in the
                                    // variable but is not rethrown, so control reaches the
                                    // ShouldRetry check below with exception set and result
                                    // unchanged.
                                    if (!TraceLogCallDecorator.Value.OnException(callInformation, exception))
                                    {
                                        // Rethrowing with throw; keeps the original stack trace
                                        // and passes the exception to the restart-host catch.
                                        throw;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                exception = ex;
                                restartHostContext.Exception = exception;
                                restartHostContext.ExecutionResult = result;
                                retryRestartHost = RestartHostDecorator.Value.ShouldRetry(callInformation, restartHostContext);
                                if (retryRestartHost)
                                {
                                    // In a do-while, continue jumps to the while test;
                                    // retryRestartHost is true, so the attempt runs again.
                                    continue;
                                }

                                // Rethrows to the unauthenticated layer when no restart-host retry
                                // is wanted.
                                throw;
                            }

                            // Reached after success or after a swallowed exception; the decorator
                            // is still asked, so it can request a retry based on a returned result
                            // as well as a thrown one.
                            restartHostContext.Exception = exception;
                            restartHostContext.ExecutionResult = result;
                            retryRestartHost = RestartHostDecorator.Value.ShouldRetry(callInformation, restartHostContext);
                        }
                        while (retryRestartHost);
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                        unauthenticatedContext.Exception = exception;
                        unauthenticatedContext.ExecutionResult = result;
                        // A true answer reruns the whole restart-host loop with a new context;
                        // otherwise the exception moves on to the connection-issue layer.
                        retryUnauthenticated = OperationUnauthenticatedDecorator.Value.ShouldRetry(callInformation, unauthenticatedContext);
                        if (retryUnauthenticated)
                        {
                            continue;
                        }

                        throw;
                    }

                    // As in the inner loop, the unauthenticated decorator is consulted on normal
                    // completion too, with exception null unless trace logging swallowed one.
                    unauthenticatedContext.Exception = exception;
                    unauthenticatedContext.ExecutionResult = result;
                    retryUnauthenticated = OperationUnauthenticatedDecorator.Value.ShouldRetry(callInformation, unauthenticatedContext);
                }
                while (retryUnauthenticated);
            }
            catch (Exception ex)
            {
                exception = ex;
                // Returning true swallows the exception, so execution falls through to OnExit and
                // returns whatever result holds at that point.
                if (!OperationConnectionIssueDecorator.Value.OnException(callInformation, exception))
                {
                    throw;
                }
            }

            // Runs only when no exception escaped: connection-issue OnExit first, then trace
            // OnExit, each receiving the final result.
            OperationConnectionIssueDecorator.Value.OnExit(callInformation, result);
            TraceLogCallDecorator.Value.OnExit(callInformation, result);
            return result;
        }
    }
}
