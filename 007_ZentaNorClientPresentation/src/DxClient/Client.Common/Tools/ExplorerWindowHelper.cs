using System;
using System.IO;
using System.Runtime.InteropServices;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Common.Infrastructure.Tracing;

namespace ZentaNor.Client.Presentation.Tools
{
    /// <summary>
    /// This helper allows to get opened Windows Explorer windows and interact with them
    /// </summary>
    public static class ExplorerWindowHelper
    {
        private delegate string ValueDelegate();

        public const string EXPLORER_PROCESS_NAME = "explorer.exe";
        private const string SHELL_APPLICATION_TYPE = "Shell.Application";

        /// <summary>
        /// Probes a dynamic member chain by evaluating it. Only a binder failure counts as
        /// "missing"; any other exception reaches the caller's catch and ends the whole search.
        /// </summary>
        private static bool IsPropertyExists(ValueDelegate method)
        {
            var result = true;
            try
            {
                method();
            }
            catch (Microsoft.CSharp.RuntimeBinder.RuntimeBinderException)
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        ///     Attempts to activate currently opened explorer window with a folder
        /// </summary>
        /// <param name="path">Path of a folder</param>
        /// <returns>A value indicating if explorer window with a given folder is currently opened and activated</returns>
        public static bool TryActivateWindow(string path)
        {
            var isSuccess = false;
            // Create Shell.Application COM object 
            dynamic objShellApp = Activator.CreateInstance(Type.GetTypeFromProgID(SHELL_APPLICATION_TYPE));

            try
            {
                // Get all open explorer windows 
                var objWindows = objShellApp.Windows();
                // Cycle through all found windows
                for (var i = 0; i < objWindows.Count; i++)
                {
                    var windowForIndex = objWindows.Item(i);

                    // Windows without a folder view lack these members; probing skips them instead
                    // of aborting the loop.
                    if (windowForIndex != null &&
                        IsPropertyExists(() => windowForIndex.FullName) &&
                        IsPropertyExists(() => windowForIndex.document.focuseditem.path) &&
                        windowForIndex.document.focuseditem != null)
                    {
                        var windowFullName = (string) windowForIndex.FullName;
                        var windowFocusPath = (string) windowForIndex.document.focuseditem.path;

                        // Matches on the parent folder of the focused file, so a window only
                        // qualifies while a file, not a folder, is focused. "C:\a\b.txt" gives
                        // "C:\a", so a path with a trailing separator never matches.
                        if (File.Exists(windowFocusPath) &&
                            string.Equals(Path.GetFileName(windowFullName), EXPLORER_PROCESS_NAME, StringComparison.OrdinalIgnoreCase) && 
                            string.Equals(Path.GetDirectoryName(windowFocusPath), path, StringComparison.OrdinalIgnoreCase))
                        {
                            // Get the handle of this explorer window
                            var windowHandlePtr = (IntPtr) windowForIndex.hwnd;

                            // SW_RESTORE
                            NativeMethods.ShowWindow(windowHandlePtr, 9);
                            // Restore first so a minimized window is shown before it is brought
                            // forward.
                            NativeMethods.SetForegroundWindow(windowHandlePtr);

                            isSuccess = true;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and reported as false, not rethrown.
                TracingHelper.WriteIfEnabled("Can't activate window with path {0} and error {1}", path, ex.Message);
            }
            finally
            {
                //release the COM object
                Marshal.FinalReleaseComObject(objShellApp);
            }

            return isSuccess;
        }
    }
}
