/*
 * Selects the horizontal or vertical axis when asking for a DPI scale factor.
 */
namespace ZentaNor.Client.Presentation.Tools.DpiScaling
{
    public enum ScaleFactorType
    {
        ScaleFactorX,
        ScaleFactorY
    }
}
