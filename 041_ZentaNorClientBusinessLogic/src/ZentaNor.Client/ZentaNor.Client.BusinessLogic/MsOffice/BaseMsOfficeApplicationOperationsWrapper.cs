/*
 * Obtains an Office application COM object for callers and wraps it in an MsOfficeApplicationInfo.
 * GetMsApplication first asks the marshal wrapper for the active object registered under the given
 * ProgID and falls back to the caller's factory delegate when none is returned. The
 * isInitializedByOpeningProcess flag records whether the object came from the factory rather than
 * from a running instance. Derived classes supply ProcessName, which is used only when the lookup
 * fails with the not-started error code. Other failures are logged and end in a null result.
 */
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Infrastructure.ObtainDocument;
using ZentaNor.Client.Common.Contracts.Interfaces;
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.BusinessLogic.MsOffice
{
    public abstract class BaseMsOfficeApplicationOperationsWrapper
    {
        private const int MsOfficeApplicationIsNotStartedErrorCode = -2147221021;

        public BaseMsOfficeApplicationOperationsWrapper(
            IExceptionLogger exceptionLogger,
            IMarshalWrapper marshalWrapper)
        {
            this.ExceptionLogger = exceptionLogger;
            this.MarshalWrapper = marshalWrapper;
        }

        /// <summary>
        /// Process names checked after a not-started COM error; if a process with any of these
        /// names is running, no new instance is created and null is returned.
        /// </summary>
        protected abstract string[] ProcessName { get; }

        protected IMarshalWrapper MarshalWrapper { get; private set; }

        protected IExceptionLogger ExceptionLogger { get; private set; }

        protected MsOfficeApplicationInfo GetMsApplication(string applicationProgID, MsOfficeApplication msOfficeApplicationType, Func<object> createApplicationFunc)
        {
            object application = null;
            try
            {
                object activeApplication = MarshalWrapper.GetActiveObject(applicationProgID);
                // A null active object means the factory is called, and that is what sets
                // isInitializedByOpeningProcess to true.
                application = activeApplication ?? createApplicationFunc();
                return new MsOfficeApplicationInfo(
                    isInitializedByOpeningProcess: activeApplication == null,
                    msOfficeApplicationType: msOfficeApplicationType,
                    msOfficeApplicationComObject: application);
            }
            catch (COMException comException)
            {
                // For any COM error other than the not-started code, whatever was obtained is
                // released and the error is logged. If GetActiveObject itself threw, application
                // is still null at this point.
                if (comException.ErrorCode != MsOfficeApplicationIsNotStartedErrorCode)
                {
                    MarshalWrapper.ReleaseComObject(application);
                    this.ExceptionLogger.Log(comException);
                }
                else if (!ProcessName.Any(i => Process.GetProcessesByName(i).Any()))
                {
                    // Not started and no matching process: a new instance is created and flagged
                    // as initialized here. An exception thrown by the factory inside this catch
                    // escapes to the caller, since the sibling catch blocks do not cover it.
                    return new MsOfficeApplicationInfo(true, msOfficeApplicationType, createApplicationFunc());
                }
            }
            catch (Exception ex)
            {
                MarshalWrapper.ReleaseComObject(application);
                this.ExceptionLogger.Log(ex);
            }

            // Reached after a logged failure, or silently when the lookup reported not-started
            // while a ProcessName process was running.
            return null;
        }
    }
}
