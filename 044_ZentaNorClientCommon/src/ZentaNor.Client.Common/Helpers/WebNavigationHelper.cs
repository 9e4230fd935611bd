/*
 * Opens a location in an external process, using path as a composite format string whose {0}
 * receives the host name from the echoing service adapter. Any exception from the host lookup, the
 * formatting or the process start is passed to exceptionLogger.Handle.
 */
using System;
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.Client.Common.Helpers
{
    public static class WebNavigationHelper
    {
        public static void GotoNdLocation(IEchoingServiceAdapter echoingServiceAdapter, IProcessesHelper processHelper, IExceptionLogger exceptionLogger, string path)
        {
            try
            {
                string hostName = echoingServiceAdapter.GetHostName();
                processHelper.StartProcess(string.Format(path, hostName));
            }
            catch (Exception exception)
            {
                exceptionLogger.Handle(exception);
            }
        }
    }
}
