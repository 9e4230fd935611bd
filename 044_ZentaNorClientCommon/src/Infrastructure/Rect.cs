/*
 * Sequential layout keeps left, top, right, bottom in order for marshalling; Inflate and Offset
 * change the edges in place.
 */
using System.Runtime.InteropServices;

namespace ZentaNor.Client.Common.Infrastructure
{
   [StructLayout(LayoutKind.Sequential)]
   public struct Rect
   {
      public int left;
      public int top;
      public int right;
      public int bottom;

      public void Inflate(int x, int y)
      {
         // Example: x = 2 turns left 10, right 20 into 8 and 22.
         left -= x;
         top -= y;
         right += x;
         bottom += y;
      }

      public void Offset(int x, int y)
      {
         left += x;
         top += y;
         right += x;
         bottom += y;
      }

      public override string ToString()
      {
         return $"left: {left}; top : {top}; right : {right}; bottom : {bottom};";
      }
   }
}
