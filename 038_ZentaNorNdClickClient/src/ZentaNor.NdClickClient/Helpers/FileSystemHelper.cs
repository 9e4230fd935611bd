/*
 * Finds the application Windows associates with a file through shell32 FindExecutable and sorts it
 * into Acrobat, Word or other by substring match. It can also check whether a windowed process of
 * that app runs under the current user. Separately, it keeps an in-memory set of printed batch
 * keys that expire after a set number of seconds, pruned on each lookup or insert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Security.Principal;

using System.Runtime.InteropServices;

namespace ZentaNor.NdClickClient.Helpers
{
    internal class FileSystemHelper
    {
        private const string PART_OF_DATA = "PART_OF_DATA_PLACEHOLDER";

        [DllImport("shell32.dll", EntryPoint = "FindExecutable")]
        private static extern IntPtr FindExecutableA(String lpFile, String lpDirectory, [Out] StringBuilder lpResult);

        public static string GetExecutableAppPath(string filePath)
        {
            StringBuilder executablePath = new StringBuilder(1024);

            // A return value below 32 counts as failure, so the caller gets an empty string
            // instead of whatever is in the buffer.
            if (FindExecutableA(filePath, string.Empty, executablePath).ToInt64() >= 32)
                return executablePath.ToString();
            return string.Empty;
        }

        private static List<string> AcrobatExeFiles = new List<String>
        {
            "AcroRd32",
            "AcroRd64",
            "Acrobat"
        };

        private static List<string> WinwordExeFiles = new List<String>
        {
            "WINWORD"
        };

        public static AssociatedFileApp GetAssociatedFileApp(String filePath)
        {
            string app = GetExecutableAppPath(filePath).ToLower();

            // Acrobat is tested first, so a path that matches both lists counts as Acrobat; an
            // empty path matches neither and gives Other.
            if (AcrobatExeFiles.Any(k => app.Contains(k.ToLower())))
                return AssociatedFileApp.Acrobat;
            if (WinwordExeFiles.Any(k => app.Contains(k.ToLower())))
                return AssociatedFileApp.MicrosoftWord;
            return AssociatedFileApp.Other;
        }

        public static List<string> GetExeFilesfromAssociatedFileApp(AssociatedFileApp associatedFileApp)
        {
            switch (associatedFileApp)
            {
                case AssociatedFileApp.Acrobat:
                    // The shared static list itself is returned, so callers see the same instance;
                    // Other returns null.
                    return AcrobatExeFiles;
                case AssociatedFileApp.MicrosoftWord:
                    return WinwordExeFiles;
                default:
                    return null;
            }
        }

        public static bool IsTheProcessWithUIRunning(AssociatedFileApp associatedFileApp)
        {

            var user = WindowsIdentity.GetCurrent().Name;
            Process[] processlist = Process.GetProcesses();
            // Only Acrobat or MicrosoftWord work here, because Other gives a null list and Select
            // would throw.
            var listWithFileNames = GetExeFilesfromAssociatedFileApp(associatedFileApp)
                .Select(p => p.ToLower()).ToList();

            // ProcessName carries no ".exe", so it must equal a list entry exactly, and only
            // processes with a main window are counted.
            IEnumerable<Process> processCollection = processlist.Where(k => k.MainWindowHandle != IntPtr.Zero && listWithFileNames.Contains(k.ProcessName.ToLower()));
            return ProcessHelper.IsUserOwnerOfAnyProcess(user, processCollection.ToList());
        }

        private const int PrintedFilesBatchesStorageTime = 60;

        private static Dictionary<string, DateTime> PrintedFilesBatches = new Dictionary<string, DateTime>();
        private static void CleanupPrintedBatch()
        {
            // Builds a new dictionary that keeps only the entries whose expiry is still in the
            // future.
            PrintedFilesBatches = PrintedFilesBatches.Where(k => k.Value > DateTime.Now)
                        .ToDictionary(k => k.Key, k => k.Value);
        }
        public static bool PrintedBatchExists(string batch)
        {
            CleanupPrintedBatch();
            return PrintedFilesBatches.Where(k => k.Key == batch).Any();
        }

        public static void SetPrintedBatch(string batch)
        {
            CleanupPrintedBatch();
            // A batch stored at time t expires at t + 60 s; storing the same key again before then
            // makes Add throw.
            PrintedFilesBatches.Add(batch, DateTime.Now.AddSeconds(PrintedFilesBatchesStorageTime));
        }

        public static String GetPartOfData()
        {
            // Joins a fixed prefix to the constant above.
            return "DATA_PLACEHOLDER_" + PART_OF_DATA;
        }
    }
}
