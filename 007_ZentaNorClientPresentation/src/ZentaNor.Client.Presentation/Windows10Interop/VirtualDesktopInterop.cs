using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace ZentaNor.Client.Presentation.Windows10Interop
{
    /// <summary>Keeps the tray window on the virtual desktop the user is on (Windows 10 and later).</summary>
    public interface IVirtualDesctopOperations
    {
        void InitializeVirtualDesctopComObjects();

        void ReleaseVirtualDesctopComObjects();

        void MoveWindowToActiveDesktop(Window window);
    }

    /// <summary>The shell's service provider (IServiceProvider of the immersive shell).</summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("6D5140C1-7436-11CE-8034-00AA006009FA")]
    public interface IServiceProvider10
    {
        [return: MarshalAs(UnmanagedType.IUnknown)]
        object QueryService(ref Guid service, ref Guid riid);
    }

    /// <summary>The documented virtual desktop manager of the shell.</summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("A5CD92FF-29BE-454C-8D04-D82879FB3F1B")]
    public interface IVirtualDesktopManager
    {
        [return: MarshalAs(UnmanagedType.Bool)]
        bool IsWindowOnCurrentVirtualDesktop(IntPtr topLevelWindow);

        Guid GetWindowDesktopId(IntPtr topLevelWindow);

        void MoveWindowToDesktop(IntPtr topLevelWindow, ref Guid desktopId);
    }

    /// <summary>A virtual desktop of the shell.</summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("FF72FFDD-BE7E-43FC-9C03-AD81681E88E4")]
    public interface IVirtualDesktop
    {
        [return: MarshalAs(UnmanagedType.Bool)]
        bool IsViewVisible([MarshalAs(UnmanagedType.IUnknown)] object view);

        Guid GetId();
    }

    /// <summary>The shell's internal virtual desktop manager; only the current desktop is asked for.</summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("F31574D6-B682-4CDC-BD56-1827860ABEC6")]
    public interface IVirtualDesktopManagerInternal
    {
        int GetCount();

        void MoveViewToDesktop([MarshalAs(UnmanagedType.IUnknown)] object view, IVirtualDesktop desktop);

        [return: MarshalAs(UnmanagedType.Bool)]
        bool CanViewMoveDesktops([MarshalAs(UnmanagedType.IUnknown)] object view);

        IVirtualDesktop GetCurrentDesktop();
    }
}
