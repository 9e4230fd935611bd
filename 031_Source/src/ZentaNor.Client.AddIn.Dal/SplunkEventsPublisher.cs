/*
 * Publishes client telemetry events. Most of them pair a TargetProcessInfo with an event-specific
 * payload. Every method builds a CallInformation with its arguments and brackets its work with the
 * trace decorator. It calls OnEntry and then, where the method forwards the event, a CallService
 * call that passes both values to the matching client operation. Exceptions from either step go to
 * OnException. If it reports them handled, the method returns normally after OnExit, so the caller
 * sees no failure. Otherwise the exception propagates and OnExit is skipped.
 */
using System;
using System.Reflection;
using DecoratorAddin.Decorators;
using ZentaNor.Client.AddIn.Dal.EchoingService;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models.Splunk;
using ZentaNor.Decorators.Contract;
using ZentaNor.EmailManagement.AttachMatch.SplunkModels;

namespace ZentaNor.Client.AddIn.Dal
{
    public class SplunkEventsPublisher : EchoingServiceAdapterBase, ISplunkEventsPublisher
    {
        public SplunkEventsPublisher(IEnvironmentHelper environmentHelper) : base(environmentHelper)
        {
        }

        public void LogException(TargetProcessInfo targetProcessInfo, ExceptionInfo exceptionInfo)
        {
            // MethodArguments lists the parameters in signature order, giving the decorator the
            // same values that the service call receives.
            var callInfo = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { targetProcessInfo, exceptionInfo }
            };

            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInfo);
                // The lambda captures both parameters and forwards them unchanged; what
                // CallService does with the client is left to the base class.
                CallService(client => client.LogExceptionToSplunk(targetProcessInfo, exceptionInfo));
            }
            catch (Exception exception)
            {
                // A handled exception is swallowed here, so a telemetry failure does not reach the
                // caller; an unhandled one is rethrown with its original stack trace.
                var exceptionIsHandled = ITraceLogCallDecorator.Value.OnException(callInfo, exception);
                if (!exceptionIsHandled)
                {
                    throw;
                }
            }

            // Runs after a successful call or a handled exception, with null as the result because
            // the method returns nothing.
            ITraceLogCallDecorator.Value.OnExit(callInfo, null);
        }

        public void LogDeletionFailure(TargetProcessInfo targetProcessInfo, ShellDeletionFailure content)
        {
            var callInfo = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { targetProcessInfo, content }
            };

            try
            {
                // Receives the callInfo built above; any exception it raises is routed to
                // OnException, just as a service failure would be.
                ITraceLogCallDecorator.Value.OnEntry(callInfo);
            }
            catch (Exception exception)
            {
                var exceptionIsHandled = ITraceLogCallDecorator.Value.OnException(callInfo, exception);
                if (!exceptionIsHandled)
                {
                    throw;
                }
            }

            ITraceLogCallDecorator.Value.OnExit(callInfo, null);
        }

        public void LogNewUnofficialVersionCreated(TargetProcessInfo targetProcessInfo, NewUnofficialVersion content)
        {
            // The new-version payload is kept next to the process info in MethodArguments, in the
            // same order as the parameters.
            var callInfo = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] {targetProcessInfo, content}
            };

            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInfo);
            }
            catch (Exception exception)
            {
                var exceptionIsHandled = ITraceLogCallDecorator.Value.OnException(callInfo, exception);
                if (!exceptionIsHandled)
                {
                    throw;
                }
            }

            ITraceLogCallDecorator.Value.OnExit(callInfo, null);
        }

        public void LogLocalBackupFileCreated(TargetProcessInfo targetProcessInfo, LocalBackupFileCreated content)
        {

            var callInfo = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { targetProcessInfo, content }
            };

            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInfo);
                // Sends the backup-file event through the same CallService path as LogException; a
                // failure here is handled exactly like one raised by OnEntry.
                CallService(client => client.LogLocalBackupFileCreated(targetProcessInfo, content));
            }
            catch (Exception exception)
            {
                var exceptionIsHandled = ITraceLogCallDecorator.Value.OnException(callInfo, exception);
                if (!exceptionIsHandled)
                {
                    throw;
                }
            }

            ITraceLogCallDecorator.Value.OnExit(callInfo, null);
        }

        public void LogTimeBenchmarkForAction(TargetProcessInfo targetProcessInfo, TimeBenchmarkContent content)
        {

            // A fresh CallInformation per call keeps each invocation's Method and arguments
            // separate for the decorator.
            var callInfo = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { targetProcessInfo, content }
            };

            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInfo);
                // The benchmark content is passed on as the caller built it; no timing is measured
                // inside this method.
                CallService(client => client.LogTimeBenchmarkForAction(targetProcessInfo, content));
            }
            catch (Exception exception)
            {
                var exceptionIsHandled = ITraceLogCallDecorator.Value.OnException(callInfo, exception);
                if (!exceptionIsHandled)
                {
                    throw;
                }
            }

            ITraceLogCallDecorator.Value.OnExit(callInfo, null);
        }

        public void LogAddinLoadTime(TargetProcessInfo targetProcessInfo, AddinLoadTimeContent content)
        {

            var callInfo = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { targetProcessInfo, content }
            };

            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInfo);
                // The lambda is built per call and captures only this call's arguments, so
                // concurrent calls never share payloads.
                CallService(client => client.LogAddinLoadTime(targetProcessInfo, content));
            }
            catch (Exception exception)
            {
                var exceptionIsHandled = ITraceLogCallDecorator.Value.OnException(callInfo, exception);
                if (!exceptionIsHandled)
                {
                    throw;
                }
            }

            ITraceLogCallDecorator.Value.OnExit(callInfo, null);
        }
        public void LogDocumentOperation(TargetProcessInfo targetProcessInfo, DocumentOperationInfo content)
        {

            var callInfo = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { targetProcessInfo, content }
            };

            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInfo);
            }
            catch (Exception exception)
            {
                var exceptionIsHandled = ITraceLogCallDecorator.Value.OnException(callInfo, exception);
                if (!exceptionIsHandled)
                {
                    throw;
                }
            }

            ITraceLogCallDecorator.Value.OnExit(callInfo, null);
        }

        public void LogUserEnvironmentInfo(TargetProcessInfo targetProcessInfo, UserEnvironmentInfo content)
        {
            // As elsewhere, callInfo exists before the try, so OnException and OnExit always have
            // the method and its arguments even when OnEntry fails.
            var callInfo = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { targetProcessInfo, content }
            };

            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInfo);
            }
            catch (Exception exception)
            {
                var exceptionIsHandled = ITraceLogCallDecorator.Value.OnException(callInfo, exception);
                if (!exceptionIsHandled)
                {
                    throw;
                }
            }

            ITraceLogCallDecorator.Value.OnExit(callInfo, null);
        }

        public void LogEchoFolderInfo(TargetProcessInfo targetProcessInfo, EchoFolderInfo content)
        {
            var callInfo = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { targetProcessInfo, content }
            };

            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInfo);
            }
            catch (Exception exception)
            {
                var exceptionIsHandled = ITraceLogCallDecorator.Value.OnException(callInfo, exception);
                if (!exceptionIsHandled)
                {
                    throw;
                }
            }

            ITraceLogCallDecorator.Value.OnExit(callInfo, null);
        }
        public void LogEmailAttachmentSavingInfo(
            TargetProcessInfo targetProcessInfo, AttachMatchEventContent attachMatchEventContent)
        {

            var callInfo = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { targetProcessInfo, attachMatchEventContent }
            };

            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInfo);
                // Forwards the attachment-saving event to the service operation of the same name;
                // its payload type comes from the AttachMatch Splunk models namespace rather than
                // from the common contracts.
                CallService(client => client.LogEmailAttachmentSavingInfo(targetProcessInfo, attachMatchEventContent));
            }
            catch (Exception exception)
            {
                var exceptionIsHandled = ITraceLogCallDecorator.Value.OnException(callInfo, exception);
                if (!exceptionIsHandled)
                {
                    throw;
                }
            }

            ITraceLogCallDecorator.Value.OnExit(callInfo, null);
        }

        /// <summary>
        /// This is the only method without a TargetProcessInfo; its two interface-typed arguments
        /// are stored in callInfo as given.
        /// </summary>
        public void LogExternalEventInfo(ISplunkEventInfo splunkEventInfo, ISplunkEventData splunkEventData)
        {
            var callInfo = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] {splunkEventInfo, splunkEventData}
            };

            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInfo);
            }
            catch (Exception exception)
            {
                var exceptionIsHandled = ITraceLogCallDecorator.Value.OnException(callInfo, exception);
                if (!exceptionIsHandled)
                {
                    throw;
                }
            }

            ITraceLogCallDecorator.Value.OnExit(callInfo, null);
        }

        /// <summary>
        /// Shared by all publisher instances and resolved from DefaultFactory only when a method
        /// first reads Value.
        /// </summary>
        private static Lazy<ITraceLogCallDecorator> ITraceLogCallDecorator =
            new Lazy<ITraceLogCallDecorator>(DecoratorFactories.DefaultFactory.GetDecorator<ITraceLogCallDecorator>);
    }
}
