/*
 * Changes the proxy that WinINet applies to this process by passing an INTERNET_PROXY_INFO to
 * InternetSetOption with a null handle. The public methods only choose the access type and proxy
 * string, and SetProxy allocates and frees all unmanaged memory that the call uses.
 */
namespace ZentaNor.Client.Common.Infrastructure
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Sets the proxy that WinINet uses for the connections of this process (the web browser controls), or gives it back the system's.
    /// </summary>
    internal static class WinINet
    {
        /// <summary>
        /// INTERNET_OPTION_PROXY and the INTERNET_OPEN_TYPE_* access types: preconfigured system
        /// settings, a direct connection, or a named proxy.
        /// </summary>
        private const int InternetOptionProxy = 38;
        private const int InternetOpenTypePreconfig = 0;
        private const int InternetOpenTypeDirect = 1;
        private const int InternetOpenTypeProxy = 3;

        /// <summary>
        /// Matches INTERNET_PROXY_INFO field for field; Marshal.SizeOf gives 12 bytes in a 32-bit
        /// process and 24 in a 64-bit one, where the int is padded to pointer alignment.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct InternetProxyInfo
        {
            public int AccessType;
            public IntPtr Proxy;
            public IntPtr ProxyBypass;
        }

        [DllImport("wininet.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool InternetSetOption(IntPtr hInternet, int option, IntPtr buffer, int bufferLength);

        /// <param name="isMachineSetting">The setting is only ever made for this process; WinINet keeps no machine-wide proxy here.</param>
        public static bool SetConnectionProxy(bool isMachineSetting, string proxyServer, bool useProxy)
        {
            // When useProxy is false, proxyServer is dropped and the connection is set to direct.
            return SetProxy(useProxy ? InternetOpenTypeProxy : InternetOpenTypeDirect, useProxy ? proxyServer : null);
        }

        public static bool RestoreSystemProxy()
        {
            return SetProxy(InternetOpenTypePreconfig, null);
        }

        private static bool SetProxy(int accessType, string proxyServer)
        {
            var proxy = proxyServer == null ? IntPtr.Zero : Marshal.StringToHGlobalAnsi(proxyServer);
            var info = new InternetProxyInfo { AccessType = accessType, Proxy = proxy, ProxyBypass = IntPtr.Zero };
            var size = Marshal.SizeOf(info);
            var buffer = Marshal.AllocCoTaskMem(size);
            try
            {
                // fDeleteOld is false because the buffer was just allocated and holds no earlier
                // structure to release.
                Marshal.StructureToPtr(info, buffer, false);
                return InternetSetOption(IntPtr.Zero, InternetOptionProxy, buffer, size);
            }
            finally
            {
                // Both blocks are freed whether InternetSetOption returns or throws; the proxy
                // string is freed only when it was allocated.
                Marshal.FreeCoTaskMem(buffer);
                if (proxy != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(proxy);
                }
            }
        }
    }
}
