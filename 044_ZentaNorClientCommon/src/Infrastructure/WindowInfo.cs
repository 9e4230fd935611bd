using System.Runtime.InteropServices;

namespace ZentaNor.Client.Common.Infrastructure
{
   /// <summary>
   /// The Win32 WINDOWINFO: a window's areas, styles and borders.
   /// </summary>
   [StructLayout(LayoutKind.Sequential)]
   public struct WindowInfo
   {
      public int cbSize;
      public Rect rcWindow;
      public Rect rcClient;
      public uint dwStyle;
      public uint dwExStyle;
      public uint dwWindowStatus;
      public uint cxWindowBorders;
      public uint cyWindowBorders;
      public ushort atomWindowType;
      public ushort wCreatorVersion;
   }
}
