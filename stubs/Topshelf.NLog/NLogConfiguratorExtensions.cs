// Stand-in for Topshelf.NLog: UseNLog sends the Topshelf stand-in's host log to NLog.
using System;
using NLog;

namespace Topshelf
{
    public static class NLogConfiguratorExtensions
    {
        /// <summary>
        /// Every host message goes to one NLog logger named Topshelf here, unlike Topshelf.NLog,
        /// which gets a logger for each name Topshelf asks for.
        /// </summary>
        public static void UseNLog(this HostConfigurator configurator) => HostLogger.UseLogger(new NLogLogWriter(LogManager.GetLogger("Topshelf")));

        private sealed class NLogLogWriter : LogWriter
        {
            private readonly Logger logger;

            public NLogLogWriter(Logger logger) => this.logger = logger;

            public void Info(string message) => logger.Info(message);

            public void Error(string message, Exception exception) => logger.Error(exception, message);
        }
    }
}
