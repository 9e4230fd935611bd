/*
 * Turns an OLE color into a four-byte array in alpha, red, green, blue order.
 */
using System;
using System.Drawing;

namespace ZentaNor.Client.Presentation.Extensions
{
    public static class UintExtensions
    {
        public static byte[] OleColorToARGB(this uint oleColor)
        {
            Color c = ColorTranslator.FromOle(Convert.ToInt32(oleColor));
            return new[] { c.A, c.R, c.G, c.B };
        }
    }
}
