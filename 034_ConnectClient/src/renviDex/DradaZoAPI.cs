/*
 * Reads a version number from a COM object created by ProgID, wrapping each method in entry, exit
 * and exception tracing from a shared decorator. GetClientApiVersion takes a lock, creates the
 * object through ObtainCOMObject, calls ObjectVersion on it by late binding, and hands it to
 * ReleaseCOMObject in a finally block. Errors inside the lock are logged and give null. Errors
 * outside it go to the decorator, which decides whether to rethrow.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using DecoratorAddin.Decorators;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Decorators.Contract;

namespace ZentaNor.Client
{
    public class DradaZoAPI : IDradaZoAPI
    {
        /// <summary>
        /// ProgID that ObtainCOMObject looks up to find the COM type to create.
        /// </summary>
        private const string ComObjectName = "ND.ActiveDoc";
        private readonly IExceptionLogger exceptionLogger;
        /// <summary>
        /// Serializes the create, call and release sequence, so each instance holds at most one COM
        /// object at a time.
        /// </summary>
        private readonly object locker = new object();

        public DradaZoAPI(IExceptionLogger exceptionLogger)
        {
            this.exceptionLogger = exceptionLogger;
        }

        private void ReleaseCOMObject(object value)
        {
            var methodBase = MethodBase.GetCurrentMethod();
            CallInformation callInformation = new CallInformation
            {
                Instance = this,
                Method = methodBase,
                MethodArguments = new object[] { value },
            };

            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);

                // Null arrives when ObtainCOMObject produced nothing, and then there is nothing to
                // release.
                if (value != null)
                {
                    // Two collect-and-wait rounds also run finalizers for objects that become
                    // finalizable only after the first round's finalizers have run.
                    GC.Collect();
                    GC.WaitForPendingFinalizers();

                    GC.Collect();
                    GC.WaitForPendingFinalizers();

                    // Sets the wrapper's reference count to zero, so value must not be used after
                    // this.
                    Marshal.FinalReleaseComObject(value);
                }
            }
            catch (Exception ex)
            {
                // The decorator decides whether the exception propagates. If it returns false, the
                // exception is swallowed and OnExit below still runs.
                var mustThrow = ITraceLogCallDecorator.Value.OnException(callInformation, ex);

                if (mustThrow)
                {
                    throw;
                }
            }

            ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        private object ObtainCOMObject()
        {
            object result = null;
            var methodBase = MethodBase.GetCurrentMethod();
            CallInformation callInformation = new CallInformation
            {
                Instance = this,
                Method = methodBase,
                MethodArguments = new object[0],
            };

            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);

                // GetTypeFromProgID returns null when the ProgID is not registered. Otherwise the
                // lambda creates an instance of the found type.
                result = Type.GetTypeFromProgID(ComObjectName)
                    .NullCheck(o => Activator.CreateInstance(o));
            }
            catch (Exception ex)
            {
                var mustThrow = ITraceLogCallDecorator.Value.OnException(callInformation, ex);

                if (mustThrow)
                {
                    throw;
                }
            }

            ITraceLogCallDecorator.Value.OnExit(callInformation, result);

            return result;
        }

        /// <summary>
        /// Static and lazy, so the factory runs once, on first use, and every instance shares the
        /// same decorator.
        /// </summary>
        private static System.Lazy<ZentaNor.Decorators.Contract.ITraceLogCallDecorator>  ITraceLogCallDecorator = new System.Lazy<ITraceLogCallDecorator>(DecoratorFactories.DefaultFactory.GetDecorator<ITraceLogCallDecorator>);

        public long? GetClientApiVersion()
        {
            long? result = null;
            var methodBase = MethodBase.GetCurrentMethod();
            CallInformation callInformation = new CallInformation
            {
                Instance = this,
                Method = methodBase,
                MethodArguments = new object[0],
            };

            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);

                lock (locker)
                {
                    dynamic dynamicObject = null;
                    try
                    {
                        dynamicObject = ObtainCOMObject();
                        if (dynamicObject == null)
                        {
                            result = null;
                        }
                        else
                        {
                            // Resolved at runtime, so a missing method or a return value that
                            // cannot convert to long throws here and is caught below.
                            result = (long)dynamicObject.ObjectVersion();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Failures in creation, the call or the cast become null instead of
                        // propagating to the caller.
                        exceptionLogger.Log(ex, true, false);
                        result = null;
                    }
                    finally
                    {
                        // Runs on success and failure alike, and ReleaseCOMObject skips a null
                        // object.
                        ReleaseCOMObject(dynamicObject);
                    }
                }
            }
            catch (Exception ex)
            {
                var mustThrow = ITraceLogCallDecorator.Value.OnException(callInformation, ex);

                if (mustThrow)
                {
                    throw;
                }
            }

            // Reports null both when no object was obtained and when an exception was swallowed.
            ITraceLogCallDecorator.Value.OnExit(callInformation, result);

            return result;
        }
    }
}
