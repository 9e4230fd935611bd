/*
 * Declares the Win32 functions, constants and structures that the sync client passes to kernel32,
 * shell32, ole32 and wininet. These are used to watch directories, convert and list paths, refresh
 * and open Explorer views, and check the connection. The struct layouts and constant values must
 * match what Windows expects, since marshalling copies by position and size. Several calls hand
 * out native memory or handles that the caller must release with the matching function declared
 * here.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure
{
    using System;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Text;
    using Microsoft.Win32.SafeHandles;

    /// <summary>
    /// The Windows functions that the sync client calls: directory change notifications, long and short paths,
    /// file enumeration, the shell and the internet connection state.
    /// </summary>
    public static class NativeMethods
    {
        /// <summary>
        /// CreateFile needs this flag to open a directory handle, which ReadDirectoryChangesW
        /// requires.
        /// </summary>
        public const uint FILE_FLAG_BACKUP_SEMANTICS = 0x02000000;

        /// <summary>
        /// Action codes found in each FILE_NOTIFY_INFORMATION record that ReadDirectoryChangesW
        /// returns.
        /// </summary>
        public const uint FILE_ACTION_ADDED = 0x00000001;
        public const uint FILE_ACTION_REMOVED = 0x00000002;
        public const uint FILE_ACTION_MODIFIED = 0x00000003;

        [Flags]
        public enum FILE_NOTIFY_CHANGE : uint
        {
            FILE_NAME = 0x00000001,
            RENAME_OLD_NAME = 0x00000004,
            RENAME_NEW_NAME = 0x00000005,
            LAST_WRITE = 0x00000010,
            CREATION = 0x00000040
        }

        public enum HChangeNotifyEventID : uint
        {
            SHCNE_UPDATEITEM = 0x00002000
        }

        [Flags]
        public enum HChangeNotifyFlags : uint
        {
            SHCNF_PATHW = 0x0005
        }

        public static class KnownFolder
        {
            public static readonly Guid Links = new Guid("bfb9d5e0-c6a9-404c-b2b2-ae6db6af4968");
        }

        public static class ReturnCodesHelper
        {
            public const uint WIN32_ERROR_FILE_NOT_FOUND = 2;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct FILE_NOTIFY_INFORMATION
        {
            /// <summary>
            /// Records are chained in the returned buffer. The next one starts this many bytes
            /// further on, and 0 marks the last. FileNameLength counts bytes, not characters, and
            /// the name is not null-terminated.
            /// </summary>
            public uint NextEntryOffset;
            public uint Action;
            public uint FileNameLength;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
            public string FileName;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct WIN32_FIND_DATA
        {
            public FileAttributes dwFileAttributes;
            public System.Runtime.InteropServices.ComTypes.FILETIME ftCreationTime;
            public System.Runtime.InteropServices.ComTypes.FILETIME ftLastAccessTime;
            public System.Runtime.InteropServices.ComTypes.FILETIME ftLastWriteTime;
            /// <summary>
            /// The size is split into two halves: size = (high &lt;&lt; 32) | low. For example,
            /// high 1 and low 0 give 4294967296 bytes.
            /// </summary>
            public uint nFileSizeHigh;
            public uint nFileSizeLow;
            public uint dwReserved0;
            public uint dwReserved1;
            /// <summary>
            /// The field lengths follow the Win32 structure. Changing them shifts every following
            /// field.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string cFileName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 14)]
            public string cAlternateFileName;
        }

        /// <summary>
        /// The delegate passed as a completion routine must stay referenced until the call
        /// completes. Otherwise the garbage collector can free it while Windows still calls it.
        /// </summary>
        public delegate void OverlappedCompletionRoutine(uint errorCode, uint numberOfBytesTransferred, IntPtr overlapped);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern SafeFileHandle CreateFile(string lpFileName, uint dwDesiredAccess, uint dwShareMode, IntPtr lpSecurityAttributes,
            uint dwCreationDisposition, uint dwFlagsAndAttributes, IntPtr hTemplateFile);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool ReadDirectoryChangesW(SafeFileHandle hDirectory, IntPtr lpBuffer, uint nBufferLength, bool bWatchSubtree,
            FILE_NOTIFY_CHANGE dwNotifyFilter, out uint lpBytesReturned, IntPtr lpOverlapped, OverlappedCompletionRoutine lpCompletionRoutine);

        /// <summary>
        /// The three path functions return the number of characters written, excluding the
        /// terminator. If the buffer is too small, they return the size needed including the
        /// terminator, and they return 0 on failure with the error in Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern uint GetFullPathNameW(string lpFileName, uint nBufferLength, StringBuilder lpBuffer, IntPtr lpFilePart);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern uint GetLongPathNameW(string lpszShortPath, StringBuilder lpszLongPath, uint cchBuffer);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern uint GetShortPathNameW(string lpszLongPath, StringBuilder lpszShortPath, uint cchBuffer);

        /// <summary>
        /// Returns INVALID_HANDLE_VALUE (-1) on failure. A valid handle must be released with
        /// FindClose, not CloseHandle.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "FindFirstFileW", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr FindFirstFile(string lpFileName, out WIN32_FIND_DATA lpFindFileData);

        [DllImport("kernel32.dll", EntryPoint = "FindNextFileW", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool FindNextFile(IntPtr hFindFile, out WIN32_FIND_DATA lpFindFileData);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool FindClose(IntPtr hFindFile);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool WritePrivateProfileString(string lpAppName, string lpKeyName, string lpString, string lpFileName);

        /// <summary>
        /// With SHCNF_PATHW, dwItem1 points to a null-terminated wide path string, which Explorer
        /// then refreshes.
        /// </summary>
        [DllImport("shell32.dll")]
        public static extern void SHChangeNotify(HChangeNotifyEventID wEventId, HChangeNotifyFlags uFlags, IntPtr dwItem1, IntPtr dwItem2);

        /// <summary>
        /// The returned item list is native memory and must be released with ILFree.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr ILCreateFromPathW(string pszPath);

        [DllImport("shell32.dll")]
        public static extern void ILFree(IntPtr pidl);

        /// <summary>
        /// Returns an HRESULT instead of throwing, so callers have to check it.
        /// </summary>
        [DllImport("shell32.dll")]
        public static extern int SHOpenFolderAndSelectItems(IntPtr pidlFolder, uint cidl, IntPtr apidl, uint dwFlags);

        /// <summary>
        /// On success, the path buffer is allocated by the shell and must be released with
        /// CoTaskMemFree.
        /// </summary>
        [DllImport("shell32.dll")]
        public static extern int SHGetKnownFolderPath([MarshalAs(UnmanagedType.LPStruct)] Guid rfid, uint dwFlags, IntPtr hToken, out IntPtr ppszPath);

        [DllImport("ole32.dll")]
        public static extern void CoTaskMemFree(IntPtr pv);

        [DllImport("wininet.dll")]
        private static extern bool InternetGetConnectedState(out int lpdwFlags, int dwReserved);

        /// <summary>
        /// The connection flags are discarded. A true result only means Windows reports a
        /// connection, not that the ZentaNor server can be reached.
        /// </summary>
        public static bool IsInternetConnected()
        {
            return InternetGetConnectedState(out _, 0);
        }
    }
}
