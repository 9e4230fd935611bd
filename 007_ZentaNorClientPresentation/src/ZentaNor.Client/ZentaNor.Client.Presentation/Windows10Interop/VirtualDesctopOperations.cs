/*
 * Holds shell COM objects used to move a WPF window onto the virtual desktop the user is currently
 * viewing. InitializeVirtualDesctopComObjects must run first; until both manager fields are set,
 * MoveWindowToActiveDesktop does nothing. ReleaseVirtualDesctopComObjects hands both managers to
 * the marshal wrapper. Failures during initialization or moving are caught and ignored, leaving
 * the window where it was.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;
using System;
using System.Windows;
using System.Windows.Interop;

namespace ZentaNor.Client.Presentation.Windows10Interop
{
    public class VirtualDesctopOperations : IVirtualDesctopOperations
    {
        /// <summary>
        /// These are COM class and service identifiers passed to GetTypeFromCLSID and QueryService.
        /// </summary>
        private const string IMMERSIVE_SHELL = "C2F03A33-21F5-47FA-B4BB-156362A2F239";
        private const string VIRTUAL_DESKTOP_MANAGER_INTERNAL = "C5E0CDCA-7B6E-41B2-9FC4-D93975CC467B";
        private const string VIRTUAL_DESKTOP_MANAGER = "AA509086-5CA9-4C25-8F95-589D3C07B48A";
        private IVirtualDesktopManagerInternal virtualDesktopManagerInternal;
        private IVirtualDesktopManager virtualDesktopManager;
        private readonly IMarshalWrapper marshalWrapper;

        public VirtualDesctopOperations(IMarshalWrapper marshalWrapper)
        {
            this.marshalWrapper = marshalWrapper;
        }

        public void InitializeVirtualDesctopComObjects()
        {
            // Returns early only when both managers are held; if only one was obtained earlier,
            // both are requested again.
            if (virtualDesktopManagerInternal != null && virtualDesktopManager != null)
                return;

            IServiceProvider10 shell = null;

            try
            {
                // The shell object serves only as a service provider: it is queried by service id
                // and interface id, then released in finally, while the two managers are kept in
                // fields.
                shell = (IServiceProvider10)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(IMMERSIVE_SHELL)));
                Guid serviceGuid = new Guid(VIRTUAL_DESKTOP_MANAGER_INTERNAL);
                Guid interfaceGuid = typeof(IVirtualDesktopManagerInternal).GUID;
                virtualDesktopManagerInternal = (IVirtualDesktopManagerInternal)shell.QueryService(
                    ref serviceGuid,
                    ref interfaceGuid);

                virtualDesktopManager = (IVirtualDesktopManager)Activator.CreateInstance(
                    Type.GetTypeFromCLSID(new Guid(VIRTUAL_DESKTOP_MANAGER)));
            }
            catch { }
            finally
            {
                marshalWrapper.ReleaseComObject(shell);
            }
        }

        public void ReleaseVirtualDesctopComObjects()
        {
            marshalWrapper.ReleaseComObject(virtualDesktopManagerInternal);
            marshalWrapper.ReleaseComObject(virtualDesktopManager);
        }

        public void MoveWindowToActiveDesktop(Window window)
        {
            IVirtualDesktop currentDesktop = null;

            try
            {
                if (virtualDesktopManagerInternal != null && virtualDesktopManager != null)
                {
                    currentDesktop = virtualDesktopManagerInternal.GetCurrentDesktop();

                    IntPtr outlookWindowHandle = new WindowInteropHelper(window).Handle;

                    // The move happens only when the window is not already on the current desktop,
                    // using that desktop's id.
                    if (virtualDesktopManager.IsWindowOnCurrentVirtualDesktop(outlookWindowHandle) == false)
                    {
                        Guid desktopId = currentDesktop.GetId();
                        virtualDesktopManager.MoveWindowToDesktop(outlookWindowHandle, ref desktopId);
                    }
                }
            }
            catch { }
            finally
            {
                // The current desktop object is released on every path, including after a caught
                // failure.
                marshalWrapper.ReleaseComObject(currentDesktop);
            }
        }
    }
}
