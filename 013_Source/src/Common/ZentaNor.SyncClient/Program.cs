/*
 * Starts the sync client and provides a Restart Manager routine that restarts Windows Explorer.
 * Main has two paths. If the command line carries a sign-in response, it hands that response to
 * the authorization provider and exits. Otherwise it runs the app, but only when this is the
 * single running instance. RestartExplorerManager.Restart opens a Restart Manager session and
 * registers the running explorer processes that NativeMethods.FindProcessesWithName finds. It
 * checks the reboot reasons through GetProcessesRestartStatus, then force-closes and restarts
 * those processes. If the restart call fails, it launches explorer.exe itself and polls for it.
 * Everything after registration runs in a try block whose finally ends the session.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using ZentaNor.Authorization.PKCE;
using ZentaNor.Authorization.PKCE.Helpers;
using ZentaNor.SyncClient.Infrastructure;
using ZentaNor.SyncClient.Properties;

namespace ZentaNor.SyncClient
{
    internal static class NativeMethods
    {
        public const Int32 ERROR_SUCCESS = 0;
        /// <summary>
        /// Win32 code that RmGetList returns when the array passed in is too small;
        /// GetProcessesRestartStatus reacts by growing the array and calling again.
        /// </summary>
        public const Int32 ERROR_MORE_DATA = 234;

        public const Int32 ERROR = -1;
        /// <summary>
        /// Reboot-reason mask value meaning no reboot is needed; Restart continues to shutdown and
        /// restart only when RmGetList reports this value.
        /// </summary>
        public const Int32 RmRebootReasonNone = 0;
        /// <summary>
        /// Name lengths in characters; the struct fields below add one to each for the terminating
        /// null.
        /// </summary>
        const Int32 CCH_RM_MAX_APP_NAME = 255;
        const Int32 CCH_RM_MAX_SVC_NAME = 63;

        [Flags]
        public enum RM_SHUTDOWN_TYPE : UInt32
        {
            RmForceShutdown = 0x1,
            RmShutdownOnlyRegistered = 0x10
        }

        internal enum RM_APP_TYPE
        {
            RmUnknownApp = 0,
            RmMainWindow = 1,
            RmOtherWindow = 2,
            RmService = 3,
            RmExplorer = 4,
            RmConsole = 5,
            RmCritical = 1000
        }

        /// <summary>
        /// Identifies a process by its id together with its creation time, so a later process that
        /// reuses the same id is not treated as the same one.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RM_UNIQUE_PROCESS
        {
            public Int32 dwProcessId;
            public System.Runtime.InteropServices.ComTypes.FILETIME ProcessStartTime;
        }

        /// <summary>
        /// Sequential layout with a Unicode charset, so the inline name buffers of 256 and 64
        /// characters give the layout of the native structure that RmGetList fills.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct RM_PROCESS_INFO
        {
            public RM_UNIQUE_PROCESS Process;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCH_RM_MAX_APP_NAME + 1)]
            public string strAppName;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCH_RM_MAX_SVC_NAME + 1)]
            public string strServiceShortName;

            public RM_APP_TYPE ApplicationType;
            public UInt32 AppStatus;
            public UInt32 TSSessionId;
            /// <summary>
            /// Marshalled as a four-byte Win32 BOOL rather than a one-byte value.
            /// </summary>
            [MarshalAs(UnmanagedType.Bool)]
            public bool bRestartable;
        }

        /// <summary>
        /// Progress callback for RmShutdown and RmRestart; Restart passes null, so no progress is
        /// reported.
        /// </summary>
        public delegate void RM_WRITE_STATUS_CALLBACK(UInt32 nPercentComplete);

        [DllImport("rstrtmgr.dll", CharSet = CharSet.Auto)]
        public static extern Int32 RmStartSession(out IntPtr pSessionHandle, Int32 dwSessionFlags, string strSessionKey);

        [DllImport("rstrtmgr.dll")]
        public static extern Int32 RmEndSession(IntPtr pSessionHandle);

        [DllImport("rstrtmgr.dll", CharSet = CharSet.Auto)]
        public static extern Int32 RmRegisterResources(IntPtr pSessionHandle,
                                                       UInt32 nFiles,
                                                       string[] rgsFilenames,
                                                       UInt32 nApplications,
                                                       RM_UNIQUE_PROCESS[] rgApplications,
                                                       UInt32 nServices,
                                                       string[] rgsServiceNames);

        /// <summary>
        /// pnProcInfo is in/out: on input it is the capacity of rgAffectedApps, on output the
        /// number of entries written. pnProcInfoNeeded reports how many entries are required.
        /// </summary>
        [DllImport("rstrtmgr.dll", CharSet = CharSet.Auto)]
        public static extern int RmGetList(IntPtr pSessionHandle,
                                           out UInt32 pnProcInfoNeeded,
                                           ref UInt32 pnProcInfo,
                                           [In, Out] RM_PROCESS_INFO[] rgAffectedApps,
                                           ref UInt32 lpdwRebootReasons);

        [DllImport("rstrtmgr.dll")]
        public static extern int RmShutdown(IntPtr pSessionHandle, RM_SHUTDOWN_TYPE lActionFlags, RM_WRITE_STATUS_CALLBACK fnStatus);

        [DllImport("rstrtmgr.dll")]
        public static extern int RmRestart(IntPtr pSessionHandle, Int32 dwRestartFlags, RM_WRITE_STATUS_CALLBACK fnStatus);

        [DllImport("kernel32.dll")]
        public static extern bool GetProcessTimes(IntPtr hProcess, out System.Runtime.InteropServices.ComTypes.FILETIME lpCreationTime, out System.Runtime.InteropServices.ComTypes.FILETIME lpExitTime, out System.Runtime.InteropServices.ComTypes.FILETIME lpKernelTime, out System.Runtime.InteropServices.ComTypes.FILETIME lpUserTime);

        /// <summary>
        /// Returns one entry per running process whose name, given without extension, matches; the
        /// array is empty when none are running. Each entry pairs the process id with the creation
        /// time from GetProcessTimes.
        /// </summary>
        public static RM_UNIQUE_PROCESS[] FindProcessesWithName(string name)
        {
            var processes = new List<RM_UNIQUE_PROCESS>();
            foreach (var process in Process.GetProcessesByName(name))
            {
                var p = new RM_UNIQUE_PROCESS { dwProcessId = process.Id };
                var creationFt = default(System.Runtime.InteropServices.ComTypes.FILETIME);
                var exitFT = default(System.Runtime.InteropServices.ComTypes.FILETIME);
                var kernelFt = default(System.Runtime.InteropServices.ComTypes.FILETIME);
                var userFt = default(System.Runtime.InteropServices.ComTypes.FILETIME); NativeMethods.GetProcessTimes(process.Handle, out creationFt, out exitFT, out kernelFt, out userFt);
                p.ProcessStartTime = creationFt;
                processes.Add(p);
            }
            return processes.ToArray();
        }
    }

    /// <summary>
    /// Restart "Explorer" with usage Windows Restart Manager. https://docs.microsoft.com/en-us/windows/win32/rstmgr/restart-manager-portal
    /// </summary>
    internal static class RestartExplorerManager
    {
        /// <summary>
        /// The process name has no extension, as GetProcessesByName expects; the file name with
        /// extension is used only to launch Explorer directly.
        /// </summary>
        private const string ExplorerProcessName = "explorer";
        private const string ExplorerAppName = "explorer.exe";
        /// <summary>
        /// Upper bound on how many times GetProcessesRestartStatus grows its buffer after
        /// ERROR_MORE_DATA.
        /// </summary>
        private const int RetryNumber = 3;

        /// <summary>
        /// Returns silently when no session can be started. It throws Win32Exception when Explorer
        /// cannot be launched or the session cannot be ended.
        /// </summary>
        public static void Restart()
        {
            var sessionHandle = IntPtr.Zero;
            // A fresh GUID key gives each call its own Restart Manager session.
            var sessionKey = Guid.NewGuid().ToString();
            var status = NativeMethods.RmStartSession(out sessionHandle, 0, sessionKey);

            if (status != NativeMethods.ERROR_SUCCESS)
            {
                return;
            }

            var processes = NativeMethods.FindProcessesWithName(ExplorerProcessName);
            // Registers only processes, with no files or services; if no explorer process is
            // running, the array is empty.
            status = NativeMethods.RmRegisterResources(sessionHandle, 0, null, (uint)processes.Length, processes, 0, null);

            try
            {
                if (status == NativeMethods.ERROR_SUCCESS)
                {
                    var processCount = processes.Count();
                    // The process count is only the starting capacity for RmGetList; the value
                    // returned is the reboot-reason mask, not a count.
                    var pnProcInfo = GetProcessesRestartStatus(sessionHandle, (uint)processCount);
                    if (pnProcInfo == NativeMethods.RmRebootReasonNone)
                    {
                        // Force shutdown closes the registered processes even if they do not
                        // respond to the shutdown request.
                        status = NativeMethods.RmShutdown(sessionHandle, NativeMethods.RM_SHUTDOWN_TYPE.RmForceShutdown, null);
                        if (status == NativeMethods.ERROR_SUCCESS)
                        {
                            // Restarts the applications that this session shut down.
                            status = NativeMethods.RmRestart(sessionHandle, 0, null);

                            if (status != NativeMethods.ERROR_SUCCESS)
                            {
                                // Fallback when RmRestart fails: start explorer.exe from the
                                // Windows folder directly.
                                var process = new Process()
                                {
                                    StartInfo = new ProcessStartInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), ExplorerAppName))
                                };

                                if (!process.Start())
                                    throw new System.ComponentModel.Win32Exception(Resources.ExplorerStartFailedMessage);

                                // Polls once per second and stops as soon as an explorer process
                                // is found. Otherwise the counter goes 0 to 5, giving at most five
                                // one-second sleeps, about five seconds, before it gives up
                                // without an error.
                                var counter = 0;

                                while (true)
                                {
                                    var processesList = NativeMethods.FindProcessesWithName(ExplorerProcessName);
                                    if (processesList != null && processesList.Any())
                                    {
                                        break;
                                    }
                                    if (counter >= 5)
                                    {
                                        break;
                                    }
                                    counter++;
                                    System.Threading.Thread.Sleep(1000);
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                // Runs whatever happened in the try block, so the session opened above is closed
                // on success, on early exit and on exceptions.
                status = NativeMethods.RmEndSession(sessionHandle);
                if (status != NativeMethods.ERROR_SUCCESS)
                    throw new System.ComponentModel.Win32Exception(Resources.RestartManagerSessionCloseFailedMessage);
            }
        }

        #region Utils

        /// <summary>
        /// Calls RmGetList and returns the reboot-reason mask; any status other than success or
        /// ERROR_MORE_DATA throws Win32Exception. Example: capacity 2 with 3 affected apps gives
        /// ERROR_MORE_DATA, so the array is reallocated to 3 entries, retryCount becomes 1, and the
        /// second call succeeds. After RetryNumber (3) consecutive ERROR_MORE_DATA results the loop
        /// ends and the last mask is returned.
        /// </summary>
        private static uint GetProcessesRestartStatus(IntPtr sessionHandle, uint pnProcInfo)
        {
            int status;
            var retryCount = 0;
            uint lpdwRebootReasons = NativeMethods.RmRebootReasonNone; // RmRebootReasonNone if apps can be restarted

            var rgAffectedApps = new NativeMethods.RM_PROCESS_INFO[pnProcInfo];
            do
            {
                status = NativeMethods.RmGetList(sessionHandle, out var pnProcInfoNeeded, ref pnProcInfo, rgAffectedApps, ref lpdwRebootReasons);
                switch (status)
                {
                    case NativeMethods.ERROR_MORE_DATA:
                        pnProcInfo = pnProcInfoNeeded;
                        rgAffectedApps = new NativeMethods.RM_PROCESS_INFO[pnProcInfo];
                        retryCount++;
                        break;
                    case NativeMethods.ERROR_SUCCESS:
                        return lpdwRebootReasons;
                    default:
                        throw new System.ComponentModel.Win32Exception(status, Resources.RestartManagerGetListFailedMessage);
                }
            } while ((status == NativeMethods.ERROR_MORE_DATA) && (retryCount < RetryNumber));

            return lpdwRebootReasons;
        }

        #endregion
    }

    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            // The null-conditional check covers both a null and an empty args array before the
            // authorization response check runs.
            if (args?.Length > 0 && AuthorizationHelper.ContainsAuthorizationResponse(args))
            {
                // Blocks until the sign-in response is processed, then exits without starting the
                // UI or taking the single-instance check.
                AuthorizationProvider.ProcessSignInResponseAsync(args[0], 10).Wait();
                return;
            }
            // Only the first instance runs App.Main; the instance object is disposed once App.Main
            // returns or the check fails.
            using (var instance = new SingleApplicationInstance())
            {
                if (!instance.IsSingleInstance)
                    return;

                App.Main();
            }
        }
    }
}
