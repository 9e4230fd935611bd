using System;
using NLog;
using ZentaNor.LorsaZa.Common.Interfaces;

namespace ZentaNor.LorsaZa.Common.Infrastructure
{
    /// <summary>
    /// Writes the exceptions of the ndMail pieces to their log.
    /// </summary>
    public class ExceptionLogger : IExceptionLogger
    {
        private static readonly NLog.Logger Logger = LogManager.GetLogger("ZentaNor.LorsaZa");

        public void Log(Exception exception)
        {
            Logger.Error(exception);
        }
    }
}
