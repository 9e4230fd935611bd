using System.Runtime.InteropServices;

namespace ZentaNor.Client.Common.Infrastructure
{
   /// <summary>
   /// The Win32 MONITORINFO: a monitor's whole area and its work area.
   /// </summary>
   [StructLayout(LayoutKind.Sequential)]
   public struct MonitorInfo
   {
      public int cbSize;
      public Rect rcMonitor;
      public Rect rcWork;
      public uint dwFlags;
   }
}
