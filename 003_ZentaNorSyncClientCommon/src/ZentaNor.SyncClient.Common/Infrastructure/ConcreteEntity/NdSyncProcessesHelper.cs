/*
 * Opens a File Explorer window on a file's folder with that file highlighted. It turns the path
 * into a shell item ID list, passes that list to the shell, and always frees the list afterwards,
 * whether the shell call succeeds or throws.
 */
using System;
using System.Runtime.InteropServices;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;

namespace ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity
{
    public class NdSyncProcessesHelper : ProcessesHelper, INdSyncProcessesHelper
    {
        public void OpenFolderWithSelectedFile(string filePath)
        {
            // Opens a Windows Explorer window and highlights the file
            IntPtr pidl = NativeMethods.ILCreateFromPathW(filePath);
            // A zero pointer means the path could not be turned into an ID list, so the method
            // returns quietly instead of throwing.
            if (pidl == IntPtr.Zero)
            {
                return; // File or folder does not exist.
            }

            try
            {
                // With a count of zero and no child array, the ID list is treated as a full item
                // path, so its folder opens with the item selected. A failing HRESULT is rethrown
                // as an exception.
                Marshal.ThrowExceptionForHR(
                    NativeMethods.SHOpenFolderAndSelectItems(
                        pidl,
                        0,
                        IntPtr.Zero,
                        0));
            }
            finally
            {
                // Runs in finally so the ID list is released even when the HRESULT check throws.
                NativeMethods.ILFree(pidl);
            }
        }
    }
}
