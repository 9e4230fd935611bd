/*
 * Reads a version number from a COM component created by ProgID, and returns null when the
 * component cannot be created or the call fails. GetClientApiVersion holds a lock while it creates
 * the object through ObtainCOMObject, calls ObjectVersion on it late-bound, and passes it to
 * ReleaseCOMObject in a finally block. Each call therefore works on a fresh instance, and that
 * instance is released before the next caller can create one.
 */
using ZentaNor.Client.Common.Interfaces;

using System;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.Dal
{
    public class DradaZoAPI : IDradaZoAPI
    {
        #region Private consts

        private const string COM_OBJECT_NAME = "ND.ActiveDoc";
        #endregion

        private readonly IExceptionLogger exceptionLogger;

        /// <summary>
        /// Runs two collect-and-finalize passes before FinalReleaseComObject, so wrappers waiting
        /// on finalization are processed before every runtime reference to the COM object is
        /// dropped. A null argument is ignored.
        /// </summary>
        private void ReleaseCOMObject(dynamic value)
        {
            if (value != null)
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
                GC.WaitForPendingFinalizers();
                Marshal.FinalReleaseComObject(value);
            }
        }

        private object ObtainCOMObject()
        {
            return Type.GetTypeFromProgID(COM_OBJECT_NAME).NullCheck(
                o => Activator.CreateInstance(o),
                default(object));
        }
        
        private readonly object locker = new object();

        public DradaZoAPI(IExceptionLogger exceptionLogger)
        {
            this.exceptionLogger = exceptionLogger;
        }

        #region Implementation of DradaZoAPI


        public long? GetClientApiVersion()
        {
            dynamic dradaZoAPIInterface = null;
            long? ndVersion;

            lock (locker)
            {
                try
                {
                    dradaZoAPIInterface = ObtainCOMObject();

                    if (dradaZoAPIInterface == null)
                    {
                        ndVersion = null;
                        return ndVersion;
                    }

                    // This is a late-bound call: a missing member, or a result that cannot convert
                    // to long, throws and ends up in the catch block below.
                    long objectVersion = dradaZoAPIInterface.ObjectVersion();
                    ndVersion = objectVersion;
                    return ndVersion;
                }
                catch (Exception ex)
                {
                    exceptionLogger.Log(ex);
                    ndVersion = null;
                    return ndVersion;
                }
                finally
                {
                    ReleaseCOMObject(dradaZoAPIInterface); 
                }
            }
        }

        #endregion
    }
}
