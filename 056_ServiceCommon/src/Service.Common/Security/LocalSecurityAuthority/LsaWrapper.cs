/*
 * Opens the local computer's LSA policy in the constructor, with rights to create accounts and
 * look up names, and keeps the handle until Dispose closes it. AddPrivilege resolves an account
 * name to its SID, builds the right's name as an LSA Unicode string and asks LSA to add that right
 * to the account. Any non-zero NTSTATUS result is converted to a Win32 error code and thrown as a
 * Win32Exception.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace ZentaNor.LDService.Common.Security.LocalSecurityAuthority
{
    /// <summary>
    /// Grants account rights through the Local Security Authority policy of this computer (advapi32).
    /// </summary>
    public sealed class LsaWrapper : IDisposable
    {
        private const int PolicyCreateAccount = 0x00000010;
        private const int PolicyLookupNames = 0x00000800;

        private IntPtr policyHandle;

        public LsaWrapper()
        {
            // LsaOpenPolicy needs Length set; the other fields stay zeroed. IntPtr.Zero as the
            // system name means this computer.
            var objectAttributes = new LSA_OBJECT_ATTRIBUTES { Length = Marshal.SizeOf(typeof(LSA_OBJECT_ATTRIBUTES)) };
            var status = LsaOpenPolicy(IntPtr.Zero, ref objectAttributes, PolicyCreateAccount | PolicyLookupNames, out policyHandle);
            ThrowOnError(status);
        }

        public void AddPrivilege(string accountName, Rights right)
        {
            // Translate throws when the name cannot be mapped to a SID, so nothing is sent to LSA
            // in that case.
            var sid = (SecurityIdentifier)new NTAccount(accountName).Translate(typeof(SecurityIdentifier));
            var sidBytes = new byte[sid.BinaryLength];
            sid.GetBinaryForm(sidBytes, 0);

            // The enum member's name is passed to LSA as the right's name, so members must keep
            // these exact Windows spellings.
            var rightName = right.ToString();
            var rights = new[]
            {
                new LSA_UNICODE_STRING
                {
                    // Lengths are in bytes and leave out the terminator. SeServiceLogonRight has
                    // 19 characters, which gives Length 38 and MaximumLength 40.
                    Buffer = rightName,
                    Length = (ushort)(rightName.Length * UnicodeEncodingCharSize),
                    MaximumLength = (ushort)((rightName.Length + 1) * UnicodeEncodingCharSize)
                }
            };

            // Pinned so the SID bytes cannot move while LSA reads them through the raw pointer.
            // The handle is freed in finally, even when the call throws.
            var sidHandle = GCHandle.Alloc(sidBytes, GCHandleType.Pinned);
            try
            {
                ThrowOnError(LsaAddAccountRights(policyHandle, sidHandle.AddrOfPinnedObject(), rights, rights.Length));
            }
            finally
            {
                sidHandle.Free();
            }
        }

        public void Dispose()
        {
            // Resetting the handle makes a second Dispose do nothing.
            if (policyHandle != IntPtr.Zero)
            {
                LsaClose(policyHandle);
                policyHandle = IntPtr.Zero;
            }
        }

        private const int UnicodeEncodingCharSize = 2;

        private static void ThrowOnError(uint status)
        {
            if (status != 0)
            {
                throw new Win32Exception(LsaNtStatusToWinError(status));
            }
        }

        [DllImport("advapi32.dll", PreserveSig = true)]
        private static extern uint LsaOpenPolicy(IntPtr systemName, ref LSA_OBJECT_ATTRIBUTES objectAttributes, int desiredAccess, out IntPtr policyHandle);

        [DllImport("advapi32.dll", SetLastError = true, PreserveSig = true)]
        private static extern uint LsaAddAccountRights(IntPtr policyHandle, IntPtr accountSid, LSA_UNICODE_STRING[] userRights, int countOfRights);

        [DllImport("advapi32.dll")]
        private static extern int LsaNtStatusToWinError(uint status);

        [DllImport("advapi32.dll")]
        private static extern uint LsaClose(IntPtr policyHandle);
    }
}
