namespace ZentaNor.Client.Common.Infrastructure
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    ///     Contains basic information about a process returned by
    ///     the NtQueryInformationProcess function.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ProcessBasicInformation
    {
        /// <summary>
        ///     Reserved. This member contains the process exit status.
        /// </summary>
        public IntPtr ExitStatus;

        /// <summary>
        ///     The base address of PEB.
        /// </summary>
        public IntPtr PebBaseAddress;

        /// <summary>
        ///     Bits within the process’ KAFFINITY that represent the processors
        ///     the process is affinitized to.
        /// </summary>
        public IntPtr AffinityMask;

        /// <summary>
        ///     Reserved, scheduling priority.
        /// </summary>
        public IntPtr BasePriority;

        /// <summary>
        ///     Unique ID of the process.
        /// </summary>
        public UIntPtr UniqueProcessId;

        /// <summary>
        ///     Unique ID of a process's parent.
        /// </summary>
        public IntPtr InheritedFromUniqueProcessId;        
    }
}
