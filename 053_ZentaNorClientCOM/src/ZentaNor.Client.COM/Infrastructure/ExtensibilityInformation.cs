/*
 * Reports two version strings to COM clients: a fixed API version, and the version of the
 * process's entry assembly, read afresh on every access.
 */
namespace ZentaNor.Client.COM.Infrastructure
{
    using System.Reflection;
    using System.Runtime.InteropServices;
    using Interfaces;

    [Guid("FBCAED19-B746-4F10-9A79-1EC83F9DE2B3")]
    [ProgId("ZentaNor.ExtensibilityInformation")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IExtensibilityInformation))]
    public class ExtensibilityInformation : StandardOleMarshalObject, IExtensibilityInformation
    {
        private const string API_VERSION = "1.0.0.0";

        public string ApiVersion => API_VERSION;
        /// <summary>
        /// Not cached. Version.ToString joins the defined parts with dots, for example 1.2.3.4.
        /// </summary>
        public string RenviDexVersion => Assembly.GetEntryAssembly().GetName().Version.ToString();
    }
}
