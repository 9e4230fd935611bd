using System.Runtime.InteropServices;

namespace ZentaNor.Client.Common.Infrastructure
{
   /// <summary>
   /// The Win32 MINMAXINFO a window is asked to fill on WM_GETMINMAXINFO.
   /// </summary>
   [StructLayout(LayoutKind.Sequential)]
   public struct MinMaxInfo
   {
      public Point ptReserved;
      public Point ptMaxSize;
      public Point ptMaxPosition;
      public Point ptMinTrackSize;
      public Point ptMaxTrackSize;
   }
}
