/*
 * Exposes save-as dialog settings to the client. SecurityTemplatesVisibilitySetting queries the
 * echoing service through the base class on every read, with no tracing. The other members bracket
 * their body with the trace decorator's OnEntry, OnException and OnExit. There is no retry loop
 * here: a handled exception simply lets the method continue to OnExit.
 */
using System;
using System.Reflection;
using DecoratorAddin.Decorators;
using ZentaNor.Client.AddIn.Dal.EchoingService;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Decorators.Contract;

namespace ZentaNor.Client.AddIn.Dal
{
    public class SaveAsDialogVisualSettings : EchoingServiceAdapterBase, ISaveAsDialogVisualSettings
    {
        public SaveAsDialogVisualSettings(IEnvironmentHelper environmentHelper) : base(environmentHelper)
        {
        }

        /// <summary>
        /// Each read calls CallServiceWithResult again and nothing is cached, so two reads can
        /// return different values.
        /// </summary>
        public bool SecurityTemplatesVisibilitySetting =>
            CallServiceWithResult(service => service.GetSecurityTemplatesVisibilitySetting());

        public object GetDefaultValue(string settingName)
        {
            object retVal = default(object);
            var callInfo = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { settingName }
            };

            // OnEntry sits inside the try so that a failure in the trace decorator itself is
            // passed to OnException; if that call reports it handled, execution continues to
            // OnExit and the default result is returned.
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

            // Reached on success or after a handled exception; an unhandled exception is rethrown
            // and skips OnExit.
            ITraceLogCallDecorator.Value.OnExit(callInfo, retVal);
            return retVal;
        }

        public bool IsReadOnlySettings(string settingName)
        {
            bool retVal = default(bool);
            var callInfo = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { settingName }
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

            ITraceLogCallDecorator.Value.OnExit(callInfo, retVal);
            return retVal;
        }

        public void Reload()
        {
            // callInfo is built before the try so that OnException and OnExit can use it even when
            // OnEntry throws.
            var callInfo = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { }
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

            // Methods that return nothing pass null as the result to OnExit.
            ITraceLogCallDecorator.Value.OnExit(callInfo, null);
        }

        public void Save()
        {
            var callInfo = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { }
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
        /// Although declared after the methods, this static field initializer runs before any
        /// instance method can execute; the decorator itself is resolved only on the first Value
        /// access.
        /// </summary>
        private static Lazy<ITraceLogCallDecorator> ITraceLogCallDecorator =
            new Lazy<ITraceLogCallDecorator>(DecoratorFactories.DefaultFactory.GetDecorator<ITraceLogCallDecorator>);
    }
}
