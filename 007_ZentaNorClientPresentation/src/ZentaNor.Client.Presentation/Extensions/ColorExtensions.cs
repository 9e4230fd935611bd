/*
 * Converts a WPF color to an unsigned OLE color value; OLE colors carry no alpha, so A is lost.
 */
using System;
using System.Drawing;

namespace ZentaNor.Client.Presentation.Extensions
{
    public static class ColorExtensions
    {
        public static uint ToOleColor(this System.Windows.Media.Color color)
        {
            return Convert.ToUInt32(ColorTranslator.ToOle(Color.FromArgb(color.A, color.R, color.G, color.B)));
        }
    }
}
