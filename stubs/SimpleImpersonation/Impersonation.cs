// Stand-in for SimpleImpersonation: logs on as another Windows user (LogonUser) and impersonates that user until disposed.
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Principal;
using Microsoft.Win32.SafeHandles;

namespace SimpleImpersonation
{
    public enum LogonType { Interactive = 2, Network = 3, Batch = 4, Service = 5, Unlock = 7, NetworkCleartext = 8, NewCredentials = 9 }

    public sealed class Impersonation : IDisposable
    {
        private readonly SafeAccessTokenHandle token;
        private readonly WindowsImpersonationContext context;

        private Impersonation(SafeAccessTokenHandle token)
        {
            this.token = token;
            context = WindowsIdentity.Impersonate(token.DangerousGetHandle());
        }

        public static Impersonation LogonUser(string domain, string username, SecureString password, LogonType logonType)
        {
            var passwordPointer = Marshal.SecureStringToGlobalAllocUnicode(password ?? new SecureString());
            try
            {
                if (!NativeMethods.LogonUser(username, domain, passwordPointer, (int)logonType, 0, out var token))
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                return new Impersonation(token);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(passwordPointer);
            }
        }

        public void Dispose()
        {
            context.Undo();
            context.Dispose();
            token.Dispose();
        }

        private static class NativeMethods
        {
            [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
            public static extern bool LogonUser(string lpszUsername, string lpszDomain, IntPtr lpszPassword, int dwLogonType,
                int dwLogonProvider, out SafeAccessTokenHandle phToken);
        }
    }
}
