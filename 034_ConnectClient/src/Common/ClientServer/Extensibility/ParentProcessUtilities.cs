/*
 * Finds a process's parent through the native NtQueryInformationProcess call and resolves process
 * ids to Process objects, returning null instead of failing.
 */
namespace ZentaNor.Client.Extensibility
{
    using System;
    using System.Diagnostics;
    using ZentaNor.Client.Common.Infrastructure;
    using System.Runtime.InteropServices;

    public class ParentProcessUtilities
    {
        public static int? GetParentProcessId(IntPtr handle)
        {
            var pbi = new ProcessBasicInformation();

            var returnLength = 0;

            // Information class 0 fills the basic-information struct; any nonzero status means the
            // query failed and no parent id is returned.
            var status = NativeMethods.NtQueryInformationProcess(handle, 0, ref pbi, Marshal.SizeOf(pbi), out returnLength);
            if (status != 0)
                return null;

            return pbi.InheritedFromUniqueProcessId.ToInt32();
        }

        public static Process GetProcess(int procesId)
        {
            try
            {
                return Process.GetProcessById(procesId);
            }
            catch (ArgumentException)
            {
                // GetProcessById throws ArgumentException when no running process has that id, for
                // example one that has already exited.
                return null;
            }
        }
    }
}
