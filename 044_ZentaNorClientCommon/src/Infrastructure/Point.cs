/*
 * Sequential layout keeps x then y in declared order for native marshalling.
 */
using System.Runtime.InteropServices;

namespace ZentaNor.Client.Common.Infrastructure
{
   [StructLayout(LayoutKind.Sequential)]
   public struct Point
   {
      public int x;
      public int y;

      public override string ToString()
      {
         return $"x: {x}; y: {y}";
      }
   }
}
