/*
 * Tells printing code which desktop application opens a file and whether that application is
 * already running with a window for the current user. It also remembers recently printed batch
 * identifiers for 60 seconds. The associated executable is found through the shell's
 * FindExecutable and matched by substring against known Acrobat and Word executable names. The
 * running check reuses those name lists and leaves ownership to ProcessHelper. Batch entries live
 * in a static dictionary that is pruned of expired entries before every lookup or insert.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.Principal;
using System.Text;

namespace ZentaNor.NdClickClient.Helpers
{
    internal class PrintingHelper
    {
        #region Constants
        private const int PrintedFilesBatchesStorageTime = 60;
        #endregion

        #region Fields

        private static readonly List<string> AcrobatExeFiles = new List<string>
        {
            "AcroRd32",
            "AcroRd64",
            "Acrobat"
        };

        private static readonly List<string> WinWordExeFiles = new List<string>
        {
            "WINWORD",
        };

        private static Dictionary<string, DateTime> printedFilesBatches = new Dictionary<string, DateTime>();
        #endregion

        #region Public Methods

        /// <summary>
        /// Finds an executable associated to the file extension passed-in.
        /// </summary>
        /// <param name="lpFile">Name of the file to get the associated executable for (for example "c:\text.txt").</param>
        /// <param name="lpDirectory">Path to the directory to search, if the file name is relative.  Can be passed Nothing to exclude, or "" to use current directory.</param>
        /// <param name="lpResult">String to return the executable name in.  Must be allocated.</param>
        [System.Runtime.InteropServices.DllImport("shell32.dll", EntryPoint = "FindExecutable")]
        private static extern IntPtr FindExecutableA(string lpFile, string lpDirectory,
            [System.Runtime.InteropServices.Out] System.Text.StringBuilder lpResult);

        /// <summary>
        /// Acrobat is tested before Word, and each test is a case-insensitive substring match on
        /// the full executable path, so a path ending in Acrobat.exe matches "Acrobat". An empty
        /// path from a failed lookup matches nothing and gives Other.
        /// </summary>
        public static AssociatedFileApp GetAssociatedFileApp(string filePath)
        {
            if (AcrobatExeFiles.Any(k =>
                GetExecutableAppPath(filePath).ToLower().Contains(k.ToLower())))
            {
                return AssociatedFileApp.Acrobat;
            }

            if (WinWordExeFiles.Any(k =>
                GetExecutableAppPath(filePath).ToLower().Contains(k.ToLower())))
            {
                return AssociatedFileApp.MicrosoftWord;
            }

            return AssociatedFileApp.Other;
        }

        public static bool IsTheProcessWithUIRunning(AssociatedFileApp associatedFileApp)
        {
            string currentUserName = WindowsIdentity.GetCurrent().Name;
            var processes = Process.GetProcesses();
            var listWithFileNames = GetExeFilesFromAssociatedFileApp(associatedFileApp).Select(p => p.ToLower()).ToList();
            IEnumerable<Process> processesWiUI = processes.Where(k =>
                k.MainWindowHandle != IntPtr.Zero && listWithFileNames.Contains(k.ProcessName.ToLower()));
            return ProcessHelper.IsUserOwnerOfAnyProcess(currentUserName, processesWiUI.ToList());
        }

        public static bool PrintedBatchExists(string batch)
        {
            CleanupPrintedBatch();
            return printedFilesBatches.Where(k => k.Key == batch).Any();
        }

        /// <summary>
        /// Dictionary.Add throws if the batch is still stored, so setting the same batch twice
        /// within 60 seconds fails. A batch set at time t counts as existing until t plus 60
        /// seconds.
        /// </summary>
        public static void SetPrintedBatch(string batch)
        {
            CleanupPrintedBatch();
            printedFilesBatches.Add(batch, DateTime.Now.AddSeconds(PrintedFilesBatchesStorageTime));
        }

        #endregion

        #region Private methods

        private static string GetExecutableAppPath(string filePath)
        {
            StringBuilder result = new StringBuilder(1024);
            // FindExecutable returns a value above 32 on success; a value below 32 is treated as
            // failure and yields an empty path.
            if (FindExecutableA(filePath, string.Empty, result).ToInt64() < 32)
            {
                return string.Empty;
            }
            else
            {
                return result.ToString();
            }
        }

        private static void CleanupPrintedBatch()
        {
            printedFilesBatches = printedFilesBatches.Where(k => k.Value > DateTime.Now).ToDictionary(k => k.Key, k => k.Value);
        }

        private static List<string> GetExeFilesFromAssociatedFileApp(AssociatedFileApp associatedFileApp)
        {
            switch (associatedFileApp)
            {
                case AssociatedFileApp.Acrobat:
                    return AcrobatExeFiles;
                case AssociatedFileApp.MicrosoftWord:
                    return WinWordExeFiles;
                case AssociatedFileApp.Other:
                default:
                    return null;
            }
        }

        #endregion
    }
}
