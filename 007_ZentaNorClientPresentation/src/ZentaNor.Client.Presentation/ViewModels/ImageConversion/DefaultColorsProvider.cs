/*
 * Supplies a fixed palette of 28 colours, each built from RGB components and converted with
 * ToOleColor into the uint form callers receive. The list opens with black, white and the
 * full-intensity primary and secondary colours, followed by their half-intensity versions and
 * silver. After these come a grey ramp and four further colours.
 */
using System.Collections.Generic;
using System.Windows.Media;
using ZentaNor.Client.Presentation.Extensions;
using ZentaNor.Client.Presentation.Interfaces;

namespace ZentaNor.Client.Presentation.ViewModels.ImageConversion
{
    public class DefaultColorsProvider : IDefaultColorsProvider
    {
        public List<uint> GetDefaultColors()
        {
            // Each call builds a new list, so a caller that changes its copy does not affect later
            // callers.
            return new List<uint>
            {
                Color.FromRgb(0, 0, 0).ToOleColor(),
                Color.FromRgb(255, 255, 255).ToOleColor(),
                Color.FromRgb(255, 0, 0).ToOleColor(),
                Color.FromRgb(0, 255, 0).ToOleColor(),
                Color.FromRgb(0, 0, 255).ToOleColor(),
                Color.FromRgb(255, 255, 0).ToOleColor(),
                Color.FromRgb(255, 0, 255).ToOleColor(),
                Color.FromRgb(0, 255, 255).ToOleColor(),
                Color.FromRgb(128, 0, 0).ToOleColor(),
                Color.FromRgb(0, 128, 0).ToOleColor(),
                Color.FromRgb(0, 0, 128).ToOleColor(),
                Color.FromRgb(128, 128, 0).ToOleColor(),
                Color.FromRgb(128, 0, 128).ToOleColor(),
                Color.FromRgb(0, 128, 128).ToOleColor(),
                Color.FromRgb(192, 192, 192).ToOleColor(),
                Color.FromRgb(230, 230, 230).ToOleColor(),
                Color.FromRgb(205, 205, 205).ToOleColor(),
                Color.FromRgb(179, 179, 179).ToOleColor(),
                Color.FromRgb(154, 154, 154).ToOleColor(),
                Color.FromRgb(128, 128, 128).ToOleColor(),
                Color.FromRgb(102, 102, 102).ToOleColor(),
                Color.FromRgb(77, 77, 77).ToOleColor(),
                Color.FromRgb(51, 51, 51).ToOleColor(),
                Color.FromRgb(26, 26, 26).ToOleColor(),
                Color.FromRgb(31, 71, 125).ToOleColor(),
                Color.FromRgb(150, 175, 207).ToOleColor(),
                Color.FromRgb(157, 187, 97).ToOleColor(),
                Color.FromRgb(127, 127, 127).ToOleColor()
            };
        }
    }
}
