/*
 * Exposes DLP rule checks against the echoing service: a check for one envelope, a bulk check over
 * many envelopes, an offline check against several rules, and a query for whether MIP is enabled
 * for a repository. Every method wraps its service call in the same loop. Each attempt traces
 * entry, the trace decorator may handle a failure, the restart-host decorator decides through a
 * RetryContext whether to repeat, and exit is traced once on normal completion. The two CheckRule
 * overloads share a name, and MethodBase.GetCurrentMethod records which one ran.
 */
namespace ZentaNor.Client.AddIn.Dal
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    using DecoratorAddin.Decorators;

    using ZentaNor.Client.AddIn.Dal.EchoingService;
    using ZentaNor.Client.Common.Contracts.Interfaces;
    using ZentaNor.Client.Common.Contracts.Models;
    using ZentaNor.Decorators.Contract;
    using ZentaNor.Rest.Contracts.Enums.V2;
    using ZentaNor.Rest.Contracts.Models;

    public class DlpRuleChecker : EchoingServiceAdapterBase, IDlpRuleChecker
    {
        /// <summary>
        /// This decorator and the one below come lazily from the default decorator factory. Being
        /// static, they are shared by every DlpRuleChecker object.
        /// </summary>
        private static readonly Lazy<ITraceLogCallDecorator> ITraceLogCallDecorator =
            new Lazy<ITraceLogCallDecorator>(DecoratorFactories.DefaultFactory.GetDecorator<ITraceLogCallDecorator>);

        private static readonly Lazy<IRestartHostDecorator> IRestartHostDecorator =
            new Lazy<IRestartHostDecorator>(DecoratorFactories.DefaultFactory.GetDecorator<IRestartHostDecorator>);

        public DlpRuleChecker(IEnvironmentHelper environmentHelper)
            : base(environmentHelper)
        {
        }

        /// <summary>
        /// When repositoryId is omitted, null goes both into the traced argument array and to the
        /// service. If the first attempt fails and the trace decorator handles it, the caller gets
        /// the default OperationResult value.
        /// </summary>
        public OperationResult<DlpRuleCheckResult> CheckRule(EnvelopeIdDescription envelopeId, DlpRules rule, string repositoryId = null)
        {
            OperationResult<DlpRuleCheckResult> executionResult = default(OperationResult<DlpRuleCheckResult>);
            CallInformation callInformation = new CallInformation { Instance = this, Method = MethodBase.GetCurrentMethod(), MethodArguments = new object[] { envelopeId, rule, repositoryId } };
            RetryContext retryContext = new RetryContext();
            bool shouldRetry;
            do
            {
                System.Exception exception = null;
                try
                {
                    try
                    {
                        ITraceLogCallDecorator.Value.OnEntry(callInformation);
                        // The lambda captures the method's arguments, so every retry sends the
                        // same envelope, rule and repository.
                        executionResult = CallServiceWithResult(client => client.CheckRule(envelopeId, rule, repositoryId));
                    }
                    catch (System.Exception e)
                    {
                        exception = e;

                        bool handled = ITraceLogCallDecorator.Value.OnException(callInformation, exception);
                        if (!handled)
                        {
                            throw;
                        }
                    }
                }
                catch (System.Exception e)
                {
                    exception = e;
                    retryContext.Exception = exception;
                    // After a throw, executionResult still holds whatever an earlier attempt
                    // assigned, or its default on the first attempt. The retry context receives
                    // that stale value.
                    retryContext.ExecutionResult = executionResult;
                    shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
                    if (shouldRetry)
                    {
                        continue;
                    }

                    throw;
                }

                retryContext.Exception = exception;
                retryContext.ExecutionResult = executionResult;
                // ShouldRetry is asked even after a success. If it returns true, the service is
                // called again and executionResult is overwritten.
                shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
            }
            while (shouldRetry);

            ITraceLogCallDecorator.Value.OnExit(callInformation, executionResult);
            return executionResult;
        }

        /// <summary>
        /// In the bulk variant, envelopeIds is turned into a list inside the service delegate. Each
        /// attempt therefore enumerates the sequence again, and a lazy sequence yields whatever it
        /// produces at that moment. The trace records the caller's sequence as passed, not the
        /// list.
        /// </summary>
        public OperationResult<BulkDlpRuleCheckResult> CheckRule(IEnumerable<EnvelopeIdDescription> envelopeIds, DlpRules rule, string repositoryId = null)
        {
            OperationResult<BulkDlpRuleCheckResult> executionResult = default(OperationResult<BulkDlpRuleCheckResult>);
            CallInformation callInformation = new CallInformation { Instance = this, Method = MethodBase.GetCurrentMethod(), MethodArguments = new object[] { envelopeIds, rule, repositoryId } };
            RetryContext retryContext = new RetryContext();
            bool shouldRetry;
            do
            {
                System.Exception exception = null;
                try
                {
                    try
                    {
                        ITraceLogCallDecorator.Value.OnEntry(callInformation);
                        executionResult = CallServiceWithResult(client => client.BulkCheckRule(envelopeIds.ToList(), rule, repositoryId));
                    }
                    catch (System.Exception e)
                    {
                        exception = e;

                        bool handled = ITraceLogCallDecorator.Value.OnException(callInformation, exception);
                        if (!handled)
                        {
                            // Unhandled failures go to the outer catch for the retry decision.
                            // This includes failures thrown by OnEntry before the service is
                            // reached.
                            throw;
                        }
                    }
                }
                catch (System.Exception e)
                {
                    exception = e;
                    retryContext.Exception = exception;
                    retryContext.ExecutionResult = executionResult;
                    shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
                    if (shouldRetry)
                    {
                        continue;
                    }

                    throw;
                }

                retryContext.Exception = exception;
                retryContext.ExecutionResult = executionResult;
                shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
            }
            while (shouldRetry);

            ITraceLogCallDecorator.Value.OnExit(callInformation, executionResult);
            return executionResult;
        }

        /// <summary>
        /// rules arrives as a params array. A call with no rules gives an empty array, which
        /// becomes an empty list for the service. An explicit null array makes ToList throw when
        /// the delegate runs. The trace stores the whole array as a single argument.
        /// </summary>
        public OperationResult<DlpRuleCheckResult> CheckRulesOffline(EnvelopeIdDescription envelopeId, params DlpRules[] rules)
        {
            OperationResult<DlpRuleCheckResult> executionResult = default(OperationResult<DlpRuleCheckResult>);
            CallInformation callInformation = new CallInformation { Instance = this, Method = MethodBase.GetCurrentMethod(), MethodArguments = new object[] { envelopeId, rules } };
            RetryContext retryContext = new RetryContext();
            bool shouldRetry;
            do
            {
                System.Exception exception = null;
                try
                {
                    try
                    {
                        ITraceLogCallDecorator.Value.OnEntry(callInformation);
                        executionResult = CallServiceWithResult(client => client.CheckRulesOffline(envelopeId, rules.ToList()));
                    }
                    catch (System.Exception e)
                    {
                        exception = e;

                        bool handled = ITraceLogCallDecorator.Value.OnException(callInformation, exception);
                        if (!handled)
                        {
                            throw;
                        }
                    }
                }
                catch (System.Exception e)
                {
                    exception = e;
                    retryContext.Exception = exception;
                    retryContext.ExecutionResult = executionResult;
                    shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
                    if (shouldRetry)
                    {
                        continue;
                    }

                    throw;
                }

                retryContext.Exception = exception;
                retryContext.ExecutionResult = executionResult;
                shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
            }
            while (shouldRetry);

            ITraceLogCallDecorator.Value.OnExit(callInformation, executionResult);
            return executionResult;
        }

        /// <summary>
        /// This returns false, with no exception, when the first attempt fails and the trace
        /// decorator handles it, because executionResult starts at default(bool).
        /// </summary>
        public bool IsMipEnabled(string repositoryId)
        {
            bool executionResult = default(bool);
            CallInformation callInformation = new CallInformation { Instance = this, Method = MethodBase.GetCurrentMethod(), MethodArguments = new object[] { repositoryId } };
            RetryContext retryContext = new RetryContext();
            bool shouldRetry;
            do
            {
                System.Exception exception = null;
                try
                {
                    try
                    {
                        ITraceLogCallDecorator.Value.OnEntry(callInformation);
                        executionResult = CallServiceWithResult(client => client.IsMipEnabled(repositoryId));
                    }
                    catch (System.Exception e)
                    {
                        exception = e;

                        bool handled = ITraceLogCallDecorator.Value.OnException(callInformation, exception);
                        if (!handled)
                        {
                            throw;
                        }
                    }
                }
                catch (System.Exception e)
                {
                    exception = e;
                    retryContext.Exception = exception;
                    retryContext.ExecutionResult = executionResult;
                    shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
                    if (shouldRetry)
                    {
                        continue;
                    }

                    throw;
                }

                retryContext.Exception = exception;
                retryContext.ExecutionResult = executionResult;
                shouldRetry = IRestartHostDecorator.Value.ShouldRetry(callInformation, retryContext);
            }
            while (shouldRetry);

            // OnExit receives the last value assigned to executionResult. That is the most recent
            // successful result, or the default if every attempt failed and each failure was
            // handled.
            ITraceLogCallDecorator.Value.OnExit(callInformation, executionResult);
            return executionResult;
        }
    }
}
