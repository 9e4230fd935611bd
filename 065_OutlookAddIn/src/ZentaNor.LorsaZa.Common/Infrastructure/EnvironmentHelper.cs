using System;
using System.Configuration;
using System.IO;

namespace ZentaNor.LorsaZa.Common.Infrastructure
{
    /// <summary>
    /// Where the LorsaZa (ndMail) application and the ZentaNor client are, read from the appSettings of the running program.
    /// </summary>
    public static class EnvironmentHelper
    {
        private const string DefaultLorsaZaNamedPipeUri = "net.pipe://localhost/ZentaNor.LorsaZa.Application/LorsaZaCommunicationService";
        private const string LorsaZaApplicationFileName = "ZentaNor.LorsaZa.Application.exe";

        /// <summary>
        /// The address of the LorsaZa application's communication service (setting LorsaZaNamedPipeUri).
        /// </summary>
        public static string LorsaZaNamedPipeUri => ConfigurationManager.AppSettings[nameof(LorsaZaNamedPipeUri)] ?? DefaultLorsaZaNamedPipeUri;

        /// <summary>
        /// The LorsaZa application (setting LorsaZaApplicationPath; by default beside the add-in).
        /// </summary>
        public static string LorsaZaApplicationPath => ConfigurationManager.AppSettings[nameof(LorsaZaApplicationPath)]
                                                      ?? Path.Combine(Path.GetDirectoryName(typeof(EnvironmentHelper).Assembly.Location) ?? string.Empty, LorsaZaApplicationFileName);

        /// <summary>
        /// The ZentaNor client (renviDex) that the LorsaZa application works with (setting EchoingClientPath).
        /// </summary>
        public static string EchoingClientPath => ConfigurationManager.AppSettings[nameof(EchoingClientPath)];

        /// <summary>
        /// Whether the REST calls to the ZentaNor platform are traced (setting IsRestTracingEnabled).
        /// </summary>
        public static bool IsRestTracingEnabled => bool.TryParse(ConfigurationManager.AppSettings[nameof(IsRestTracingEnabled)], out var enabled) && enabled;
    }
}
