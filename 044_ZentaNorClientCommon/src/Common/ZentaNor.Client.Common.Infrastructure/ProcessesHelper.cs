namespace ZentaNor.Client.Common.Infrastructure
{
    using DecoratorAddin.Attributes;
    using ZentaNor.Client.Common.Contracts;
    using ZentaNor.Client.Common.Contracts.Interfaces;
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Text;

    /// <summary>
    /// Helper to <see cref="System.Diagnostics.Process"/>
    /// </summary>
    public class ProcessesHelper : IProcessesHelper
    {
        #region Constants

        private const int SOk = 0;
        private const int MaxBufferSize = 8000;
        private const NativeMethods.AssocStr AssocCmd = NativeMethods.AssocStr.AssocstrExecutable;
        #endregion Constants
 
        /// <summary>
        /// Run an app with specified arguments.
        /// </summary>
        /// <param name="startInfo">
        /// The start Info.
        /// </param>
        /// <param name="arguments">
        /// The arguments.
        /// </param>
        /// <param name="exitedHandler">
        /// The exited Handler.
        /// </param>
        [Ignore]
        public void StartProcess(ProcessStartInfo startInfo, string arguments, EventHandler exitedHandler)
        {
            startInfo.Arguments = arguments;
            var process = Process.Start(startInfo);
            if (process != null)
            {
                // Exited is raised only when EnableRaisingEvents is true. Process.Start returns
                // null when no new process is started, and then the handler is never attached.
                process.EnableRaisingEvents = true;
                process.Exited += exitedHandler;
            }
        }

        /// <summary>
        /// Run an app with current path as first argument
        /// </summary>
        /// <param name="fileName">
        /// The file name.
        /// </param>
        [Ignore]
        public void StartProcess(string fileName)
        {
            bool runAsAppOpen;
            try
            {
                var fileExists = File.Exists(fileName);
                var extension = Path.GetExtension(fileName);
                // The "Open with" dialog is used only for an existing file that has an extension
                // but no associated executable. A failed association lookup makes
                // GetExtensionExecutablePath throw, which lands in the catch below.
                runAsAppOpen = fileExists && !string.IsNullOrEmpty(extension) && string.IsNullOrEmpty(GetExtensionExecutablePath(extension));
            }
            catch
            {
                // Any failure here, including an extension with no association, falls back to
                // letting the user pick an application.
                runAsAppOpen = true;
            }

            if (runAsAppOpen)
            {
                // OpenAs_RunDLL in shell32 shows the shell's "Open with" dialog for the given
                // path.
                Process.Start("rundll32.exe", "shell32.dll, OpenAs_RunDLL " + fileName);
            }
            else
            {
                Process.Start(fileName);
            }
        }

        /// <inheritdoc/>
        public string GetCurrentProcessFileName()
        {
            return Process.GetCurrentProcess().NullCheck(x => x.MainModule.FileName);
        }

        /// <summary>
        /// Run an app with specified arguments
        /// </summary>
        /// <param name="fileName">
        /// The file name.
        /// </param>
        /// <param name="arguments">
        /// The arguments.
        /// </param>
        [Ignore]
        public void StartProcess(string fileName, string arguments)
        {
            bool executableArgumentExists;
            try
            {
                var extension = Path.GetExtension(fileName);
                // An empty result and a thrown lookup both mean no application is registered for
                // the extension.
                executableArgumentExists = !string.IsNullOrEmpty(GetExtensionExecutablePath(extension));
            }
            catch
            {
                executableArgumentExists = false;
            }

            var info = new ProcessStartInfo
            {
                FileName = fileName,
                Arguments = arguments
            };
            if (!executableArgumentExists)
            {
                // The "openas" verb asks the shell to let the user choose the application for an
                // unassociated file.
                info.Verb = "openas";
            }
            Process.Start(info);
        }

        /// <summary>
        /// Run an app with ProcessStartInfo.
        /// </summary>
        /// <param name="startInfo">
        /// The start Info.
        /// </param>
        [Ignore]
        public void StartProcess(ProcessStartInfo startInfo)
        {
            Process.Start(startInfo);
        }

        public string GetExtensionExecutablePath(string extension)
        {
            uint length = MaxBufferSize;
            var sb = new StringBuilder(MaxBufferSize);
            // length goes in as the buffer capacity in characters and is updated by the call. Any
            // result other than S_OK, such as a missing association, throws.
            if (NativeMethods.AssocQueryString(NativeMethods.AssocF.AssocfNone, AssocCmd, extension, null, sb, ref length) != SOk)
            {
                throw new InvalidOperationException(string.Format("Could not determine associated string for extension {0}", extension));
            }
            return sb.ToString();
        }
    }
}
