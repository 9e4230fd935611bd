using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using ZentaNor.LDService.InstallerUI.Properties;
namespace ZentaNor.LDService.InstallerUI
{
    internal static class NativeMethods
    {
        public const int ErrorSuccess = 0;
        /// <summary>Joining state of a computer.</summary>
        public enum NetJoinStatus
        {
            /// <summary>The state is unknown.</summary>
            NetSetupUnknownStatus,
            /// <summary>The computer is not joined to a domain or workgroup.</summary>
            NetSetupUnjoined,
            /// <summary>The computer is joined to a workgroup.</summary>
            NetSetupWorkgroupName,
            /// <summary>The computer is joined to a domain.</summary>
            NetSetupDomainName,
        }
        /// <summary>Retrieves information about the domain to which the specified computer is joined.</summary>
        /// <returns>If the function succeeds, the return value is NERR_Success.
        /// If the function fails, the return value is a system error code.</returns>
        [DllImport("Netapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int NetGetJoinInformation(string server, out IntPtr domain, out NetJoinStatus status);
        /// <summary>Frees the memory that the NetApiBufferAllocate function allocates.</summary>
        /// <returns>If the function succeeds, the return value is NERR_Success.
        /// If the function fails, the return value is ERROR_INVALID_PARAMETER.</returns>
        [DllImport("Netapi32.dll")]
        public static extern int NetApiBufferFree(IntPtr buffer);

        /// <summary>
        /// A null server name queries the local computer. A workgroup or unjoined machine returns
        /// false; any non-success code throws.
        /// </summary>
        public static bool IsInDomain()
        {
            var domainPtr = IntPtr.Zero;
            try
            {
                NetJoinStatus netJoinStatus;
                var ret = NetGetJoinInformation(null, out domainPtr, out netJoinStatus);
                if (ret == ErrorSuccess)
                {
                    return netJoinStatus == NetJoinStatus.NetSetupDomainName;
                }
                throw new Win32Exception(ret, Resources.NativeMethodsDomainInformationGetFailed);
            }
            finally
            {
                // The domain name buffer is allocated by the API and must be released with
                // NetApiBufferFree, even when the call fails.
                if (domainPtr != IntPtr.Zero)
                {
                    NetApiBufferFree(domainPtr);
                }
            }
        }
    }
}
